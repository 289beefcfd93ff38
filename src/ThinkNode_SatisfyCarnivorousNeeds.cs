/*
 * Makes a pawn seek food, hunting included, only when its food need calls for it, and can turn the
 * job down if the food target is too far away.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace DalbeVo
{
    public class ThinkNode_SatisfyCarnivorousNeeds : ThinkNode
    {
        public float maxDistToSquadFlag = -1f;
        private JobGiver_GetOrHuntFood giverGetFood = new JobGiver_GetOrHuntFood();
        private List<StatusLevel> statuses = new List<StatusLevel>();

        public override void PostLoad()
        {
            // Registers the food job giver as a child node after loading.
            base.subNodes.Add(this.giverGetFood);

        }

        public override JobPackage TryIssueJobPackage(Pawn pawn)
        {
            // Rebuilt on every call, so the list holds at most the food status.
            this.statuses.Clear();
            if (pawn.food != null && pawn.food.Food.ShouldTrySatisfy)
            {
                this.statuses.Add(pawn.food.Food);
            }
            for (int i = 0; i < this.statuses.Count; i++)
            {
                JobPackage jobPackage = null;
                StatusLevel_Food statusLevelFood = this.statuses[i] as StatusLevel_Food;
                if (statusLevelFood != null)
                {
                    jobPackage = this.giverGetFood.TryIssueJobPackage(pawn);
                }
                if (jobPackage != null)
                {
                    // A limit of zero or less, such as the default -1, turns the distance check
                    // off.
                    if (this.maxDistToSquadFlag > 0f)
                    {
                        IntVec3 c = jobPackage.job.targetA.Loc;
                        // Squared lengths avoid a square root. With a limit of 10, an offset of
                        // (6, 8) gives 36 + 64 = 100, which is not above 100, so the job is kept.
                        float sqrMagnitude = (pawn.Position - c).LengthHorizontalSquared;
                        if (sqrMagnitude > this.maxDistToSquadFlag * this.maxDistToSquadFlag)
                        {
                            return null;
                        }
                    }
                    return jobPackage;
                }
            }
            return null;
        }


    }
}
