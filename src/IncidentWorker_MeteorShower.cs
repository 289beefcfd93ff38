/*
 * Always fires and always returns true. It logs a negative event, then on each strike puts a
 * radius-5 flame blast on a random standable cell and spawns a forbidden Metal stack of 35 to 224
 * there. Finally every free colonist gains the MeteorShower thought. Strike cells may be fogged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using RimWorld;

namespace DalbeVo
{
    class IncidentWorker_MeteorShower : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            List<Pawn> targets = (from col in Find.ListerPawns.FreeColonists
                where col.IsColonist
                select col).ToList();

            string text = "警告!陨石撞击!                    " + "\n\n检查撞击点,可能散落些有用的金属."
                               + "                                              ";
            Find.History.AddGameEvent(text, GameEventType.Negative, true);

            int randRange = Random.Range(3, 8);
            // Random.Range(3, 8) yields 3 to 7, and the loop bound is inclusive, so 4 to 8 strikes
            // happen. For example, randRange 3 runs i from 0 through 3.
            for (int i = 0; i <= randRange; i++)
            {
                IntVec3 loc = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable());
                GenExplosion.DoExplosion(loc, 5f, DamageTypeDefOf.Flame, null);

                Thing chunk = ThingMaker.MakeThing(ThingDef.Named("ChunkRock"));

                Thing droppedMetal = ThingMaker.MakeThing(ThingDef.Named("Metal"));
                droppedMetal.stackCount = Random.Range(35, 225);
                droppedMetal.SetForbidden(true);
                GenSpawn.Spawn(droppedMetal, loc);
            }

            foreach (var col in targets.InRandomOrder())
            {
                col.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("MeteorShower")));
            }

            return true;
        }
    }
}
