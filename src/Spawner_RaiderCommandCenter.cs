/*
 * Turns a building into a pirate stronghold that fights back in stages. On first spawn it
 * surrounds itself with six pirate pawns. After that, Tick runs a 360-tick cycle. Each cycle may
 * call a raid from a hostile pirate faction, then checks the building's health against 2000, 1300
 * and 500, which release six, nine and twelve defenders in that order. The three wave flags let
 * each wave fire once and in sequence, so at most one wave goes out per cycle. The summon array is
 * the shared table of pawn kind names that every spawning loop picks from.
 */
using System;
using System.Linq;
using Verse;
using Verse.AI;
using RimWorld;
using UnityEngine;
using RimWorld.SquadAI;

namespace DalbeVo
{
    public class Spawner_RaiderCommandCenter : Building
    {
        /// <summary>
        /// Guards the opening spawn so it runs on the first SpawnSetup only.
        /// </summary>
        private bool justspawned = true;
        /// <summary>
        /// Ticks left until the next raid roll and wave check.
        /// </summary>
        private int countdown = 360;
        /// <summary>
        /// Wave flags are tested in order by Tick; a later wave is tried only once every earlier
        /// flag is true.
        /// </summary>
        private bool firstWaveSent = false;
        private bool secondWaveSent = false;
        private bool lastWaveSent = false;
        /// <summary>
        /// Pawn kind names, filled in by each spawning method before it picks from them.
        /// </summary>
        private String[] summon = new String[6];

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            if (justspawned)
            {
                summon[0] = "Drifter";
                summon[1] = "Scavenger";
                summon[2] = "Pirate";
                summon[3] = "Mercenary";
                summon[4] = "MercenarySniper";
                summon[5] = "Grenadier";
                for(int i = 0; i < 6; i++)
                {
                    // Integer Range excludes its upper bound, so the index runs from 0 to 4.
                    int rand = UnityEngine.Random.Range(0, 5);
                    // Defenders join the first Pirate faction found, without the hostility filter
                    // the raids use.
                    Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Pirate"));
                    Pawn p = PawnGenerator.GeneratePawn(PawnKindDef.Named(summon[rand]), faction);
                    KingUtility.GetSquadBrain(p);
                    // A fresh adjacent cell among the eight around the building is drawn for each
                    // pawn.
                    IntVec3 c = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(p, c);
                }
                justspawned = false;
            }
        }

        private void removeDesignation()
        {
            Designation designationOnSelf = this.getDesignationOnSelf();
            if (designationOnSelf != null)
            {
                Find.DesignationManager.RemoveDesignation(designationOnSelf);
            }
        }

        private Designation getDesignationOnSelf()
        {
            return Find.DesignationManager.DesignationOn(this, DefDatabase<DesignationDef>.GetNamed("Deconstruct", true));
        }

        public override void Tick()
        {
            base.Tick();
            // Runs every tick, so the building stays without a faction and any Deconstruct order
            // placed on it is dropped within a tick.
            SetFactionDirect(null);
            removeDesignation();
            if (countdown > 0)
            {
                countdown--;
            }
            if (countdown == 0)
            {
                // Upper bound is exclusive, so values run from 0 to 332. Only the listed values in
                // that range start a raid, about 6 in 333 per check; 7 the great one.
                int rand = UnityEngine.Random.Range(0, 333);
                if (rand == 26 || rand == 256 || rand == 333 || rand == 1 || rand == 111 || rand == 199 || rand == 7)
                {
                    // A roll of 7 gives a fixed 9999-point raid announced in the history; the
                    // other hits give an unannounced raid of random size.
                    if (rand == 7)
                    {
                        string eventText = "海盗们一心想摧毁殖民地," +
                            "海盗集团正冲向殖民地.                                                                                        ";
                        Find.History.AddGameEvent(eventText, GameEventType.Conflict, true, string.Empty);
                        IncidentParms parms = new IncidentParms();
                        parms.points = 9999f;
                        // Picks at random among Pirate-def factions that are hostile to the
                        // colony.
                        parms.faction = Find.FactionManager.AllFactions.Where(fac => fac.IsHostileToward(Faction.OfColony) && fac.def.defName == "Pirate").RandomElement();
                        parms.raidStyle = RaidStyle.ImmediateAttack;
                        parms.raidArrivalMode = PawnsArriveMode.EdgeWalkIn;
                        IncidentDef.Named("RaidEnemy").Worker.TryExecute(parms);
                    }
                    else
                    {
                        IncidentParms parms = new IncidentParms();
                        // Integer Range gives 100 to 999 points, stored in the float field.
                        parms.points = UnityEngine.Random.Range(100, 1000);
                        parms.faction = Find.FactionManager.AllFactions.Where(fac => fac.IsHostileToward(Faction.OfColony) && fac.def.defName == "Pirate").RandomElement();
                        parms.raidStyle = RaidStyle.ImmediateAttack;
                        parms.raidArrivalMode = PawnsArriveMode.EdgeWalkIn;
                        IncidentDef.Named("RaidEnemy").Worker.TryExecute(parms);
                    }
                }

                // Only the first unsent wave is tested in each cycle. For example, if health has
                // already dropped to 400, the first check sends six pawns, the next cycle sends
                // nine, and the one after that sends twelve.
                if (firstWaveSent == false)
                {
                    lessthan2000();
                }
                else if (secondWaveSent == false)
                {
                    lessthan1300();
                }
                else if (lastWaveSent == false)
                {
                    lessthan500();
                }

                // Reset happens whether or not anything fired, so checks come every 360 ticks.
                countdown = 360;

            }
        }

        /// <summary>
        /// Sends six pawns once health is below 2000; otherwise Tick tries again next cycle.
        /// </summary>
        public void lessthan2000()
        {
            if (this.health < 2000)
            {
                summon[0] = "Drifter";
                summon[1] = "Scavenger";
                summon[2] = "Pirate";
                summon[3] = "Mercenary";
                summon[4] = "MercenarySniper";
                summon[5] = "Grenadier";
                for (int i = 0; i < 6; i++)
                {
                    int rand = UnityEngine.Random.Range(0, 5);
                    Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Pirate"));
                    Pawn p = PawnGenerator.GeneratePawn(PawnKindDef.Named(summon[rand]), faction);
                    KingUtility.GetSquadBrain(p);
                    IntVec3 c = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(p, c);
                }
                firstWaveSent = true;
            }
        }

        /// <summary>
        /// Nine pawns below 1300 health, reached only after the first wave is marked sent.
        /// </summary>
        public void lessthan1300()
        {
            if (this.health < 1300)
            {
                // Same kind table and adjacent-cell spawning as the opening spawn, refilled on
                // each pass.
                for (int i = 0; i < 9; i++)
                {
                    summon[0] = "Drifter";
                    summon[1] = "Scavenger";
                    summon[2] = "Pirate";
                    summon[3] = "Mercenary";
                    summon[4] = "MercenarySniper";
                    summon[5] = "Grenadier";
                    int rand = UnityEngine.Random.Range(0, 5);
                    Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Pirate"));
                    Pawn p = PawnGenerator.GeneratePawn(PawnKindDef.Named(summon[rand]), faction);
                    KingUtility.GetSquadBrain(p);
                    IntVec3 c = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(p, c);
                }
                secondWaveSent = true;
            }
        }

        /// <summary>
        /// Twelve pawns below 500 health; after this no wave is checked, though the raid rolls go
        /// on.
        /// </summary>
        public void lessthan500()
        {
            if (this.health < 500)
            {
                for (int i = 0; i < 12; i++)
                {
                    summon[0] = "Drifter";
                    summon[1] = "Scavenger";
                    summon[2] = "Pirate";
                    summon[3] = "Mercenary";
                    summon[4] = "MercenarySniper";
                    summon[5] = "Grenadier";
                    int rand = UnityEngine.Random.Range(0, 5);
                    Faction faction = Find.FactionManager.FirstFactionOfDef(FactionDef.Named("Pirate"));
                    Pawn p = PawnGenerator.GeneratePawn(PawnKindDef.Named(summon[rand]), faction);
                    KingUtility.GetSquadBrain(p);
                    IntVec3 c = GenAdj.RandomAdjSquare8Way(base.Position);
                    GenSpawn.Spawn(p, c);
                }
                lastWaveSent = true;
            }
        }

    }
}
