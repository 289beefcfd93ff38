/*
 * Job driver that makes a pawn attack target A until the target despawns or the attacker is
 * destroyed, downed or at zero health.
 */
using System;
using System.Collections.Generic;
using Verse;
using Verse.AI;
using RimWorld;

namespace DalbeVo
{
    class JobDriver_Kill : JobDriver
    {
        public JobDriver_Kill(Pawn pawn) : base(pawn)
        {
        }
        protected override IEnumerable<Toil> MakeNewToils()
        {
            this.EndOnDespawned(TargetIndex.A, JobCondition.Incompletable);
            // Any of the three states in hunterIsKilled ends the job as failed while it runs.
            this.FailOn(new Func<bool>(this.hunterIsKilled));
            yield return Toils_Combat.SetJobToUseToBestAttackVerb();
            Toil gotoCastPosition = Toils_Combat.GotoCastPosition(TargetIndex.A);
            yield return gotoCastPosition;
            // The toils form a loop. If the target can't be hit from here, control goes back to
            // move to a new cast position. After each attack the last jump returns to this check,
            // so attacks repeat until an end or fail condition stops the job.
            Toil jumpIfCannotHit = Toils_Jump.JumpIfCannotHitTarget(TargetIndex.A, gotoCastPosition);
            yield return jumpIfCannotHit;
            yield return Toils_Combat.CastVerb(TargetIndex.A);
            yield return Toils_Jump.Jump(jumpIfCannotHit);
            yield break;
        }
        private bool hunterIsKilled()
        {
            return pawn.Destroyed || pawn.Downed || pawn.healthTracker.Health == 0;
        }
    }
}
