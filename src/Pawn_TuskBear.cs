/*
 * A pawn that ticks its own set of trackers and, while not panicking, counts down to hunt checks.
 * When fed and not burning it checks every 300 ticks, and otherwise every 2000–2999 ticks. A check
 * starts a Kill job on the closest reachable pawn within 10 cells that is of another def and is
 * either smaller or faced by an urgently hungry bear. Blunt damage reaches it halved. Bullet, stab
 * and cut hits try to send it into a panic break, which pauses the countdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;
using RimWorld;
using RimWorld.SquadAI;

namespace DalbeVo
{
    class Pawn_TuskBear : Pawn
    {
        public override void Tick()
        {
            // With the noAnimals debug setting on, a non-humanoid pawn removes itself instead of
            // ticking.
            if (DebugSettings.noAnimals && !RaceProps.humanoid)
            {
                this.Destroy(DestroyMode.Vanish);
            }
            else
            {
                // Movement is skipped while a stance occupies the full body, but the other
                // trackers still tick.
                if (!this.stances.FullBodyBusy)
                {
                    this.pather.PatherTick();
                }
                this.drawer.DrawTrackerTick();
                this.healthTracker.HealthTick();
                this.stances.StanceTrackerTick();
                // Each optional tracker is null-checked. The food and jobs trackers are used below
                // without checks, so hunting relies on both being present.
                if (this.equipment != null)
                {
                    this.equipment.EquipmentTrackerTick();
                }
                if (this.jobs != null)
                {
                    this.jobs.JobTrackerTick();
                }
                if (this.carryHands != null)
                {
                    this.carryHands.CarryHandsTick();
                }
                if (this.talker != null)
                {
                    this.talker.TalkTrackerTick();
                }
                if (this.psychology != null)
                {
                    this.psychology.PsychologyTick();
                }
                if (this.food != null)
                {
                    this.food.FoodTick();
                }
                if (this.rest != null)
                {
                    this.rest.RestTick();
                }
                if (this.prisoner != null)
                {
                    this.prisoner.PrisonerTrackerTick();
                }
                if (this.skills != null)
                {
                    this.skills.SkillsTick();
                }
                if (this.thinker != null)
                {
                    this.thinker.MindTick();
                }
                if (this.playerController != null)
                {
                    this.playerController.PlayerControllerTick();
                }
                // The countdown only runs while the bear isn't panicking, so a panic break freezes
                // it at its current value.
                if (MindState.Sanity != SanityState.Panic)
                {
                    if (Time > 0)
                    {
                        Time--;
                    }
                    // Fed means not Hungry and a food level of at least 60. A fed bear that is not
                    // burning drops its current jobs, starts a hunt and checks again 300 ticks
                    // later. Otherwise the next check waits 2000 to 2999 ticks, since Unity's int
                    // Range excludes the max.
                    if (Time == 0)
                    {
                        bool burning = FireUtility.IsBurning(this);
                        if (burning)
                        {
                            Time = UnityEngine.Random.Range(2000, 3000);
                        }
                        bool hungry = food.Food.Hungry || food.Food.CurLevel < 60f;
                        if (burning || hungry)
                        {                           
                            Time = UnityEngine.Random.Range(2000, 3000);
                        }
                        else
                        {
                            // Current jobs are stopped first so the Kill job started by
                            // KillSomething can take over. If no prey is found, nothing new is
                            // started here.
                            jobs.StopAll(false);
                            KillSomething();
                            Time = 300;
                        }                       
                    }
                }
            }
        }
        /// <summary>
        /// Blunt damage is halved and truncated, e.g. 15 becomes (int)7.5 = 7, and goes only to the
        /// base handler. Other types pass through whole, with drawer, stance, job, squad and health
        /// notifications after the base call.
        /// </summary>
        public override void PostApplyDamage(DamageInfo dinfo)
        {
            if (dinfo.Def == DamageTypeDefOf.Blunt)
            {
                DamageInfo newDamage = new DamageInfo(dinfo.Def, (int)(dinfo.Amount * 0.5f), dinfo.Instigator, dinfo.Direction, null);
                base.PostApplyDamage(newDamage);
            }
            else
            {
                // Bullet, stab and cut each try a panic break. A break that takes hold pauses the
                // hunting countdown in Tick.
                if (dinfo.Def == DamageTypeDefOf.Bullet)
                {
                    PsychologyUtility.TryDoMentalBreak(this, SanityState.Panic);
                }
                if (dinfo.Def == DamageTypeDefOf.Stab)
                {
                    PsychologyUtility.TryDoMentalBreak(this, SanityState.Panic);
                }
                if (dinfo.Def == DamageTypeDefOf.Cut)
                {
                    PsychologyUtility.TryDoMentalBreak(this, SanityState.Panic);
                }
                base.PostApplyDamage(dinfo);
                this.drawer.Notify_DamageApplied(dinfo);
                this.stances.Notify_DamageTaken(dinfo);
                this.jobs.Notify_DamageTaken(dinfo);
                // A bear in no squad has no brain, so the squad is told of the hit only when one
                // exists.
                Brain squadBrain = this.GetSquadBrain();
                if (squadBrain != null)
                {
                    squadBrain.Notify_PawnTookDamage(this, dinfo);
                }
                this.healthTracker.PostApplyDamage(dinfo);
            }
        }
        /// <summary>
        /// Collects every listed pawn that passes isPossiblePrey and starts a Kill job on the
        /// closest one reachable by touch. The 9999 distance cap is far looser than the 10-cell
        /// rule, so that rule sets the range.
        /// </summary>
        private void KillSomething()
        {
            RegionTraverseParameters traverseParams = RegionTraverseParameters.For(this, true);
            IEnumerable<Pawn> possiblePrey = from prey in Find.ListerPawns.AllPawns
                        where isPossiblePrey(prey, this)
                        select prey;
            Pawn target = GenClosest.ClosestThingReachableGlobal(base.Position, possiblePrey, PathMode.Touch, traverseParams, 9999f) as Pawn;
            if (target != null)
            {
                Job job = new Job(DefDatabase<JobDef>.GetNamed("Kill", true), target);
                this.jobs.StartJob(job);
            }
        }
        /// <summary>
        /// Prey must be another pawn of a different def, within 10 cells and reservable by the
        /// bear. It must also be smaller in body size, or the bear must be urgently hungry. For
        /// example, a hunter of size 2 accepts a pawn of size 1.0, but a pawn of size 2.5 only when
        /// starving.
        /// </summary>
        private bool isPossiblePrey(Pawn prey, Pawn hunter)
        {
            return (!(hunter == prey)) && !isFriendly(hunter, prey) && isNearby(hunter, prey) 
                && canReserve(hunter, prey, ReservationType.All) 
                && ((prey.RaceProps.bodySize < hunter.RaceProps.bodySize) || hunter.food.Food.UrgentlyHungry);
        }


        /// <summary>
        /// Same-def pawns count as friendly, so bears never pick each other. Faction plays no part.
        /// </summary>
        private bool isFriendly(Pawn hunter,Pawn prey)
        {
            return prey.def == hunter.def;
        }
        private bool canReserve(Pawn pawn, Thing target, ReservationType reserveType)
        {
            return pawn.CanReserve(target, reserveType);
        }
        private bool isNearby(Pawn pawn, Thing thing)
        {
            // Squared distance avoids a square root, and 100 is 10 squared. An offset of (6,8)
            // gives 36+64 = 100 and passes.
            return (pawn.Position.ToVector3() - thing.Position.ToVector3()).sqrMagnitude <= 100f;
        }
        /// <summary>
        /// Ticks left until the next hunt check. A new bear first checks after 180 non-panicking
        /// ticks, and Tick then resets this to 300 or 2000–2999.
        /// </summary>
        private int Time = 180;
        
    }
}
