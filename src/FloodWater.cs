/*
 * Runs a flood tile that grows each tick, crushes things in its cell, may set them alight and
 * launches spread projectiles toward nearby cells. Tick drives everything. It advances separate
 * counters for smoke, damage and sparks, grows the size toward a cap, rolls for extinguishing in
 * clear weather, and after a fixed countdown checks whether enough flood tiles exist to force
 * clear weather. PostApplyDamage turns Extinguish damage into lost size and removes the tile once
 * it shrinks to the minimum. Spawning and destruction both refresh path costs around the tile.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;
using Verse.Sound;
using UnityEngine;


namespace DalbeVo
{
    /// <summary>
    /// The tile either has a parent thing or stands alone in a cell. The parent check sets its
    /// label, what it damages and whether it ignites the cell's contents.
    /// </summary>
    public class FloodWater : AttachableThing, SizeReporter
	{
        /// <summary>
        /// Starting size, and also the floor at or below which PostApplyDamage destroys the tile.
        /// Tick reuses it as the per-tick chance of clear-weather extinguishing.
        /// </summary>
        public const float MinFireSize = 0.1f;

        /// <summary>
        /// Below this size TicksBeforeSpark returns 999999.
        /// </summary>
        private const float MinSizeForSpark = 1f;

        private const float TicksBetweenSparksBase = 150f;

        private const float TicksBetweenSparksReductionPerFireSize = 40f;

        private const float MinTicksBetweenSparks = 75f;

        private const float MinFireSizeToEmitSpark = 1f;

        /// <summary>
        /// Upper bound applied in Tick after each 0.05 growth step.
        /// </summary>
        private const float MaxFireSize = 1.75f;

        private const float CellIgniteChancePerTickPerSize = 0.01f;

        /// <summary>
        /// Above this size a free-standing tile tries to ignite things in its cell, and Crush
        /// damage hits even targets that can take fire.
        /// </summary>
        private const float MinSizeForCellIgnite = 0.6f;

        private const float FireBaseGrowthPerTick = 0.0005f;

        private const float BaseTicksBetweenDamage = 80f;

        private const float TicksBetweenDamageReductionPerFireSize = 23f;

        private const float MinTicksBetweenDamage = 20f;

        private static readonly IntRange SmokeIntervalRange = new IntRange(130, 200);

        private const int SmokeIntervalRandomAddon = 10;

        private const float BaseSkyExtinguishChance = 0.04f;

        private const int BaseSkyExtinguishDamage = 2;
        
        private int ticksSinceSpark;

        private int ticksSinceDamage;

        private int ticksUntilSmoke;

        /// <summary>
        /// Current size, starting at 0.1 and rising 0.05 per tick to 1.75, so it reaches the cap
        /// after 33 ticks unless extinguishing knocks it back.
        /// </summary>
        public float floodwaterSize = FloodWater.MinFireSize;

        public override string Label
		{
			get
			{
				// Attached floods show the one-word label and free-standing ones the spaced label.
				if (this.parent != null)
				{
					return "FloodWater";
				}
				return "Flood Water";
			}
		}

		public override string InfoStringAddon
		{
			get
			{
				// The size is shown to one decimal, so 1.23 appears as 1.2.
				return "Awash (" + "FireSizeLower".Translate(new object[]
				{
					this.floodwaterSize.ToString("###0.0")
				}) + ")";
			}
		}

		/// <summary>
		/// Ticks between spark launches are 150 at size 1, dropping 40 per unit of size and floored
		/// at 75. At the 1.75 cap this gives 150 - 0.75 * 40 = 120.
		/// </summary>
		private float TicksBeforeSpark
        {
            get
            {
                if (this.floodwaterSize < FloodWater.MinSizeForSpark)
                {
                    return 999999f;
                }
                float num = FloodWater.TicksBetweenSparksBase - (this.floodwaterSize - 1f) * FloodWater.TicksBetweenSparksReductionPerFireSize;
                if (num < FloodWater.MinTicksBetweenSparks)
                {
                    num = FloodWater.MinTicksBetweenSparks;
                }
                return num;
            }
        }

        /// <summary>
        /// Ticks between damage hits are 80 minus the size, floored at 20. At size 1.75 this is
        /// 78.25, so the integer counter fires on its 79th tick.
        /// </summary>
        private float TicksBeforeDamage
        {
            get
            {
                float num = FloodWater.BaseTicksBetweenDamage - this.floodwaterSize;
                if (num < FloodWater.MinTicksBetweenDamage)
                {
                    num = FloodWater.MinTicksBetweenDamage;
                }
                return num;
            }
        }

        /// <summary>
        /// Countdown for endFlood. Tick lowers it once per tick until it passes zero, so endFlood
        /// runs only once, on the 1000th tick.
        /// </summary>
        private int timer = 1000;

        public override void ExposeData()
        {
            base.ExposeData();
            // Saves and loads the size under the key floodwaterSize, with 0 as the default.
            Scribe_Values.LookValue<float>(ref this.floodwaterSize, "floodwaterSize", 0f, false);
        }

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            // Path costs are refreshed as soon as the tile exists, so routing takes it into
            // account.
            this.RecalcPathsOnAndAroundMe();
            Find.ConceptTracker.TeachOpportunity(ConceptDefOf.HomeRegion, this, OpportunityType.Critical);
            // Randomizes the spark counter so tiles are staggered. A fresh tile has size 0.1, so
            // TicksBeforeSpark is 999999 here and the counter can start anywhere below that.
            this.ticksSinceSpark = (int)(this.TicksBeforeSpark * Rand.Value);
        }

        /// <summary>
        /// Satisfies SizeReporter by returning the raw flood size.
        /// </summary>
        public float CurrentSize()
        {
            return this.floodwaterSize;
        }

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            base.Destroy(mode);
            // Runs after base.Destroy, so the refreshed costs no longer include this tile.
            this.RecalcPathsOnAndAroundMe();
        }

        /// <summary>
        /// Refreshes perceived path cost for the tile's own cell and each offset in
        /// GenAdj.AdjacentSquaresAndInside around it, skipping cells outside the map.
        /// </summary>
        private void RecalcPathsOnAndAroundMe()
        {
            IntVec3[] adjacentSquaresAndInside = GenAdj.AdjacentSquaresAndInside;
            for (int i = 0; i < adjacentSquaresAndInside.Length; i++)
            {
                IntVec3 cell = base.Position + adjacentSquaresAndInside[i];
                if (cell.InBounds())
                {
                    Find.PathGrid.RecalculatePerceivedPathCostAt(cell);
                }
            }
        }

        public override void Tick()
        {
            bool flag = this.floodwaterSize > 0.7f && Rand.Value < this.floodwaterSize * FloodWater.CellIgniteChancePerTickPerSize;
            this.ticksUntilSmoke--;
            if (this.ticksUntilSmoke <= 0)
            {
                Vector3 loc;
                if (this.parent != null)
                {
                    loc = this.parent.DrawPos;
                }
                else
                {
                    loc = this.DrawPos + this.floodwaterSize * new Vector3(Rand.Value - 0.5f, 0f, Rand.Value - 0.5f);
                }
                // The smoke interval shrinks as the flood grows: t = 1 - min(size / 2, 1). At size
                // 1.75, t is 0.125 and the interval is near 130 + 0.125 * 70, about 139, plus a
                // random addon of up to 10.
                float t = this.floodwaterSize / 2f;
                if (t > 1f)
                {
                    t = 1f;
                }
                t = 1f - t;
                this.ticksUntilSmoke = FloodWater.SmokeIntervalRange.Lerped(t) + (int)(FloodWater.SmokeIntervalRandomAddon * Rand.Value);
            }
            // Only free-standing floods above size 0.6 try to ignite the cell's contents. Each
            // thing rolls size * 0.01 per tick, which is 1.75% at the cap.
            if (this.parent == null && this.floodwaterSize > FloodWater.MinSizeForCellIgnite)
            {
                float chance = this.floodwaterSize * FloodWater.CellIgniteChancePerTickPerSize;
                // Loops over a ToList snapshot of the cell's things rather than the grid's own
                // enumeration while ignition runs.
                foreach (Thing current in Find.ThingGrid.ThingsAt(base.Position).ToList<Thing>())
                {
                    if (Rand.Value < chance && FireUtility.CanEverAttachFire(current))
                    {
                        // Ignition strength is half the flood size.
                        FireUtility.TryIgnite(current, this.floodwaterSize / 2f);
                    }
                }
            }
            this.ticksSinceDamage++;
            if (this.ticksSinceDamage >= this.TicksBeforeDamage)
            {
                Thing thing = null;
                // An attached flood always damages its parent, while a free-standing one picks a
                // random flammable thing in its cell.
                if (this.parent != null)
                {
                    thing = this.parent;
                }
                else
                {
                    List<Thing> flammables = (from t in Find.ThingGrid.ThingsAt(base.Position)
                                              where t.Flammable
                                              select t).ToList<Thing>();
                    if (flammables.Count > 0)
                    {
                        thing = flammables.RandomListElement<Thing>();
                    }
                    // A free-standing tile with nothing flammable in its cell removes itself at
                    // its first damage check.
                    if (thing == null)
                    {
                        this.Destroy(DestroyMode.Vanish);
                        return;
                    }
                }
                // Crush damage of 20 lands when the target cannot take fire or once the flood is
                // above 0.6. A small flood on a fire-capable target skips the hit but still resets
                // the counter.
                if (!FireUtility.CanEverAttachFire(thing) || this.floodwaterSize > FloodWater.MinSizeForCellIgnite)
                {
                    BodyPartDamageInfo partInfo = new BodyPartDamageInfo(null, new BodyPartDepth?(BodyPartDepth.Outside));
                    thing.TakeDamage(new DamageInfo(DamageTypeDefOf.Crush, 20, this, partInfo, null));
                }
                this.ticksSinceDamage = 0;
            }
            this.ticksSinceSpark++;
            if (this.ticksSinceSpark >= this.TicksBeforeSpark)
            {
                this.ThrowSpark();
                this.ticksSinceSpark = 0;
            }
            // Grows by 0.05 every tick, then clamps to the cap.
            this.floodwaterSize += 0.05f;
            if (this.floodwaterSize > FloodWater.MaxFireSize)
            {
                this.floodwaterSize = FloodWater.MaxFireSize;
            }
            // In clear weather, a cell that is unroofed or holds a roof-bearing building has a 0.1
            // chance per tick of taking 55 Extinguish damage. PostApplyDamage turns that into a
            // loss of 0.55 size.
            if (Find.WeatherManager.curWeather.defName == "Clear")
            {
                Thing building = base.Position.GetBuilding();
                if (((building != null && building.def.holdsRoof) || !Find.RoofGrid.Roofed(base.Position)) && Rand.Value < FloodWater.MinFireSize)
                {
                    base.TakeDamage(new DamageInfo(DamageTypeDefOf.Extinguish, 55, null, null, null));
                }
            }
            if (timer >= 0)
            {
                timer--;
            }
            // Fires when the countdown reaches exactly zero. The next tick moves timer to -1,
            // after which it stops changing.
            if (timer == 0)
            {
                endFlood();
            }
        }

        public override void PostApplyDamage(DamageInfo dinfo)
        {
            // Only Extinguish damage counts, and only while the tile still exists. Every 100
            // damage removes one unit of size.
            if (!base.Destroyed && dinfo.Def == DamageTypeDefOf.Extinguish)
            {
                this.floodwaterSize -= dinfo.Amount / 100f;
                // Example: a 0.5 tile hit for 55 drops to -0.05, which is at or below 0.1, so it
                // is destroyed.
                if (this.floodwaterSize <= FloodWater.MinFireSize)
                {
                    this.Destroy(DestroyMode.Vanish);
                }
            }
        }

        protected void ThrowSpark()
        {
            IntVec3 target = base.Position;
            // 80% of spark targets come from radial pattern entries 1 to 8, and the rest from
            // entries 10 to 20.
            if (Rand.Value < 0.8f)
            {
                target = base.Position + GenRadial.ManualRadialPattern[Rand.RangeInclusive(1, 8)];
            }
            else
            {
                target = base.Position + GenRadial.ManualRadialPattern[Rand.RangeInclusive(10, 20)];
            }
            // The spread projectile spawns on this tile and is launched toward the chosen cell,
            // with this flood as the launcher.
            FloodSpread floodSpread = (FloodSpread)GenSpawn.Spawn(ThingDef.Named("FloodSpread"), base.Position);
            floodSpread.Launch(this, new TargetPack(target), null);
        }

        /// <summary>
        /// Counts every FloodWater on the map and switches the weather to Clear at 555 or more,
        /// which turns on the extinguishing branch in Tick for all tiles.
        /// </summary>
        private void endFlood()
        {
            ThingDef floodWaterDef = ThingDef.Named("FloodWater");
            List<Thing> floodTiles = Find.ListerThings.ThingsOfDef(floodWaterDef).Where(d => d.def.defName == "FloodWater").ToList();
            if (floodTiles.Count() >= 555)
            {
                Find.WeatherManager.TransitionTo(WeatherDef.Named("Clear"));
            }
        }


    }
}
