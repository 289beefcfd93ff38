/*
 * Drives the incidents that leave a counter building behind, one test per incident. Each test
 * loads a fresh seeded map with Game.Map, fires the incident, advances time with Game.Tick, then
 * checks pawns, weather, letters in Find.History and whether the counter thing is still on the
 * map. All state is read through the global Find accessors, so Game.Map must come before Fire and
 * Tick, and a second Game.Map inside a test starts over on a new map.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>
    /// The events that leave a counter building behind.
    /// </summary>
    public class CounterEventTests
    {
        /// <summary>
        /// Forty thousand silver lets BlackVoid fire, while the 35000 stack tried first does not,
        /// so the wealth it needs lies between the two.
        /// </summary>
        private const string Wealth = "<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"40000\" />";

        [Fact]
        public void BlackVoidCountsDownDarkensTakesTheDownedAndLeavesWithTheDark()
        {
            Game.Map(Game.Colonists + "<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"35000\" />");
            Assert.False(Game.Fire("BlackVoid"));
            Game.Map(Game.Colonists + Wealth);
            // Both colonists are downed before firing, and by the end both have been taken: one
            // inside the loop below, the other before the counter goes.
            Game.Pawn("Ann").healthTracker.ForceDowned();
            Game.Pawn("Bo").healthTracker.ForceDowned();
            Assert.True(Game.Fire("BlackVoid"));
            // After 4060 ticks the countdown has posted nine messages and turned the weather Dark;
            // 800 more ticks let the counter pick its first colonist.
            Game.Tick(4060);
            Assert.Equal(9, Find.History.messages.Count);
            Assert.Equal("Dark", Find.WeatherManager.curWeather.defName);
            Game.Tick(800);
            // The colonist picked is the one taken, with no other picked in between.
            FieldInfo taken = typeof(Ticker_BVcounter).GetField("taken", BindingFlags.NonPublic | BindingFlags.Instance);
            Thing counter = Game.Things("BVcounter").Single();
            Pawn picked = (Pawn)taken.GetValue(counter);
            // The picked pawn gets at most 300 ticks to be destroyed, and on every tick before
            // that the private field must still hold that same pawn.
            for (int i = 0; i < 300 && !picked.Destroyed; i++)
            {
                Assert.Same(picked, taken.GetValue(counter));
                Game.Tick(1);
            }
            Assert.True(picked.Destroyed);
            Assert.Single(Find.ListerPawns.FreeColonists);
            Pawn[] voids = Find.ListerPawns.AllPawns.Where(p => p.def.label == "Void").ToArray();
            Assert.InRange(voids.Length, 29, 31);
            Assert.All(voids, v => Assert.Equal(SanityState.Mauling, v.MindState.Sanity));
            // Ticks in steps of 100 until the counter removes itself, so the test only ends once
            // it does.
            while (Game.Things("BVcounter").Length > 0)
            {
                Game.Tick(100);
            }
            Assert.Equal("Clear", Find.WeatherManager.curWeather.defName);
            Assert.DoesNotContain(Find.ListerPawns.AllPawns, p => p.def.label == "Void");
            Assert.Empty(Find.ListerPawns.FreeColonists);
            Assert.Equal(4, Find.History.events.Count);
        }

        [Fact]
        public void EarthquakeShakesThenDamagesColonyBuildings()
        {
            // Three colony walls in a row at z 5, and one unowned wall at (5, 8) that the quake
            // must leave at 300 health.
            Game.Map("<thing def=\"Wall\" x=\"5\" z=\"5\" w=\"3\" h=\"1\" faction=\"Colony\" /><thing def=\"Wall\" x=\"5\" z=\"8\" />");
            Assert.True(Game.Fire("Earthquake"));
            Game.Tick(2000);
            Assert.InRange(Find.CameraMap.shaker.shakes, 500, 1999);
            Assert.Empty(Game.Things("EQcounter"));
            Assert.Equal(2, Find.History.events.Count);
            // strong is 1 when the second letter holds the marker text. Each colony wall starts at
            // 300 and must then have lost 25 to 49, or 1 to 9 when weak, so a wall at 270 passes
            // only as strong and one at 295 only as weak.
            int strong = Find.History.events[1].text.Contains("损坏严重") ? 1 : 0;
            Assert.All(Game.Things("Wall").Where(w => w.Faction != null), w => Assert.InRange(300 - w.health, strong == 1 ? 25 : 1, strong == 1 ? 49 : 9));
            Assert.Equal(300, Game.Things("Wall").Single(w => w.Faction == null).health);
        }

        [Fact]
        public void MysteriousTransmissionDropsRefugeesThenAnAbominationExplodes()
        {
            Game.Map(Game.Colonists, seed: 2);
            Assert.True(Game.Fire("MysteriousTransmission"));
            Game.Tick(1000);
            Pawn[] refugees = Find.ListerPawns.AllPawns.Where(p => p.Faction != null && p.Faction.def.defName == "Spacer").ToArray();
            Assert.Equal(3, refugees.Length);
            Assert.All(refugees, p => Assert.True(p.Downed && p.MindState.Sanity == SanityState.TantrumAnger));
            // 15000 ticks on, one of the three downed refugees is gone, and a single Abomination
            // of its own faction stands amid at least 80 units of blood filth.
            Game.Tick(15000);
            Assert.Equal(2, Find.ListerPawns.AllPawns.Count(p => p.Faction != null && p.Faction.def.defName == "Spacer"));
            Assert.Single(Find.ListerPawns.AllPawns, p => p.def.defName == "Abomination" && p.Faction.def.defName == "Abomination");
            Assert.True(Game.Things("FilthBlood").Sum(b => b.stackCount) >= 80);
            // Left alone for 10000 more ticks, the abomination ends by itself, the counter goes
            // and three letters exist.
            Game.Tick(10000);
            Assert.DoesNotContain(Find.ListerPawns.AllPawns, p => p.def.defName == "Abomination");
            Assert.Empty(Game.Things("MTcounter"));
            Assert.Equal(3, Find.History.events.Count);
            // Killed before its time, the abomination leaves no blast and the counter goes.
            Game.Map(Game.Colonists, seed: 2);
            Game.Fire("MysteriousTransmission");
            Game.Tick(16000);
            // Killed at tick 16000 by 10000 bomb damage, before the point where the first run saw
            // it end.
            Find.ListerPawns.AllPawns.Single(p => p.def.defName == "Abomination").TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, 10000));
            Game.Tick(1);
            Assert.Empty(Game.Things("MTcounter"));
            // Two letters, one fewer than when the abomination ran its course.
            Assert.Equal(2, Find.History.events.Count);
        }

        [Fact]
        public void MysteriousTransmissionTellsWhenTheChosenLiesInABed()
        {
            // Three beds at x 10 to 12, each with a Spacer prisoner on it, so whichever pawn is
            // chosen lies in a bed.
            string beds = string.Concat(Enumerable.Range(10, 3).Select(x => "<thing def=\"Bed\" x=\"" + x + "\" z=\"10\" /><thing def=\"Human\" x=\"" + x + "\" z=\"10\" faction=\"Spacer\" prisoner=\"true\" />"));
            Game.Map(beds);
            Game.Fire("MysteriousTransmission");
            Game.Tick(2);
            Assert.Single(Find.History.events);
            Assert.Empty(Game.Things("DropPod"));
        }

        [Fact]
        public void ResourcePrescienceDazesAColonistDropsLootAndLetsThemRecover()
        {
            Game.Map(Game.Colonists);
            Assert.True(Game.Fire("ResourcePrescience"));
            Pawn dazed = Find.ListerPawns.FreeColonists.Single(p => p.MindState.Sanity == SanityState.DazedWander);
            Game.Tick(4000);
            // After 4000 ticks there are 3 to 14 item stacks, all of one def that traders carry
            // and worth at least 100.
            Thing[] loot = Find.Map.things.Where(t => t.def.category == EntityCategory.Item).ToArray();
            Assert.InRange(loot.Length, 3, 14);
            Assert.Single(loot.Select(t => t.def).Distinct());
            Assert.True(loot[0].def.tradersCarry && loot[0].def.BaseMarketValue >= 100);
            // The daze still holds at tick 4000, ends on tick 4001 and is reported in a letter
            // naming the colonist.
            Assert.Equal(SanityState.DazedWander, dazed.MindState.Sanity);
            Game.Tick(1);
            Assert.Equal(SanityState.Normal, dazed.MindState.Sanity);
            Assert.Contains(dazed.Name.nick + "混乱结束了", Find.History.events.Last().text);
            Assert.Empty(Game.Things("RPcounter"));
            // Once every colonist is dazed, none is left to foresee anything.
            Assert.True(Game.Fire("ResourcePrescience"));
            Assert.True(Game.Fire("ResourcePrescience"));
            Assert.False(Game.FireInTime("ResourcePrescience"));
        }

        [Fact]
        public void StaticSignalFlipsTheWeatherAndEndsOnClear()
        {
            Game.Map("");
            Assert.True(Game.Fire("StaticSignal"));
            // The first flip, at tick 5, is to Clear; the second, at tick 10, to Dark.
            Game.Tick(10);
            Assert.Equal("Dark", Find.WeatherManager.curWeather.defName);
            Game.Tick(200);
            Assert.Equal("Clear", Find.WeatherManager.curWeather.defName);
            Assert.Empty(Game.Things("SScounter"));
        }

        [Fact]
        public void SuspiciousCratesOpenIntoValuablesAnimalsOrARaid()
        {
            // Seeds 1 to 29 are tried in turn, stopping early once all three openings have been
            // seen.
            HashSet<string> openings = new HashSet<string>();
            for (int seed = 1; seed < 30 && openings.Count < 3; seed++)
            {
                Game.Map(Game.Colonists, seed: seed);
                Assert.True(Game.Fire("SuspiciousCrates"));
                Game.Tick(200);
                int crates = Game.Things("Crate").Length;
                Assert.InRange(crates, 3, 14);
                Game.Tick(12300);
                Assert.Empty(Game.Things("Crate"));
                Assert.Empty(Game.Things("SCcounter"));
                // A raid shows as any entry in Find.Map.brains, whose pawns must all be Pirates.
                // Otherwise the valuables letter decides, and failing that the opening counts as
                // animals.
                if (Find.Map.brains.Any())
                {
                    openings.Add("raid");
                    Assert.All(Find.Map.brains.Single().ownedPawns, p => Assert.Equal("Pirate", p.Faction.def.defName));
                }
                else if (Game.Letter("里面有一些随机的物品"))
                {
                    openings.Add("valuables");
                    Thing[] items = Find.Map.things.Where(t => t.def.category == EntityCategory.Item).ToArray();
                    // Valuables come one stack per crate, each a trader-carried def worth at least
                    // 100, holding 1 to 9 units and no more than its stack limit.
                    Assert.Equal(crates, items.Length);
                    Assert.All(items, i => Assert.True(i.def.tradersCarry && i.def.BaseMarketValue >= 100 && i.stackCount >= 1 && i.stackCount <= 9 && i.stackCount <= i.def.stackLimit));
                }
                else
                {
                    openings.Add("animals");
                    Assert.Equal(2 + crates, Find.ListerPawns.AllPawns.Count);
                }
            }
            Assert.Equal(3, openings.Count);
        }

        [Fact]
        public void SuspiciousCratesWaitWhenTheCountChanged()
        {
            Game.Map(Game.Colonists);
            Game.Fire("SuspiciousCrates");
            // One crate is destroyed at tick 501; 12000 ticks later the others are still unopened
            // and the counter remains.
            Game.Tick(501);
            Game.Things("Crate")[0].Destroy();
            Game.Tick(12000);
            Assert.NotEmpty(Game.Things("Crate"));
            Assert.Single(Game.Things("SCcounter"));
        }
    }
}
