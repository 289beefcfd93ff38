using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;

namespace DalbeVo
{
    public class FloodSpread : Projectile
    {
        protected override void Impact(Thing hitThing)
        {
            base.Impact(hitThing);
            FloodSpread.TryStartFloodWaterIn(base.Position, 0.7f);
        }
        /// <summary>
        /// Does nothing if the cell already holds FloodWater. Otherwise it spawns floodwater only
        /// when some thing in the cell is flammable, so a bare cell gets none.
        /// </summary>
        public static void TryStartFloodWaterIn(IntVec3 sq, float floodwaterSize)
        {
            bool flag = false;
            List<Thing> list = Find.ThingGrid.ThingsListAt(sq);
            for (int i = 0; i < list.Count; i++)
            {
                bool flag2 = list[i].def.defName == "FloodWater";
                if (flag2)
                {
                    return;
                }
                bool flag3 = list[i].Flammable;
                if (flag3)
                {
                    flag = true;
                }
            }
            bool flag4 = !flag;
            if (!flag4)
            {
                FloodWater floodWater = (FloodWater)ThingMaker.MakeThing(ThingDef.Named("FloodWater"), null);
                floodWater.floodwaterSize = floodwaterSize;
                GenSpawn.Spawn(floodWater, sq, IntRot.north);
            }         
        }
    }
}
