/*
 * Spawns a neutral group from a random Outlander faction and posts a letter about a hunted
 * outlander. It then sends the group to a spot near the colony and places a WOcounter thing on a
 * random standable, unfogged cell.
 */
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;
using RimWorld.SquadAI;

namespace DalbeVo
{
    public class IncidentWorker_WantedOutlander : IncidentWorker_NeutralGroup
    {
        /// <summary>
        /// Set only when exactly one pawn spawns; it keeps that pawn after the call returns.
        /// </summary>
        private Pawn p = null;

        public override bool TryExecute(IncidentParms parms)
        {
            if (!base.TryResolveParms(parms))
            {
                return false;
            }

            // Points are fixed at 1, whatever value was resolved; the letter text below is set
            // only when exactly one pawn spawns.
            parms.points = 1f;
            parms.faction = (from fac in Find.FactionManager.AllFactions where fac.def.defName == "Outlander" select fac).RandomElement<Faction>();

            var list = SpawnPawns(parms);

            string letterText = null;

            if (list.Count == 1)
            {
                p = list.RandomListElement();
                Log.Warning(p.Name.nick ?? "");
                p.rest.Rest.CurLevel = 10f;

                letterText =    "一个外地人来的殖民地附近." +
                                "                                               \n\n" +
                                "外乡人正被雇佣兵追捕." +
                                "                                                  ";
            }
            
            Find.History.AddGameEvent(letterText, GameEventType.Raid, true, list[0], string.Empty);

            // The visit spot is chosen near the first pawn's position, and one graph drives the
            // whole group.
            IntVec3 chillSpot = RCellFinder.RandomChillNearColonySpot(list[0].Position);
            StateGraph graph = GraphMaker.VisitColonyGraph(parms.faction, chillSpot);
            BrainMaker.MakeNewBrain(parms.faction, graph, list);

            IntVec3 intVec = GenCellFinder.RandomCellWith((IntVec3 sq) =>
                 sq.Standable() && !sq.Fogged());

            Thing thing = ThingMaker.MakeThing(ThingDef.Named("WOcounter"), null);
            GenSpawn.Spawn(thing, intVec);

            return true;
        }
    }
}
