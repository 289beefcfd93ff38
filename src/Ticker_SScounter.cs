/*
 * A building that flickers the weather. Every 5 ticks, for 9 to 32 steps, it alternates between
 * clear and dark, starting with clear. Once the steps run out, it restores clear if the last step
 * was dark and then vanishes.
 */
using System;
using RimWorld;
using Verse;
using UnityEngine;

namespace DalbeVo
{
    public class Ticker_SScounter:Building
    {
		private int time;
		private int count;
		private bool trans;
		
		public Ticker_SScounter()
		{
			this.time=5;
			this.count=UnityEngine.Random.Range(9,33);
			this.trans=false;
		}

        public override void ExposeData()
        {
            base.ExposeData();
        }

		public override void SpawnSetup()
        {
			base.SpawnSetup();
        }

		public override void Tick()
		{

			if (this.time>0)
			{
				time--;
			}

			if(this.time == 0)
			{
				if(this.count>0)
				{
					// Each step requests the same transition three times in a row.
					int i=3;
					if(this.trans == true)
					{
						while(i>0)
						{
							Find.WeatherManager.TransitionTo(WeatherDef.Named("Dark"));
							i--;
						}
						this.trans=false;
					}
					else
					{
						while(i>0)
						{
							Find.WeatherManager.TransitionTo(WeatherDef.Named("Clear"));
							i--;
						}
						this.trans=true;
					}
					this.time=5;
					this.count--;
				}
				else
				{
					if(trans == false)
					{
						Find.WeatherManager.TransitionTo(WeatherDef.Named("Clear"));
					}
					this.Destroy(DestroyMode.Vanish);
				}
			}
		}
    }
}
