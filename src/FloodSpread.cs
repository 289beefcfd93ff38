/*
 * A projectile that, on impact, places one FloodWater thing of size 0.7 on the cell it hit, but
 * only when that cell holds something flammable and has no FloodWater yet.
 */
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
        public static void TryStartFloodWaterIn(IntVec3 sq, float floodwaterSize)
        {
            bool hasFlammable = false;
            List<Thing> list = Find.ThingGrid.ThingsListAt(sq);
            for (int i = 0; i < list.Count; i++)
            {
                // A FloodWater already on the cell ends the scan at once, so repeated hits never
                // stack a second one. Otherwise the loop only records whether any thing there can
                // burn.
                if (list[i].def.defName == "FloodWater")
                {
                    return;
                }
                if (list[i].Flammable)
                {
                    hasFlammable = true;
                }
            }
            if (hasFlammable)
            {
                // The cast assumes the FloodWater def makes a FloodWater instance. Any other thing
                // class would throw InvalidCastException here.
                FloodWater floodWater = (FloodWater)ThingMaker.MakeThing(ThingDef.Named("FloodWater"), null);
                floodWater.floodwaterSize = floodwaterSize;
                GenSpawn.Spawn(floodWater, sq, IntRot.north);
            }         
        }
    }
}
