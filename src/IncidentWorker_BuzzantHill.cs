/*
 * Spawns a BuzzantHill thing at a random cell and logs a message pointing at that cell.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace DalbeVo
{
    public class IncidentWorker_BuzzantHill : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {

            // The cell must be standable, unfogged and outside the map's no-build edge area.
            IntVec3 c = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged() && !sq.InNoBuildEdgeArea());
            Thing anthill = ThingMaker.MakeThing(ThingDef.Named("BuzzantHill"), null);
            GenSpawn.Spawn(anthill, c);
            string text = "一个变异蚂蚁巢穴骚动起来,变异蚂蚁涌出巢穴在这片区域里寻找食物.                                                  " +
                           "\n\n变异蚂蚁巢穴源源不断的涌出变异蚂蚁,除非你摧毁这个巢穴." +
                           "                                                         " +
                           "\n变异蚂蚁会吃掉所有能见到的食物." +
                           "                                 ";
            Find.History.AddGameEvent(text, GameEventType.Good, true, c, string.Empty);
            // Always reports success once the hill is spawned.
            return true;
        }
    }
}
