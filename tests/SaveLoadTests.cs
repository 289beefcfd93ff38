/*
 * Checks that saving and loading restores the state of the mod's things. Value reads a dotted
 * field path by reflection. Values applies it to every map thing whose runtime class name heads a
 * SavedFields row, and SavesAndReadsBack compares those strings across Game.SaveAndLoad. A
 * separate test saves to a temp file, loads it over a blank map and checks that the countdown
 * resumes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Verse;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>
    /// Saving and loading a game through the mod's ExposeData.
    /// </summary>
    public class SaveLoadTests
    {
        /// <summary>
        /// Each class and the fields that its ExposeData writes (a dot reads a field of a field).
        /// </summary>
        private static readonly string[][] SavedFields =
        {
            new[] { "TTMCE_Ticker", "month", "tradingShipTime", "Initialized" },
            new[] { "FloodWater", "floodwaterSize" },
            new[] { "Pawn_HyperTornado", "kindDef", "gender", "ageTracker.age", "healthTracker.downed" },
            new[] { "Ticker_BVcounter", "start", "delay", "hasstarted" },
            new[] { "Ticker_FWcounter", "time", "sequence", "rounds", "doOnce", "hasStarted" },
            new[] { "Ticker_SCcounter", "time", "crateNum", "start" },
            new[] { "Ticker_WOcounter", "time", "hasStarted", "hasHelp", "pawnStart", "traderName" },
        };

        /// <summary>
        /// Each path segment is looked up on the current object's type and then on its base types,
        /// taking public or non-public instance fields. A segment that no class declares runs the
        /// type up to null.
        /// </summary>
        private static object Value(object obj, string path)
        {
            foreach (string name in path.Split('.'))
            {
                Type type = obj.GetType();
                FieldInfo field = null;
                while (field == null)
                {
                    field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    type = type.BaseType;
                }
                obj = field.GetValue(obj);
            }
            return obj;
        }

        private static string[] Values()
        {
            // Yields one "Class.field value" string for each listed field, in the order of the
            // map's things. The comparison therefore also requires the same things to come back in
            // the same order.
            return Find.Map.things.SelectMany(t => SavedFields.Where(f => f[0] == t.GetType().Name).SelectMany(f => f.Skip(1).Select(name => f[0] + "." + name + " " + Value(t, name)))).ToArray();
        }

        private static void SavesAndReadsBack()
        {
            string[] saved = Values();
            Game.SaveAndLoad();
            Assert.Equal(saved, Values());
        }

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
            // The load restores the tick count of 1000 and the colonists in their saved order.
            Assert.Equal(1000, Find.Map.ticksGame);
            Assert.Equal(new[] { "Ann", "Bo" }, Find.ListerPawns.FreeColonists.Select(p => p.Name.nick));
            // The first message comes exactly at tick 2260: none after 2259 ticks, and one
            // containing 30秒 a single tick later.
            Game.Tick(1259);
            Assert.Empty(Find.History.messages);
            Game.Tick(1);
            Assert.Contains("30秒", Find.History.messages.Single());
        }

        [Fact]
        public void EverySavedThingReadsBackItsFields()
        {
            Game.Map(Game.Colonists + "<thing def=\"PlantPotato\" x=\"1\" z=\"1\" w=\"38\" h=\"38\" /><thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"40000\" />", "weather=\"Rain\"");
            foreach (string incident in new[] { "FlashFlood", "BlackVoid", "FactionWar", "SuspiciousCrates", "StaticSignal", "WantedOutlander", "HyperTornado" })
            {
                Assert.True(Game.Fire(incident));
            }
            // The tornado starts in the middle, so that it does not reach the edge within these ticks.
            Find.ListerPawns.AllPawns.Single(p => p.def.defName == "HyperTornado").Position = new IntVec3(20, 0, 20);
            // Every class in SavedFields is present on the map, so each row is actually compared.
            Assert.All(SavedFields, f => Assert.Contains(Find.Map.things, t => t.GetType().Name == f[0]));
            // Checks run at 10, 710 and 6210 total ticks, catching the counters at different
            // stages.
            foreach (int ticks in new[] { 10, 700, 5500 })
            {
                Game.Tick(ticks);
                SavesAndReadsBack();
            }
            // The ticker's first trader comes within its first cycle.
            Game.Map("", seed: 1);
            Game.Tick(300000);
            SavesAndReadsBack();
        }
    }
}
