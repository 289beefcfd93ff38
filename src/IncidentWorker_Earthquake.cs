/*
 * Posts an earthquake warning and spawns an EQcounter thing at a random standable, unfogged cell,
 * always reporting success.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace DalbeVo
{
    internal class IncidentWorker_Earthquake : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            string text = "警告!地震!当心掉落的碎片!                                    ";
            Find.History.AddGameEvent(text, GameEventType.Good, true, string.Empty);
            IntVec3 c = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged());

            Thing earthquake = ThingMaker.MakeThing(ThingDef.Named("EQcounter"), null);
            GenSpawn.Spawn(earthquake, c);
            return true;
        }
    }
}
