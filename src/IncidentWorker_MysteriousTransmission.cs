/*
 * Always spawns one MTcounter thing on a random standable, unfogged cell and reports success.
 */
using Verse;
using RimWorld;

namespace DalbeVo
{
    public class IncidentWorker_MysteriousTransmission : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            var loc = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged());
            Thing thing = ThingMaker.MakeThing(ThingDef.Named("MTcounter"));
            GenSpawn.Spawn(thing, loc);
            return true;
        }
    }
}
