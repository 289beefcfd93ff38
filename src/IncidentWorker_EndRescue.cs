/*
 * Offers the player a rescue that ends the game, but only if the colony owns a comms console.
 * Every free colonist first gains the Rescued thought. A two-option dialog is then pushed onto the
 * UI. Staying just closes the dialog, while accepting reloads the scene named Entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using RimWorld;

namespace DalbeVo
{
    public class IncidentWorker_EndRescue : IncidentWorker
    {

        /// <summary>
        /// Builds a dialog with one node whose body is Msg. Both options set resolveTree, so the
        /// window closes whichever one is picked.
        /// </summary>
        static void EndGameRescue(string Msg)
        {
            DiaNode diaNode = new DiaNode(Msg);
            DiaOption stay = new DiaOption("留在殖民地         ");
            stay.resolveTree = true;
            diaNode.options.Add(stay);
            DiaOption rescue = new DiaOption("接受营救       ");
            // Replaces the running scene with the one named Entry, which leaves the current map.
            rescue.action = delegate
            {
                Application.LoadLevel("Entry");
            };
            rescue.resolveTree = true;
            diaNode.options.Add(rescue);
            Find.UIMapRoot.layers.Add(new Dialog_NodeTree(diaNode));
        }

        public override bool TryExecute(IncidentParms parms)
        {
            // Without a colonist-owned comms console, no thought or dialog is produced and the
            // incident reports false.
            if (Find.ListerBuildings.ColonistsHaveBuilding(ThingDefOf.CommsConsole))
            {
                List<Pawn> targets = (from col in Find.ListerPawns.FreeColonists
                    where col.IsColonist
                    select col).ToList();

                foreach (Pawn col in targets.InRandomOrder())
                {
                    col.psychology.thoughts.TryGainThought(new Thought(ThoughtDef.Named("Rescued")));
                }

                EndGameRescue("另一个行星群附近的飞船接受到你飞船坠毁后发出的求救信号.他们决定过来接你和你的殖民者同伴.                                                                                                                                                                                  \n\n你可以选择结束游戏并告诉救援船来接你还是选择留下来,这完全取决于你.                                                                                        ");

                return true;
            }
            return false;
        }
    }
}
