/*
 * Posts a history message, then deals lethal Bomb damage to every pawn on the map except humans
 * and two mechanoid kinds.
 */
using RimWorld;
using System.Linq;
using Verse;

namespace DalbeVo
{
    public class IncidentWorker_AnimalGenocide : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            string text = "这个地区所有的非人类物种神秘地死亡了.                                                  " +
                          "\n一定是RimWorld最特别的神秘现象.                                      ";
            Find.History.AddGameEvent(text, GameEventType.Good, true, string.Empty);
            // Walks every pawn-type def and matches pawns by comparing their defName with the
            // def's string form.
            foreach (var current in DefDatabase<ThingDef>.AllDefs.Where(t => t.eType == EntityType.Pawn))
            {
                var list = Find.ListerPawns.AllPawns.Where(paw => paw.def.defName == current.ToString()).ToList();
                // Both mechanoid kinds and Human are excluded at the def level, and the inner
                // check skips any Human pawn again. Each remaining pawn takes 5000 Bomb damage.
                if (current.ToString() != "Mechanoid_Scyther" && current.ToString() != "Mechanoid_Centipede" && current.ToString() != "Human")
                {
                    foreach (var pawn in list.InRandomOrder())
                    {
                        if (pawn.def.defName != "Human")
                        {
                            pawn.TakeDamage(new DamageInfo(DamageTypeDefOf.Bomb, 5000, null));
                        }
                    }
                }
            }
            // Reports success even when no pawn was affected.
            return true;
        }
    }
}
