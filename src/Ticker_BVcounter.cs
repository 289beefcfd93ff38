/*
 * Runs a timed darkness event from a building. Tick counts delay down with on-screen warnings,
 * then switches the weather to Dark. After a further start countdown, it blacks out the sky,
 * spawns Void pawns at the map edges and carries off downed colonists one at a time. When the
 * weather is no longer Dark, it removes every Void pawn, logs the end and destroys itself. The
 * fields taken, takecol and away track the colonist currently being carried off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;
using UnityEngine;

namespace DalbeVo
{
    public class Ticker_BVcounter : Building
    {
        private Pawn taken;
        /// <summary>
        /// Ticks between darkness falling and the first Void spawning.
        /// </summary>
        private int start = 800;
        /// <summary>
        /// Ticks before darkness; starting at 4060, the 60-second warning comes 460 ticks in.
        /// </summary>
        private int delay = 4060;
        /// <summary>
        /// Ticks a chosen colonist remains before being destroyed.
        /// </summary>
        private int away = 300;
        /// <summary>
        /// Ticks between Void spawns while fewer than 100 exist.
        /// </summary>
        private int spawninterval = 10;
        public bool hasstarted = false;
        public bool takecol = false;

        public override void SpawnSetup()
        {
            base.SpawnSetup();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Saves both countdowns and whether darkness has already begun.
            Scribe_Values.LookValue<int>(ref this.start, "Start", 0, false);
            Scribe_Values.LookValue<int>(ref this.delay, "Delay", 0, false);
            Scribe_Values.LookValue<bool>(ref this.hasstarted, "hasStarted", false, true);
        }

        public void StartVoid()
        {
            WeatherDef weatherDef = DefDatabase<WeatherDef>.GetNamed("Dark", true);
            int duration = UnityEngine.Random.Range(10, 80);
            // Starts the move to the Dark weather def; the rest of the event keys off that
            // weather's defName.
            Find.WeatherManager.TransitionTo(weatherDef);
            duration = weatherDef.durationRange.RandomInRange;
        }

        public override void Tick()
        {
            base.Tick();
            if (delay > 0)
            {
                delay--;
                // At 60 ticks per second, 3600 ticks is the 60-second mark and 60 ticks the
                // 1-second mark.
                if (delay == 3600)
                {
                    Messages.Message("黑暗将在60秒内吞噬Rimworld.                      ");
                }
                else if (delay == 1800)
                {
                    Messages.Message("黑暗将在30秒内吞噬Rimworld.                      ");
                }
                else if (delay == 900)
                {
                    Messages.Message("黑暗将在15秒内吞噬Rimworld.                      ");
                }
                else if (delay == 300)
                {
                    Messages.Message("黑暗将在5秒内吞噬Rimworld.                     ");
                }
                else if (delay == 240)
                {
                    Messages.Message("黑暗将在4秒内吞噬Rimworld.                     ");
                }
                else if (delay == 180)
                {
                    Messages.Message("黑暗将在3秒内吞噬Rimworld.                     ");
                }
                else if (delay == 120)
                {
                    Messages.Message("黑暗将在2秒内吞噬Rimworld.                     ");
                }
                else if (delay == 60)
                {
                    Messages.Message("黑暗将在1秒内吞噬Rimworld.                     ");
                }
                else if (delay == 0)
                {
                    Messages.Message("黑色虚空已经降临.                       ");
                }
            }

            string eventText;
            if (takecol == true)
            {
                // Counts down only while a colonist is held. At zero the pawn is destroyed, a
                // history entry names its nickname, and the slot frees for the next pick.
                away--;
                if (away <= 0)
                {
                    eventText = "虚空将                " + taken.Name.nick + "带进黑暗中.             ";
                    Find.History.AddGameEvent(eventText, GameEventType.Disaster, true, string.Empty);
                    taken.Destroy();
                    away = 300;
                    takecol = false;
                }
            }

            // Once delay is 0 it stays 0, so this block runs on every later tick.
            if (delay == 0)
            {
                // The weather switch happens once, and the flag is saved so a reload does not
                // switch again.
                if (hasstarted == false)
                {
                    StartVoid();
                    hasstarted = true;
                }

                if (start > 0)
                {
                    start--;
                }

                List<ThingDef> voidDefs = DefDatabase<ThingDef>.AllDefs.Where(def => def.label == "Void").ToList();
                // First throws if no def is labelled Void, so that def must be loaded.
                ThingDef voidDef = voidDefs.First();
                List<Pawn> voids = Find.ListerPawns.AllPawns.Where(p => p.def == voidDef).ToList();

                if (start == 0)
                {
                    // Spawning and abductions continue while the weather stays Dark; any other
                    // weather ends the event.
                    if (Find.WeatherManager.curWeather.defName == "Dark")
                    {
                        // A new downed colonist is picked only once the last one has been taken.
                        if (!takecol && (from col in Find.ListerPawns.FreeColonists 
                                where col.IsColonist && col.Downed 
                                select col).TryRandomElement(out taken))
                        {
                            if (taken != null)
                            {
                                takecol = true;
                            }
                        }
                        // Set every tick so the sky stays fully dark while the event runs.
                        SkyManager.curSkyGlowPercent = 0f;
                        if (voids.Count() < 100)
                        {
                            spawninterval--;

                            // With an interval of 10, one Void appears every 10 ticks until 100
                            // exist.
                            if (spawninterval <= 0)
                            {
                                Pawn void1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Void"), null);
                                void1.jobs.StartJob(new Job(JobDefOf.Wait));
                                // Each Void is generated with no faction and put into a mauling
                                // mental break, then placed at a random edge entry cell.
                                PsychologyUtility.TryDoMentalBreak(void1, SanityState.Mauling);
                                IntVec3 spawnLoc = RCellFinder.RandomPawnEntryCell();
                                GenSpawn.Spawn(void1, spawnLoc);
                                spawninterval = 10;
                            }
                        }

                    }
                    else
                    {
                        List<Pawn> remainingVoids = Find.ListerPawns.AllPawns.Where(p => p.def == voidDef).ToList();
                        // Clears every Void pawn, logs that the darkness has lifted, then removes
                        // this building, ending the event.
                        foreach (Pawn t in remainingVoids.InRandomOrder())
                        {
                            t.Destroy();
                        }
                        eventText = "黑色虚空移走了,但是你仍然没有安全...                                               \n\n黑色的虚空将再次降临,很快.                                 ";
                        Find.History.AddGameEvent(eventText, GameEventType.Disaster, true, string.Empty);
                        this.Destroy();
                    }

                }
            }
        }
    }
}
