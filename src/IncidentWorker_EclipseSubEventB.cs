/*
 * Runs an impact event only while the map condition named Eclipse is active. It picks a random
 * standable, unfogged cell, throws sparks and plays thunder there, then sets off a bomb blast and
 * a flame blast of radius 25 on that cell. It then logs a mentioned history event pointing at the
 * cell, spawns a forbidden Metal stack on it and gives every free colonist the
 * EclipseSubEventBMeteor thought. Without an eclipse it returns false and changes nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using RimWorld;

namespace DalbeVo
{
    public class IncidentWorker_EclipseSubEventB : IncidentWorker
    {
        /// <summary>
        /// Starts invalid and is overwritten on every eclipse run, so it holds the cell of the
        /// latest strike.
        /// </summary>
        private IntVec3 strikeLoc = IntVec3.Invalid;

        public override bool TryExecute(IncidentParms parms)
        {
            if (Find.MapConditionManager.ConditionIsActive(MapConditionDef.Named("Eclipse")))
            {
                List<Pawn> targets = (from col in Find.ListerPawns.FreeColonists
                    where col.IsColonist
                    select col).ToList();
                var loc = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged());
                // The sparks are thrown where this strike lands.
                this.strikeLoc = loc;
                Vector3 drawPos = strikeLoc.ToVector3Shifted();
                // Fifteen separate throws at the cell centre make one visible burst of sparks.
                for (int index = 0; index < 15; index++)
                {
                    MoteMaker.TryThrowMicroSparks(drawPos);
                }

                Verse.Sound.SoundStarter.PlayOneShotOnCamera(SoundDef.Named("Thunder_OffMap"));
                GenExplosion.DoExplosion(loc, 25f, DamageTypeDefOf.Bomb, null);
                GenExplosion.DoExplosion(loc, 25f, DamageTypeDefOf.Flame, null);

                string text = "日食不是月球引起的,而是一颗非常大的流星经过引起的.                                            " +
                              "\n注意其分离的部分和碎片的坠落!                                              " +
                              "\n\n它可能掉落珍贵的金属!                          ";
                Find.History.AddGameEvent(text, GameEventType.Mentioned, true, loc);

                Thing item = ThingMaker.MakeThing(ThingDef.Named("Metal"));
                // Unity's integer Random.Range excludes its upper bound, so the stack holds 225 to
                // 674 Metal.
                item.stackCount = Random.Range(225, 675);
                // Forbidden, so colonists leave it alone until the player allows it.
                item.SetForbidden(true);
                GenSpawn.Spawn(item, loc);
                foreach (var col in targets.InRandomOrder())
                {
                    col.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("EclipseSubEventBMeteor")));
                }
                return true;
            }
            return false;
        }
    }
}
