/*
 * Checks three incidents that plant a nest building, and the waves that nest releases. Each test
 * first fires the incident on a fresh map. It then loads a second map with the nest already
 * placed, owned and marked for deconstruction, and counts pawns after each 360-tick wave.
 */
using System.Linq;
using Verse;
using Verse.AI;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>
    /// The buzzant hill, the mechanoid cocoon and the raider command center.
    /// </summary>
    public class NestTests
    {
        /// <summary>
        /// Counts pawns of the given race def on the current map.
        /// </summary>
        private static int Count(string race)
        {
            return Find.ListerPawns.AllPawns.Count(p => p.def.defName == race);
        }

        /// <summary>
        /// Returns the single thing of the def, failing if there is none or more than one.
        /// </summary>
        private static Thing Nest(string def)
        {
            return Find.ListerThings.ThingsOfDef(ThingDef.Named(def)).Single();
        }

        [Fact]
        public void BuzzantHillReleasesTwelveThenAWaveBelowEachThreshold()
        {
            Game.Map("");
            Assert.True(Game.Fire("BuzzantHill"));
            Thing hill = Nest("BuzzantHill");
            Assert.True(hill.Position.Standable() && !hill.Position.InNoBuildEdgeArea());
            Assert.Equal(12, Count("Buzzant"));
            Assert.All(Find.ListerPawns.AllPawns, p => Assert.True((p.Position - hill.Position).LengthHorizontalSquared <= 2));

            // One tick after load, the placed nest has lost its faction and its deconstruct
            // designation; the other two nests below are checked the same way.
            Game.Map("<thing def=\"BuzzantHill\" x=\"20\" z=\"20\" faction=\"Pirate\" health=\"800\" designation=\"Deconstruct\" />", seed: 3);
            Game.Tick(1);
            Assert.Null(Nest("BuzzantHill").Faction);
            Assert.Empty(Find.DesignationManager.designations);
            // Each of the three waves adds between its least value and 21 buzzants; a fourth 360
            // ticks adds none.
            int[] waves = { 6, 8, 12 };
            foreach (int least in waves)
            {
                int before = Count("Buzzant");
                Game.Tick(360);
                Assert.InRange(Count("Buzzant") - before, least, 21);
            }
            int after = Count("Buzzant");
            Game.Tick(360);
            Assert.Equal(after, Count("Buzzant"));
            // A roll of 7 brings the great swarm.
            Game.Map("<thing def=\"BuzzantHill\" x=\"20\" z=\"20\" />", seed: 117);
            Game.Tick(360);
            Assert.True(Game.Letter("繁衍"));
            // The swarm adds between 100 and 199 buzzants to the twelve.
            Assert.InRange(Count("Buzzant"), 12 + 100, 12 + 199);
        }

        [Fact]
        public void MechanoidSwarmNeedsAFortuneAndItsCocoonCallsCentipedes()
        {
            // A 100000 silver stack is not enough; one unit more lets the swarm fire.
            Game.Map("<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"100000\" />");
            Assert.False(Game.Fire("MechanoidSwarm"));
            Game.Map("<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"100001\" />");
            Assert.True(Game.Fire("MechanoidSwarm"));
            Assert.Contains("SOUND: Thunder_OffMap", Log.lines);
            // After the offmap thunder sound is logged, one mechanoid lands on the cocoon's cell
            // with a Steal duty.
            Pawn first = Find.ListerPawns.AllPawns.Single();
            Assert.Equal("Mechanoid", first.Faction.def.defName);
            Assert.Equal(DutyType.Steal, first.MindState.duty.type);
            Assert.Equal(Nest("MechanoidCocoon").Position, first.Position);

            Game.Map("<thing def=\"MechanoidCocoon\" x=\"20\" z=\"20\" faction=\"Mechanoid\" health=\"600\" designation=\"Deconstruct\" />");
            Game.Tick(1);
            Assert.Null(Nest("MechanoidCocoon").Faction);
            Assert.Empty(Find.DesignationManager.designations);
            // Cocoon waves bring exactly 1, 2 and 3 centipedes in turn.
            foreach (int wave in new[] { 1, 2, 3 })
            {
                int before = Count("Mechanoid_Centipede");
                Game.Tick(360);
                Assert.Equal(wave, Count("Mechanoid_Centipede") - before);
            }
        }

        [Fact]
        public void RaidCommandNeedsWealthAndItsCenterCallsPirates()
        {
            string[] kinds = { "Drifter", "Scavenger", "Pirate", "Mercenary", "MercenarySniper" };
            // 80000 silver fails and 80001 fires, bringing six Pirate pawns of the listed kinds.
            Game.Map("<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"80000\" />");
            Assert.False(Game.Fire("RaidCommand"));
            Game.Map("<thing def=\"Silver\" x=\"10\" z=\"10\" stack=\"80001\" />");
            Assert.True(Game.Fire("RaidCommand"));
            Assert.Equal(6, Find.ListerPawns.AllPawns.Count);
            Assert.All(Find.ListerPawns.AllPawns, p => Assert.True(p.Faction.def.defName == "Pirate" && kinds.Contains(p.kindDef.defName)));

            Game.Map("<thing def=\"RaiderCommandCenter\" x=\"20\" z=\"20\" faction=\"Pirate\" health=\"400\" designation=\"Deconstruct\" />", seed: 2);
            Game.Tick(1);
            Assert.Null(Nest("RaiderCommandCenter").Faction);
            Assert.Empty(Find.DesignationManager.designations);
            // The command center's waves add exactly 6, 9 and 12 pawns.
            foreach (int wave in new[] { 6, 9, 12 })
            {
                int before = Find.ListerPawns.AllPawns.Count;
                Game.Tick(360);
                Assert.Equal(wave, Find.ListerPawns.AllPawns.Count - before);
            }
        }
    }
}
