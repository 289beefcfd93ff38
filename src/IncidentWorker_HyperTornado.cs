/*
 * Starts a dry thunderstorm, spawns one HyperTornado pawn for the Tornado faction on a random open
 * cell, and posts a warning letter that targets that pawn.
 */
using RimWorld;
using Verse;
using UnityEngine;

namespace DalbeVo
{
    public class IncidentWorker_HyperTornado : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            Find.WeatherManager.TransitionTo(WeatherDef.Named("DryThunderstorm"));

            // Candidate cells must be standable, outside the no-build edge area and unroofed, so
            // the pawn appears under open sky.
            IntVec3 intVec = GenCellFinder.RandomCellWith((IntVec3 sq) =>
                sq.Standable() && !sq.InNoBuildEdgeArea() && !sq.Roofed());

            Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Tornado"));

            Pawn pawn = PawnGenerator.GeneratePawn(PawnKindDef.Named("HyperTornado"), faction);

            GenSpawn.Spawn(pawn, intVec);

            string letterText = "警告!     \n\n一个破坏性超级旋风在殖民地附近形成了!它能摧毁一切道路,甚至墙壁和矿石." + 
                            "                                                                                                 \n\n一定要去一个龙卷风不会经过的安全地带." +
                            "                                                ";

            Find.History.AddGameEvent(letterText, GameEventType.Raid, true, pawn, string.Empty);

            return true;
        }
    }
}
