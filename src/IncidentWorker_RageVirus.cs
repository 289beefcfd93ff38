/*
 * Chooses one humanoid race at random and sends every pawn of that race into an insane break,
 * except that colonists are capped. Colonists of that race break only until the cap is reached.
 * Each later colonist of the race instead gets a positive immunity letter, a break set to None and
 * the colony faction. A general alarm letter is posted and true is returned even when no pawn
 * matched.
 */
using System;
using System.Linq;
using Verse;
using RimWorld;


namespace DalbeVo
{
    public class IncidentWorker_RageVirus : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            var allColonists = Find.ListerPawns.FreeColonists;
            var colonistList = allColonists.Where(col => col.IsColonist).ToList<Pawn>();
            Pawn newHero = null;
            int curTargets = 0;
            // The cap is half of all free colonists, not only those of the chosen race, using
            // integer division: five colonists give 2, while one colonist gives 0, so that
            // colonist goes straight to the immune branch.
            int maxTargets = colonistList.Count() / 2;
            var humanoidDefs = DefDatabase<ThingDef>.AllDefs.Where(def => def.category == EntityCategory.Pawn && def.race.humanoid).ToList<ThingDef>();
            var humanoidDef = humanoidDefs.RandomListElement<ThingDef>();
            var victimList = Find.ListerPawns.AllPawns.Where(p => p.def == humanoidDef).ToList<Pawn>();
            foreach (Pawn item in victimList.InRandomOrder())
            {
                if (item.IsColonist)
                {
                    if (curTargets != maxTargets)
                    {
                        PsychologyUtility.TryDoMentalBreak(item, SanityState.Insane);
                        curTargets++;
                        continue;
                    }
                    newHero = item;
                    string letter = item.Name.nick + "经过未知的灾难具有免疫力.                                  ";
                    Find.History.AddGameEvent(letter, GameEventType.PositiveEvent, true, item);
                    PsychologyUtility.TryDoMentalBreak(item, SanityState.None);
                    item.SetFactionDirect(Faction.OfColony);
                    continue;
                }
                PsychologyUtility.TryDoMentalBreak(item, SanityState.Insane);
            }
            string letter2 = "遭受未知的灾难袭击,地区多数人已发狂并互相攻击,殖民者也受到影响.赶快行动做些什么!                                                                                                                                          ";
            Find.History.AddGameEvent(letter2, GameEventType.General, true);
            return true;
        }
    }
}
