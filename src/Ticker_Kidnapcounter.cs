/*
 * Stages a kidnapping. On spawn it fires an edge-drop enemy raid of 50 to 479 points from a random
 * hostile, non-hidden, non-Tribal faction and picks a random colonist as the target. After 1000
 * ticks it downs that colonist, gives every standing hostile pawn an assault duty, posts a message
 * naming the colonist and destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
namespace DalbeVo
{
	    public class Ticker_Kidnapcounter : Building
	{
	        private int time = 1000;
		private Pawn pawn;
		private IncidentParms parms = new IncidentParms();
		private bool doonce = true;

		public override void SpawnSetup()
		{
			
			base.SpawnSetup();
			parms.points = UnityEngine.Random.Range (50,480);
			parms.faction = Find.FactionManager.AllFactions.Where(fac=>fac.IsHostileToward(Faction.OfColony)&&fac.def.defName!="Tribal"&&!fac.def.hidden).RandomElement();
			parms.raidStyle = RaidStyle.EdgeWalkIn;
						parms.raidArrivalMode = PawnsArriveMode.EdgeDrop;
			IncidentDef.Named("RaidEnemy").Worker.TryExecute(parms);

			Find.ListerPawns.ColonistsAndPrisoners.Where(pwn=>pwn.IsColonist).TryRandomElement(out pawn);
		}

		public override void Tick()
		{
			base.Tick();
			time--;
			// Testing for exactly zero runs this block on a single tick only, and doonce also
			// blocks any repeat.
			if (time == 0&&doonce==true)
			{
				pawn.healthTracker.ForceDowned();
				List<Pawn> raiders =  Find.ListerPawns.PawnsHostileToColony.Where(p=>p.Faction.IsHostileToward(Faction.OfColony)).ToList();
				foreach(Pawn pwn in raiders.InRandomOrder()){
								if(!pwn.healthTracker.Downed)
							{
									pwn.jobs.StopAll();
									pwn.MindState.duty = new PawnDuty(DutyType.SlaveAssault);
							}
			}
														string ev;
								if(pawn.gender == Gender.Male){
									ev = "袭击者绑架了                    " + pawn.Name.nick + "立刻去救援!                ";
				Find.History.AddGameEvent(ev, GameEventType.Conflict, true,pawn);
				} else {
					ev = "袭击者绑架了                    " + pawn.Name.nick + "立刻去救援!                ";
				Find.History.AddGameEvent(ev, GameEventType.Conflict, true,pawn);
				}
				doonce=false;
				this.Destroy();
			}
		}
        
    }
}
