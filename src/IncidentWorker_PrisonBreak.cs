/*
 * Wrecks the colony's doors when it holds at least five prisoners. Buildings of the ornament
 * entity type are cast to doors and split by def name into Door and Autodoor lists. In each of
 * several passes, every door in both lists takes a radius-1 flame blast and 300 bomb damage. The
 * message is then logged as a mentioned event and the incident reports true. With fewer than five
 * prisoners no door is touched and it returns false.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;

namespace DalbeVo
{
    class IncidentWorker_PrisonBreak : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            string text = "这是越狱!                " +
                          "\n\n囚犯们设法毁坏了所有殖民地的门,抓住他们!!" + 
                          "                                                            ";
            List<Pawn> targets = (from col in Find.ListerPawns.FreeColonists
                where col.IsColonist
                select col).ToList();
            List<Pawn> prisoners = (from col in Find.ListerPawns.PrisonersOfColony
                where col.IsPrisonerOfColony
                select col).ToList();
            // The five-prisoner check below reads this lister count.
            int num = Find.ListerPawns.PrisonersOfColonyCount;

            // find out how many doors we have
            List<Building_Door> Door = (from d in Find.ListerBuildings.AllBuildingsColonistOfType(EntityType.BuildingOrnament).Cast<Building_Door>()
                        where (d.def.defName == "Door")
                        select d).ToList();
            // Same query filtered on Autodoor, so each list holds only doors of its own def name.
            List<Building_Door> Autodoor = (from d in Find.ListerBuildings.AllBuildingsColonistOfType(EntityType.BuildingOrnament).Cast<Building_Door>()
                        where (d.def.defName == "Autodoor")
                        select d).ToList();
            int dDoor = Door.Count();
            int dAutodoor = Autodoor.Count();

            // Five or more prisoners triggers the break, so four returns false with every door
            // intact.
            if (num >= 5)
            {
                // The larger count picks the branch and sets the number of passes. With 3 Door and
                // 2 Autodoor, i runs 0..3, giving 4 passes and 4 hits on each door.
                if (dDoor >= dAutodoor)
                {
                    // With no doors at all, dDoor is 0, so one pass runs over empty lists and only
                    // the message gets logged.
                    for (int i = 0; i <= dDoor; i++)
                    {
                        // Each inner pass blasts every door of the list once.
                        foreach (var dr in Door.InRandomOrder())
                        {
                            GenExplosion.DoExplosion(dr.Position, 1f, DamageTypeDefOf.Flame, null);
                            // Each pass adds 300 bomb damage on top of the small flame blast at
                            // the door's cell.
                            dr.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, 300, null));
                        }

                        foreach (var da in Autodoor.InRandomOrder())
                        {
                            GenExplosion.DoExplosion(da.Position, 1f, DamageTypeDefOf.Flame, null);
                            da.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, 300, null));
                        }
                    }
                    Find.History.AddGameEvent(text, GameEventType.Mentioned, true);
                    return true;
                }
                // Reached only when Autodoors outnumber Doors, because equal counts take the
                // branch above. This branch also gives every free colonist the PrisonBreak
                // thought.
                if (dAutodoor >= dDoor)
                {
                    // The pass count is dAutodoor + 1. For example, 0 Door and 2 Autodoor gives 3
                    // passes.
                    for (int i = 0; i <= dAutodoor; i++)
                    {
                        foreach (var dr in Door.InRandomOrder())
                        {
                            GenExplosion.DoExplosion(dr.Position, 1f, DamageTypeDefOf.Flame, null);
                            dr.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, 300, null));
                        }

                        foreach (var da in Autodoor.InRandomOrder())
                        {
                            GenExplosion.DoExplosion(da.Position, 1f, DamageTypeDefOf.Flame, null);
                            da.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, 300, null));
                        }
                    }
                    foreach (var col in targets.InRandomOrder())
                    {
                        col.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("PrisonBreak")));
                    }
                    Find.History.AddGameEvent(text, GameEventType.Mentioned, true);
                    return true;
                }
                return true;
            }
            return false;
        }
    }
}
