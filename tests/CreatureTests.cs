/*
 * Checks flood water, the hyper tornado and the tusk bear. Flood water starts on plant cells and
 * spreads through FloodSpread projectiles; the tornado is a pawn placed by its incident; the bear
 * follows its own hunting and damage rules. Each step loads a fresh seeded map with Game.Map, then
 * either fires an incident or places things directly, and advances the shared clock with Game.Tick
 * before reading state through Find.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>
    /// The flash flood, the hyper tornado and the tusk bears.
    /// </summary>
    public class CreatureTests
    {
        /// <summary>
        /// Potatoes on every cell but the outer ring of the 40 by 40 map, so floods have plants to
        /// spread over.
        /// </summary>
        private const string Plants = "<thing def=\"PlantPotato\" x=\"1\" z=\"1\" w=\"38\" h=\"38\" />";

        [Fact]
        public void FlashFloodGrowsSpreadsOverPlantsAndOnlyInRain()
        {
            // Clear weather and rain in a desert both make FlashFlood refuse; only rain on the
            // default biome lets it fire.
            Game.Map(Plants, "weather=\"Clear\"");
            Assert.False(Game.Fire("FlashFlood"));
            Game.Map(Plants, "weather=\"Rain\" biome=\"Desert\"");
            Assert.False(Game.Fire("FlashFlood"));
            Game.Map(Plants, "weather=\"Rain\"");
            Assert.True(Game.Fire("FlashFlood"));
            FloodWater flood = (FloodWater)Game.Things("FloodWater").Single();
            Assert.Equal("Flood Water", flood.Label);
            Assert.Equal("Awash (size 0.1)", flood.InfoStringAddon);
            Game.Tick(40);
            Assert.Equal(1.75f, flood.CurrentSize());
            Game.Tick(400);
            // 400 ticks later the flood has spread, every flood cell holds a flammable thing, and
            // the plant under the first flood has taken damage.
            Assert.True(Game.Things("FloodWater").Length > 1);
            Assert.All(Game.Things("FloodWater"), f => Assert.Contains(Find.ThingGrid.ThingsListAt(f.Position), t => t.Flammable));
            Assert.Contains(Find.ThingGrid.ThingsListAt(flood.Position), t => t.Flammable && t.health < t.def.maxHealth);
        }

        [Fact]
        public void FloodWaterLeavesBareCellsAndDrainsInClearWeather()
        {
            Game.Map("<thing def=\"PlantPotato\" x=\"10\" z=\"10\" />", "weather=\"Clear\"");
            FloodSpread.TryStartFloodWaterIn(new IntVec3(5, 0, 5), 1f);
            Assert.Empty(Game.Things("FloodWater"));
            FloodSpread.TryStartFloodWaterIn(new IntVec3(10, 0, 10), 1f);
            FloodSpread.TryStartFloodWaterIn(new IntVec3(10, 0, 10), 1f);
            FloodWater flood = (FloodWater)Game.Things("FloodWater").Single();
            // With its plant destroyed the flood is gone within 80 ticks. On a fresh clear-weather
            // map, a flood drains within 60 ticks even with its plant still in place.
            Find.ThingGrid.ThingsListAt(flood.Position).First(t => t.Flammable).Destroy();
            Game.Tick(80);
            Assert.True(flood.Destroyed);
            Game.Map("<thing def=\"PlantPotato\" x=\"10\" z=\"10\" />", "weather=\"Clear\"");
            FloodSpread.TryStartFloodWaterIn(new IntVec3(10, 0, 10), 1f);
            Game.Tick(60);
            Assert.Empty(Game.Things("FloodWater"));
            // A spread in flight when the game is saved lands, after the load, where it was going.
            Game.Map(Plants, "weather=\"Rain\"");
            FloodSpread spread = (FloodSpread)GenSpawn.Spawn(ThingDef.Named("FloodSpread"), new IntVec3(5, 0, 5));
            // Launched from (5, 5) toward (5, 15), the spread is saved and reloaded mid-flight
            // after 10 ticks and must still land on its target 20 ticks later.
            spread.Launch(null, new TargetPack(new IntVec3(5, 0, 15)));
            Game.Tick(10);
            Game.SaveAndLoad();
            Game.Tick(20);
            Assert.Equal(new IntVec3(5, 0, 15), Game.Things("FloodWater").Single().Position);
        }

        [Theory]
        [InlineData(555, "Clear")]
        [InlineData(554, "Rain")]
        public void AFloodOf555TilesClearsTheRainAfterAThousandTicks(int tiles, string weather)
        {
            // 37 by 14 gives 518 plant cells, and the extra row at z 14 is tiles minus 518 wide:
            // 37 cells for 555 tiles, 36 for 554. A flood is started on each plant, and after 1000
            // ticks only the 555 case has cleared the rain.
            Game.Map("<thing def=\"PlantPotato\" x=\"0\" z=\"0\" w=\"37\" h=\"14\" /><thing def=\"PlantPotato\" x=\"0\" z=\"14\" w=\"" + (tiles - 37 * 14) + "\" />", "weather=\"Rain\"");
            foreach (Thing plant in Game.Things("PlantPotato"))
            {
                FloodSpread.TryStartFloodWaterIn(plant.Position, 1f);
            }
            Game.Tick(1000);
            Assert.Equal(weather, Find.WeatherManager.curWeather.defName);
        }

        [Fact]
        public void HyperTornadoComesWithADryStormAwayFromRoofsAndEdges()
        {
            Game.Map("<roof x=\"10\" z=\"10\" w=\"19\" h=\"20\" />");
            Assert.True(Game.Fire("HyperTornado"));
            Assert.Equal("DryThunderstorm", Find.WeatherManager.curWeather.defName);
            Pawn tornado = Find.ListerPawns.AllPawns.Single();
            Assert.Equal("Pawn_HyperTornado", tornado.GetType().Name);
            Assert.Equal("Tornado", tornado.Faction.def.defName);
            Assert.False(tornado.Position.Roofed() || tornado.Position.InNoBuildEdgeArea());
            Assert.Single(Find.History.events);
        }

        [Fact]
        public void HyperTornadoDestroysAroundItDownsHumanoidsAndSpins()
        {
            // The tornado sits at (20, 20). Ann moves to (21, 21) and Bo to (19, 20), beside a
            // muffalo at (21, 20), silver at (20, 21), a near wall at (19, 19) and a far wall at
            // (25, 25).
            Game.Map("<thing def=\"HyperTornado\" x=\"20\" z=\"20\" faction=\"Tornado\" />" + Game.Colonists.Replace("x=\"20\" z=\"20\"", "x=\"21\" z=\"21\"").Replace("x=\"22\"", "x=\"19\"")
                + "<thing def=\"Muffalo\" x=\"21\" z=\"20\" /><thing def=\"Silver\" x=\"20\" z=\"21\" stack=\"50\" /><thing def=\"Wall\" x=\"19\" z=\"19\" /><thing def=\"Wall\" x=\"25\" z=\"25\" />");
            Pawn tornado = Find.ListerPawns.AllPawns.Single(p => p.def.defName == "HyperTornado");
            // One tick removes the muffalo, the silver and the near wall, but the far wall stands
            // and both colonists remain free colonists.
            Game.Tick(1);
            Assert.Empty(Game.Things("Muffalo").Concat(Game.Things("Silver")));
            Assert.Single(Game.Things("Wall"));
            Assert.Equal(2, Find.ListerPawns.FreeColonists.Count());
            Assert.Contains("Pawns/HyperTornado", UnityEngine.Graphics.drawnThisFrame.Single());
            Assert.EndsWith("rotated 15 degrees", UnityEngine.Graphics.drawnThisFrame.Single());
            Game.Tick(38);
            // At tick 40 Ann is one cell from the tornado and Bo three. On the next tick only Ann
            // is downed, and one blood filth lies within squared distance 2 of the tornado.
            Game.Pawn("Ann").Position = tornado.Position + new IntVec3(1, 0, 0);
            Game.Pawn("Bo").Position = tornado.Position + new IntVec3(3, 0, 0);
            Game.Tick(1);
            Assert.True(Game.Pawn("Ann").Downed);
            Assert.False(Game.Pawn("Bo").Downed);
            Assert.Single(Game.Things("FilthBlood"), b => (b.Position - tornado.Position).LengthHorizontalSquared <= 2);

            tornado.TakeDamage(new DamageInfo(DamageTypeDefOf.Blunt, 100));
            Assert.Equal(450, tornado.health);
            tornado.healthTracker.ForceDowned();
            Game.Tick(1);
            Assert.True(tornado.Destroyed);
        }

        [Fact]
        public void HyperTornadoEndsWithALetterAtTheNoBuildEdge()
        {
            Game.Map("<thing def=\"HyperTornado\" x=\"20\" z=\"20\" faction=\"Tornado\" />");
            Pawn tornado = Find.ListerPawns.AllPawns.Single();
            // Moved to x 9, near the west edge, the tornado is destroyed on the next tick and one
            // letter is written.
            tornado.Position = new IntVec3(9, 0, 20);
            Game.Tick(1);
            Assert.True(tornado.Destroyed);
            Assert.Single(Find.History.events);
        }

        [Fact]
        public void WildTuskBeastsArriveTogetherAndAFedBearKillsSmallerPrey()
        {
            Game.Map("");
            Assert.True(Game.Fire("WildTuskBeasts"));
            Pawn[] bears = Find.ListerPawns.AllPawns.ToArray();
            Assert.InRange(bears.Length, 1, 2);
            Assert.All(bears, b => Assert.True(b.Faction == null && b.Position == bears[0].Position && b.GetType().Name == "Pawn_TuskBear"));

            // The hares lie at squared distances 100 and 113 from the bear at (20, 20), while the
            // centipede sits right beside it at (21, 21).
            Game.Map("<thing def=\"TuskBear\" x=\"20\" z=\"20\" /><thing def=\"Hare\" x=\"26\" z=\"28\" /><thing def=\"Mechanoid_Centipede\" x=\"21\" z=\"21\" /><thing def=\"Hare\" x=\"27\" z=\"28\" />");
            Pawn bear = Find.ListerPawns.AllPawns.First();
            // The bear stays idle for 179 ticks, then on tick 180 takes a Kill job aimed at the
            // nearer hare rather than the centipede.
            Game.Tick(179);
            Assert.Null(bear.jobs.curJob);
            Game.Tick(1);
            Assert.Equal("Kill", bear.jobs.curJob.def.defName);
            Assert.Equal("JobDriver_Kill", bear.jobs.curDriver.GetType().Name);
            Pawn hare = (Pawn)bear.jobs.curJob.targetA.Thing;
            Assert.Equal(new IntVec3(26, 0, 28), hare.Position);
            Game.Tick(299);
            Assert.True(hare.Destroyed);
            Assert.Equal(300, Find.ListerPawns.AllPawns.Single(p => p.def.defName == "Mechanoid_Centipede").health);
        }

        [Fact]
        public void BulletsPanicABearAndBluntBlowsAreHalved()
        {
            Game.Map("<thing def=\"TuskBear\" x=\"20\" z=\"20\" /><thing def=\"Hare\" x=\"22\" z=\"22\" />");
            Pawn bear = Find.ListerPawns.AllPawns.First();
            // A 7-point blunt hit costs 3 health, half of 7 rounded down, leaving 297.
            bear.TakeDamage(new DamageInfo(DamageTypeDefOf.Blunt, 7));
            Assert.Equal(297, bear.health);
            // A bullet panics the bear, which then holds no job even after 400 ticks. A later
            // 300-point bullet destroys it without downing it first.
            bear.TakeDamage(new DamageInfo(DamageTypeDefOf.Bullet, 10));
            Assert.Equal(SanityState.Panic, bear.MindState.Sanity);
            Game.Tick(400);
            Assert.Null(bear.jobs.curJob);
            bear.TakeDamage(new DamageInfo(DamageTypeDefOf.Bullet, 300));
            Assert.True(bear.Destroyed && !bear.Downed);
        }

        [Fact]
        public void AHungryBearIsSentToHuntByItsThinkTreeButNotTooFar()
        {
            // With food at 20, the bear's think tree root sends it to hunt a muffalo 10 cells off
            // on each axis. From (5, 5), 25 off on each axis, it takes no job.
            Game.Map("<thing def=\"TuskBear\" x=\"20\" z=\"20\" food=\"20\" /><thing def=\"Muffalo\" x=\"30\" z=\"30\" />");
            Pawn bear = Find.ListerPawns.AllPawns.First();
            Assert.IsType<ThinkNode_SatisfyCarnivorousNeeds>(bear.RaceProps.thinkTree.thinkRoot);
            Game.Tick(1);
            Assert.Equal("Hunt", bear.jobs.curJob.def.defName);
            Game.Map("<thing def=\"TuskBear\" x=\"5\" z=\"5\" food=\"20\" /><thing def=\"Muffalo\" x=\"30\" z=\"30\" />");
            Game.Tick(1);
            Assert.Null(Find.ListerPawns.AllPawns.First().jobs.curJob);
        }
    }
}
