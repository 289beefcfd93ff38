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
        /// Only the first SpawnSetup of this instance releases the opening 12 buzzants.
        /// </summary>
        private bool justspawned = true;
        //下次增兵的时间计时
        private int sec = 360;
        private bool less15 = false;
        private bool less10 = false;
        private bool less2 = false;
        public override void SpawnSetup()
        {
            base.SpawnSetup();

            bool flag = justspawned;
            if (flag)
            {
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
            bool flag = designation != null;
            if (flag) Find.DesignationManager.RemoveDesignation(designation);

        }

        private Designation getDesignationOnSelf()
        {
            return Find.DesignationManager.DesignationOn(this, DefDatabase<DesignationDef>.GetNamed("Deconstruct", true));
        }
        public override void Tick()
        {
            // Clearing the faction and the Deconstruct designation every tick keeps the nest
            // unowned and stops a deconstruct order from lasting.
            base.Tick();
            //反适用强制去掉敌对
            SetFactionDirect(null);
            removeDesignation();


            //供刷新敌人增量的计时
            if (sec > 0)
            {
                // sec counts ticks, so one cycle is 360 ticks.
                sec--;
            }
            //每过设置秒数，刷新敌人增量，>
            if (sec == 0)
            {
                // Only rolls of 1, 26, 111 or 256 send an extra wave and a roll of 7 the great
                // swarm, about 5 in 333 cycles.
                int random = UnityEngine.Random.Range(0, 333);
                bool flag = random == 26 || random == 256 || random == 333 || random == 1 || random == 111 || random == 7;
                if (flag)
                {

                    bool flag5 = random == 7;
                    if (flag5)
                    {
                        
                        String log = "本地的变异蚂蚁巢穴开始在这个区域繁衍下去,大量的变异蚂蚁从巢穴涌出.                                                                                  ";
                        Find.History.AddGameEvent(log, GameEventType.Birthday, true);
                        for (int i = 0, count = UnityEngine.Random.Range(100, 200); i < count; i++)
                        {
                            Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                            IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                            GenSpawn.Spawn(pawn1, near);
                        }
                    }
                    else
                    {
                        // First() throws unless some ThingDef is labelled "Buzzant".
                        List<ThingDef> tmdef = DefDatabase<ThingDef>.AllDefs.Where(def => def.label == "Buzzant").ToList();
                        ThingDef buzzant = tmdef.First<ThingDef>();
                        //增兵
                        List<Pawn> hunterlist = Find.ListerPawns.AllPawns.Where(p => p.def == buzzant).ToList();
                        // Extra waves stop once 200 or more buzzants exist.
                        if (hunterlist.Count() < 200)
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

                // Damage waves fire once each, in order, and at most one per cycle. A nest
                // dropping straight below 1000 health releases them on three cycles, 360 ticks
                // apart.
                if (less15 == false)
                {
                    lessthan15();
                }
                else if (less10 == false)
                {
                    lessthan10();
                }
                else if (less2 == false)
                {
                    lessthan2();
                }
                // The cycle restarts whether or not anything spawned.
                sec = 360;
            }
        }
        /// <summary>
        /// Thresholds are absolute health points, not percentages.
        /// </summary>
        public void lessthan15()
        {
            if (this.health < 9000)
            {
                for (int i = 0, count = UnityEngine.Random.Range(6, 22); i < count; i++)
                {
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                less15 = true;
            }
        }
        public void lessthan10()
        {
            if (this.health < 5000 )
            {
                for (int i = 0, count = UnityEngine.Random.Range(8, 22); i < count; i++)
                {
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                less10 = true;
            }
        }
        public void lessthan2()
        {
            if (this.health < 1000)
            {
                for (int i = 0, count = UnityEngine.Random.Range(12, 22); i < count; i++)
                {
                    Pawn pawn1 = PawnGenerator.GeneratePawn(PawnKindDef.Named("Buzzant"), null);
                    IntVec3 near = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(pawn1, near);
                }
                less2 = true;
            }
        }
    }
}
