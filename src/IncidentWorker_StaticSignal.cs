/*
 * Posts a static-signal message and spawns an SScounter thing at a random standable, unfogged
 * cell, always reporting success.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace DalbeVo
{
    public class IncidentWorker_StaticSignal : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            string text = "强烈的静电信号引起在殖民地附近大规模的大气扰动!!                                                                         ";
            Find.History.AddGameEvent(text, GameEventType.Good, true, string.Empty);
            Thing counter = ThingMaker.MakeThing(ThingDef.Named("SScounter"), null);
            IntVec3 c = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged());
            GenSpawn.Spawn(counter, c);
            return true;
        }
    }
}
