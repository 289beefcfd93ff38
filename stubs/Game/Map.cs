// Stands in for the game: cells, the map and its grids, the cell finders, randomness and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public struct IntVec3 : IEquatable<IntVec3>
    {
        public int x;
        public int y;
        public int z;

        public IntVec3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static readonly IntVec3 Invalid = new IntVec3(-1000, -1000, -1000);

        public bool IsValid
        {
            get
            {
                return y >= 0;
            }
        }

        public int LengthHorizontalSquared
        {
            get
            {
                return x * x + z * z;
            }
        }

        public static IntVec3 operator +(IntVec3 a, IntVec3 b)
        {
            return new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static IntVec3 operator -(IntVec3 a, IntVec3 b)
        {
            return new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static bool operator ==(IntVec3 a, IntVec3 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(IntVec3 a, IntVec3 b)
        {
            return !a.Equals(b);
        }

        public bool Equals(IntVec3 o)
        {
            return x == o.x && y == o.y && z == o.z;
        }

        public override bool Equals(object o)
        {
            return o is IntVec3 && Equals((IntVec3)o);
        }

        public override int GetHashCode()
        {
            return x * 7919 + z * 31 + y;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public Vector3 ToVector3Shifted()
        {
            return new Vector3(x + 0.5f, y, z + 0.5f);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct IntRot
    {
        public static readonly IntRot north = new IntRot();
    }

    public struct IntRange
    {
        public int min;
        public int max;

        public IntRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public int RandomInRange
        {
            get
            {
                return Rand.RangeInclusive(min, max);
            }
        }

        public int Lerped(float t)
        {
            return min + (int)((max - min) * t);
        }
    }

    /// <summary>
    /// The one source of randomness of the game and the engine; seed it for repeatable runs.
    /// </summary>
    public static class Rand
    {
        private static System.Random random = new System.Random();

        public static int Seed
        {
            set
            {
                random = new System.Random(value);
            }
        }

        public static float Value
        {
            get
            {
                return (float)random.NextDouble();
            }
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        public static int RangeInclusive(int min, int max)
        {
            return Range(min, max + 1);
        }
    }

    public static class GenCollection
    {
        public static T RandomListElement<T>(this List<T> list)
        {
            return list.Count == 0 ? default(T) : list[Rand.Range(0, list.Count)];
        }

        public static IEnumerable<T> InRandomOrder<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Rand.RangeInclusive(0, i);
                T t = list[i];
                list[i] = list[j];
                list[j] = t;
            }
            return list;
        }

        public static bool TryRandomElement<T>(this IEnumerable<T> source, out T result)
        {
            List<T> list = source.ToList();
            result = list.RandomListElement();
            return list.Count > 0;
        }

        public static T RandomElementByWeight<T>(this IEnumerable<T> source, Func<T, float> weight)
        {
            List<T> list = source.ToList();
            float roll = Rand.Value * list.Sum(weight);
            foreach (T t in list)
            {
                roll -= weight(t);
                if (roll < 0f)
                {
                    return t;
                }
            }
            return list.LastOrDefault();
        }
    }

    public static class GenLinq
    {
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            return source.ToList().RandomListElement();
        }
    }

    public class Room
    {
        public bool TouchesMapEdge;
    }

    public class Map
    {
        public static Map Current;
        public const int NoBuildEdgeWidth = 10;

        public IntVec3 Size;
        public BiomeDef Biome;
        public int ticksGame;
        public List<string> activeMods = new List<string>();
        public List<Thing> things = new List<Thing>();
        public List<Thing>[] grid;
        public bool[] roofed;
        public bool[] fogged;
        private Room[] rooms;

        public ThingGrid thingGrid;
        public RoofGrid roofGrid;
        public PathGrid pathGrid = new PathGrid();
        public ListerPawns listerPawns = new ListerPawns();
        public ListerBuildings listerBuildings = new ListerBuildings();
        public ListerThings listerThings = new ListerThings();
        public History history = new History();
        public WeatherManager weatherManager = new WeatherManager();
        public MapConditionManager mapConditionManager = new MapConditionManager();
        public StoryWatcher storyWatcher = new StoryWatcher();
        public FactionManager factionManager = new FactionManager();
        public ConceptTracker conceptTracker = new ConceptTracker();
        public DesignationManager designationManager = new DesignationManager();
        public CameraMap cameraMap = new CameraMap();
        public UIMapRoot uiMapRoot = new UIMapRoot();
        public List<RimWorld.SquadAI.Brain> brains = new List<RimWorld.SquadAI.Brain>();

        public Map(int sizeX, int sizeZ)
        {
            Size = new IntVec3(sizeX, 1, sizeZ);
            grid = new List<Thing>[sizeX * sizeZ];
            for (int i = 0; i < grid.Length; i++)
            {
                grid[i] = new List<Thing>();
            }
            roofed = new bool[grid.Length];
            fogged = new bool[grid.Length];
            thingGrid = new ThingGrid(this);
            roofGrid = new RoofGrid(this);
        }

        public int IndexOf(IntVec3 c)
        {
            return c.z * Size.x + c.x;
        }

        public IEnumerable<IntVec3> AllCells
        {
            get
            {
                for (int z = 0; z < Size.z; z++)
                {
                    for (int x = 0; x < Size.x; x++)
                    {
                        yield return new IntVec3(x, 0, z);
                    }
                }
            }
        }

        public void Notify_PassabilityChanged()
        {
            rooms = null;
        }

        /// <summary>
        /// Rooms are the connected areas of standable cells.
        /// </summary>
        public Room RoomAt(IntVec3 c)
        {
            // Only impassable things divide rooms in this stub, so a door whose def is not
            // impassable merges the areas on both sides into one room, unlike the game, where
            // doors bound rooms. The flood fill labels every standable cell of the map on the
            // first call and keeps the result in rooms until Notify_PassabilityChanged sets it
            // back to null.
            if (!c.Standable())
            {
                return null;
            }
            if (rooms == null)
            {
                rooms = new Room[grid.Length];
                foreach (IntVec3 start in AllCells.Where(s => s.Standable()))
                {
                    if (rooms[IndexOf(start)] != null)
                    {
                        continue;
                    }
                    Room room = new Room();
                    Queue<IntVec3> open = new Queue<IntVec3>();
                    open.Enqueue(start);
                    rooms[IndexOf(start)] = room;
                    while (open.Count > 0)
                    {
                        IntVec3 cur = open.Dequeue();
                        room.TouchesMapEdge |= cur.OnEdge();
                        foreach (IntVec3 d in GenAdj.CardinalDirections)
                        {
                            IntVec3 n = cur + d;
                            if (n.Standable() && rooms[IndexOf(n)] == null)
                            {
                                rooms[IndexOf(n)] = room;
                                open.Enqueue(n);
                            }
                        }
                    }
                }
            }
            return rooms[IndexOf(c)];
        }

        /// <summary>
        /// One tick of the game: the weather, then every spawned thing, then a frame drawn.
        /// </summary>
        public void DoTick()
        {
            ticksGame++;
            weatherManager.WeatherManagerTick();
            foreach (Thing t in things.ToList())
            {
                if (t.Spawned)
                {
                    t.Tick();
                }
            }
            Graphics.drawnThisFrame.Clear();
            foreach (Thing t in things)
            {
                t.Draw();
            }
        }
    }

    public class ThingGrid
    {
        private readonly Map map;
        private static readonly List<Thing> Empty = new List<Thing>();

        public ThingGrid(Map map)
        {
            this.map = map;
        }

        public List<Thing> ThingsListAt(IntVec3 c)
        {
            return c.InBounds() ? map.grid[map.IndexOf(c)] : Empty;
        }

        public IEnumerable<Thing> ThingsAt(IntVec3 c)
        {
            return ThingsListAt(c);
        }
    }

    public class RoofGrid
    {
        private readonly Map map;

        public RoofGrid(Map map)
        {
            this.map = map;
        }

        public bool Roofed(IntVec3 c)
        {
            return c.InBounds() && map.roofed[map.IndexOf(c)];
        }
    }

    public class PathGrid
    {
        /// <summary>
        /// Empty in this stub, so no path cost changes, whereas the game recomputes the perceived
        /// path cost of the cell.
        /// </summary>
        public void RecalculatePerceivedPathCostAt(IntVec3 c)
        {
        }
    }

    public static class GenGrid
    {
        public static bool InBounds(this IntVec3 c)
        {
            return c.x >= 0 && c.z >= 0 && c.x < Find.Map.Size.x && c.z < Find.Map.Size.z;
        }

        public static bool Standable(this IntVec3 c)
        {
            return c.InBounds() && !Find.ThingGrid.ThingsListAt(c).Any(t => t.def.impassable);
        }

        public static bool Fogged(this IntVec3 c)
        {
            return c.InBounds() && Find.Map.fogged[Find.Map.IndexOf(c)];
        }

        public static bool Roofed(this IntVec3 c)
        {
            return Find.RoofGrid.Roofed(c);
        }

        public static bool OnEdge(this IntVec3 c)
        {
            return c.x == 0 || c.z == 0 || c.x == Find.Map.Size.x - 1 || c.z == Find.Map.Size.z - 1;
        }

        public static bool InNoBuildEdgeArea(this IntVec3 c)
        {
            int w = Map.NoBuildEdgeWidth;
            return c.x < w || c.z < w || c.x >= Find.Map.Size.x - w || c.z >= Find.Map.Size.z - w;
        }

        public static Room GetRoom(this IntVec3 c)
        {
            return Find.Map.RoomAt(c);
        }

        public static Building GetBuilding(this IntVec3 c)
        {
            return Find.ThingGrid.ThingsListAt(c).OfType<Building>().FirstOrDefault();
        }
    }

    public static class GenAdj
    {
        public static readonly IntVec3[] CardinalDirections = { new IntVec3(0, 0, 1), new IntVec3(1, 0, 0), new IntVec3(0, 0, -1), new IntVec3(-1, 0, 0) };
        public static readonly IntVec3[] AdjacentSquares8WayOffsets =
        {
            new IntVec3(0, 0, 1), new IntVec3(1, 0, 1), new IntVec3(1, 0, 0), new IntVec3(1, 0, -1),
            new IntVec3(0, 0, -1), new IntVec3(-1, 0, -1), new IntVec3(-1, 0, 0), new IntVec3(-1, 0, 1)
        };
        public static readonly IntVec3[] AdjacentSquaresAndInside = AdjacentSquares8WayOffsets.Concat(new[] { new IntVec3(0, 0, 0) }).ToArray();

        public static IEnumerable<IntVec3> AdjacentSquares8Way(this Thing t)
        {
            return AdjacentSquares8WayOffsets.Select(o => t.Position + o);
        }

        public static IntVec3 RandomAdjSquare8Way(IntVec3 root)
        {
            List<IntVec3> cells = AdjacentSquares8WayOffsets.Select(o => root + o).Where(c => c.InBounds()).ToList();
            return cells.Count > 0 ? cells.RandomListElement() : root;
        }
    }

    public static class GenRadial
    {
        /// <summary>
        /// Cell offsets ordered by distance from the centre, the centre first.
        /// </summary>
        public static readonly IntVec3[] ManualRadialPattern = MakePattern(30);

        private static IntVec3[] MakePattern(int r)
        {
            List<IntVec3> list = new List<IntVec3>();
            for (int x = -r; x <= r; x++)
            {
                for (int z = -r; z <= r; z++)
                {
                    list.Add(new IntVec3(x, 0, z));
                }
            }
            return list.Where(c => c.LengthHorizontalSquared <= r * r).OrderBy(c => c.LengthHorizontalSquared).ToArray();
        }

        public static IEnumerable<IntVec3> RadialCellsAround(IntVec3 center, float radius)
        {
            return ManualRadialPattern.Where(o => o.LengthHorizontalSquared <= radius * radius).Select(o => center + o).Where(c => c.InBounds());
        }
    }

    public static class GenCellFinder
    {
        public static IntVec3 RandomCellWith(Predicate<IntVec3> validator)
        {
            List<IntVec3> cells = Find.Map.AllCells.Where(c => validator(c)).ToList();
            return cells.Count > 0 ? cells.RandomListElement() : IntVec3.Invalid;
        }

        public static bool TryFindRandomNotEdgeCellWith(int minEdgeDistance, Predicate<IntVec3> validator, ref IntVec3 result)
        {
            IntVec3 size = Find.Map.Size;
            IntVec3 found = RandomCellWith(c => c.x >= minEdgeDistance && c.z >= minEdgeDistance && c.x < size.x - minEdgeDistance && c.z < size.z - minEdgeDistance && validator(c));
            if (!found.IsValid)
            {
                return false;
            }
            result = found;
            return true;
        }

        public static IntVec3 RandomEdgeCell()
        {
            return RandomCellWith(c => c.OnEdge());
        }

        public static IntVec3 RandomStandableClosewalkCellNear(IntVec3 root, int radius)
        {
            // Any standable cell within the radius counts here, even one that walls cut off from
            // root. The game's finder keeps to cells reachable on foot from root.
            List<IntVec3> cells = GenRadial.RadialCellsAround(root, radius).Where(c => c.Standable()).ToList();
            return cells.Count > 0 ? cells.RandomListElement() : root;
        }
    }

    public static class RCellFinder
    {
        public static IntVec3 RandomPawnEntryCell()
        {
            IntVec3 c = GenCellFinder.RandomCellWith(sq => sq.OnEdge() && sq.Standable() && !sq.Fogged());
            return c.IsValid ? c : GenCellFinder.RandomEdgeCell();
        }

        public static IntVec3 RandomDropSpot()
        {
            IntVec3 c = GenCellFinder.RandomCellWith(sq => sq.Standable() && !sq.Fogged() && !sq.Roofed() && !sq.InNoBuildEdgeArea());
            return c.IsValid ? c : GenCellFinder.RandomCellWith(sq => sq.Standable());
        }

        /// <summary>
        /// A standable edge cell of the same room, at least half the map's width away.
        /// </summary>
        public static bool TryFindTravelDestFrom(IntVec3 root, ref IntVec3 dest)
        {
            Room room = root.GetRoom();
            int min = Find.Map.Size.x / 2;
            IntVec3 found = GenCellFinder.RandomCellWith(c => c.OnEdge() && c.GetRoom() == room && room != null && (c - root).LengthHorizontalSquared >= min * min);
            if (!found.IsValid)
            {
                return false;
            }
            dest = found;
            return true;
        }

        /// <summary>
        /// A standable cell near a random colonist, or near the root without colonists.
        /// </summary>
        public static IntVec3 RandomChillNearColonySpot(IntVec3 root)
        {
            Pawn colonist;
            if (Find.ListerPawns.FreeColonists.TryRandomElement(out colonist))
            {
                root = colonist.Position;
            }
            return GenCellFinder.RandomStandableClosewalkCellNear(root, 6);
        }
    }

    public static class Find
    {
        public static Map Map
        {
            get
            {
                return Map.Current;
            }
        }

        public static ThingGrid ThingGrid
        {
            get
            {
                return Map.thingGrid;
            }
        }

        public static RoofGrid RoofGrid
        {
            get
            {
                return Map.roofGrid;
            }
        }

        public static PathGrid PathGrid
        {
            get
            {
                return Map.pathGrid;
            }
        }

        public static ListerPawns ListerPawns
        {
            get
            {
                return Map.listerPawns;
            }
        }

        public static ListerBuildings ListerBuildings
        {
            get
            {
                return Map.listerBuildings;
            }
        }

        public static ListerThings ListerThings
        {
            get
            {
                return Map.listerThings;
            }
        }

        public static History History
        {
            get
            {
                return Map.history;
            }
        }

        public static WeatherManager WeatherManager
        {
            get
            {
                return Map.weatherManager;
            }
        }

        public static MapConditionManager MapConditionManager
        {
            get
            {
                return Map.mapConditionManager;
            }
        }

        public static StoryWatcher StoryWatcher
        {
            get
            {
                return Map.storyWatcher;
            }
        }

        public static FactionManager FactionManager
        {
            get
            {
                return Map.factionManager;
            }
        }

        public static ConceptTracker ConceptTracker
        {
            get
            {
                return Map.conceptTracker;
            }
        }

        public static DesignationManager DesignationManager
        {
            get
            {
                return Map.designationManager;
            }
        }

        public static CameraMap CameraMap
        {
            get
            {
                return Map.cameraMap;
            }
        }

        public static UIMapRoot UIMapRoot
        {
            get
            {
                return Map.uiMapRoot;
            }
        }
    }

    public class ListerPawns
    {
        public List<Pawn> AllPawns
        {
            get
            {
                return Find.Map.things.OfType<Pawn>().ToList();
            }
        }

        public IEnumerable<Pawn> FreeColonists
        {
            get
            {
                return AllPawns.Where(p => p.IsColonist);
            }
        }

        public IEnumerable<Pawn> PrisonersOfColony
        {
            get
            {
                return AllPawns.Where(p => p.IsPrisonerOfColony);
            }
        }

        public int PrisonersOfColonyCount
        {
            get
            {
                return PrisonersOfColony.Count();
            }
        }

        public IEnumerable<Pawn> ColonistsAndPrisoners
        {
            get
            {
                return AllPawns.Where(p => p.IsColonist || p.IsPrisonerOfColony);
            }
        }

        public IEnumerable<Pawn> PawnsHostileToColony
        {
            get
            {
                return AllPawns.Where(p => p.HostileTo(Faction.OfColony));
            }
        }
    }

    public class ListerBuildings
    {
        public List<Building> allBuildingsColonist
        {
            get
            {
                return Find.Map.things.OfType<Building>().Where(b => b.Faction == Faction.OfColony).ToList();
            }
        }

        public bool ColonistsHaveBuilding(ThingDef def)
        {
            return allBuildingsColonist.Any(b => b.def == def);
        }

        public IEnumerable<Building> AllBuildingsColonistOfType(EntityType type)
        {
            return allBuildingsColonist.Where(b => b.def.eType == type);
        }
    }

    public class ListerThings
    {
        public List<Thing> AllThings
        {
            get
            {
                return Find.Map.things.ToList();
            }
        }

        public List<Thing> ThingsOfDef(ThingDef def)
        {
            return Find.Map.things.Where(t => t.def == def).ToList();
        }
    }

    public class WeatherManager
    {
        public WeatherDef curWeather;
        public int ticksLeft;

        public void TransitionTo(WeatherDef def)
        {
            if (curWeather != def)
            {
                Log.Report("WEATHER: " + def.defName);
            }
            curWeather = def;
            ticksLeft = def.durationRange.RandomInRange;
        }

        /// <summary>
        /// A weather ends after its duration, and Clear returns.
        /// </summary>
        public void WeatherManagerTick()
        {
            // In this stub every weather but Clear simply counts ticksLeft down and then returns
            // to Clear, whereas the game chooses the next weather itself.
            if (curWeather != null && curWeather.defName != "Clear" && --ticksLeft <= 0)
            {
                TransitionTo(WeatherDef.Named("Clear"));
            }
        }
    }

    public static class SkyManager
    {
        /// <summary>
        /// Starts at full glow and nothing here changes it, whereas the game's sky glow follows the
        /// time of day.
        /// </summary>
        public static float curSkyGlowPercent = 1f;
    }

    public class MapConditionManager
    {
        public List<MapConditionDef> active = new List<MapConditionDef>();

        public bool ConditionIsActive(MapConditionDef def)
        {
            return active.Contains(def);
        }
    }

    public class StoryWatcher
    {
        public WealthWatcher watcherWealth = new WealthWatcher();
    }

    /// <summary>
    /// Colony wealth: the market value of loose items and of the colony's own things.
    /// </summary>
    public class WealthWatcher
    {
        public float WealthTotal;
        public void ForceRecount()
        {
            WealthTotal = Find.Map.things.Where(t => t.def.category == EntityCategory.Item || t.Faction == Faction.OfColony).Sum(t => t.def.BaseMarketValue * t.stackCount);
        }
    }

    public class ConceptTracker
    {
        /// <summary>
        /// Both overloads are empty in this stub, so no lesson is shown, whereas the game uses
        /// these calls to bring up tutorial concepts.
        /// </summary>
        public void TeachOpportunity(ConceptDef def, OpportunityType type)
        {
        }

        public void TeachOpportunity(ConceptDef def, Thing subject, OpportunityType type)
        {
        }
    }

    public enum OpportunityType { Critical }

    public class CameraShaker
    {
        public int shakes;

        /// <summary>
        /// Only counts calls and ignores mag, whereas the game shakes the camera by an amount
        /// scaled by mag.
        /// </summary>
        public void DoShake(float mag)
        {
            shakes++;
        }
    }

    public class CameraMap
    {
        public CameraShaker shaker = new CameraShaker();
    }

    public static class DebugSettings
    {
        public static bool noAnimals = false;
    }

    public static class Prefs
    {
        /// <summary>
        /// Starts false here and is never read from settings, whereas the game takes it from the
        /// player's preferences.
        /// </summary>
        public static bool DevMode = false;
    }

    public static class ModsConfig
    {
        /// <summary>
        /// Reads only the map's activeMods list, not the game's mod configuration.
        /// </summary>
        public static bool IsActive(string name)
        {
            return Find.Map.activeMods.Contains(name);
        }
    }
}
