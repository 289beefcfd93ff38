/*
 * Acts on any biome except AridShrubland. It spawns 3 to 19 Muffalo pawns on one shared entry cell
 * and logs a positive event that targets the last one spawned. On AridShrubland it returns false.
 */
using UnityEngine;
using Verse;
using RimWorld;

namespace DalbeVo
{
    public class IncidentWorker_MuffaloMigration : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            string biome = Find.Map.Biome.defName;
            Pawn muffalo = null;
            if (biome != "AridShrubland")
            {
                int animalNum = Random.Range(3, 20);
                // The cell is chosen once, outside the loop, so the whole herd arrives at the same
                // spot.
                IntVec3 spawnLoc = RCellFinder.RandomPawnEntryCell();
                for (int i = 0; i < animalNum; i++)
                {
                    muffalo = PawnGenerator.GeneratePawn(PawnKindDef.Named("Muffalo"));
                    GenSpawn.Spawn(muffalo, spawnLoc);
                }
                string text = "迁移的牦牛群已经到达殖民地附近." +
                              "                                                   ";
                Find.History.AddGameEvent(text, GameEventType.Positive, true, muffalo);
                return true;
            }
            return false;
        }
    }
}
