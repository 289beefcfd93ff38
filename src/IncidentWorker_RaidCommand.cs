/*
 * Once the recounted colony wealth exceeds 80000, picks a random standable, unfogged cell that is
 * not on the map edge. It plays off-map thunder, sets off a radius-8 bomb explosion there, posts a
 * warning letter pointing at that cell and spawns a RaiderCommandCenter on it. Below the threshold
 * nothing happens and false is returned.
 */
using Verse;
using Verse.Sound;
using RimWorld;
using UnityEngine;


namespace DalbeVo
{
    class IncidentWorker_RaidCommand : IncidentWorker
    {
        IntVec3 strikeLoc = IntVec3.Invalid;

        public override bool TryExecute(IncidentParms parms)
        {
            // The recount comes first so the threshold check below reads a freshly computed total.
            Find.StoryWatcher.watcherWealth.ForceRecount();
            float wealth = Find.StoryWatcher.watcherWealth.WealthTotal;
            if (wealth > 80000f)
            {
                IntVec3 randomCommandCenter = GenCellFinder.RandomCellWith(sq => sq.Standable() && !sq.Fogged() && !sq.OnEdge());
                // strikeLoc is only written while it is still invalid, so it keeps the first cell
                // this instance picked.
                if (!strikeLoc.IsValid)
                {
                    strikeLoc = randomCommandCenter;
                }
                SoundDef.Named("Thunder_OffMap").PlayOneShotOnCamera();
                GenExplosion.DoExplosion(randomCommandCenter, 8f, DamageTypeDefOf.Bomb, null);
                string letterText = "-----------有信号传入-----------                 \n\n警告! 警告!           \n袭击者已经在附近建立了一个指挥中心,指挥中心将不停召唤袭击者,直到你摧毁它.                                                                                                            \n\n准备你最好的队伍去摧毁指挥中心!                                       ";
                Find.History.AddGameEvent(letterText, GameEventType.General, true, randomCommandCenter);
                Thing newThing = ThingMaker.MakeThing(ThingDef.Named("RaiderCommandCenter"));
                GenSpawn.Spawn(newThing, randomCommandCenter);
                return true;

            }
            return false;
        }
    }
}
