/*
 * Runs a raid by the Terminators faction when colony wealth exceeds 25000. It drives the raid
 * itself in a fixed order: recount wealth, set 1000 points, find the faction, and set style,
 * arrival and spawn center. It then generates the pawns, drops them in pods, logs the event and
 * gives them an assault brain. It returns false when wealth is too low or the faction is missing.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
namespace DalbeVo
{
	

	public class IncidentWorker_Terminator : IncidentWorker_Raid
	{
		
		protected override void ResolveRaidStyle(IncidentParms parms)
		{
			parms.raidStyle = RaidStyle.ShortPrepare;
		}
		
		protected override string GetGameEventText(IncidentParms parms)
		{
			return "来自未来的终结者将要摧毁你的殖民地.                                           ";
		}

		protected override SquadAI.StateGraph GetSquadBrainStateGraph(ref IncidentParms parms)
		{
			return SquadAI.GraphMaker.AssaultColonyGraph(parms.faction);
		}
		
		protected override bool TryResolveRaidFaction(IncidentParms parms)
		{
			// The faction must be unique; a world without it, such as a game saved before the mod
			// was added, gets no raid.
			parms.faction = (from fac 
			                 in Find.FactionManager.AllFactions 
			                 where fac.def.defName == "Terminators" 
			                 select fac).SingleOrDefault<Faction>();
			return parms.faction != null;
		}
		
		protected override void ResolveRaidPoints(IncidentParms parms)
		{
			parms.points = 1000f;
		}
		
		public override bool TryExecute(IncidentParms parms)
		{
			// Recounting first makes the threshold compare current wealth, not a stale total.
			Find.StoryWatcher.watcherWealth.ForceRecount();
			if ((Find.StoryWatcher.watcherWealth.WealthTotal > 25000f))
			{
				this.ResolveRaidPoints(parms);
				if (!this.TryResolveRaidFaction(parms))
				{
					return false;
				}
				parms.raidStyle = RaidStyle.ShortPrepare;
				parms.raidArrivalMode = PawnsArriveMode.CenterDrop;
				// The spawn center is a random pawn entry cell, overridden below.
				this.ResolveRaidSpawnCenter(parms);
				TargetPack targetPack = TargetPack.Invalid;
				List<Pawn> list = PawnGroupMaker.GenerateArrivingPawns(parms, parms.faction, true).ToList<Pawn>();
				// Arrival mode was set to CenterDrop just above, so the pod branch runs. The other
				// branch would spawn each pawn within 8 cells of the center.
				if (parms.raidArrivalMode == PawnsArriveMode.CenterDrop)
				{
					DropPodUtility.DropThingsNear(parms.spawnCenter, list.Cast<Thing>(), 180, true, false);
					// The event then points at the drop cell.
					targetPack = parms.spawnCenter;
				}
				else
				{
					foreach (Pawn current in list)
					{
						IntVec3 loc = GenCellFinder.RandomStandableClosewalkCellNear(parms.spawnCenter, 8);
						GenSpawn.Spawn(current, loc);
						targetPack = current;
					}
				}
				string gameEventText = this.GetGameEventText(parms);
				Find.History.AddGameEvent(gameEventText, this.GetGameEventType(), true, targetPack, string.Empty);
				SquadAI.StateGraph stateGraph = this.GetSquadBrainStateGraph(ref parms);
				// The brain is made after the pawns are placed and takes the same generated list.
				SquadAI.BrainMaker.MakeNewBrain(parms.faction, stateGraph, list);
				return true;
			}
			else
			{
				return false;
			}
		}
		
		protected override void ResolveRaidSpawnCenter(IncidentParms parms)
		{
			parms.spawnCenter = RCellFinder.RandomPawnEntryCell();
		}
		
		protected override GameEventType GetGameEventType()
		{
			return GameEventType.BadUrgent;
		}
		
	}
}
