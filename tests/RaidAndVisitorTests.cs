/*
 * Each test builds a map from XML thing tags through the Game helper, fires a named incident,
 * advances ticks, and checks letters, pawn duties, squad brains and counter things. Tests that
 * depend on a random roll loop over seeds until every outcome has been seen. For the faction war
 * and the wanted outlander, a counter thing (FWcounter, WOcounter) stays on the map while the
 * incident runs. Its removal marks the end, and SaveAndLoad between ticks checks that the counter
 * resumes.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>
    /// Raids, the faction war and visitors.
    /// </summary>
    public class RaidAndVisitorTests
    {
        /// <summary>
        /// A stack of 30000 passes the wealth check for both FactionWar and Terminator. The checks
        /// before each firing show that 10000 and 25000 fail it.
        /// </summary>
        private const string Wealth = "<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"30000\" />";

        [Fact]
        public void FactionWarSendsRoundsThenEndsInALastRaidOrARetreat()
        {
            Game.Map(Game.Colonists + "<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"10000\" />");
            // With only 10000 silver the war refuses to fire.
            Assert.False(Game.Fire("FactionWar"));
            HashSet<string> endings = new HashSet<string>();
            // Seeds run from 1 to 29 and stop once both endings are seen. If either ending never
            // appears, the assertion after the loop fails.
            for (int seed = 1; seed < 30 && endings.Count < 2; seed++)
            {
                // The Muffalo has no faction and is the pawn checked for a null duty in the
                // retreat branch.
                Game.Map(Game.Colonists + Wealth + "<thing def=\"Muffalo\" x=\"30\" z=\"30\" />", seed: seed);
                Assert.True(Game.Fire("FactionWar"));
                Game.Tick(60);
                Assert.Single(Find.History.events);
                // Each pass downs every Pirate pawn, so no raid is left standing and the counter
                // goes on to its next round. The loop ends when the counter thing is removed.
                while (Find.ListerThings.ThingsOfDef(ThingDef.Named("FWcounter")).Count > 0)
                {
                    Game.Tick(1000);
                    GameLoader.DownFaction("Pirate");
                }
                Assert.InRange(Game.Letters("Enemy raid"), 2, 5);
                // Every enemy raid letter comes with a Friendly help letter, except the final raid
                // announced by the 外乡人已经派遣 letter. For example, three raids with that letter give
                // two help letters.
                Assert.Equal(Game.Letters("Friendly help"), Game.Letters("Enemy raid") - Game.Letters("外乡人已经派遣"));
                // One such letter marks the last-raid ending. Otherwise the war must have ended
                // with the 袭击者终于放弃 letter.
                if (Game.Letters("外乡人已经派遣") == 1)
                {
                    endings.Add("last raid");
                }
                else
                {
                    endings.Add("retreat");
                    Assert.True(Game.Letters("袭击者终于放弃") == 1);
                    // The war ends after the last round has landed, so all its allies get the duty;
                    // the wild animal, of no faction, does not.
                    Assert.All(Find.ListerPawns.AllPawns.Where(p => p.Faction != null && !p.Faction.def.hostile), p => Assert.Equal(DutyType.SlaveAssault, p.MindState.duty.type));
                    Assert.Null(Game.Things("Muffalo").Cast<Pawn>().Single().MindState.duty);
                }
            }
            Assert.Equal(2, endings.Count);
        }

        [Fact]
        public void FactionWarWaitsWhileRaidersStandAndSendsNoMoreRoundsThanItRolledAcrossLoads()
        {
            Game.Map(Game.Colonists + Wealth);
            // The raiders are never downed here, so the war is left waiting on them.
            Game.Fire("FactionWar");
            int rounds = 0;
            int endings = 0;
            for (int i = 0; i < 40; i++)
            {
                Game.Tick(1000);
                rounds += Game.Letters("Friendly help");
                endings += Game.Letters("袭击者终于放弃") + Game.Letters("外乡人已经派遣");
                // Each of the 40 passes reloads the game, so the counter's rolled round count and
                // its state must survive every load.
                Game.SaveAndLoad();
            }
            // The rounds stay between 2 and 4 over 40000 ticks, which shows a reload never rerolls
            // or repeats rounds.
            Assert.InRange(rounds, 2, 4);
            // The counter still exists and no ending letter appeared, so the war is still waiting
            // on the standing raiders.
            Assert.Single(Find.ListerThings.ThingsOfDef(ThingDef.Named("FWcounter")));
            Assert.Equal(0, endings);
        }

        [Fact]
        public void RaidKidnappersDownAColonistAndSendTheRaidersToAssault()
        {
            // Eleven seeds each fire once with one raid letter and no tribal one. The timing
            // checks after the loop use the map of the last seed.
            for (int seed = 1; seed < 12; seed++)
            {
                Game.Map(Game.Colonists, seed: seed);
                Assert.True(Game.Fire("RaidKidnappers"));
                Assert.Equal(1, Game.Letters("Enemy raid"));
                Assert.Equal(0, Game.Letters("of tribal raiders"));
            }
            // The kidnapping lands exactly at tick 1000: nobody is downed after 999 ticks, and
            // exactly one colonist is downed one tick later.
            Game.Tick(999);
            Assert.DoesNotContain(Find.ListerPawns.FreeColonists, p => p.Downed);
            Game.Tick(1);
            Pawn taken = Find.ListerPawns.FreeColonists.Single(p => p.Downed);
            Assert.Equal(1, Game.Letters("袭击者绑架了 " + taken.Name.nick));
            Pawn[] raiders = Find.ListerPawns.PawnsHostileToColony.ToArray();
            Assert.NotEmpty(raiders);
            // Every hostile pawn must belong to a visible, non-tribal faction and carry the
            // SlaveAssault duty.
            Assert.All(raiders, p => Assert.True(p.Faction.def.defName != "Tribal" && !p.Faction.def.hidden && p.MindState.duty.type == DutyType.SlaveAssault));
        }

        [Fact]
        public void RaiderSyndicatePrisonerJoinsTheRaidersNamedInTheLetter()
        {
            // A Spacer prisoner named Pip is the only candidate for the incident.
            Game.Map(Game.Colonists + "<thing def=\"Human\" x=\"10\" z=\"10\" faction=\"Spacer\" name=\"Pip\" prisoner=\"true\" />");
            Assert.True(Game.Fire("RaiderSyndicate"));
            Pawn pip = Game.Pawn("Pip");
            Assert.False(pip.IsPrisonerOfColony);
            Assert.True(pip.Faction.IsHostileToward(Faction.OfColony));
            Assert.True(Game.Letter("Pip实际上是来自 " + pip.Faction.name));
            // Exactly one squad brain is made for Pip's new faction.
            Assert.Single(Find.Map.brains, b => b.faction == pip.Faction);
            Assert.Contains(Game.Pawn("Ann").psychology.thoughts.thoughts, t => t.def.defName == "RaiderSyndicate");
            // Without a prisoner the incident does not fire and records no history event.
            Game.Map(Game.Colonists);
            Assert.False(Game.Fire("RaiderSyndicate"));
            Assert.Empty(Find.History.events);
        }

        [Fact]
        public void TerminatorsDropAThousandPointRaidOnRichColonies()
        {
            Game.Map(Game.Colonists + "<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"25000\" />");
            Assert.False(Game.Fire("Terminator"));
            Game.Map(Game.Colonists + Wealth);
            Assert.True(Game.Fire("Terminator"));
            // The raid gets a single brain whose graph is AssaultColony.
            Assert.Equal("AssaultColony", Find.Map.brains.Single().graph.name);
            Game.Tick(200);
            Pawn[] terminators = Find.ListerPawns.AllPawns.Where(p => p.Faction.def.defName == "Terminators").ToArray();
            Assert.True(terminators.Sum(p => p.kindDef.combatPower) >= 1000);
            // The brain owns every Terminators pawn, no more and no fewer.
            Assert.Equal(terminators.Length, Find.Map.brains.Single().ownedPawns.Count);
            // A world without the faction, as a game saved before the mod, gets no raid.
            Find.FactionManager.AllFactions.RemoveAll(f => f.def.defName == "Terminators");
            Assert.False(Game.Fire("Terminator"));
        }

        [Fact]
        public void TribeMigrationTravelsThroughAndTellsOfALoneTraveller()
        {
            HashSet<int> sizes = new HashSet<int>();
            for (int seed = 1; seed < 20 && sizes.Count < 2; seed++)
            {
                Game.Map(Game.Colonists, seed: seed);
                Assert.True(Game.Fire("TribeMigration"));
                RimWorld.SquadAI.Brain brain = Find.Map.brains.Single();
                Assert.StartsWith("TravelAndExit", brain.graph.name);
                Assert.Equal("Tribe", brain.faction.def.defName);
                // Group sizes are bucketed as 1 or more than 1, so two buckets mean both a lone
                // traveller and a group were seen.
                sizes.Add(brain.ownedPawns.Count == 1 ? 1 : 2);
                // The "A lone" letter appears exactly when the group has one pawn.
                Assert.Equal(brain.ownedPawns.Count == 1, Game.Letter("A lone"));
            }
            Assert.Equal(2, sizes.Count);
            // A lone traveller too young for an adulthood is told by its childhood.
            Game.Map(Game.Colonists, seed: 6);
            Assert.True(Game.Fire("TribeMigration"));
            Pawn young = Find.Map.brains.Single().ownedPawns.Single();
            Assert.Null(young.story.adulthood);
            Assert.True(Game.Letter("A lone " + young.story.childhood.title));
            // Walls covering the 40 by 40 area leave the travellers no way through, so the
            // incident fails and logs a warning.
            Game.Map("<thing def=\"Wall\" x=\"0\" z=\"0\" w=\"40\" h=\"40\" />");
            Assert.False(Game.Fire("TribeMigration"));
            Assert.Contains(Log.lines, l => l.StartsWith("WARNING: Failed to do traveler incident"));
        }

        [Fact]
        public void WantedOutlanderPaysWhenTheHuntersAreDownAndEndsWhenTheStrangerIsGone()
        {
            // The map has no colonists, so the stranger and the hunters are the only pawns.
            Game.Map("");
            Assert.True(Game.Fire("WantedOutlander"));
            Pawn stranger = Find.ListerPawns.AllPawns.Single(p => p.Faction.def.defName == "Outlander");
            Assert.Equal(100f, stranger.rest.Rest.CurLevel);
            // Saved before and after the mercenary comes, the counter goes on with its own stranger.
            Game.Tick(300);
            Game.SaveAndLoad();
            // A load makes new pawn objects, so the stranger is found again before Assert.Same
            // compares references.
            stranger = Find.ListerPawns.AllPawns.Single(p => p.Faction.def.defName == "Outlander");
            // After 661 ticks in all, the hunter has arrived and is hunting this stranger.
            Game.Tick(361);
            Pawn hunter = Find.ListerPawns.AllPawns.Single(p => p.Faction.def.defName == "Pirate");
            Assert.Equal("Hunt", hunter.jobs.curJob.def.defName);
            Assert.Same(stranger, hunter.jobs.curJob.targetA.Thing);
            Game.SaveAndLoad();
            stranger = Find.ListerPawns.AllPawns.Single(p => p.Faction.def.defName == "Outlander");
            GameLoader.DownFaction("Pirate");
            // With the hunters down, the stranger pays silver where it stands, takes the Build
            // duty, and the counter removes itself.
            Game.Tick(2000);
            Thing silver = Find.ListerThings.ThingsOfDef(ThingDef.Named("Silver")).Single();
            Assert.Equal(stranger.Position, silver.Position);
            Assert.InRange(silver.stackCount, 500, 2999);
            Assert.Equal(DutyType.Build, stranger.MindState.duty.type);
            Assert.Empty(Find.ListerThings.ThingsOfDef(ThingDef.Named("WOcounter")));

            Game.Map(Game.Colonists);
            Game.Fire("WantedOutlander");
            Game.Tick(661);
            // Destroying the stranger before any payout ends the incident.
            Find.ListerPawns.AllPawns.Single(p => p.Faction.def.defName == "Outlander").Destroy();
            Game.Tick(2000);
            // The pirate is left in a running sanity state, no silver appears, and the counter is
            // gone.
            Assert.Equal(SanityState.JobRunning, Find.ListerPawns.AllPawns.Single(p => p.Faction.def.defName == "Pirate").MindState.Sanity);
            Assert.Empty(Find.ListerThings.ThingsOfDef(ThingDef.Named("Silver")));
            Assert.Empty(Find.ListerThings.ThingsOfDef(ThingDef.Named("WOcounter")));
        }
    }
}
