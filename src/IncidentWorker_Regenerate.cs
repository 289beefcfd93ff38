/*
 * Picks a random free colonist whose health needs treatment and marks every injury on them as no
 * longer old, treated and at treatment quality 100, then posts a health letter naming them.
 * Returns true even when no colonist qualified and nothing changed.
 */
using System.Linq;
using Verse;
using RimWorld;


namespace DalbeVo
{
    public class IncidentWorker_Regenerate : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            var allColonists = Find.ListerPawns.FreeColonists;
            Pawn p;
            if (allColonists.Where(col => col.IsColonist && (col.healthTracker.NeedsTreatment)).TryRandomElement(out p))
            {
                foreach (var oldWound in p.healthTracker.bodyModel.GetInjuries().OrderByDescending(x => x.damage))
                {
                    oldWound.isOld = false;
                    oldWound.isTreated = true;
                    oldWound.treatmentQuality = 100;
                }
                string letter = p.Name.nick + "的老伤不可思议又奇迹般地愈合了.                                          ";
                Find.History.AddGameEvent(letter, GameEventType.Health, true, p);
            }
            return true;
        }
    }
}
