/*
 * Turns a random colony prisoner into an agent of a hostile faction. A raid from that faction is
 * launched and a letter names the prisoner and the faction. The prisoner then switches to that
 * faction, the weapon-equipping concept is flagged as critical and every free colonist gets the
 * RaiderSyndicate thought. With no prisoner nothing happens and false is returned.
 */
using System;
using System.Linq;
using Verse;
using RimWorld;


namespace DalbeVo
{
    public class IncidentWorker_RaiderSyndicate : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            Pawn p;
            var prisoners = Find.ListerPawns.ColonistsAndPrisoners;
            if (prisoners.Where(pwn => pwn.IsPrisonerOfColony).TryRandomElement(out p))
            {
                // This uses the int overload of Unity's Range, so points are a whole number from
                // 50 to 699.
                parms.points = UnityEngine.Random.Range(50, 700);
                parms.faction = Find.FactionManager.AllFactions.Where(fac => fac.IsHostileToward(Faction.OfColony) && fac.def.defName != "Tribal" && !fac.def.hidden).RandomElement<Faction>();
                parms.raidStyle = RaidStyle.ShortPrepare;
                parms.raidArrivalMode = PawnsArriveMode.EdgeWalkInGroups;
                // The result of the nested RaidEnemy worker is not checked; the letter and the
                // faction change follow regardless.
                IncidentDef.Named("RaidEnemy").Worker.TryExecute(parms);
                string letter = p.Name.nick + "实际上是来自             " + parms.faction.name + "并联络他们攻击殖民地,袭击者开始攻击了!                                                                ";
                Find.History.AddGameEvent(letter, GameEventType.General, true, p);
                p.ChangePawnFactionTo(parms.faction);
                var allColonists = Find.ListerPawns.FreeColonists;
                var colonistList = allColonists.Where(col => col.IsColonist).ToList<Pawn>();
                Find.ConceptTracker.TeachOpportunity(ConceptDefOf.EquippingWeapons, OpportunityType.Critical);
                foreach (Pawn item in colonistList.InRandomOrder())
                {
                    item.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("RaiderSyndicate")));
                }
                return true;
            }
            return false;
        }
    }
}
