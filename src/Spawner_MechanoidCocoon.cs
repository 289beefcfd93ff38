/*
 * A cocoon building that, on first setup, spawns one Centipede of the first Mechanoid faction on
 * its own cell with a Steal duty. Each tick it clears its faction and any Deconstruct designation.
 * Every 360 ticks it may call a siege raid by a random Mechanoid faction hostile to the colony,
 * worth 100–999 points, or 9999 on the rare logged roll. Health thresholds of 2600, 1800 and 700
 * are checked in order, one stage per cycle, adding one, two and then three Centipedes.
 */
using RimWorld;
using RimWorld.SquadAI;
using UnityEngine;
using Verse;
using Verse.AI;
using System;
using System.Linq;

namespace DalbeVo
{
    public class Spawner_MechanoidCocoon : Building
    {
        /// <summary>
        /// Keeps the starting Centipede from being spawned again if SpawnSetup runs again on the
        /// same instance.
        /// </summary>
        private bool justspawned = true;
        //下次增兵的时间计时
        private int countdown = 360;
        private bool firstWaveSent = false;
        private bool secondWaveSent = false;
        private bool lastWaveSent = false;
        public override void SpawnSetup()
        {
            base.SpawnSetup();

            if (justspawned)
            {
                // Spawned pawns join the first faction of the Mechanoid def, unlike the raids
                // below, which pick a matching hostile faction at random.
                Faction mechanoid = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Mechanoid"));
                Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Centipede"), mechanoid);
                pawn1.GetSquadBrain();
                IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                // The Centipede is placed on the cocoon's own cell and then given a Steal duty
                // through its mind state.
                GenSpawn.Spawn(pawn1, base.Position);
                pawn1.MindState.duty = new PawnDuty(DutyType.Steal);
                justspawned = false;
            }
        }
        private void removeDesignation()
        {
            //移除标记
            Designation designation = getDesignationOnSelf();
            if (designation != null) Find.DesignationManager.RemoveDesignation(designation);

        }

        private Designation getDesignationOnSelf()
        {
            return Find.DesignationManager.DesignationOn(this, DefDatabase<DesignationDef>.GetNamed("Deconstruct", true));
        }
        public override void Tick()
        {
            // As on the hill, the faction and any Deconstruct designation are cleared on every
            // tick before the countdown runs.
            base.Tick();
            //反适用强制去掉敌对
            SetFactionDirect(null);
            removeDesignation();


            
            //供刷新敌人增量的计时
            if (countdown > 0)
            {
                countdown--;
            }
            //每过设置秒数，刷新敌人增量，>
            if (countdown == 0)
            {
                // Uses the same roll as the hill, so about 5 in 333 cycles call a raid, a roll of 7
                // the great one.
                int random = UnityEngine.Random.Range(0, 333);
                if (random == 26 || random == 256 || random == 333 || random == 1 || random == 111 || random == 7)
                {

                    if (random == 7)
                    {
                        String text = "机甲们执意要摧毁殖民地,一只机甲部队直奔殖民地而来.                                                                                      ";
                        Find.History.AddGameEvent(text, GameEventType.Birthday, true);
                        IncidentParms parms = new IncidentParms();
                        // The rare roll gets a fixed 9999-point budget, against 100–999 for
                        // ordinary rolls. Both arrive as a siege walking in from the map edge.
                        parms.points = 9999;
                        // Only factions hostile to the colony whose def is named Mechanoid
                        // qualify, and RandomElement picks one of them.
                        parms.faction = Verse.GenLinq.RandomElement(from fac in Find.FactionManager.AllFactions
                                                                    where fac.IsHostileToward(Faction.OfColony) && fac.def.defName == "Mechanoid" select fac);
                        parms.raidStyle = RaidStyle.Siege;
                        parms.raidArrivalMode = PawnsArriveMode.EdgeWalkIn;
                        // The return value of TryExecute is not checked, so a raid that fails to
                        // start is not retried this cycle.
                        IncidentDef.Named("RaidEnemy").Worker.TryExecute(parms);
                    }
                    else
                    {
                        IncidentParms parms = new IncidentParms();
                        // Range(100, 1000) yields 100 to 999 points; a roll of 450 gives a
                        // 450-point siege.
                        parms.points = UnityEngine.Random.Range(100, 1000);
                        parms.faction = Verse.GenLinq.RandomElement(from fac in Find.FactionManager.AllFactions
                                                                    where fac.IsHostileToward(Faction.OfColony) && fac.def.defName == "Mechanoid"
                                                                    select fac);
                        parms.raidStyle = RaidStyle.Siege;
                        parms.raidArrivalMode = PawnsArriveMode.EdgeWalkIn;
                        IncidentDef.Named("RaidEnemy").Worker.TryExecute(parms);
                    }
                }

                // Only one stage is tested per cycle. Health falling from above 2600 to below 700
                // at once brings 1, 2 and then 3 Centipedes over three cycles, six in all.
                if (firstWaveSent == false)
                {
                    lessthan2600();
                }
                else if (secondWaveSent == false)
                {
                    lessthan1800();
                }
                else if (lastWaveSent == false)
                {
                    lessthan700();
                }
                countdown = 360;
            }
        }
        /// <summary>
        /// First stage: below 2600 health, sends one Centipede to a random adjacent cell.
        /// </summary>
        public void lessthan2600()
        {
            if (this.health < 2600)
            {
                Faction mechanoid = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Mechanoid"));
                Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Centipede"), mechanoid);
                pawn1.GetSquadBrain();
                IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                GenSpawn.Spawn(pawn1, near);
                firstWaveSent = true;
            }
        }
        /// <summary>
        /// Second stage: below 1800 health, sends two Centipedes, each to its own random adjacent
        /// cell, and the two cells may coincide.
        /// </summary>
        public void lessthan1800()
        {
            if (this.health < 1800 )
            {
                for (int i = 0; i < 2; i++)
                {
                    Faction mechanoid = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Mechanoid"));
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Centipede"), mechanoid);
                    pawn1.GetSquadBrain();
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                secondWaveSent = true;
            }
        }
        /// <summary>
        /// Last stage: below 700 health, sends three Centipedes. Once it has run, Tick stops
        /// checking health.
        /// </summary>
        public void lessthan700()
        {
            if (this.health < 700)
            {
                for (int i = 0; i < 3; i++)
                {
                    Faction mechanoid = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Mechanoid"));
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Centipede"), mechanoid);
                    pawn1.GetSquadBrain();
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                lastWaveSent = true;
            }
        }
    }
}
