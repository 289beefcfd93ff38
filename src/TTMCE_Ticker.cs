/*
 * A building that times trader arrivals. A 300000-tick cycle counts down in month, and within it
 * tradingShipTime counts down to a random tick where fetchTrader gets one chance to bring a
 * trader. oneShip blocks a second attempt in the same cycle. When the cycle ends, a new arrival
 * time is drawn once an attempt has already happened.
 */
using System;
using Verse;
using RimWorld;
using UnityEngine;

	namespace DalbeVo
	{
    	public class TTMCE_Ticker: Building
		{
			private int month=300000;
			private int tradingShipTime = UnityEngine.Random.Range(20000,300000);
			private bool Initialized=false;
			private bool oneShip=false;

		public override void SpawnSetup()
        {
			base.SpawnSetup();
        }
		public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.LookValue<int>(ref this.month, "Month", 0, false);
            Scribe_Values.LookValue<int>(ref this.tradingShipTime, "TradingShipTime", 0, false);
            Scribe_Values.LookValue<bool>(ref this.Initialized, "initializer", false, false);
        }
		

		public override void Tick()
		{
			base.Tick();
			if(this.month >= 0)
			{
				this.month--;
			}
			if(this.month == 0)
				 {
					this.month=300000;
					oneShip=false;
					if(this.Initialized)
					{
						this.tradingShipTime= UnityEngine.Random.Range(20000,300000);
					}
				}
			if(this.tradingShipTime >= 0)
			{
				this.tradingShipTime--;
			}
			if(this.tradingShipTime == 0)
			{
				if(this.oneShip == false)
				{
					this.fetchTrader();
					this.oneShip=true;
					this.Initialized=true;
				}
			}
		}
		/// <summary>
		/// Proceeds on a roll of 55 to 99 (45%) and only when the colonists have a comms console.
		/// It then brings a slaver trader on a roll of 85 or more (15%) and a general trader
		/// otherwise, so the slaver chance per attempt is 6.75%.
		/// </summary>
		public void fetchTrader()
		{
			
			int rand=UnityEngine.Random.Range(0,100);
			if(rand >= 55)
			{
				if(Find.ListerBuildings.ColonistsHaveBuilding(ThingDefOf.CommsConsole))
				{
					int rand2=UnityEngine.Random.Range(0,100);
					if(rand2 >=85)
					{
						IncidentParms parms2 = new IncidentParms();
						IncidentDef.Named("TraderArrivalSlaver").Worker.TryExecute(parms2);
					}
					else
					{
    					IncidentParms parms2 = new IncidentParms();
						IncidentDef.Named("TraderArrivalGeneral").Worker.TryExecute(parms2);
					}
    			}
			}
		}
		}
	}
