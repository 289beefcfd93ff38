/*
 * Starts the black void event only on wealthy maps, by spawning a BVcounter thing at a random open
 * cell.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace DalbeVo
{
    public class IncidentWorker_BlackVoid : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            // Forces a wealth recount first, so the 35000 threshold is checked against the current
            // value.
            Find.StoryWatcher.watcherWealth.ForceRecount();
            float wealthTotal = Find.StoryWatcher.watcherWealth.WealthTotal;
            if (wealthTotal > 35000f)
            {
                string text = "黑色的虚空敲击着Rimworld... 你准备好黑暗的来临." +
                              "                                                          \n\n去亮光附近,那里会救你一命.                                ";
                Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, string.Empty);
                // The cell must be standable and not fogged.
                IntVec3 c = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable()&& !sq.Fogged());

                Thing counter = ThingMaker.MakeThing(ThingDef.Named("BVcounter"), null);
                GenSpawn.Spawn(counter, c);
                return true;
            }
            // Returning false reports the incident as not executed when wealth is 35000 or less.
            return false;
        }
    }
}
