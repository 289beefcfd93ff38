/*
 * Applies radiation effects while the SolarFlare map condition is active, and returns false
 * otherwise. It damages colonists, colony prisoners and hostile pawns according to age, and counts
 * the older pawns left below 80 health. Only when that count equals the number of listed pawns
 * does a random downed colonist get its injuries healed. It then logs an urgent event and gives
 * every free colonist a radiation thought.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;
namespace DalbeVo
{
	
	
	public class IncidentWorker_SolarFlareSubEventA : IncidentWorker
	{
		
		public override bool TryExecute(IncidentParms parms)
		{
			if (Find.MapConditionManager.ConditionIsActive(MapConditionDef.Named("SolarFlare")))
			{
				List<Pawn> list = (from
				                   col in Find.ListerPawns.FreeColonists
						                   where col.IsColonist
				                   select col).ToList<Pawn>();
				// Damage targets are colonists, colony prisoners and pawns hostile to the colony.
				// The free colonists in list only receive the thought.
				List<Pawn> allPawns = (from
				                       col in Find.ListerPawns.AllPawns
						                       where col.IsColonist || col.IsPrisonerOfColony || GenHostility.HostileTo(col, Faction.OfColony)
				                       select col).ToList<Pawn>();
				int weakened = 0;
				int affected = allPawns.Count<Pawn>();
				foreach (Pawn current in allPawns.InRandomOrder<Pawn>())
				{
					if (current.ageTracker.age > 30)
					{
						// Damage is MaxHealth less 25 to 59: with MaxHealth 100 and a roll of 40,
						// the pawn takes 60. A pawn aged exactly 30 matches neither branch and
						// takes nothing.
						int damAmount = current.healthTracker.MaxHealth - UnityEngine.Random.Range(25, 60);
						current.TakeDamage(new DamageInfo(DamageTypeDefOf.Breakdown, damAmount, null, null, null));
						if (current.healthTracker.Health < 80)
						{
							current.rest.Rest.CurLevel = 10f;
							weakened++;
						}
					}
					else if (current.ageTracker.age < 30)
					{
						int damAmount = current.healthTracker.MaxHealth - UnityEngine.Random.Range(10, 20);
						current.TakeDamage(new DamageInfo(DamageTypeDefOf.Breakdown, damAmount, null, null, null));
					}
				}
				// Every listed pawn must have been weakened. With no pawns listed, 0 equals 0 and
				// the branch still runs.
				if (weakened == affected)
				{
					Pawn pawn;
					if ((from
						col in Find.ListerPawns.FreeColonists
						where col.Downed
						select col).ToList().TryRandomElement(out pawn))
					{
						// MaxHealth less 10 to 99 is passed as the amount of HealGlobalInjury
						// damage.
						int damAmount2 = pawn.healthTracker.MaxHealth - UnityEngine.Random.Range(10, 100);
						pawn.TakeDamage(new DamageInfo(DamageTypeDefOf.HealGlobalInjury, damAmount2, null, null, null));
						string letter = pawn.Name.nick+"通过辐射和帮助其他的殖民者                                                           ";
						Find.History.AddGameEvent(letter, GameEventType.BadNonUrgent, true, pawn, string.Empty);
					}
				}
				string text = "太阳耀斑引发了这片区域大面积的对人类的辐射.                                                                                  \n\n每个人都感觉恶心,年轻人可能好点,但老人必须休息.                                                                                      ";
				Find.History.AddGameEvent(text, GameEventType.BadUrgent, true, string.Empty);
				foreach (Pawn colonist in list.InRandomOrder<Pawn>())
				{
					colonist.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("SolarFlareSubEventACosmicRadiation")));
				}
				return true;
			}
			return false;
		}
		

	}
}
