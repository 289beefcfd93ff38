/*
 * Spawns one or two TuskBear pawns with no faction on a shared pawn entry cell and posts a letter
 * describing them.
 */
using System;
using RimWorld;
using Verse;
using UnityEngine;

namespace DalbeVo
{
    public class IncidentWorker_WildTuskBeasts : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            Pawn pawn = null;

            // Random.Range with ints excludes 3, so numBears is 1 or 2.
            int numBears = UnityEngine.Random.Range(1, 3);
            // Picked once before the loop, so every bear spawns on this same cell.
            IntVec3 intVec = RCellFinder.RandomPawnEntryCell();

            for (int i = 0; i < numBears; i++)
            {
                pawn = PawnGenerator.GeneratePawn(PawnKindDef.Named("TuskBear"), null);
                GenSpawn.Spawn(pawn, intVec);
            }

            string letterText = "罕见的图斯卡熊来的殖民地附近." +
                            "                                     \n\n" +
                            "它们让人印象深刻,很幸运才能见到它们,一群非常强壮行动迅速的怪物." +
                            "                                                              \n\n" +
                            "图斯卡熊极度摧残附近的动物生态环境,它们很容易被激怒,攻击附近每一个动物或不幸的陌生人." +
                            "                                                                                              \n\n" +
                            "你如果想摆脱它们,一定要想一个周全的策略." +
                            "                                                ";

            // pawn holds the last bear spawned, so the letter targets that one.
            Find.History.AddGameEvent(letterText, GameEventType.Misc, true, pawn, string.Empty);

            return true;
        }
    }
}
