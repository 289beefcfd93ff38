// Stands in for the game's start-up: it loads the game's and the mod's defs and makes a map from a map file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RimWorld;

namespace Verse
{
    public static class GameLoader
    {
        private static bool loaded;

        /// <summary>
        /// The folder that holds Defs/ and stubs/, found upwards from here.
        /// </summary>
        public static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (Directory.Exists(Path.Combine(d.FullName, "Defs")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
                    {
                        return d.FullName;
                    }
                }
            }
            throw new DirectoryNotFoundException("No folder with Defs/ and stubs/ above " + Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// The mod's assembly, then the game's defs, then the mod's, once a process.
        /// </summary>
        public static void LoadDefs(string modAssembly)
        {
            if (loaded)
            {
                return;
            }
            Assembly.LoadFrom(modAssembly);
            string root = FindRoot();
            DefLoader.LoadFolder(Path.Combine(root, "stubs", "Game", "Data"));
            DefLoader.LoadFolder(Path.Combine(root, "Defs"));
            DefLoader.ResolveAll();
            Translator.Load(Path.Combine(root, "stubs", "Game", "Keyed.xml"));
            VerseBase.MaterialPool.modRoot = root;
            loaded = true;
        }

        private static int Int(XElement el, string name, int fallback)
        {
            XAttribute a = el.Attribute(name);
            return a != null ? int.Parse(a.Value, CultureInfo.InvariantCulture) : fallback;
        }

        /// <summary>
        /// Makes the map that a map file describes, then runs every map-generation step.
        /// </summary>
        public static Map NewMap(string file)
        {
            return NewMap(XDocument.Load(file).Root);
        }

        /// <summary>
        /// A saved game is a map file whose things hold their saved fields: the same reader,
        /// without map generation.
        /// </summary>
        public static Map LoadGame(string file)
        {
            return NewMap(XDocument.Load(file).Root, false);
        }

        public static Map NewMap(XElement root, bool generate = true)
        {
            Map map = new Map(Int(root, "width", 50), Int(root, "height", 50));
            map.ticksGame = Int(root, "ticks", 0);
            Map.Current = map;
            Log.lines.Clear();
            // A map, new or loaded, names its pawns anew, as a new run of the start does.
            PawnGenerator.made = 0;
            map.Biome = DefDatabase<BiomeDef>.GetNamed((string)root.Attribute("biome") ?? "TemperateForest");
            foreach (FactionDef def in DefDatabase<FactionDef>.AllDefs)
            {
                map.factionManager.AllFactions.Add(new Faction { def = def, name = def.label });
            }
            map.weatherManager.TransitionTo(WeatherDef.Named((string)root.Attribute("weather") ?? "Clear"));
            map.weatherManager.ticksLeft = Int(root, "weatherTicksLeft", map.weatherManager.ticksLeft);
            map.activeMods.AddRange(root.Elements("mod").Select(e => e.Value));
            map.mapConditionManager.active.AddRange(root.Elements("condition").Select(e => MapConditionDef.Named(e.Value)));
            foreach (XElement area in root.Elements().Where(e => e.Name == "roof" || e.Name == "fog"))
            {
                bool[] cells = area.Name == "roof" ? map.roofed : map.fogged;
                foreach (IntVec3 c in Area(area))
                {
                    cells[map.IndexOf(c)] = true;
                }
            }
            foreach (XElement el in root.Elements("thing"))
            {
                if (el.Attribute("Class") != null)
                {
                    Thing t = (Thing)Scribe.LoadNew(el);
                    Spawn(el, t, t.Position);
                    continue;
                }
                foreach (IntVec3 c in Area(el))
                {
                    PlaceThing(el, c);
                }
            }
            if (generate)
            {
                foreach (GenstepDef step in DefDatabase<GenstepDef>.AllDefs)
                {
                    step.genstep.Generate();
                }
            }
            return map;
        }

        /// <summary>
        /// Writes the map and every spawned thing, through its ExposeData, as a map file that
        /// LoadGame reads back.
        /// </summary>
        public static void SaveGame(string file)
        {
            Map map = Find.Map;
            XElement root = new XElement("map", new XAttribute("width", map.Size.x), new XAttribute("height", map.Size.z), new XAttribute("biome", map.Biome.defName),
                new XAttribute("weather", map.weatherManager.curWeather.defName), new XAttribute("weatherTicksLeft", map.weatherManager.ticksLeft), new XAttribute("ticks", map.ticksGame));
            root.Add(map.activeMods.Select(m => new XElement("mod", m)));
            root.Add(map.mapConditionManager.active.Select(c => new XElement("condition", c.defName)));
            root.Add(map.AllCells.Where(c => map.roofed[map.IndexOf(c)]).Select(c => new XElement("roof", new XAttribute("x", c.x), new XAttribute("z", c.z))));
            root.Add(map.AllCells.Where(c => map.fogged[map.IndexOf(c)]).Select(c => new XElement("fog", new XAttribute("x", c.x), new XAttribute("z", c.z))));
            foreach (Thing t in map.things)
            {
                XElement el = Scribe.Save("thing", t);
                Designation d = map.designationManager.designations.FirstOrDefault(x => x.target == t);
                if (d != null)
                {
                    el.Add(new XAttribute("designation", d.def.defName));
                }
                root.Add(el);
            }
            root.Save(file);
        }

        private static IntVec3[] Area(XElement el)
        {
            int x = Int(el, "x", 0), z = Int(el, "z", 0);
            return Enumerable.Range(x, Int(el, "w", 1)).SelectMany(cx => Enumerable.Range(z, Int(el, "h", 1)).Select(cz => new IntVec3(cx, 0, cz))).Where(c => c.InBounds()).ToArray();
        }

        /// <summary>
        /// A thing of a map file: def, position, faction, stack and health; pawns also name,
        /// gender, age, prisoner and more.
        /// </summary>
        private static void PlaceThing(XElement el, IntVec3 c)
        {
            ThingDef def = ThingDef.Named((string)el.Attribute("def"));
            string factionName = (string)el.Attribute("faction");
            Faction faction = factionName != null ? Find.FactionManager.FirstFactionOfDef(FactionDef.Named(factionName)) : null;
            Thing t;
            if (def.race != null)
            {
                PawnKindDef kind = el.Attribute("kind") != null ? PawnKindDef.Named((string)el.Attribute("kind")) : DefDatabase<PawnKindDef>.AllDefs.First(k => k.race == def);
                Pawn p = PawnGenerator.GeneratePawn(kind, faction);
                p.name.nick = (string)el.Attribute("name") ?? p.name.nick;
                p.gender = el.Attribute("gender") != null ? (Gender)Enum.Parse(typeof(Gender), (string)el.Attribute("gender")) : p.gender;
                p.ageTracker.age = Int(el, "age", p.ageTracker.age);
                p.food.Food.CurLevel = Int(el, "food", (int)p.food.Food.CurLevel);
                p.rest.Rest.CurLevel = Int(el, "rest", (int)p.rest.Rest.CurLevel);
                if ((bool?)el.Attribute("prisoner") == true)
                {
                    p.jailerFactionInt = Faction.OfColony;
                }
                foreach (XElement injury in el.Elements("injury"))
                {
                    p.healthTracker.bodyModel.injuries.Add(new Injury { damage = Int(injury, "damage", 10), isOld = (bool?)injury.Attribute("old") == true });
                }
                t = p;
            }
            else
            {
                t = ThingMaker.MakeThing(def);
                t.SetFactionDirect(faction);
            }
            t.stackCount = Int(el, "stack", 1);
            t.health = Int(el, "health", t.health);
            t.forbidden = (bool?)el.Attribute("forbidden") == true;
            Spawn(el, t, c);
            if ((bool?)el.Attribute("downed") == true)
            {
                ((Pawn)t).healthTracker.ForceDowned();
            }
        }

        /// <summary>
        /// The start's stand-in for the colonists' fight:
        /// every standing pawn of the faction goes down.
        /// </summary>
        public static void DownFaction(string factionDef)
        {
            foreach (Pawn p in Find.ListerPawns.AllPawns.Where(p => p.Faction != null && p.Faction.def.defName == factionDef && !p.Downed))
            {
                p.healthTracker.ForceDowned();
            }
        }

        private static void Spawn(XElement el, Thing t, IntVec3 c)
        {
            GenSpawn.Spawn(t, c);
            if (el.Attribute("designation") != null)
            {
                Find.DesignationManager.designations.Add(new Designation { target = t, def = DefDatabase<DesignationDef>.GetNamed((string)el.Attribute("designation")) });
            }
        }
    }
}
