/*
 * Acts only when recounted colony wealth exceeds 100000. It picks a random standable, unfogged,
 * non-edge cell, plays thunder, and sets off bomb and flame blasts of radius 8 there. It then logs
 * a mentioned event at that cell and spawns a MechanoidCocoon on it. Below the threshold it
 * returns false and nothing happens.
 */
using UnityEngine;
using Verse;
using RimWorld;

namespace DalbeVo
{
    class IncidentWorker_MechanoidSwarm : IncidentWorker
    {
        private IntVec3 strikeLoc = IntVec3.Invalid;

        public override bool TryExecute(IncidentParms parms)
        {
            Find.StoryWatcher.watcherWealth.ForceRecount();
            float wealth = Find.StoryWatcher.watcherWealth.WealthTotal;
            if (wealth > 100000f)
            {
                var loc = GenCellFinder.RandomCellWith((IntVec3 sq) => sq.Standable() && !sq.Fogged() && !sq.OnEdge());
                // Filled only while still invalid, so a reused worker keeps its first strike cell
                // instead of the latest one.
                if (!strikeLoc.IsValid)
                {
                    this.strikeLoc = loc;
                }

                Verse.Sound.SoundStarter.PlayOneShotOnCamera(SoundDef.Named("Thunder_OffMap"));
                GenExplosion.DoExplosion(loc, 8f, DamageTypeDefOf.Bomb, null);
                GenExplosion.DoExplosion(loc, 8f, DamageTypeDefOf.Flame, null);

                string text = "-----------有信号传入-----------                 " +
                              "\n\n警告! 警告!           " +
                              "\n机甲巢穴的传送点已经设立在这片区域里的一个茧里,这个茧会不停的召唤机甲直到你摧毁它.                                                                                          " +
                              "\n\n准备好你最好的队伍摧毁这个茧!                                ";
                Find.History.AddGameEvent(text, GameEventType.Mentioned, true, loc);

                Thing spawnThing = ThingMaker.MakeThing(ThingDef.Named("MechanoidCocoon"));
                // The cocoon spawns on the same cell the blasts just hit.
                GenSpawn.Spawn(spawnThing, loc);

                return true;
            }
            return false;
        }
    }
}
