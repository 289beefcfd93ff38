/*
 * A building that watches crates. After 500 ticks it records how many things use the first def
 * labelled "Crate", then waits 6000 to 11999 ticks. If the count is unchanged, a roll opens every
 * crate at once: into valuable items, wild animals or a pirate raid. The building vanishes after
 * that.
 */
using System.Linq;
using Verse;
using RimWorld;
using UnityEngine;

namespace DalbeVo
{
    public class Ticker_SCcounter:Building
    {
		
		private int time=500;
		private int crateNum;
		private bool start=false;
		private IntVec3 pos;
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.LookValue<int>(ref this.time, "Time", 0, false);
            Scribe_Values.LookValue<int>(ref this.crateNum, "CrateNum", 0, false);
            Scribe_Values.LookValue<bool>(ref this.start, "Start", false, false);
        }

		public override void SpawnSetup()
        {
			base.SpawnSetup();
        }

		public override void Tick()
		{
			base.Tick();

			if (this.time>0)
			{
				time--;
			}

			if(this.time == 0)
			{
				// First throws when no def has the label "Crate".
				var crates = (from p in DefDatabase<ThingDef>.AllDefs
				where p.label == "Crate"
				select p).ToList();
				var crate=crates.First();
				
				var things = (from p in Find.ListerThings.AllThings
				where p.def == crate
				select p).ToList();
				
				if(this.start == true)
				{
					// A changed count only delays the check by 2000 to 3999 ticks; crateNum keeps
					// the first recorded count.
					if(things.Count != this.crateNum)
					{
						this.time = UnityEngine.Random.Range(2000,4000);
					}
					if(things.Count == this.crateNum)
					{
						// The roll is 0 to 3. A 0 leaves time at 0, so the roll repeats next tick
						// until one of the three outcomes happens.
						int num=UnityEngine.Random.Range(0,4);
						if(num == 1)
						{
							foreach(Thing t in things.InRandomOrder())
							{
								// Valuables are items traders carry with a base market value of at
								// least 100. Every one has the same weight, so the pick is
								// uniform.
								var valuables = (from def in DefDatabase<ThingDef>.AllDefs
								where def.category == EntityCategory.Item && def.tradersCarry && def.BaseMarketValue >=100f
								select def);
								ThingDef itemdef = valuables.RandomElementByWeight(def => 100f);
								
								Thing item=ThingMaker.MakeThing(itemdef);
								// 1 to 9, but no more than the item's stack limit.
								item.stackCount = System.Math.Min(UnityEngine.Random.Range(1,10), itemdef.stackLimit);
								
								GenSpawn.Spawn(item, t.Position);
								
								// pos ends as the cell of the last crate handled, and the history
								// event is placed there.
								this.pos=t.Position;
								t.Destroy(DestroyMode.Vanish);
							}
							string textu="板条箱诡异的打开了.                    \n\n里面有一些随机的物品.                     ";
							Find.History.AddGameEvent(textu, GameEventType.Misc, true, this.pos);
							this.Destroy(DestroyMode.Vanish);
						}
						
						else if(num == 2)
						{
							var animals = (from anim in DefDatabase<PawnKindDef>.AllDefs
							where anim.wildSpawn_spawnWild == true
							select anim).ToList();
							var animal = animals.RandomElement();
							foreach(Thing t in things.InRandomOrder())
							{
								Pawn pawn = PawnGenerator.GeneratePawn(animal, null);
						
								GenSpawn.Spawn(pawn, t.Position);
							
								this.pos=t.Position;
								t.Destroy(DestroyMode.Vanish);
							}
							string textu="板条箱诡异的打开了.                    \n\n里面有           "+animal.label+".  \n\n他们是怎么在里面的?                         ";
							Find.History.AddGameEvent(textu, GameEventType.Misc, true, this.pos);
							this.Destroy(DestroyMode.Vanish);
						}
						
						else if(num == 3)
						{
							foreach(Thing t in things.InRandomOrder())
							{
								this.pos=t.Position;
								t.Destroy(DestroyMode.Vanish);
							}
							var faction = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Pirate"));
							var raiders = (from kind in DefDatabase<PawnKindDef>.AllDefs
							where kind.backstoryCategory == "Raider" && kind.isFighter == true
							select kind).ToList();
							var raider = raiders.RandomElement();
							IncidentParms parms = new IncidentParms();
							// Eight or more crates give 350 to 799 raid points; fewer give 100 to
							// 499.
							if(crateNum>=8)
							{
								parms.points=UnityEngine.Random.Range(350,800);
							}
							else if(crateNum<=8)
							{
								parms.points=UnityEngine.Random.Range(100,500);
							}
							// All raiders appear on the last crate's cell and are given an
							// assault-colony brain for the pirate faction.
							var pawnsDropped = (from p in PawnGroupMaker.GenerateArrivingPawns(parms, faction, true) select p).ToList();
							foreach (Pawn pawn in pawnsDropped)
							{
								GenSpawn.Spawn(pawn, this.pos);
							}
							var graph=RimWorld.SquadAI.GraphMaker.AssaultColonyGraph(faction);
							RimWorld.SquadAI.BrainMaker.MakeNewBrain(faction, graph, pawnsDropped);
							string textu="板条箱诡异的打开了.                    \n\n是该死的袭击,这是木马战术!                                        \n\n他们怎么会在那里!?                          ";
							Find.History.AddGameEvent(textu, GameEventType.RaidArrived, true, this.pos);
							this.Destroy(DestroyMode.Vanish);
						}
					}
				}
				else
				{
					// The first pass only records the crate count and starts the long wait.
					this.crateNum=things.Count();
					this.start=true;
					this.time=UnityEngine.Random.Range(6000,12000);
				}
			}
		}
	}
}
