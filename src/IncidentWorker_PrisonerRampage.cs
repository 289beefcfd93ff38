/*
 * Picks one random prisoner of the colony, puts them into an insane mental break and posts a
 * letter naming them by nick; if there is no prisoner nothing happens, and the method returns true
 * either way.
 */
using System.Linq;
using Verse;
using RimWorld;


namespace DalbeVo
{
    class IncidentWorker_PrisonerRampage : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            var allPrisoners = Find.ListerPawns.PrisonersOfColony;
            Pawn p;
            if (allPrisoners.Where(col => col.IsPrisonerOfColony).TryRandomElement(out p))
            {
                PsychologyUtility.TryDoMentalBreak(p, SanityState.Insane);
                string letter = "囚犯       " + p.Name.nick + "不能忍受被监禁并导致暴力                                             ";
                Find.History.AddGameEvent(letter, GameEventType.General, true);
            }
            return true;
        }
    }
}
