/*
 * Runs a risk-or-reward incident for one colonist. TryExecute picks a random free colonist and
 * records where it stands. It then draws one of four scenarios and an odds value, writes each
 * scenario's story and both button texts into the arrays, and calls ShowScenarioDialog. That
 * method opens a two-button dialog whose actions run only on click. The risky action rolls against
 * chance and then removes the colonist, pays out loot, or both. The fields carry all state from
 * TryExecute to the click, so they must be filled before the dialog is built.
 */
using System.Linq;
using Verse;
using RimWorld;
namespace DalbeVo
{
	
	
	public class IncidentWorker_RiskReward : IncidentWorker
	{
		
		/// <summary>
		/// Arrays hold five slots, but only indices 0 to 3 are filled and used, because scenario is
		/// drawn from Range(0, 4).
		/// </summary>
		private string[] choice1 = new string[5];
		/// <summary>
		/// Text of the second, declining button for each scenario index.
		/// </summary>
		private string[] choice2 = new string[5];		
		/// <summary>
		/// Dialog body for each scenario. All four are rebuilt on every run, though only
		/// story[scenario] is shown.
		/// </summary>
		private string[] story = new string[5];
		/// <summary>
		/// Colonist picked by TryExecute and named in every text. It is destroyed in each bad
		/// outcome.
		/// </summary>
		private Pawn pawn;
		/// <summary>
		/// Colonist's position when the incident fired. Scenarios 0 and 1 spawn loot here, while 2
		/// and 3 drop loot near the colonist's position at click time.
		/// </summary>
		private IntVec3 place;
		/// <summary>
		/// Index 0 to 3 into the text arrays; 0 pays silver, 1 metal, 2 crops and 3 weapons.
		/// </summary>
		private int scenario;
		/// <summary>
		/// Odds in percent, drawn from 40 to 99: of survival in scenario 0, of the bad outcome in
		/// the others. A roll below it counts as that outcome.
		/// </summary>
		private int chance;
		
		
		/// <summary>
		/// Builds and shows the dialog of the scenario. The option delegates read scenario, chance, pawn
		/// and place from fields when clicked, not when built, so a later TryExecute before the
		/// click would change their outcome.
		/// </summary>
		public virtual void ShowScenarioDialog(string Msg)
		{
			DiaNode diaNode = new DiaNode(Msg);
			// The first button takes the risk; its action branches on scenario and rolls once per
			// click.
			DiaOption diaOption = new DiaOption(this.choice1[scenario]);
			diaOption.action = delegate
			{
				
				int num;
				Thing thing;
				int stackCount;
				if (scenario == 0)
				{
					// Integer Range excludes its max, so num is 0 to 99 and the colonist survives
					// with exactly chance percent odds, as the dialog states.
					num = UnityEngine.Random.Range(0, 100);
					// With chance 70, rolls 70 to 99 (30 percent) lose the colonist and rolls 0 to
					// 69 keep it.
					if (num >= chance)
					{
						string text = pawn.Name.nick + "打开箱子的过程中遇难.                                           \n\n查看    " + pawn.Name.nick+"最后的位置找到银.                             ";
						Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, place, string.Empty);
						// The event is logged before the pawn is destroyed and points at place,
						// not at the pawn.
						pawn.Destroy(DestroyMode.Vanish);
					}
					else
					{
						string text = pawn.Name.nick + "成功的取回银.                                 \n\n查看    " + pawn.Name.nick+"最后的位置找到银.                             ";
						Find.History.AddGameEvent(text, GameEventType.Good, true, place, string.Empty);
					}
					// Silver spawns in both outcomes, so the payout never depends on the roll;
					// only the colonist's fate does.
					thing = ThingMaker.MakeThing(ThingDef.Named("Silver"), null);
					stackCount = UnityEngine.Random.Range(1000, 10000);
					thing.stackCount = stackCount;
					// Forbidden, so colonists leave the stack alone until the player allows it.
					thing.SetForbidden(true, true);
					GenSpawn.Spawn(thing, place);
				}
				
			
				else if (scenario == 1)
				{
					num = UnityEngine.Random.Range(0, 100);
					// Here a roll below chance is the bad outcome: with chance 60, rolls 0 to 59
					// lose the colonist.
					if (num < chance)
					{
						string text = pawn.Name.nick + "再也没有回来.           \n\n查看    " + pawn.Name.nick + "最后的位置找到金属.                           ";
						Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, place, string.Empty);
						thing = ThingMaker.MakeThing(ThingDef.Named("Metal"), null);
						// The loss branch pays 1000 to 3999 metal, against 1000 to 9999 when the
						// colonist returns.
						stackCount = UnityEngine.Random.Range(1000, 4000);
						thing.stackCount = stackCount;
						thing.SetForbidden(true, true);
						GenSpawn.Spawn(thing, place);
						// Metal is spawned at place before the colonist is removed.
						pawn.Destroy(DestroyMode.Vanish);
					}
					else
					{
						string text = pawn.Name.nick + "开采了所有的金属,并发现出口从洞穴返回殖民地.                                                                         \n\n查看    " + pawn.Name.nick + "最后的位置找到金属.                           ";
						Find.History.AddGameEvent(text, GameEventType.Good, true, place, string.Empty);
						thing = ThingMaker.MakeThing(ThingDef.Named("Metal"), null);
						stackCount = UnityEngine.Random.Range(1000, 10000);
						thing.stackCount = stackCount;
						thing.SetForbidden(true, true);
						GenSpawn.Spawn(thing, place);
					}
				}
			
				else if (scenario == 2)
				{
					num = UnityEngine.Random.Range(0, 100);
					// Crop blight runs in both outcomes and also in the declining button. The roll
					// only decides whether the colonist is lost or extra crops appear.
					if (num < chance)
					{
						IncidentParms incidentParms = new IncidentParms();
						// A fresh IncidentParms with no fields set is passed to the blight worker.
						IncidentDef.Named("CropBlight").Worker.TryExecute(incidentParms);
						string text = "很不幸           " + pawn.Name.nick+"被风卷走了.                      ";
						Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, place, string.Empty);
						pawn.Destroy(DestroyMode.Vanish);
					}
					else
					{
						IncidentParms incidentParms = new IncidentParms();
						IncidentDef.Named("CropBlight").Worker.TryExecute(incidentParms);
						string text = pawn.Name.nick + "在狂风中幸存下来并挽救了所有的作物.                                          \n\nCheck " + pawn.Name.nick + "最后保住了作物.                             ";
						Find.History.AddGameEvent(text, GameEventType.Good, true, place, string.Empty);
						// Three stacks, one per def, each of 100 to 999, on cells within 3 of the
						// colonist's current position.
						string[] crops = new string[]
						{
							"RawPotatoes",
							"RawBerries",
							"RawAgave"
						};
						// The bound 3 matches the length of crops.
						for (int i = 0; i < 3; i++)
						{
							IntVec3 intVec = GenCellFinder.RandomStandableClosewalkCellNear(pawn.Position, 3);
							Thing thing2 = ThingMaker.MakeThing(ThingDef.Named(crops[i]), null);
							int stackCount2 = UnityEngine.Random.Range(100, 1000);
							thing2.stackCount = stackCount2;
							thing2.SetForbidden(true, true);
							GenSpawn.Spawn(thing2, intVec);
						}
					}
				}
				else if (scenario == 3)
				{
					num = UnityEngine.Random.Range(0, 100);
					if (num < chance)
					{
						string text = "不幸的            " + pawn.Name.nick +"被袭击者抓住了.                    ";
						Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, place, string.Empty);
						pawn.Destroy(DestroyMode.Vanish);
					}
					else
					{
						string text = pawn.Name.nick+"令人惊讶的带着枪躲开了袭击者.                                           \n\n查看    " + pawn.Name.nick+"最后的位置找到枪.                           ";
						Find.History.AddGameEvent(text, GameEventType.Good, true, place, string.Empty);
						// Range(3, 22) is drawn once, so 3 to 21 guns are left.
						for (int i = 0, count = UnityEngine.Random.Range(3, 22); i < count; i++)
						{
							IntVec3 loc = GenCellFinder.RandomStandableClosewalkCellNear(pawn.Position, 3);
							// Candidates are items that traders carry, are primary equipment and
							// have a base market value of at least 100. Every def gets the same
							// weight, so the pick is uniform, and the query runs again for each
							// gun.
							ThingDef weaponDef = (from
								def in DefDatabase<ThingDef>.AllDefs
								where def.category == EntityCategory.Item && def.tradersCarry && def.equipmentType == EquipmentType.Primary && def.BaseMarketValue >= 100f
								select def).RandomElementByWeight((ThingDef def) => 100f);
							Thing thing3 = ThingMaker.MakeThing(weaponDef, null);
							thing3.SetForbidden(true, true);
							// Placed directly at the cell chosen for this gun.
							GenPlace.TryPlaceThing(thing3, loc, ThingPlaceMode.Direct);
						}
					}
				}
			};
			// resolveTree closes the dialog once the action has run.
			diaOption.resolveTree = true;
			diaNode.options.Add(diaOption);
			DiaOption diaOption2 = new DiaOption(this.choice2[scenario]);
			// Declining never rolls and never removes the colonist. Only scenario 2 still has a
			// cost, the crop blight.
			diaOption2.action = delegate
			{
				
				string text;
				if (scenario == 0)
				{
					text = "虽然很想要银,还是放弃吧.                                                           ";
					Find.History.AddGameEvent(text, GameEventType.Good, true, string.Empty);
				}

				else if (scenario == 1)
				{
					text = pawn.Name.nick+"的命比金属更重要.                                  ";
					Find.History.AddGameEvent(text, GameEventType.Good, true, string.Empty);
				}
				
				else if (scenario == 2)

				{
					IncidentParms incidentParms = new IncidentParms();
					// Same blight as in the risky button, so in scenario 2 the crop loss happens
					// whichever button is pressed.
					IncidentDef.Named("CropBlight").Worker.TryExecute(incidentParms);
					text = "作物的损失远远比不上     " + pawn.Name.nick + "的失去.我们还有许多措施去弥补.                                                                            ";
					Find.History.AddGameEvent(text, GameEventType.Good, true, string.Empty);
				}
				
				else if (scenario == 3)
				{
					text = "总算躲开了袭击者.                                                     ";
					Find.History.AddGameEvent(text, GameEventType.Good, true, string.Empty);
				}
			};
			diaOption2.resolveTree = true;
			diaNode.options.Add(diaOption2);
			// Adding the dialog to the map UI layers shows it. The incident does not wait for the
			// click.
			Find.UIMapRoot.layers.Add(new Dialog_NodeTree(diaNode));

		}
		
		/// <summary>
		/// Returns true even when no colonist qualifies; in that case no dialog appears and nothing
		/// changes.
		/// </summary>
		public override bool TryExecute(IncidentParms parms)
		{
			// FreeColonists is further filtered by IsColonist. TryRandomElement fails on an empty
			// result and leaves the branch skipped.
			if ((from
				col in Find.ListerPawns.FreeColonists
					            where col.IsColonist
				select col).TryRandomElement(out this.pawn))
			{
				this.place = pawn.Position;
				// Integer Range excludes its max, so scenario is 0 to 3 and chance is 40 to 99.
				this.scenario = UnityEngine.Random.Range(0, 4);
				this.chance = UnityEngine.Random.Range(40, 100);
				// Each story embeds chance as the percent shown to the player, and the option
				// action rolls against that same field.
				this.story[0]="风险/回报的事件:            \n\n"+ pawn.Name.nick + "发现一个隐蔽藏宝地,经过查看,里面有大量的银石."+
					"但经过仔细的观察,发现有机关,如果贸然打开会引发机关,炸死                                                                                                                                                                   "+pawn.Name.nick+".打开它很难,"+
					"但如果                        "+pawn.Name.nick+"步骤正确,还是有机会安全的把银石取出来."+
					"当然如果发生偏差                                                                                "+pawn.Name.nick+"将会失去性命而你依然可以得到银石."+
					"                                \n\n有         "+chance+"%的几率          "+pawn.Name.nick+"存活并得到银石."+
					"                       \n请做出明智的选择!     ";
				
				this.story[1]="风险/回报的事件:            \n\n"+pawn.Name.nick+"一直在殖民地附近的山洞活动,"+
					"一天                                                "
					+pawn.Name.nick+"失踪了好几个小时,有一个殖民者听到                                             "+pawn.Name.nick+"的声音从洞穴里传出,"+
					"顿时所有的殖民者来到山洞,                                                          "+pawn.Name.nick+"被困在山洞里没法出去,"+
					"但                                                 "+pawn.Name.nick+"说,洞穴里有大量宝贵的金属.给                                                                                     "+pawn.Name.nick+"食物供应,"+
					"                          "+pawn.Name.nick+"准备开采所有的金属,虽然是个机会但                                           "+pawn.Name.nick+"也许再也回不来,"+
					"                 "+pawn.Name.nick+"说不用担心.              \n\n你允许            "+pawn.Name.nick+"去开采金属么?"+
					"                   \n有         "+chance+"%的几率          "+pawn.Name.nick+"再也回不来,但你仍然可以得到金属.                                          \n请做出明智的选择!     ";
				
				this.story[2]="风险/回报的事件:            \n\n一个寒冷的早上          "
					+pawn.Name.nick+"比大多数殖民者醒来的都早,                                "
					+pawn.Name.nick+"发现了农作物损失的原因,因为一股神秘的风,从黄昏开始不断加剧风吹走了农作物.农作物损失马上要发生了,"+
					"如果                                                                                                                                                                                                                          "
					+pawn.Name.nick+"不做些事情扑救可能殖民地会失去所有的作物.                                       \n\n如果你让       "+pawn.Name.nick+"挽救农作物                     "+pawn.Name.nick+"将能保住大量的农作物,"+
					"但是有                                  "+chance+"%的几率   "+pawn.Name.nick+"被风吹走.                              \n请做出明智的选择!     ";
				this.story[3]="风险/回报的事件:            \n\n"+pawn.Name.nick+"发现地平线上袭击者的营地,                                   "+pawn.Name.nick+"说,他们的枪支很容易被偷走,"+
					"希望你能批准去拿走所有的枪支.即使                                                                       "+pawn.Name.nick+" 跑到很快,      "+pawn.Name.nick+"仍然有可能被抓.                                \n\n有         "+chance+"%的几率被袭击者抓住                           "+pawn.Name.nick+" \n请做出明智的选择!     ";

				// Index i of choice1 and choice2 belongs to scenario i; choice1 is the risky
				// button.
				this.choice1[0] = "冒着被杀死的危险取回银石                         " + pawn.Name.nick + "?";
				this.choice2[0] = "离藏宝地远点.               ";
				this.choice1[1] = "开采所有的金属,但              " + pawn.Name.nick + "会永远的失去么?           ";
				this.choice2[1] = "尽一切努力救援                      " + pawn.Name.nick + ".";
				this.choice1[2] = "抢救所有的作物,虽然                     " + pawn.Name.nick + "可能被风吹走.               ";
				this.choice2[2] = "虽然面临饥饿的威胁,仍然让             " + pawn.Name.nick + "呆着屋里.        ";
				this.choice1[3] = "偷取所有的枪只,但               " + pawn.Name.nick + "可能会被抓住.           ";
				this.choice2[3] = "不让        " + pawn.Name.nick + "去吧. ";
				// Must come after all choice texts are set, because the dialog reads choice1[scenario]
				// and choice2[scenario] straight away.
				this.ShowScenarioDialog(this.story[this.scenario]);
			}
			return true;
		}
		


		
	}
}
