/*
 * A nest building that spawns 12 Buzzant pawns around itself on first setup, then on every tick
 * clears its own faction and any Deconstruct designation. Every 360 ticks it rolls for an extra
 * wave of 6–21 Buzzants, sent only while fewer than 200 exist, or for a rare logged swarm of
 * 100–199. In the same cycle it checks health thresholds of 9000, 5000 and 1000 in order, and each
 * threshold sends one reinforcement wave once. The three wave flags make the stages advance at
 * most one per cycle.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.SquadAI;
using UnityEngine;
using Verse;
using System;
using System.Linq;

namespace DalbeVo
{
    public class Spawner_BuzzantHill : Building
    {
        /// <summary>
        /// Guards the initial spawn, so SpawnSetup adds the 12 starting Buzzants only once per
        /// instance.
        /// </summary>
        private bool justspawned = true;
        //下次增兵的时间计时
        private int countdown = 360;
        /// <summary>
        /// Set in order by the three health checks. Tick tests only the first unset one each cycle.
        /// </summary>
        private bool firstWaveSent = false;
        private bool secondWaveSent = false;
        private bool lastWaveSent = false;
        public override void SpawnSetup()
        {
            base.SpawnSetup();

            if (justspawned)
            {
                // Each pawn is generated with no faction and placed on a random cell among the
                // eight around the hill.
                for (int i = 0; i < 12; i++)
                {
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                justspawned = false;
            }
        }
        private void removeDesignation()
        {
            //移除标记
            Designation designation = getDesignationOnSelf();
            // Tick calls this every tick, so a Deconstruct order placed on the hill is gone by the
            // next tick.
            if (designation != null) Find.DesignationManager.RemoveDesignation(designation);

        }

        private Designation getDesignationOnSelf()
        {
            return Find.DesignationManager.DesignationOn(this, DefDatabase<DesignationDef>.GetNamed("Deconstruct", true));
        }
        public override void Tick()
        {
            // The faction reset and designation removal run on every tick, before the countdown.
            base.Tick();
            //反适用强制去掉敌对
            SetFactionDirect(null);
            removeDesignation();


            //供刷新敌人增量的计时
            if (countdown > 0)
            {
                // The countdown is in ticks, so one cycle is 360 ticks.
                countdown--;
            }
            //每过设置秒数，刷新敌人增量，>
            if (countdown == 0)
            {
                // Only rolls of 1, 26, 111 or 256 send an extra wave and a roll of 7 the great
                // swarm, about 5 in 333 cycles.
                int random = UnityEngine.Random.Range(0, 333);
                if (random == 26 || random == 256 || random == 333 || random == 1 || random == 111 || random == 7)
                {

                    if (random == 7)
                    {
                        
                        String text = "本地的变异蚂蚁巢穴开始在这个区域繁衍下去,大量的变异蚂蚁从巢穴涌出.                                                                                  ";
                        // The swarm that follows this message is not limited by the 200-pawn check
                        // used for ordinary waves.
                        Find.History.AddGameEvent(text, GameEventType.Birthday, true);
                        for (int i = 0, count = UnityEngine.Random.Range(100, 200); i < count; i++)
                        {
                            Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                            IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                            GenSpawn.Spawn(pawn1, near);
                        }
                    }
                    else
                    {
                        // The Buzzant def is looked up by label. First throws
                        // InvalidOperationException if no def has that label.
                        List<ThingDef> buzzantDefs = DefDatabase<ThingDef>.AllDefs.Where(def => def.label == "Buzzant").ToList();
                        ThingDef buzzant = buzzantDefs.First<ThingDef>();
                        //增兵
                        List<Pawn> buzzants = Find.ListerPawns.AllPawns.Where(p => p.def == buzzant).ToList();
                        // Ordinary waves are skipped once 200 or more Buzzant pawns exist, but a
                        // wave can still pass the limit: 195 existing plus a 21-pawn wave gives
                        // 216.
                        if (buzzants.Count() < 200)
                        {
                            for (int i = 0, count = UnityEngine.Random.Range(6, 22); i < count; i++)
                            {
                                Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                                IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                                GenSpawn.Spawn(pawn1, near);
                            }
                        }
                    }
                }

                // Only the first unsent stage is tested each cycle. A hill dropping from above
                // 9000 to 500 in one burst sends its three waves on three successive cycles, 360
                // ticks apart.
                if (firstWaveSent == false)
                {
                    lessthan9000();
                }
                else if (secondWaveSent == false)
                {
                    lessthan5000();
                }
                else if (lastWaveSent == false)
                {
                    lessthan1000();
                }
                // Resetting here starts the next 360-tick cycle, so the countdown is zero only
                // within this tick.
                countdown = 360;
            }
        }
        /// <summary>
        /// Below 9000 health, sends 6–21 Buzzants and marks the first stage done. Above it nothing
        /// changes, and the check repeats next cycle.
        /// </summary>
        public void lessthan9000()
        {
            if (this.health < 9000)
            {
                for (int i = 0, count = UnityEngine.Random.Range(6, 22); i < count; i++)
                {
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                firstWaveSent = true;
            }
        }
        /// <summary>
        /// Second stage: below 5000 health, sends 8–21 Buzzants.
        /// </summary>
        public void lessthan5000()
        {
            if (this.health < 5000 )
            {
                for (int i = 0, count = UnityEngine.Random.Range(8, 22); i < count; i++)
                {
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                secondWaveSent = true;
            }
        }
        /// <summary>
        /// Last stage: below 1000 health, sends 12–21 Buzzants. After it, Tick sends no more health
        /// waves.
        /// </summary>
        public void lessthan1000()
        {
            if (this.health < 1000)
            {
                for (int i = 0, count = UnityEngine.Random.Range(12, 22); i < count; i++)
                {
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                lastWaveSent = true;
            }
        }
    }
}
