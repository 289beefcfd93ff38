/*
 * Runs a timed battle near the colony as a building that counts down on every tick. After an
 * opening 60-tick wait it posts a conflict message. It then fires `rounds` pairs of raids, one
 * hostile and one friendly, with 2000 to 5999 ticks between pairs. Once the last pair's timer has
 * run out it checks for standing hostile humanoids, waiting 6000 ticks between checks while any
 * remain. When none are left it ends the event with a 40% chance of a final large enemy raid, or
 * otherwise an assault by every friendly pawn, and destroys itself either way.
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
    public class Ticker_FWcounter : Building
	{
		private int raiderCount=0;
		private bool raidersPresent=false;
		/// <summary>
		/// Ticks left before the next step; the same counter serves as the opening delay, the gap
		/// between rounds and the wait between raider checks.
		/// </summary>
		private int time=60;
		private Faction pirates;
		private Faction allies; 
		/// <summary>
		/// Integer Random.Range excludes its upper bound, so each instance gets 2, 3 or 4 rounds;
		/// loading a save replaces this value through ExposeData.
		/// </summary>
		private int rounds = UnityEngine.Random.Range(2,5);
		private int sequence = 0;
		/// <summary>
		/// Becomes true once the opening message has been posted; rounds only start after that.
		/// </summary>
		private bool doOnce=false;
		private bool hasStarted = false;

		//saves info when game is closed.
		
		   
		public override void ExposeData()
		{
			base.ExposeData();
			Scribe_Values.LookValue<int>(ref this.time, "Time", 0, false);
			Scribe_Values.LookValue<int>(ref this.sequence, "Sequence", 0, false);
			Scribe_Values.LookValue<int>(ref this.rounds, "Rounds", 0, false);
			Scribe_Values.LookValue<bool>(ref doOnce, "Doonce",false,true);
			Scribe_Values.LookValue<bool>(ref hasStarted, "HasStarted",false,true);
		}
		  


		public override void SpawnSetup()
		{
			base.SpawnSetup();
			if(!hasStarted){
				// Picks one matching faction at random, using the same def-name filters as the
				// reinforcement methods below.
				pirates =  Find.FactionManager.AllFactions.Where(fac => fac.IsHostileToward(Faction.OfColony)&&fac.def.defName=="Pirate").RandomElement();
				allies =  Find.FactionManager.AllFactions.Where(fac=>!fac.IsHostileToward(Faction.OfColony)&&fac.def.defName!="Tribal"&&!fac.def.hidden&& fac.def.defName!="Colony" ).RandomElement();
			}
		}
		
		public override void Tick()
		{
			base.Tick();
			if(time>0){
				time--;
			}
			
		

			if(time<=0){
				// This block is tested before the opening message sets doOnce, so the tick that
				// posts the message does not also start a round; the first round waits for the
				// next expiry.
				if(sequence<rounds && doOnce){
					pirateReinforcements();
					allyReinforcements();
					// The next round or check comes 2000 to 5999 ticks later.
					time = UnityEngine.Random.Range(2000,6000);
					sequence++;
				}
				if(!doOnce){
					string ev ="Rimworld的海盗挑起了对外乡人的战争! 海盗为了战争筹备物资正试图攻击你的殖民地!                                                                                                                 " + "\n\n还好你和外乡人是盟友,他们不会让海盗得逞的!                                                                             " + "\n\n这个地方变成了战场!                            " + "\n准备好防御!                ";
					Find.History.AddGameEvent(ev, GameEventType.Conflict);
					time = UnityEngine.Random.Range(2000,6000);
					doOnce=true;
				}
				// Checked once time runs out after the last round, so its drop pods have landed.
				if(sequence == rounds && time<=0){
					checkRaiders();
					if(raidersPresent == false){
						int chance=UnityEngine.Random.Range(0,100);
							// chance runs from 0 to 99, so values 60 to 99 give this final raid a
							// 40% chance, and the remaining 60% end the event with the friendly
							// assault.
							if(chance>59){
								string ev ="外乡人已经派遣了大部分的军队过来,再也抽调不出人手了,看来海盗们会极尽全力攻击殖民地.                                                                                                          ";
								Find.History.AddGameEvent(ev, GameEventType.Conflict);
								IncidentParms parms = new IncidentParms();
								// 1000 to 1999 points, about double the 500 to 999 of a single
								// round's raid.
								parms.points = UnityEngine.Random.Range (1000, 2000);
									parms.faction = Find.FactionManager.AllFactions.Where (fac => fac.IsHostileToward (Faction.OfColony) && fac.def.defName == "Pirate").RandomElement ();
								parms.raidStyle = RaidStyle.EdgeWalkIn;
								parms.raidArrivalMode = PawnsArriveMode.CenterDrop;
								IncidentDef.Named ("RaidEnemy").Worker.TryExecute (parms);
								this.Destroy();

							}
							else if(chance<60){
							string er = "袭击者终于放弃,停止了对殖民地的战争,感谢外乡人的努力,阻止了袭击者的入侵.                                                                                                            ";
							Find.History.AddGameEvent(er, GameEventType.Good);
							// Every pawn of a faction not hostile to the colony, colonists
							// included, is given an assault duty.
							List<Pawn> friendlies =  Find.ListerPawns.AllPawns.Where(col=>col.Faction != null && !col.Faction.IsHostileToward(Faction.OfColony)).ToList();
								foreach(Pawn pwn in friendlies.InRandomOrder()){
										pwn.jobs.StopAll();
										pwn.MindState.duty = new PawnDuty(DutyType.SlaveAssault);
								}
								this.Destroy();
							}
					}
					// sequence stays equal to rounds, so the raider check repeats after these 6000
					// ticks.
					if(raidersPresent == true){
						time=6000;
					}
				}
			}

		}

			
		public void checkRaiders(){
			// Counts pawns hostile to the colony that are humanoid and not downed, so downed
			// raiders do not keep the event open.
			List<Pawn> raiders = Find.ListerPawns.PawnsHostileToColony.Where(p=> p.HostileTo(Faction.OfColony)&&p.def.race.humanoid&&!p.Downed).ToList();
			raiderCount=raiders.Count();
			// The count is never negative, so exactly one of these branches runs and
			// raidersPresent always matches the latest check.
			if(raiderCount>0){
				raidersPresent = true;
			}
			if(raiderCount==0){
				raidersPresent = false;
			}
		}
		public void pirateReinforcements(){
			IncidentParms parms = new IncidentParms();
			parms.points = UnityEngine.Random.Range(500,1000);
			parms.faction =  Find.FactionManager.AllFactions.Where(fac => fac.IsHostileToward(Faction.OfColony)&&fac.def.defName=="Pirate").RandomElement();
			// No raid style is set here, unlike the friendly raid below.
			parms.raidArrivalMode = PawnsArriveMode.CenterDrop;
			IncidentDef.Named("RaidEnemy").Worker.TryExecute(parms);
		}
		public void allyReinforcements(){
			IncidentParms parms = new IncidentParms();
			parms.points = UnityEngine.Random.Range(500,1000);
			// Ally faction: not hostile to the colony, not hidden, and not of the Tribal or Colony
			// defs.
			parms.faction =  Find.FactionManager.AllFactions.Where(fac=>!fac.IsHostileToward(Faction.OfColony)&&fac.def.defName!="Tribal"&&!fac.def.hidden&& fac.def.defName!="Colony" ).RandomElement();
			parms.raidStyle = RaidStyle.EdgeWalkIn;
			parms.raidArrivalMode = PawnsArriveMode.CenterDrop;
			// Goes through the RaidFriendly incident rather than RaidEnemy, so these pawns arrive
			// on the colony's side.
			IncidentDef.Named("RaidFriendly").Worker.TryExecute(parms);
	}
}
}
