/*
 * Gives a random free colonist aged 40 or more a stroke: damage, forced downing, an urgent event,
 * and a thought for every free colonist, the stricken one included. A younger pick returns false
 * with no effect, and a colony with no colonists returns true with no effect.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;
namespace DalbeVo
{
	
	
	public class IncidentWorker_Stroke : IncidentWorker
	{

		public override bool TryExecute(IncidentParms parms)
		{
			List<Pawn> list = (from
			                   col in Find.ListerPawns.FreeColonists
					                   where col.IsColonist
			                   select col).ToList<Pawn>();
			Pawn pawn;
			if ((from
			     col in Find.ListerPawns.FreeColonists
					     where col.IsColonist
			     select col).ToList<Pawn>().TryRandomElement(out pawn))
			{
				if (pawn.ageTracker.age < 40)
				{
					return false;
				}
				// MaxHealth less 50 to 89: at MaxHealth 100 and a roll of 70, the colonist takes
				// 30 damage.
				int damAmount = pawn.healthTracker.MaxHealth - UnityEngine.Random.Range(50, 90);
				pawn.TakeDamage(new DamageInfo(DamageTypeDefOf.Starvation, damAmount, null, null, null));
				pawn.healthTracker.ForceDowned();
				string text = pawn.Name.nick+"中风了,需要小心照顾.                                 ";
				Find.History.AddGameEvent(text, GameEventType.BadUrgent, true, pawn, string.Empty);
				foreach (Pawn current in list.InRandomOrder<Pawn>())
				{
					current.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("ColonistStroke")));
				}
				return true;
			}
			return true;
		}
		
	}
}
