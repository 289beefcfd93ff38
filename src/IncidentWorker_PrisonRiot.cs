/*
 * When the colony holds at least three prisoners, every prisoner who is not downed is sent into an
 * insane mental break, and a net tally decides which letter follows. The tally adds one for each
 * broken prisoner and takes one away for each downed prisoner. Above one, the event counts as a
 * riot, and every free colonist also gets the PrisonRiot thought. The method returns true in every
 * case, including when there are fewer than three prisoners and nothing happens.
 */
using System.Linq;
using Verse;
using RimWorld;


namespace DalbeVo
{
    public class IncidentWorker_PrisonRiot : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            var allColonists = Find.ListerPawns.FreeColonists;
            var colonistList = allColonists.Where(col => col.IsColonist).ToList<Pawn>();
            var allPrisoners = Find.ListerPawns.PrisonersOfColony;
            var prisonerList = allPrisoners.Where(col => col.IsPrisonerOfColony).ToList<Pawn>();
            int prisonersOfColonyCount = Find.ListerPawns.PrisonersOfColonyCount;
            if (prisonersOfColonyCount >= 3)
            {
                // Example: four prisoners, three standing and one downed, give 3 − 1 = 2, which is
                // a riot; two standing and one downed give 1, which is not.
                int tally = 0;
                foreach (Pawn item in prisonerList.InRandomOrder())
                {
                    if (!item.healthTracker.Downed)
                    {
                        PsychologyUtility.TryDoMentalBreak(item, SanityState.Insane);
                        tally++;
                        continue;
                    }
                    if (item.healthTracker.Downed)
                    {
                        tally--;
                    }
                }
                if (tally > 1)
                {
                    string letter = "这是个监狱暴动!小心制服囚犯,你可能会受伤!!                                                            ";
                    Find.History.AddGameEvent(letter, GameEventType.General, true);
                    foreach (Pawn item in colonistList.InRandomOrder())
                    {
                        item.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("PrisonRiot")));
                    }
                    return true;
                }
                // Any tally of one or below ends here, with a letter but no thoughts for the
                // colonists.
                if (tally < 2)
                {
                    string letter = "囚犯想出去!立刻制服囚犯避免不必要的暴力.                                                                   ";
                    Find.History.AddGameEvent(letter, GameEventType.General, true);
                    return true;
                }
            }
            return true;
        }
    }
}
