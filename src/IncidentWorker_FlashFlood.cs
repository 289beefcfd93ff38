using RimWorld;
using UnityEngine;
using Verse;

namespace DalbeVo
{
    /// <summary>
    /// The flood only starts outside deserts and while one of the three rain weathers is active.
    /// Otherwise the incident reports failure.
    /// </summary>
    public class IncidentWorker_FlashFlood : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {

            string defName = (Find.Map.Biome.defName).ToString();
            if (defName != "Desert")
            {

                if ((Find.WeatherManager.curWeather.defName == "Rain" || Find.WeatherManager.curWeather.defName == "FoggyRain" || Find.WeatherManager.curWeather.defName == "RainyThunderstorm"))
                {
                    string text2 = "附近区域连续不断的大雨引发了洪水!!                                                             ";
                    IntVec3 c;
                    // The origin is a random standable cell that has been revealed.
                    c = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged());
                    Find.History.AddGameEvent(text2, GameEventType.BadNonUrgent, true, c, string.Empty);
                    FloodWater fireLurking = (FloodWater)ThingMaker.MakeThing(ThingDef.Named("FloodWater"), null);
                    GenSpawn.Spawn(fireLurking, c, IntRot.north);
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
