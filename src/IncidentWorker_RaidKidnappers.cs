/*
 * Spawns a Kidnapcounter thing on a random standable, unfogged cell and always returns true; the
 * incident does nothing more itself.
 */
using Verse;
using RimWorld;


namespace DalbeVo
{
    public class IncidentWorker_RaidKidnappers : IncidentWorker
    {

        public override bool TryExecute(IncidentParms parms)
        {
            IntVec3 loc = GenCellFinder.RandomCellWith(sq => sq.Standable() && !sq.Fogged());
            Thing counter = ThingMaker.MakeThing(ThingDef.Named("Kidnapcounter"));
            GenSpawn.Spawn(counter, loc);
            return true;
        }
    }


}
