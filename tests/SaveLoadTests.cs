using System.IO;
using System.Linq;
using Verse;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>Saving and loading a game through the mod's ExposeData (job 40).</summary>
    public class SaveLoadTests
    {
        [Fact]
        public void ALoadedGameGoesOnFromTheSavedCountdown()
        {
            string file = Path.GetTempFileName();
            Game.Map(Game.Colonists + "<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"40000\" />");
            Game.Fire("BlackVoid");
            Game.Tick(1000);
            GameLoader.SaveGame(file);
            Game.Map("");
            GameLoader.LoadGame(file);
            Assert.Equal(1000, Find.Map.ticksGame);
            Assert.Equal(new[] { "Ann", "Bo" }, Find.ListerPawns.FreeColonists.Select(p => p.Name.nick));
            Game.Tick(1259);
            Assert.Empty(Find.History.messages);
            Game.Tick(1);
            Assert.Contains("30秒", Find.History.messages.Single());
        }

        [Fact]
        public void EverySavedThingReadsBackItsFields()
        {
            string file = Path.GetTempFileName();
            Game.Map(Game.Colonists + "<thing def=\"PlantPotato\" x=\"1\" z=\"1\" w=\"38\" h=\"38\" /><thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"40000\" />", "weather=\"Rain\"");
            foreach (string incident in new[] { "FlashFlood", "BlackVoid", "FactionWar", "SuspiciousCrates", "StaticSignal", "WantedOutlander", "HyperTornado" })
            {
                Assert.True(Game.Fire(incident));
            }
            // The tornado starts in the middle, so that it does not reach the edge within these ticks.
            Find.ListerPawns.AllPawns.Single(p => p.def.defName == "HyperTornado").Position = new IntVec3(20, 0, 20);
            Game.Tick(10);
            string[] saved = Find.Map.things.Select(t => Scribe.Save("thing", t).ToString()).ToArray();
            GameLoader.SaveGame(file);
            GameLoader.LoadGame(file);
            Assert.Equal(saved, Find.Map.things.Select(t => Scribe.Save("thing", t).ToString()).ToArray());
            foreach (string cls in new[] { "TTMCE_Ticker", "FloodWater", "Pawn_HyperTornado", "Ticker_BVcounter", "Ticker_FWcounter", "Ticker_SCcounter", "Ticker_SScounter", "Ticker_WOcounter" })
            {
                Assert.True(Find.Map.things.Any(t => t.GetType().Name == cls), cls);
            }
        }
    }
}
