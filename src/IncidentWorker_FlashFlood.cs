/*
 * Starts a flood by spawning one FloodWater tile, but only outside desert biomes and only while it
 * is raining.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace DalbeVo
{
    public class IncidentWorker_FlashFlood : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {

            string defName = Find.Map.Biome.defName;
            if (defName != "Desert")
            {

                // The accepted weather defs are Rain, FoggyRain and RainyThunderstorm. Any other
                // weather fails the incident.
                if ((Find.WeatherManager.curWeather.defName == "Rain" || Find.WeatherManager.curWeather.defName == "FoggyRain" || Find.WeatherManager.curWeather.defName == "RainyThunderstorm"))
                {
                    string text = "附近区域连续不断的大雨引发了洪水!!                                                             ";
                    IntVec3 c = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged());
                    Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, c, string.Empty);
                    Thing floodWater = ThingMaker.MakeThing(ThingDef.Named("FloodWater"), null);
                    // The tile spawns facing north at a random standable, unfogged cell, which is
                    // also where the message points.
                    GenSpawn.Spawn(floodWater, c, IntRot.north);
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
