/*
 * Spawns one FWcounter thing on a random standable, unfogged, non-edge cell. This happens only
 * when the recounted colony wealth exceeds 10000 and the draw returns a faction. That faction must
 * not be hostile to the colony, must not be hidden, and its def must be neither Tribal nor Colony.
 * In every other case it returns false.
 */
using System.Linq;
using Verse;
using RimWorld;

namespace DalbeVo
{
    public class IncidentWorker_FactionWar : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            // Recounts first, so WealthTotal reflects current holdings rather than an older tally.
            Find.StoryWatcher.watcherWealth.ForceRecount();
            
            Faction faction;
                float wealth = Find.StoryWatcher.watcherWealth.WealthTotal;
                if (wealth > 10000f)
                {
                    faction = (from fac in Find.FactionManager.AllFactions
                               where (!fac.IsHostileToward(Faction.OfColony) && fac.def.defName != "Tribal" && !fac.def.hidden && fac.def.defName != "Colony")
                               select fac).RandomElement();
                    if (faction != null)
                    {
                        var loc = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged() && !sq.OnEdge());
                        Thing thing = ThingMaker.MakeThing(ThingDef.Named("FWcounter"));
                        GenSpawn.Spawn(thing, loc);
                        return true;
                    }
                    return false;
                }
                return false;
            
        }
    }
}
