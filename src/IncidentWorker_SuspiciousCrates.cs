/*
 * Drops 3 to 14 crates by pod near a random drop spot and logs a non-urgent event there. It then
 * spawns one SCcounter thing on a random standable, unfogged cell.
 */
using System.Collections.Generic;
using Verse;
using RimWorld;
namespace DalbeVo
{
	
	
	public class IncidentWorker_SuspiciousCrates : IncidentWorker
	{
		
		public override bool TryExecute(IncidentParms parms)
		{
			List<Thing> list = new List<Thing>();
			int num = UnityEngine.Random.Range(3, 15);
			while (num > 0)
			{
				Thing thing = ThingMaker.MakeThing(ThingDef.Named("Crate"), null);
				thing.stackCount = 1;
				list.Add(thing);
				// The loop stops once the list holds num crates, so num 5 gives five crates.
				if (list.Count >= num)
				{
					break;
				}
			}
			IntVec3 place = RCellFinder.RandomDropSpot();
			DropPodUtility.DropThingsNear(place, list, 110, true, false);
			string text = "一些可疑的板条箱出现在殖民地附近.                                                       \n\n你是检查一下还是不去管它们.                                     \n\n这些板条箱里面有什么?                          ";
			Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, place, string.Empty);
			IntVec3 loc = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged());
			Thing counter = ThingMaker.MakeThing(ThingDef.Named("SCcounter"), null);
			GenSpawn.Spawn(counter, loc);
			return true;
		}
		
	}
}
