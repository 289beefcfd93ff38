/*
 * A random free colonist donates either a valuable primary weapon or a pile of silver. The gift is
 * dropped forbidden at the colonist's position, and a gendered message names the colonist and the
 * gift.
 */
using RimWorld;
using System;
using System.Linq;
using Verse;

namespace DalbeVo
{
    public class IncidentWorker_ColonistStash : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            // Integer Random.Range excludes its upper bound, so num is 0 or 1 with even odds: 1
            // gives a weapon and 0 gives silver.
            int num = UnityEngine.Random.Range(0, 2);
            // When there is no free colonist, nothing is created, yet the method still returns
            // true at the end.
            if ((from col in Find.ListerPawns.FreeColonists
                 where col.IsColonist
                 select col).TryRandomElement(out Pawn pawn))
            {
                if (num == 1)
                {
                    // Candidates are trader-carried primary-equipment items worth at least 100.
                    // The constant weight of 100 makes every candidate equally likely.
                    ThingDef weaponDef = (from def in DefDatabase<ThingDef>.AllDefs
                                     where def.category == EntityCategory.Item && def.tradersCarry && def.equipmentType == EquipmentType.Primary && def.BaseMarketValue >= 100f
                                     select def).RandomElementByWeight((ThingDef def) => 100f);
                    Thing thing = ThingMaker.MakeThing(weaponDef, null);
                    // The weapon is forbidden before placement, so colonists leave it alone until
                    // the player allows it.
                    thing.SetForbidden(true, true);
                    GenPlace.TryPlaceThing(thing, pawn.Position, ThingPlaceMode.Direct);
                    // Male colonists get the male wording, and every other gender falls through to
                    // the female wording.
                    if (pawn.gender == Gender.Male)
                    {
                        string text = pawn.Name.nick + "很慷慨把他的宝贵枪支捐给殖民地,然后隐姓埋名继续为殖民地服务.                                                              " +
                                      "\n\n他捐出一只       " + thing.def.label + ".    ";
                        Find.History.AddGameEvent(text, GameEventType.Neutral, true, pawn, string.Empty);
                        return true;
                    }
                    string text2 = pawn.Name.nick + "很慷慨把她的宝贵枪支捐给殖民地,然后隐姓埋名为殖民地服务" +
                                   "                                                                 \n\n她捐出一只        " + thing.def.label + ".    ";

                    Find.History.AddGameEvent(text2, GameEventType.Neutral, true, pawn, string.Empty);
                    return true;
                }
                else
                {
                    Thing thing2 = ThingMaker.MakeThing(ThingDef.Named("Silver"), null);
                    // Stack size is 100 to 399, again because the integer upper bound is
                    // exclusive.
                    thing2.stackCount = UnityEngine.Random.Range(100, 400);
                    GenPlace.TryPlaceThing(thing2, pawn.Position, ThingPlaceMode.Direct);
                    // Unlike the weapon, the silver is forbidden only after it has been placed.
                    thing2.SetForbidden(true, true);
                    if (pawn.gender == Gender.Male)
                    {

                        Find.History.AddGameEvent(pawn.Name.nick + "很慷慨,决定了把财富捐赠给殖民地." +
                                                                "                                                                \n\n他捐了                    " + thing2.stackCount + "银给殖民地." +
                                                                "               ", GameEventType.Neutral, true, pawn, string.Empty);
                        return true;
                    }
                    Find.History.AddGameEvent(pawn.Name.nick + "很慷慨,决定了把财富捐赠给殖民地." +
                                                            "                                                                \n\n她捐了                     " + thing2.stackCount + "银给殖民地." +
                                                            "               ", GameEventType.Neutral, true, pawn, string.Empty);
                    return true;
                }
            }
            return true;
        }
    }
}
