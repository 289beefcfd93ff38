/*
 * Picks an eligible colonist, sends them into a DazedWander break and posts a positive letter,
 * then builds the loot list and drops it by pod near that colonist's position. The loot is a
 * single randomly chosen def repeated as several one-item things. An RPcounter thing is also
 * spawned on a random standable, unfogged cell. True is returned, and false only when no colonist
 * qualifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace DalbeVo
{
    /// <summary>
    /// A colonist breaks into a dazed wander and drop pods of one random valuable item type land near them.
    /// </summary>
    public class IncidentWorker_ResourcePrescience : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            Pawn p;
            var allColonists = Find.ListerPawns.FreeColonists;
            // Only a colonist not yet in DazedWander can be picked; with none the incident fails.
            if (allColonists.Where(col => col.IsColonist && col.MindState.Sanity != SanityState.DazedWander).TryRandomElement(out p))
            {
                string status = p.MindState.Sanity.ToString();
                // The pick above is never in DazedWander, so this redraw does not run.
                while (status == "DazedWander")
                {
                    allColonists.Where(col => col.IsColonist).TryRandomElement(out p);
                    status = p.MindState.Sanity.ToString();
                }
                // Both branches do the same break and letter; only the pronouns in the letter text
                // differ by gender.
                if (p.gender == Gender.Male)
                {
                    PsychologyUtility.TryDoMentalBreak(p, SanityState.DazedWander);
                    string letter2 = p.Name.nick + "好像预见到什么,说坠落舱有个昂贵的东西,随后他变得茫然和困惑的转圈.                                                                                                              \n\n他似乎想打自己,除非想挨揍你应该离他远点,直到他清醒过来.                                                                                                ";
                    Find.History.AddGameEvent(letter2, GameEventType.PositiveEvent, true, p);
                }
                else
                {
                    PsychologyUtility.TryDoMentalBreak(p, SanityState.DazedWander);
                    string letter2 = p.Name.nick + "好像预见到什么,说坠落舱有个昂贵的东西,随后她变得茫然和困惑的转圈.                                                                                                               \n\n她似乎想打自己,除非想挨揍你应该离她远点,直到她清醒过来.                                                                                                  ";
                    Find.History.AddGameEvent(letter2, GameEventType.PositiveEvent, true, p);
                }
            }
            else
            {
                return false;
            }
            // Candidate loot is any item def that traders carry with a base market value of at
            // least 100.
            var selectLoot = DefDatabase<ThingDef>.AllDefs.Where(def => def.category == EntityCategory.Item && def.tradersCarry && def.BaseMarketValue >= 100);
            // Every weight is the same 100, so this is a uniform random pick.
            var lootType = selectLoot.RandomElementByWeight(def => 100);
            List<Thing> list = new List<Thing>();
            // Unity's int Range excludes the upper bound, so num lies between 3 and 14.
            int num = UnityEngine.Random.Range(3, 15);
            // Each pass adds one single-unit thing, and the loop stops once the list holds num of
            // them; for example, num 5 gives five things of the same def.
            while (num > 0)
            {
                Thing thing = ThingMaker.MakeThing(lootType);
                thing.stackCount = 1;
                list.Add(thing);
                if (list.Count >= num)
                {
                    break;
                }
            }
            // The pods land near the colonist picked above.
            IntVec3 loc = GenCellFinder.RandomStandableClosewalkCellNear(p.Position, 5);
            DropPodUtility.DropThingsNear(loc, list, 110, true, false);
            // This counter cell is chosen independently of the drop location and of the colonist.
            IntVec3 rndloc = GenCellFinder.RandomCellWith(sq => sq.Standable() && !sq.Fogged());
            Thing newThing = ThingMaker.MakeThing(ThingDef.Named("RPcounter"));
            GenSpawn.Spawn(newThing, rndloc);
            return true;
        }
    }
}
