using System;
using RimWorld;
using Verse;

namespace DalbeVo
{
    /// <summary>
    /// A map-generation step. With Tech Tree Zalrevia A7 active it places the starting spawns away
    /// from the edge. Otherwise it spawns an initializer thing on a map edge.
    /// </summary>
    public class Initializer : Genstep
    {
        public override void Generate()
        {
            if (ModsConfig.IsActive("Tech Tree Zalrevia A7"))
            {
                Log.Warning("Tech Tree Zalrevia & ELMEVIK[Custom Events] Initialized.");

                int debug_numStand = 0;
                int debug_numRoom = 0;
                int debug_numTouch = 0;

                // Accepts standable cells whose room touches the map edge. Each debug counter
                // tallies one reason for rejection.
                Predicate<IntVec3> predicate = delegate (IntVec3 c)
                {
                    if (!c.Standable())
                    {
                        debug_numStand++;
                        return false;
                    }

                    Room room = c.GetRoom();
                    if (room == null)
                    {
                        debug_numRoom++;
                        return false;
                    }

                    if (!room.TouchesMapEdge)
                    {
                        debug_numTouch++;
                        return false;
                    }
                    return true;
                };

                IntVec3 result = IntVec3.Invalid;
                bool validLoc = false;

                int divisor;
                // Tries divisors 7 down to 3. The search band is Size.x / divisor wide and centred.
                // On a 250-wide map, divisor 7 gives a band of 35 and minX 107; 3 gives 83 and 83.
                for (divisor = 7; divisor > 2; divisor--)
                {
                    int bandWidth = Find.Map.Size.x / divisor;
                    int minX = (Find.Map.Size.x - bandWidth) / 2;
                    if (GenCellFinder.TryFindRandomNotEdgeCellWith(minX, predicate, ref result))
                    {
                        validLoc = true;
                        break;
                    }
                }

                // After a break, divisor holds the one that worked. If every try failed, the loop
                // leaves it at 2. So a divisor of 4 or less means success only with a wide band, or
                // no success at all.
                if (divisor <= 4 && Prefs.DevMode)
                {
                    string msg = "TechTree Zalrevia: \n\nERROR!!! \n\nPlease check if the DropPods and Compact Research Terminal have spawned near the colonists. \n\nIf you are seeing this, the starting ELMEVIK spawns may or may not have spawned. \n\nIf there are no DropPods and a Compact Research Terminal in the map, Please start another game!. \n\nSorry for the inconvenience!";
                    Find.History.AddGameEvent(msg, GameEventType.Raid, true, string.Empty);
                }

                // With no cell found, result is still IntVec3.Invalid.
                if (!validLoc)
                {
                    string errMessage = "TechTree Zalrevia: \n\nERROR!!! \n\nPlease check if the DropPods and Compact Research Terminal have spawned near the colonists. \n\nIf you are seeing this, the starting ELMEVIK spawns may or may not have spawned. \n\nIf there are no DropPods and a Compact Research Terminal in the map, Please start another game!. \n\nSorry for the inconvenience!";
                    Find.History.AddGameEvent(errMessage, GameEventType.Raid, true, string.Empty);
                    return;
                }

                // The spawn runs only when a cell was found.
                Thing ELMEVIK_Spawns = ThingMaker.MakeThing(ThingDef.Named("ELMEVIK_GameStartSpawns"), null);
                GenSpawn.Spawn(ELMEVIK_Spawns, result);
            }

            else
            {
                Log.Warning("ELMEVIK[Custom Events] Initialized.");

                Thing initializer = ThingMaker.MakeThing(ThingDef.Named("TTMCE_Initializer"), null);
                // Without that mod, the marker goes on a random edge cell with no standability
                // check.
                IntVec3 location = GenCellFinder.RandomEdgeCell();
                GenSpawn.Spawn(initializer, location);
            }
        }
    }
}
