/*
 * A building that stages a rescue. On spawn it picks a humanoid pawn, records its nick and cell,
 * and after 660 ticks sends a pirate mercenary there to hunt it. Every 2000 ticks afterwards, if
 * that pawn is still listed and no hostile humanoid is standing, the colony is given 500 to 2999
 * silver at the pawn's cell. If the pawn is gone, one hostile humanoid is sent into a mental break
 * instead.
 */
using System.Linq;
using Verse;
using Verse.AI;
using RimWorld;
using UnityEngine;

namespace DalbeVo
{
    public class Ticker_WOcounter:Building
    {
		private Pawn pawn;
		private Pawn raider;
		private IntVec3 pawnStart;
		private int time=660;
		private int raiderCount=0;
		private bool raidersPresent=false;
		private bool hasStarted=false;
		private bool hasHelp=false;
		private string traderName;
		
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.LookValue<int>(ref this.time, "Time", 0, false);
            Scribe_Values.LookValue<bool>(ref this.hasStarted, "HasStarted", false, true);
            Scribe_Values.LookValue<bool>(ref this.hasHelp, "HasHelp", false, true);
            Scribe_Values.LookValue<IntVec3>(ref this.pawnStart, "PawnStart", IntVec3.Invalid, false);
            Scribe_Values.LookValue<string>(ref this.traderName, "TraderName", null, false);
        }
		
		public override void SpawnSetup()
        {
			base.SpawnSetup();
			if(this.traderName == null)
			{
				// The pick takes only a humanoid whose rest level equals exactly 10; setting it to
				// 100 keeps the same pawn from matching again.
				if(Find.ListerPawns.AllPawns.Where(pwn => pwn.RaceProps.humanoid && pwn.rest.Rest.CurLevel == 10f).TryRandomElement(out this.pawn))
				{
					this.traderName=this.pawn.Name.nick;
					this.pawnStart=this.pawn.Position;
					this.pawn.rest.Rest.CurLevel=100f;
				}
			}
			else
			{
				// After loading, the pawn is found again by its saved nick.
				if(Find.ListerPawns.AllPawns.Where(pwn => pwn.RaceProps.humanoid && pwn.Name.nick == this.traderName).TryRandomElement(out this.pawn))
				{
				
				}
			}
        }

		public override void Tick()
		{
			base.Tick();
			if (this.time>0)
			{
				time--;
			}

			if(!(time > 0))
			{
				if(!this.hasStarted)
				{
					var faction=Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Pirate"));
					var p=PawnGenerator.GeneratePawn(PawnKindDef.Named("Mercenary"),faction);
						
					GenSpawn.Spawn(p, this.pawnStart);
					p.jobs.StopAll();
					var job = new Job(JobDefOf.Hunt, this.pawn);
					p.jobs.StartJob(job);
					this.time=2000;
					this.hasStarted=true;
					this.hasHelp=true;
				}
				// This also runs in the same tick that spawns the mercenary, so the first check
				// sees it standing and waits another 2000 ticks.
				if(this.hasHelp)
				{
					if(Find.ListerPawns.AllPawns.Where(pwn => pwn.RaceProps.humanoid && pwn.Name.nick == this.traderName).TryRandomElement(out this.pawn))
					{
						this.checkRaiders();
						if(this.raidersPresent==false)
						{
							int silver=UnityEngine.Random.Range(500,3000);
							string textu="外乡人看装扮像个富有的商人,感谢你的帮助.                                                                                                             \n\n外乡人送给你                                "+silver+"银石表达对你的感激之情.              \n\n查看外乡人最后的位置寻找这些银石.                                        ";
							Find.History.AddGameEvent(textu, GameEventType.Misc, true);
							var reward=ThingMaker.MakeThing(ThingDef.Named("Silver"));
							reward.stackCount=silver;
							GenSpawn.Spawn(reward, this.pawn.Position);
							this.pawn.jobs.StopAll();
							this.pawn.MindState.duty = new PawnDuty(DutyType.Build);
							this.Destroy(DestroyMode.Vanish);
						}
						else
						{
							this.time=2000;
						}
					}
					else
					{
						if(Find.ListerPawns.PawnsHostileToColony.Where(pwn => pwn.RaceProps.humanoid).TryRandomElement(out raider))
						{
							raider.jobs.StopAll();
							PsychologyUtility.TryDoMentalBreak(raider, SanityState.JobRunning);
						}
						this.Destroy(DestroyMode.Vanish);
					}
				}
			}
		}
		/// <summary>
		/// Counts hostile humanoids that are not downed; any such pawn sets raidersPresent to true,
		/// and none sets it to false.
		/// </summary>
		public void checkRaiders()
		{
			var raiders = (from p in Find.ListerPawns.PawnsHostileToColony
					where p.HostileTo(Faction.OfColony) && p.def.race.humanoid && !p.Downed
					select p).ToList();
                raiderCount = raiders.Count();
                if (raiderCount > 0)
                {
                    this.raidersPresent = true;
                }
                if (raiderCount == 0)
                {
                    this.raidersPresent = false;
                }

        }
	}
}
