// Stands in for the game: jobs and their drivers and toils, think nodes, duties and sanity.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse.AI
{
    public enum SanityState { Normal, None, Minor, Insane, DazedWander, Panic, Mauling, TantrumAnger, Warden, JobRunning }
    public enum JobCondition { Succeeded, Incompletable, InterruptForced }
    public enum TargetIndex { A, B }
    public enum PathMode { Touch }
    public enum DutyType { Wander, Steal, SlaveAssault, Build }
    public enum ToilCompleteMode { Instant, Delay, Never }

    public class PawnDuty
    {
        public DutyType type;

        public PawnDuty(DutyType type)
        {
            this.type = type;
        }
    }

    public class Job
    {
        public JobDef def;
        public TargetPack targetA;

        public Job(JobDef def)
        {
            this.def = def;
        }

        public Job(JobDef def, TargetPack targetA)
        {
            this.def = def;
            this.targetA = targetA;
        }

        /// <summary>
        /// The index is ignored: this stub always returns targetA, where the game's job returns the
        /// target that the index names.
        /// </summary>
        public TargetPack GetTarget(TargetIndex ind)
        {
            return targetA;
        }
    }

    public class JobPackage
    {
        public Job job;

        public JobPackage(Job job)
        {
            this.job = job;
        }
    }

    public class Toil
    {
        public Action initAction;
        public Action tickAction;
        public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
        public int defaultDuration;
    }

    /// <summary>
    /// Runs its toils in order: instant toils pass at once, others tick until they end or jump.
    /// </summary>
    public abstract class JobDriver
    {
        public Pawn pawn;
        public Job job;
        private List<Toil> toils;
        private readonly List<Func<bool>> failConditions = new List<Func<bool>>();
        private int index;
        private bool initDone;
        private int version;
        private int ticksLeftThisToil;

        /// <summary>
        /// The driver being run now: toils act for it.
        /// </summary>
        [ThreadStatic] public static JobDriver Current;

        public JobDriver(Pawn pawn)
        {
            this.pawn = pawn;
        }

        protected abstract IEnumerable<Toil> MakeNewToils();

        /// <summary>
        /// The condition argument is ignored: a despawned target always ends the job as
        /// Incompletable through the check in DriverTick, whatever condition the game would end it
        /// with.
        /// </summary>
        public void EndOnDespawned(TargetIndex ind, JobCondition condition)
        {
            failConditions.Add(() => job.GetTarget(ind).Thing != null && !job.GetTarget(ind).Thing.Spawned);
        }

        public void FailOn(Func<bool> condition)
        {
            failConditions.Add(condition);
        }

        public void JumpToToil(Toil toil)
        {
            index = toils.IndexOf(toil);
            initDone = false;
            version++;
        }

        public void ReadyForNextToil()
        {
            if (index + 1 >= toils.Count)
            {
                pawn.jobs.EndCurrentJob(JobCondition.Succeeded);
                return;
            }
            JumpToToil(toils[index + 1]);
        }

        public void DriverTick()
        {
            if (toils == null)
            {
                toils = MakeNewToils().ToList();
            }
            if (failConditions.Any(c => c()))
            {
                pawn.jobs.EndCurrentJob(JobCondition.Incompletable);
                return;
            }
            for (int guard = 0; guard < 20 && pawn.jobs.curDriver == this; guard++)
            {
                Current = this;
                Toil toil = toils[index];
                int v = version;
                if (!initDone)
                {
                    initDone = true;
                    ticksLeftThisToil = toil.defaultDuration;
                    if (toil.initAction != null)
                    {
                        toil.initAction();
                    }
                    if (v != version)
                    {
                        continue;
                    }
                }
                if (toil.defaultCompleteMode == ToilCompleteMode.Instant)
                {
                    ReadyForNextToil();
                    continue;
                }
                if (toil.tickAction != null)
                {
                    toil.tickAction();
                }
                if (v == version && toil.defaultCompleteMode == ToilCompleteMode.Delay && --ticksLeftThisToil <= 0)
                {
                    ReadyForNextToil();
                }
                return;
            }
        }
    }

    public class Pawn_JobTracker : PawnTracker
    {
        public Job curJob;
        public JobDriver curDriver;

        public Pawn_JobTracker(Pawn pawn) : base(pawn)
        {
        }

        public void StartJob(Job job)
        {
            curJob = job;
            curDriver = job.def.driverClass != null ? (JobDriver)Activator.CreateInstance(job.def.driverClass, pawn) : null;
            if (curDriver != null)
            {
                curDriver.job = job;
            }
        }

        /// <summary>
        /// Unlike the game, which goes on to find and start the pawn's next job, the stub only
        /// clears the job, the driver and the path destination, so the pawn stays idle until
        /// StartJob is called again.
        /// </summary>
        public void EndCurrentJob(JobCondition condition)
        {
            curJob = null;
            curDriver = null;
            pawn.pather.destination = IntVec3.Invalid;
        }

        /// <summary>
        /// ifLayingKeepLaying is ignored here.
        /// </summary>
        public void StopAll(bool ifLayingKeepLaying = false)
        {
            EndCurrentJob(JobCondition.InterruptForced);
        }

        public void JobTrackerTick()
        {
            if (curDriver != null && pawn.Spawned && !pawn.Downed)
            {
                curDriver.DriverTick();
            }
        }

        public void Notify_DamageTaken(DamageInfo dinfo)
        {
        }
    }

    public static class Toils_Combat
    {
        public static bool Touching(Pawn p, TargetPack t)
        {
            return Math.Abs(p.Position.x - t.Loc.x) <= 1 && Math.Abs(p.Position.z - t.Loc.z) <= 1;
        }

        /// <summary>
        /// Returns an empty instant toil, so no attack verb is chosen, unlike the game, which sets
        /// the job's verb here.
        /// </summary>
        public static Toil SetJobToUseToBestAttackVerb()
        {
            return new Toil();
        }

        public static Toil GotoCastPosition(TargetIndex ind)
        {
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.Never };
            toil.tickAction = () =>
            {
                JobDriver d = JobDriver.Current;
                TargetPack t = d.job.GetTarget(ind);
                if (Touching(d.pawn, t))
                {
                    d.ReadyForNextToil();
                }
                else
                {
                    d.pawn.pather.StartPath(t.Loc);
                }
            };
            return toil;
        }

        /// <summary>
        /// One melee blow of 10 Cut damage, then a cooldown of 30 ticks.
        /// </summary>
        public static Toil CastVerb(TargetIndex ind)
        {
            // Unlike the game, which uses the verb picked for the job, the blow is always 10 Cut
            // damage whatever the pawn wields, and a target without a Thing takes nothing.
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.Delay, defaultDuration = 30 };
            toil.initAction = () =>
            {
                JobDriver d = JobDriver.Current;
                Thing target = d.job.GetTarget(ind).Thing;
                if (target != null)
                {
                    target.TakeDamage(new DamageInfo(DamageTypeDefOf.Cut, 10, d.pawn));
                }
            };
            return toil;
        }
    }

    public static class Toils_Jump
    {
        public static Toil JumpIfCannotHitTarget(TargetIndex ind, Toil jumpTo)
        {
            Toil toil = new Toil();
            toil.initAction = () =>
            {
                JobDriver d = JobDriver.Current;
                if (!Toils_Combat.Touching(d.pawn, d.job.GetTarget(ind)))
                {
                    d.JumpToToil(jumpTo);
                }
            };
            return toil;
        }

        public static Toil Jump(Toil jumpTo)
        {
            Toil toil = new Toil();
            toil.initAction = () => JobDriver.Current.JumpToToil(jumpTo);
            return toil;
        }
    }

    public abstract class ThinkNode
    {
        public List<ThinkNode> subNodes = new List<ThinkNode>();

        public virtual void PostLoad()
        {
        }

        public abstract JobPackage TryIssueJobPackage(Pawn pawn);
    }

    /// <summary>
    /// Gives a walk to a random standable cell within 12 cells.
    /// </summary>
    public class JobGiver_Wander : ThinkNode
    {
        public override JobPackage TryIssueJobPackage(Pawn pawn)
        {
            return new JobPackage(new Job(JobDefOf.Goto, GenCellFinder.RandomStandableClosewalkCellNear(pawn.Position, 12)));
        }
    }

    public class JobDriver_Wait : JobDriver
    {
        public JobDriver_Wait(Pawn pawn) : base(pawn)
        {
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            yield return new Toil { defaultCompleteMode = ToilCompleteMode.Never };
        }
    }

    public class JobDriver_Goto : JobDriver
    {
        public JobDriver_Goto(Pawn pawn) : base(pawn)
        {
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            Toil toil = new Toil { defaultCompleteMode = ToilCompleteMode.Never };
            toil.initAction = () => pawn.pather.StartPath(job.targetA.Loc);
            toil.tickAction = () =>
            {
                if (!pawn.pather.destination.IsValid)
                {
                    ReadyForNextToil();
                }
            };
            yield return toil;
        }
    }

    /// <summary>
    /// Closes in on its prey and strikes it until it is gone.
    /// </summary>
    public class JobDriver_Hunt : JobDriver
    {
        public JobDriver_Hunt(Pawn pawn) : base(pawn)
        {
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            this.EndOnDespawned(TargetIndex.A, JobCondition.Incompletable);
            Toil gotoCastPosition = Toils_Combat.GotoCastPosition(TargetIndex.A);
            yield return gotoCastPosition;
            yield return Toils_Combat.CastVerb(TargetIndex.A);
            yield return Toils_Jump.Jump(gotoCastPosition);
        }
    }
}

namespace RimWorld
{
    using Verse;
    using Verse.AI;

    /// <summary>
    /// Hunts the closest pawn of another kind.
    /// </summary>
    public class JobGiver_GetOrHuntFood : ThinkNode
    {
        public override JobPackage TryIssueJobPackage(Pawn pawn)
        {
            Thing prey = GenClosest.ClosestThingReachableGlobal(pawn.Position, Find.ListerPawns.AllPawns.Where(p => p.def != pawn.def), PathMode.Touch, RegionTraverseParameters.For(pawn, false), 9999f);
            return prey != null ? new JobPackage(new Job(JobDefOf.Hunt, prey)) : null;
        }
    }
}
