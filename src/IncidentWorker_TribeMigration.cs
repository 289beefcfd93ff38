/*
 * Brings a group of tribal travelers across the map. It resolves the neutral-group parameters and
 * finds a destination from the spawn centre. It then sets a random point budget and a random
 * faction whose def name is Tribe before spawning. A letter is posted, and the group gets a
 * travel-and-exit plan toward the destination.
 */
using System;
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;
using RimWorld.SquadAI;

namespace DalbeVo
{
    public class IncidentWorker_TribeMigration : IncidentWorker_NeutralGroup
    {
        public override bool TryExecute(IncidentParms parms)
        {
            IntVec3 dest = default(IntVec3);
            if (!base.TryResolveParms(parms))
            {
                return false;
            }
            if (!RCellFinder.TryFindTravelDestFrom(parms.spawnCenter, ref dest))
            {
                Log.Warning("Failed to do traveler incident from " + parms.spawnCenter + ": couldn't find anywhere for the traveler to go.");
                return false;
            }
            // An integer range of 1000 to 2999, replacing the points set by the base resolution;
            // it is stored as a float.
            parms.points = UnityEngine.Random.Range(1000, 3000);
            // Picks from all factions whose def is Tribe. This replaces the faction chosen by the
            // base resolution, so the spawned pawns belong to it.
            parms.faction = (from fac in Find.FactionManager.AllFactions where fac.def.defName == "Tribe" select fac).RandomElement<Faction>();
            var list = base.SpawnPawns(parms);
            string text;
            if (list.Count == 1)
            {
                // A lone traveler gets the translated text, filled with its lowercased adulthood
                // title (childhood title when it is too young for one), faction name and name.
                text = "SingleTravelerPassing".Translate((list[0].story.adulthood ?? list[0].story.childhood).title.ToLower(), parms.faction.name, list[0].Name);
                text = GenText.TextAdjustedFor(list[0], text);
            }
            else
            {
                text = "一群部落到达殖民地区域." +
                                            "                                                            \n\n" +
                                            "他们的命运有你决定." +
                                            "                                                                 ";
            }
            Find.History.AddGameEvent(text, GameEventType.Misc, true, list[0], string.Empty);
            StateGraph graph = GraphMaker.TravelAndExitGraph(dest);
            BrainMaker.MakeNewBrain(parms.faction, graph, list);
            return true;
        }
    }
}
