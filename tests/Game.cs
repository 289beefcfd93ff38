using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using RimWorld;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalbeVo.Tests
{
    /// <summary>
    /// Makes a seeded map from map-file XML through the start's own loader, and fires and ticks as
    /// the start does.
    /// </summary>
    public static class Game
    {
        public static Map Map(string content, string attributes = "", int seed = 1)
        {
            Rand.Seed = seed;
            GameLoader.LoadDefs(Path.Combine(AppContext.BaseDirectory, "DalbeVo.dll"));
            return GameLoader.NewMap(XElement.Parse("<map width=\"40\" height=\"40\" " + attributes + ">" + content + "</map>"));
        }

        public static bool Fire(string incident, IncidentParms parms = null)
        {
            return IncidentDef.Named(incident).Worker.TryExecute(parms ?? new IncidentParms());
        }

        /// <summary>
        /// Fires on another thread, and fails when the incident has not returned within ten
        /// seconds.
        /// </summary>
        public static bool FireInTime(string incident)
        {
            Task<bool> run = Task.Run(() => Fire(incident));
            Assert.True(run.Wait(10000), incident + " did not return");
            return run.Result;
        }

        public static void Tick(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Find.Map.DoTick();
            }
        }

        /// <summary>
        /// Saves the game and loads it back, as the start's save and load commands do.
        /// </summary>
        public static void SaveAndLoad()
        {
            string file = Path.GetTempFileName();
            GameLoader.SaveGame(file);
            GameLoader.LoadGame(file);
        }

        public static Thing[] Things(string def)
        {
            return Find.ListerThings.ThingsOfDef(ThingDef.Named(def)).ToArray();
        }

        public static Pawn Pawn(string nick)
        {
            return Find.ListerPawns.AllPawns.Single(p => p.Name.nick == nick);
        }

        /// <summary>
        /// How many letters hold the text,
        /// with runs of spaces read as one, as the start prints them.
        /// </summary>
        public static int Letters(string part)
        {
            return Find.History.events.Count(e => Regex.Replace(e.text, " {2,}", " ").Contains(part));
        }

        public static bool Letter(string part)
        {
            return Letters(part) > 0;
        }

        public const string Colonists = "<thing def=\"Human\" x=\"20\" z=\"20\" faction=\"Colony\" name=\"Ann\" gender=\"Female\" age=\"45\" /><thing def=\"Human\" x=\"22\" z=\"20\" faction=\"Colony\" name=\"Bo\" gender=\"Male\" age=\"25\" />";
    }
}
