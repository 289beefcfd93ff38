/*
 * Runs a crashed-ship event. On the first tick it reuses existing victims when more than two
 * qualify; otherwise it drop-pods three downed, tantrum-stricken Spacer refugees near the building
 * and posts a distress message. After 8000 to 15999 ticks it almost always turns a random Spacer
 * human into a hostile abomination and leaves blood around the spot; in the remaining case it
 * posts a good message and ends. The abomination then has 4000 to 9999 ticks before it explodes,
 * and killing it sooner simply ends the event.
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
	    public class Ticker_MTcounter : Building
	{
	        
		private int mutationDelay = UnityEngine.Random.Range(8000, 16000);
		private int lifeTime = UnityEngine.Random.Range(4000, 10000);
		private Pawn face;
		private Pawn Mutator;
		private Pawn abom;
		private IntVec3 place;
		/// <summary>
		/// Set again in SpawnSetup so that victim setup runs on the first tick after spawning.
		/// </summary>
		private bool justspawned = true;
		private bool doonce = false;
		private bool spawn = false;


		public override void SpawnSetup()
		{
			
			base.SpawnSetup();
			justspawned = true;
		}
		public override void Tick()
		{
			base.Tick();
			 ThingDef bloodType;

			if(justspawned){
										// && binds tighter than ||, so this counts every downed
										// pawn on the map plus Spacer prisoners of the colony.
										List<Pawn> onship = Find.ListerPawns.AllPawns.Where(g => g.Downed || g.IsPrisonerOfColony && g.Faction.def.defName == "Spacer").ToList<Pawn>();
				int count = onship.Count();
				// More than two means at least three candidates, the same number of pawns the drop
				// branch would create.
				if(count>2){
										face = onship.RandomElement();
					justspawned=false;
				} else {
										// Two extra refugees; the third, face, is made after the
										// loop and kept for the bed check below.
										for(int i = 0; i<2; i++){
					Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Spacer"));
					Pawn pawn = PawnGenerator.GeneratePawn(PawnKindDef.Named("SpaceRefugee"), faction);
					IntVec3 loc = GenCellFinder.RandomStandableClosewalkCellNear(Position, 5);
					pawn.healthTracker.ForceDowned();
					pawn.jobs.StartJob(new Job(JobDefOf.Wait));
					PsychologyUtility.TryDoMentalBreak(pawn, SanityState.TantrumAnger);
					const int DROP_ESTIMATED_TICKS = 880;
					DropPodUtility.MakeDropPodAt(loc, new DropPodInfo
					{
						SingleContainedThing = pawn,
						openDelay = DROP_ESTIMATED_TICKS,
						leaveSlag = true
					});
					}
					Faction faction1 = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Spacer"));
					face = PawnGenerator.GeneratePawn(PawnKindDef.Named("SpaceRefugee"), faction1);
					IntVec3 loc1 = GenCellFinder.RandomStandableClosewalkCellNear(Position, 5);
					face.healthTracker.ForceDowned();
					face.jobs.StartJob(new Job(JobDefOf.Wait));
					PsychologyUtility.TryDoMentalBreak(face, SanityState.TantrumAnger);
					const int DROP_ESTIMATED_TICKS1 = 880;
					DropPodUtility.MakeDropPodAt(loc1, new DropPodInfo
					{
						SingleContainedThing = face,
						openDelay = DROP_ESTIMATED_TICKS1,
						leaveSlag = true
					});
										justspawned=false;
					string ev = "-------------有信号传入-------------                " + "\nzzzbxzzx 求救!.... zxxcxbx 我们被未知生物攻击!... zxcbcxzzz                                     " + "\n\n请.. cvxzzxc 帮帮我们.xz..xz..       " + "\n飞船开始坠落.zxc.zx.x. 我们开始迫降Rimworld.zx.c....." + "                               \n\n---------------信号传入结束---------------              " + "\n\n迫降舱落了!            ";
				Find.History.AddGameEvent(ev, GameEventType.Combat, true,this.Position);
				}
			}

			mutationDelay--;
			
			
			// Posts the follow-up message the first time face lies in a bed, and doonce stops it
			// from repeating.
			if(face.InBed() && !doonce){
									string ev = "迫降舱里的人们看起来极度恐慌,他们一定经历了可怕的事情.                                                                                                        ";
				Find.History.AddGameEvent(ev, GameEventType.Combat, true,face.Position);
				doonce=true;
			}
			if(mutationDelay==0){
				// roll runs from 50 to 99, so only a roll of exactly 50 fails the test below,
				// giving a mutation a 49-in-50 chance.
				int roll = UnityEngine.Random.Range(50,100);
				if(roll>50){
										Pawn newHuman;
                                // When no Spacer human is left, nothing spawns and the building
                                // destroys itself.
                                if (Find.ListerPawns.AllPawns.Where(pwn => pwn.def.defName == "Human" && pwn.Faction.def.defName == "Spacer").TryRandomElement<Pawn>(out newHuman)) 
					{
										Mutator = newHuman;
										string ev = Mutator.Name.nick + "变成巨大的憎恶! 那个神秘的传送装置送了一个突变的生命体给我们!                                                                       " + "\n\n在它屠杀所以的殖民者之前先消灭它!                                    ";
					Find.History.AddGameEvent(ev, GameEventType.Conflict, true,Mutator.Position);
										place = Mutator.Position;
					// Scatters 90 blood filth on standable cells within 4 of the victim's cell,
					// which place keeps after the pawn is removed.
					for(int i = 0; i<90; i++){

																		IntVec3 bloodLoc = GenCellFinder.RandomStandableClosewalkCellNear(place, 4);
						 bloodType = DefDatabase<ThingDef>.GetNamed("FilthBlood");
										FilthMaker.MakeFilth(bloodLoc, bloodType, Mutator.Name.nick);

					}
					Mutator.Destroy(DestroyMode.Vanish);
										// The abomination belongs to a random hostile faction
										// whose def is named Abomination, and it spawns on the
										// removed victim's cell.
										Faction faction = Find.FactionManager.AllFactions.Where(fac => fac.IsHostileToward(Faction.OfColony) && fac.def.defName == "Abomination").RandomElement();
                    abom = PawnGenerator.GeneratePawn(PawnKindDef.Named("Abomination"), faction);
                    GenSpawn.Spawn(abom, place);
                    PsychologyUtility.TryDoMentalBreak(abom, SanityState.TantrumAnger);
										spawn=true;
					}
					else
					{
						this.Destroy();
					}

				} else {
					string ev = "看来三体的噩梦结束了,攻击他们的飞船将他们与飞船一起毁灭了.                                                                                                              " + "\n\n只希望他们忘记了曾经的恐怖经历并继续生活下去.                                                                   ";
					Find.History.AddGameEvent(ev, GameEventType.Good);
					this.Destroy();

				}

			}

	// spawn is set only after the abomination has spawned, so abom is assigned whenever this block
	// runs.
	if(spawn){
		lifeTime--;

	// An abomination killed before its time ends the event without the blast.
	if(abom.Destroyed){
		this.Destroy();
	}
	else if(lifeTime<=0){

		// Reads the abomination's current cell so the blast and blood follow wherever it has
		// moved.
		place = abom.Position;
		abom.health=9999;
		// Bomb explosion of radius 5 at that cell, followed by 250 blood filth within 7 cells.
		GenExplosion.DoExplosion(place, 5f, DamageTypeDefOf.Bomb, null, null, null);
				
				
						for(int i = 0; i<250; i++){

																		IntVec3 bloodLoc = GenCellFinder.RandomStandableClosewalkCellNear(place, 7);
						 bloodType = DefDatabase<ThingDef>.GetNamed("FilthBlood");
										FilthMaker.MakeFilth(bloodLoc, bloodType, 1);

					}

		string er = "突变的憎恶炸成碎片.                                          ";
					Find.History.AddGameEvent(er, GameEventType.Combat, true,place);
		// The abomination is removed with Vanish after the blast, and then the building ends the
		// event.
		abom.Destroy(DestroyMode.Vanish);
		this.Destroy();


	}
			}
		}
	}
}
