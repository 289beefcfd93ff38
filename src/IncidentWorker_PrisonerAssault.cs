/*
 * Picks a random prisoner of the colony as the target. A different prisoner who is neither downed
 * nor in bed becomes the attacker. The target takes 10 blunt damage, and a negative event naming
 * both by nick is logged. It returns false with only one prisoner or no eligible attacker, and
 * true when there are no prisoners at all.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;

namespace DalbeVo
{
    class IncidentWorker_PrisonerAssault : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            IEnumerable<Pawn> targets = Find.ListerPawns.PrisonersOfColony.Where((Pawn col) => col.IsPrisonerOfColony);
            Pawn target;
            if (targets.TryRandomElement(out target))
            {
                // A lone prisoner cannot be both target and attacker, so one prisoner returns
                // false.
                if (Find.ListerPawns.PrisonersOfColonyCount > 1)
                {
                    Pawn pawn;
                    // The attacker must be another prisoner that is neither downed nor in bed.
                    if (!Find.ListerPawns.PrisonersOfColony.Where((Pawn col) => col != target && col.Downed == false && !col.InBed()).TryRandomElement(out pawn))
                    {
                        return false;
                    }
                    // Only the target is damaged, and the attacker is left untouched.
                    target.TakeDamage(new DamageInfo(DamageTypeDefOf.Blunt, 10, null));
                    string text = "你的囚犯          " + pawn.Name.nick + "因为愤怒失去控制,用拳猛击囚友                         " + target.Name.nick + "的脸!                 " +
                                  "\n\n嗷呜呜呜!!   ";
                    Find.History.AddGameEvent(text, GameEventType.Negative, true);
                    return true;
                }
                return false;
            }
            return true;
        }
    }
}
