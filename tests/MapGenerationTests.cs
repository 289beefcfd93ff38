/*
 * Checks what a new map gets at start-up. Without the other mod named in the map XML, it gets a
 * log line and one TTMCE_Initializer ticker on an edge cell. With the mod, it gets one
 * ELMEVIK_GameStartSpawns thing near the centre, or, when walls fill every cell, an error letter
 * and no spawn.
 */
using System.Linq;
using Verse;
using Xunit;

namespace DalbeVo.Tests
{
    public class MapGenerationTests
    {
        [Fact]
        public void InitializerPlacesTheTickerOnAnEdgeCell()
        {
            Game.Map(Game.Colonists);
            Assert.Contains("WARNING: ELMEVIK[Custom Events] Initialized.", Log.lines);
            Thing ticker = Find.ListerThings.ThingsOfDef(ThingDef.Named("TTMCE_Initializer")).Single();
            Assert.IsType<TTMCE_Ticker>(ticker);
            Assert.True(ticker.Position.OnEdge());
        }

        [Fact]
        public void WithTheOtherModTheSpawnsGoInTheCentredBand()
        {
            Game.Map("<mod>Tech Tree Zalrevia A7</mod>");
            Thing spawns = Find.ListerThings.ThingsOfDef(ThingDef.Named("ELMEVIK_GameStartSpawns")).Single();
            // On an open 40-cell map the first, narrowest band already fits: 5 cells wide from 17.
            Assert.InRange(spawns.Position.x, 17, 22);
            Assert.InRange(spawns.Position.z, 17, 22);
            Assert.Empty(Find.History.events);
            Assert.Empty(Find.ListerThings.ThingsOfDef(ThingDef.Named("TTMCE_Initializer")));
        }

        [Fact]
        public void WithTheOtherModAndNoOpenCellALetterSaysSo()
        {
            // A wall over all 1600 cells leaves no open cell, and no log line may start with
            // ERROR.
            Game.Map("<mod>Tech Tree Zalrevia A7</mod><thing def=\"Wall\" x=\"0\" z=\"0\" w=\"40\" h=\"40\" />");
            Assert.Contains(Find.History.events, e => e.text.Contains("ERROR!!!"));
            Assert.Empty(Find.ListerThings.ThingsOfDef(ThingDef.Named("ELMEVIK_GameStartSpawns")));
            Assert.DoesNotContain(Log.lines, l => l.StartsWith("ERROR"));
        }
    }
}
