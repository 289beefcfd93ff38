/*
 * Shakes the camera for a random time as an earthquake, then damages colonist buildings once and
 * removes itself. The first tick rolls chance, which decides both the length and the damage. Rolls
 * of 80 and up, 20 of 100, give a strong quake of 1000 to 1999 ticks and 25 to 49 damage per hit.
 * The rest give a weak quake of 500 to 999 ticks and 1 to 9 damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;
using UnityEngine;

namespace DalbeVo
{
    public class Ticker_EQcounter : Building
    {
        /// <summary>
        /// Ticks of shaking left, set on the first tick.
        /// </summary>
        private int quaketime;
        /// <summary>
        /// Roll from 0 to 99, kept so the end of the quake applies the same severity.
        /// </summary>
        private int chance;
        private bool doOnce = false;

        public override void SpawnSetup()
        {
            base.SpawnSetup();
        }

        public override void Tick()
        {
            base.Tick();

            // doOnce limits the roll to the first tick.
            if (!doOnce)
            {
                chance = UnityEngine.Random.Range(0, 100);

                if (chance >= 80)
                {
                    quaketime = UnityEngine.Random.Range(1000, 2000);
                }
                else
                {
                    quaketime = UnityEngine.Random.Range(500, 1000);
                }
                doOnce = true;
            }

            if (quaketime > 0)
            {
                Find.CameraMap.shaker.DoShake(10000);
                quaketime--;
            }
            // Checked after the decrement, so damage lands on the same tick the count reaches 0.
            if (quaketime == 0)
            {
                if (chance >= 80)
                {
                    // Each colonist building whose defName equals a building def's ToString result
                    // takes one hit of Bomb damage.
                    foreach (ThingDef current in from t in DefDatabase<ThingDef>.AllDefs
                                                 where t.eType == EntityType.Building
                                                 select t)
                    {
                        List<Building> list = (from b in Find.ListerBuildings.allBuildingsColonist
                                               where b.def.defName == current.ToString()
                                               select b).ToList<Building>();
                        foreach (Building building in list.InRandomOrder<Building>())
                        {
                            // Upper bound excluded, so 25 to 49.
                            int damage = UnityEngine.Random.Range(25, 50);
                            building.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, damage, null, null, null));
                        }
                    }
                    string eventText = "地震已经停下来了,有人受伤吗?                                   \n\n看起来一些建筑损坏严重.                                          ";
                    Find.History.AddGameEvent(eventText, GameEventType.Disaster, true, string.Empty);
                    // Removing itself ends the event; nothing resets quaketime for another run.
                    this.Destroy(DestroyMode.Vanish);
                }
                else
                {
                    foreach (ThingDef current in from t in DefDatabase<ThingDef>.AllDefs
                                                 where t.eType == EntityType.Building
                                                 select t)
                    {
                        List<Building> list = (from b in Find.ListerBuildings.allBuildingsColonist
                                               where b.def.defName == current.ToString()
                                               select b).ToList<Building>();
                        foreach (Building building in list.InRandomOrder<Building>())
                        {
                            // Weak quake: 1 to 9 damage per hit.
                            int damage = UnityEngine.Random.Range(1, 10);
                            building.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, damage, null, null, null));
                        }
                    }
                    string eventText = "地震已经停下来了,有人受伤吗?                                   \n\n看起来一些建筑损坏了.                                  ";
                    Find.History.AddGameEvent(eventText, GameEventType.Disaster, true, string.Empty);
                    this.Destroy(DestroyMode.Vanish);
                }
            }
        }
    }
}
