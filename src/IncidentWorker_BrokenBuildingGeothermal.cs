/*
 * Blows up one random high-output colonist power plant and records the event at its position.
 */
using System.Linq;
using Verse;
using RimWorld;

namespace DalbeVo
{
    public class IncidentWorker_BrokenBuildingGeothermal : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            // Only the colonist structures that are power plants, producing more than 3000 W, can
            // be picked.
            var enumerable = from g in Find.ListerBuildings.AllBuildingsColonistOfType(EntityType.Structure).OfType<Building_PowerPlant>()
                             where g.GetComp<CompPowerTrader>().powerOutput > 3000f
                             select g;
            var list = enumerable.ToList();
            if (list.Count != 0)
            {
                // The flame explosion of radius 5 hits the surroundings first. The 1000 Bomb
                // damage to the plant itself follows after the message is logged.
                Building building = list.RandomListElement();
                GenExplosion.DoExplosion(building.Position, 5f, DamageTypeDefOf.Flame, null, null, null);
                string text = "地热发电机的引擎已经严重损坏,来自星球核心的强大蒸汽摧毁了它,应该是星球核心发生了未知的状况." +
                               "                                                                                                                                               ";
                Find.History.AddGameEvent(text, GameEventType.Good, true, building.Position, string.Empty);
                building.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, 1000, null));
                return true;
            }
            else
            {
                // With no qualifying plant the incident reports failure and nothing happens.
                return false;
            }
        }
    }
}
