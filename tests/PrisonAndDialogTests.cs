/*
 * Checks incidents aimed at prisoners, the text-only stories and the two dialog incidents. Maps
 * are built from Game.Colonists plus the Prisoners and Doors helpers. Each fire is judged by its
 * return value, by letters in Find.History and by thoughts read through Thought, and dialogs are
 * answered with Choose on the top UI layer. Seed loops make each random branch come up at least
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Verse;
using Verse.AI;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>
    /// Prisoner events, text events and the two dialogs.
    /// </summary>
    public class PrisonAndDialogTests
    {
        /// <summary>
        /// Builds n Pirate prisoners named P1 to Pn in a row at z 5 from x 6, the first downed of
        /// them downed; for n 3 and downed 1, only P1 is downed.
        /// </summary>
        private static string Prisoners(int n, int downed = 0)
        {
            return string.Concat(Enumerable.Range(1, n).Select(i => "<thing def=\"Human\" x=\"" + (5 + i) + "\" z=\"5\" faction=\"Pirate\" name=\"P" + i + "\" prisoner=\"true\"" + (i <= downed ? " downed=\"true\"" : "") + " />"));
        }

        private static string Doors(int doors, int autodoors)
        {
            return string.Concat(Enumerable.Range(0, doors).Select(i => "<thing def=\"Door\" x=\"" + (5 + i * 4) + "\" z=\"30\" faction=\"Colony\" />"))
                + string.Concat(Enumerable.Range(0, autodoors).Select(i => "<thing def=\"Autodoor\" x=\"" + (5 + i * 4) + "\" z=\"35\" faction=\"Colony\" />"));
        }

        private static bool Thought(string nick, string def)
        {
            return Game.Pawn(nick).psychology.thoughts.thoughts.Any(t => t.def.defName == def);
        }

        [Fact]
        public void PrisonBreakBlastsTheDoorsAndUpsetsOnlyWhenAutodoorsOutnumberDoors()
        {
            // With two doors against one autodoor, every seed from 1 to 19 fires, destroys all
            // colony buildings and gives Ann no thought.
            for (int seed = 1; seed < 20; seed++)
            {
                Game.Map(Game.Colonists + Prisoners(5) + Doors(2, 1), seed: seed);
                Assert.True(Game.Fire("PrisonBreak"));
                Assert.Empty(Find.ListerBuildings.allBuildingsColonist);
                Assert.False(Thought("Ann", "PrisonBreak"));
            }
            // Once autodoors outnumber doors the thought appears; with four prisoners instead of
            // five the event refuses and every door keeps full health.
            Game.Map(Game.Colonists + Prisoners(5) + Doors(1, 2));
            Assert.True(Game.Fire("PrisonBreak"));
            Assert.True(Thought("Ann", "PrisonBreak"));
            Game.Map(Game.Colonists + Prisoners(4) + Doors(1, 2));
            Assert.False(Game.Fire("PrisonBreak"));
            Assert.All(Find.ListerBuildings.allBuildingsColonist, d => Assert.Equal(d.def.maxHealth, d.health));
        }

        [Fact]
        public void PrisonRiotTallyPicksTheLetter()
        {
            // Five prisoners, one downed: the other four go Insane, the riot letter is written and
            // Bo gets the thought.
            Game.Map(Game.Colonists + Prisoners(5, downed: 1));
            Assert.True(Game.Fire("PrisonRiot"));
            Assert.Equal(4, Find.ListerPawns.PrisonersOfColony.Count(p => p.MindState.Sanity == SanityState.Insane));
            Assert.True(Game.Letter("这是个监狱暴动") && Thought("Bo", "PrisonRiot"));
            // With three prisoners, one downed, the other letter is written and no thought given;
            // with two, the fire succeeds but writes nothing.
            Game.Map(Game.Colonists + Prisoners(3, downed: 1));
            Assert.True(Game.Fire("PrisonRiot"));
            Assert.True(Game.Letter("囚犯想出去") && !Thought("Bo", "PrisonRiot"));
            Game.Map(Game.Colonists + Prisoners(2));
            Assert.True(Game.Fire("PrisonRiot"));
            Assert.Empty(Find.History.events);
        }

        [Fact]
        public void PrisonerAssaultPunchesAFellowPrisoner()
        {
            // For seeds 1 to 9, one of the two prisoners ends at health 90 and the letter names
            // the other as the attacker.
            for (int seed = 1; seed < 10; seed++)
            {
                Game.Map(Prisoners(2), seed: seed);
                Assert.True(Game.Fire("PrisonerAssault"));
                Pawn hurt = Find.ListerPawns.PrisonersOfColony.Single(p => p.health == 90);
                Pawn attacker = Find.ListerPawns.PrisonersOfColony.Single(p => p != hurt);
                Assert.True(Game.Letter(attacker.Name.nick + "因为愤怒失去控制,用拳猛击囚友 " + hurt.Name.nick + "的脸"));
            }
            // A single prisoner makes the fire fail, yet a map with none returns true and writes
            // no letter.
            Game.Map(Prisoners(1));
            Assert.False(Game.Fire("PrisonerAssault"));
            Game.Map("");
            Assert.True(Game.Fire("PrisonerAssault"));
            Assert.Empty(Find.History.events);
        }

        [Fact]
        public void PrisonerRampageMaddensAPrisoner()
        {
            Game.Map(Prisoners(2));
            Assert.True(Game.Fire("PrisonerRampage"));
            Pawn mad = Find.ListerPawns.PrisonersOfColony.Single(p => p.MindState.Sanity == SanityState.Insane);
            Assert.True(Game.Letter(mad.Name.nick));
            Game.Map(Game.Colonists);
            Assert.True(Game.Fire("PrisonerRampage"));
            Assert.Empty(Find.History.events);
        }

        [Fact]
        public void TextOnlyEventsTellAllFourSetsAndTheBedStoriesOnlyInBed()
        {
            HashSet<string> sets = new HashSet<string>();
            for (int seed = 1; seed < 60; seed++)
            {
                // Each map holds a bed, Ann, Bo at age 19 and prisoner P1; a fire either fails
                // with no letter or writes exactly one.
                Game.Map("<thing def=\"Bed\" x=\"20\" z=\"20\" />" + Game.Colonists.Replace("age=\"25\"", "age=\"19\"") + Prisoners(1), seed: seed);
                bool told = Game.Fire("TextOnlyEvents");
                Assert.Equal(told, Find.History.events.Count == 1);
                if (!told)
                {
                    continue;
                }
                string text = Regex.Replace(Find.History.events[0].text, " {2,}", " ");
                bool bedStory = text.Contains("从床上滚了下来") || text.Contains("恶梦");
                // Marker texts sort the story into prisoner, sad, thought or funny. Prisoner
                // stories open with P1; any other story opens with Ann exactly when it is a bed
                // story.
                string set = text.StartsWith("你的囚犯") ? "prisoner" : text.Contains("恶梦") || text.Contains("大哭") ? "sad" : text.Contains("问:") || text.Contains("想,") || text.Contains("说:") ? "thought" : "funny";
                sets.Add(set);
                Assert.True(set == "prisoner" ? text.StartsWith("你的囚犯 P1") : text.StartsWith("Ann") == bedStory);
            }
            Assert.Equal(4, sets.Count);
            // A lone colonist yields no story, and two colonists both named Ann must make the fire
            // return false within ten seconds.
            Game.Map("<thing def=\"Human\" x=\"20\" z=\"20\" faction=\"Colony\" name=\"Ann\" />");
            Assert.False(Game.Fire("TextOnlyEvents"));
            Game.Map(Game.Colonists.Replace("\"Bo\"", "\"Ann\""), seed: 2);
            Assert.False(Game.FireInTime("TextOnlyEvents"));
        }

        [Fact]
        public void EndRescueOffersToStayOrToLeaveTheGame()
        {
            // A colony comms console lets EndRescue fire and gives both colonists the Rescued
            // thought.
            Game.Map(Game.Colonists + "<thing def=\"CommsConsole\" x=\"10\" z=\"10\" faction=\"Colony\" />");
            Assert.True(Game.Fire("EndRescue"));
            Assert.True(Thought("Ann", "Rescued") && Thought("Bo", "Rescued"));
            // Option 1 closes the dialog without loading a level. Option 2 loads Entry, which is
            // reset to null so later tests start without it.
            Find.UIMapRoot.layers.Choose(1);
            Assert.Empty(Find.UIMapRoot.layers);
            Assert.Null(UnityEngine.Application.loadedLevel);
            Game.Fire("EndRescue");
            Find.UIMapRoot.layers.Choose(2);
            Assert.Equal("Entry", UnityEngine.Application.loadedLevel);
            UnityEngine.Application.loadedLevel = null;
            Game.Map(Game.Colonists);
            Assert.False(Game.Fire("EndRescue"));
            Assert.False(Thought("Ann", "Rescued"));
        }

        [Fact]
        public void RiskRewardGivesEachScenarioAndOptionItsOutcome()
        {
            HashSet<string> seen = new HashSet<string>();
            for (int seed = 1; seed < 80; seed++)
            {
                Game.Map(Game.Colonists + "<thing def=\"PlantPotato\" x=\"5\" z=\"5\" w=\"3\" h=\"1\" />", seed: seed);
                Assert.True(Game.Fire("RiskReward"));
                string story = ((Dialog_NodeTree)Find.UIMapRoot.layers.Single()).node.text;
                int scenario = story.Contains("银石") ? 0 : story.Contains("山洞") ? 1 : story.Contains("农作物") ? 2 : 3;
                // Odd seeds choose option 2 and even seeds option 1, since the final check needs
                // all eight scenario and option pairs.
                int option = seed % 2 + 1;
                seen.Add(scenario + "/" + option);
                // Scenario 0 states the odds that the colonist survives; the roll is the option's first.
                Rand.Seed = seed;
                bool survives = UnityEngine.Random.Range(0, 100) < int.Parse(Regex.Match(story, "(\\d+)%").Groups[1].Value);
                // The seed is set again so the real choice draws the same first number as the
                // prediction just made.
                Rand.Seed = seed;
                Find.UIMapRoot.layers.Choose(option);
                Assert.Empty(Find.UIMapRoot.layers);
                Assert.Single(Find.History.events, e => e.text != "Blight: 3 crop plants died.");
                Assert.Equal(scenario == 2, Find.ListerThings.ThingsOfDef(ThingDef.Named("PlantPotato")).Count == 0);
                // Only option 1 can cost a colonist. In scenario 0 with option 1, the colonist is
                // lost exactly when the predicted roll fails.
                bool lost = Find.ListerPawns.FreeColonists.Count() == 1;
                Assert.True(!lost || option == 1);
                Assert.True(scenario != 0 || option == 2 || survives != lost);
                // Forbidden item stacks are the reward: none for option 2, 1000 to 9999 in
                // scenario 0, at most 3999 in scenario 1 after a loss, and otherwise loot exactly
                // when no colonist was lost.
                int loot = Find.Map.things.Where(t => t.def.category == EntityCategory.Item && t.forbidden).Sum(t => t.stackCount);
                if (option == 2)
                {
                    Assert.Equal(0, loot);
                }
                else if (scenario == 0)
                {
                    Assert.InRange(loot, 1000, 9999);
                }
                else if (scenario == 1)
                {
                    Assert.InRange(loot, 1000, lost ? 3999 : 9999);
                }
                else
                {
                    Assert.Equal(lost, loot == 0);
                }
            }
            Assert.Equal(8, seen.Count);
        }
    }
}
