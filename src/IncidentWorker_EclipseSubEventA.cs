/*
 * During an active Eclipse, picks one random non-humanoid pawn kind, sends every pawn of that kind
 * into a minor mental break and gives each free colonist an eclipse thought.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;
using UnityEngine;

namespace DalbeVo
{
    public class IncidentWorker_EclipseSubEventA : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            if (Find.MapConditionManager.ConditionIsActive(MapConditionDef.Named("Eclipse")))
            {
                var freeColonists = from col in Find.ListerPawns.FreeColonists where col.IsColonist select col;
                var colonists = freeColonists.ToList();
                // Any non-humanoid pawn def can be drawn, including kinds with no pawns on the
                // map. In that case only the message and the colonist thoughts take effect.
                var animalDefs = DefDatabase<ThingDef>.AllDefs.Where(def => def.category == EntityCategory.Pawn && !def.race.humanoid);
                var animalPool = animalDefs.ToList();
                var animalDef = animalPool.RandomListElement();
                var animals = from p in Find.ListerPawns.AllPawns
                              where p.def == animalDef
                              select p;
                var allAnimalsThatCanBeAngered = animals.ToList();
                // Drawing a def labeled Centipede makes the incident fail with no message or
                // effects.
                if (animalDef.label != "Centipede")
                {
                    string text = "日食已经形成               " + animalDef.label + "区域里的野生动物汇合起来攻击殖民地,请立刻做好防御准备!                                                            ";
                    Find.History.AddGameEvent(text, GameEventType.BadNonUrgent, true, string.Empty);
                    foreach (var animal in allAnimalsThatCanBeAngered.InRandomOrder())
                    {
                        // Each matching pawn gets a minor sanity break, in random order.
                        animal.TryDoMentalBreak(Verse.AI.SanityState.Minor);
                    }
                    foreach (var col in colonists.InRandomOrder())
                    {
                        col.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("EclipseSubEventAFeral")));
                    }

                    return true;
                }
                else
                {
                    return false;
                }

            }
            // Without an active Eclipse the incident fails.
            return false;
            
        }
    }
}
