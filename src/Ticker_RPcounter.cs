/*
 * Ends a colonist's dazed wandering. On spawn it picks a random free colonist in the DazedWander
 * state, and after 4001 ticks it returns that colonist to Normal sanity, posts a good message and
 * destroys itself.
 */
using System;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
namespace DalbeVo
{
	public class Ticker_RPcounter : Building
	{

		private int interval = 4000;
		private Pawn pawn;



		public override void SpawnSetup()
		{
			base.SpawnSetup();

			Find.ListerPawns.FreeColonists.Where(col=>col.IsColonist&&col.MindState.Sanity.Equals(SanityState.DazedWander)).TryRandomElement(out pawn);
		}

		public override void Tick()
		{
				
			base.Tick();
			interval--;

			if ( interval < 0)
			{
 				string ev = pawn.Name.nick + "混乱结束了.                         ";
				Find.History.AddGameEvent(ev, GameEventType.Good, true,pawn);        
				PsychologyUtility.TryDoMentalBreak(pawn, SanityState.Normal);          
				this.Destroy();
			}
		}
	}
}
