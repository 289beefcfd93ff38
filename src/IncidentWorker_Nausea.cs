/*
 * Picks one random free colonist and makes them sick. Their rest level is set to 10, their current
 * job is force-ended, and a negative event naming them by nick is logged. They then gain the
 * Nauseated thought, and ten vomit filth items are scattered near them. The two branches differ
 * only in the message text, chosen by whether the pawn is male. When there is no colonist to pick,
 * nothing happens but it still returns true.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;

namespace DalbeVo
{
    public class IncidentWorker_Nausea : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            IEnumerable<Pawn> targets = Find.ListerPawns.FreeColonists.Where((Pawn col) => col.IsColonist);
            Pawn pawn;
            // TryRandomElement gives false on an empty sequence, which skips straight to the final
            // return.
            if (targets.TryRandomElement(out pawn))
            {
                if (pawn.gender == Gender.Male)
                {
                    pawn.rest.Rest.CurLevel = 10f;
                    // Ending the current job first stops the pawn from carrying on with its task
                    // through the event.
                    pawn.jobs.EndCurrentJob(Verse.AI.JobCondition.InterruptForced);
                    string text = pawn.Name.nick + "感觉恶心.他吐的满地都是,需要休息." +
                                  "                                                 ";
                    Find.History.AddGameEvent(text, GameEventType.Negative, true, pawn);
                    pawn.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("Nauseated")));
                    for (int i = 0; i < 10; i++)
                    {
                        // Each of the ten spots is drawn separately near the pawn with a range of
                        // 3, so several filth items may share a cell.
                        IntVec3 loc = GenCellFinder.RandomStandableClosewalkCellNear(pawn.Position, 3);
                        ThingDef filthDef = DefDatabase<ThingDef>.GetNamed("FilthVomit");
                        FilthMaker.MakeFilth(loc, filthDef, pawn.Name.nick);
                    }
                }
                else
                {
                    // Any gender other than Male, including none, takes this branch.
                    pawn.rest.Rest.CurLevel = 10f;
                    pawn.jobs.EndCurrentJob(Verse.AI.JobCondition.InterruptForced);
                    string text = pawn.Name.nick + "感觉恶心.她吐的满地都是,需要休息." +
                                  "                                                  ";
                    Find.History.AddGameEvent(text, GameEventType.Negative, true, pawn);
                    pawn.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("Nauseated")));
                    for (int i = 0; i < 10; i++)
                    {
                        IntVec3 loc = GenCellFinder.RandomStandableClosewalkCellNear(pawn.Position, 3);
                        ThingDef filthDef = DefDatabase<ThingDef>.GetNamed("FilthVomit");
                        FilthMaker.MakeFilth(loc, filthDef, pawn.Name.nick);
                    }
                }
                return true;
            }
            return true;
        }
    }
}
