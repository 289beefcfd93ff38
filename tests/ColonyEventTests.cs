/*
 * Drives incidents by def name against small maps and checks what they change. Each test builds a
 * fresh map with Game.Map from markup (things with a def, cell, faction, name, age, injuries or
 * downed state, plus an optional condition such as an eclipse or a solar flare, and in one test a
 * biome), then fires an incident with Game.Fire and asserts its boolean result. Effects are read
 * back through the map's things, Find.ListerPawns, Find.History.events, the thought names gathered
 * by Thoughts, and Game.Letter checks on letter text. Random outcomes are pinned by the seed
 * passed to Game.Map, and some tests loop over seeds so that each branch shows up. Game.Colonists
 * supplies two human colonists, Ann and Bo, which most maps start from.
 */
using System.Linq;
using Verse;
using Verse.AI;
using Xunit;

namespace DalbeVo.Tests
{
    /// <summary>
    /// Events on colonists, animals and buildings.
    /// </summary>
    public class ColonyEventTests
    {
        /// <summary>
        /// Condition markup put in front of the map text, so incidents that need an eclipse can
        /// run.
        /// </summary>
        private const string Eclipse = "<condition>Eclipse</condition>";

        /// <summary>
        /// Def names of the pawn's current thoughts in list order, for Contains and Empty checks.
        /// </summary>
        private static string[] Thoughts(Pawn p)
        {
            return p.psychology.thoughts.thoughts.Select(t => t.def.defName).ToArray();
        }

        [Fact]
        public void AnimalGenocideKillsAnimalsButSparesHumansAndTheTwoMechanoids()
        {
            // Two colonists, two animals and two mechanoid kinds; the result is sorted by def
            // name, so the order of pawns on the map does not matter.
            Game.Map(Game.Colonists + "<thing def=\"Muffalo\" x=\"5\" z=\"5\" /><thing def=\"Hare\" x=\"6\" z=\"5\" /><thing def=\"Mechanoid_Centipede\" x=\"7\" z=\"5\" /><thing def=\"Mechanoid_Scyther\" x=\"8\" z=\"5\" />");
            Assert.True(Game.Fire("AnimalGenocide"));
            Assert.Equal(new[] { "Human", "Human", "Mechanoid_Centipede", "Mechanoid_Scyther" }, Find.ListerPawns.AllPawns.Select(p => p.def.defName).OrderBy(n => n));
        }

        [Fact]
        public void BrokenBuildingGeothermalBlastsAStrongPlantAndRefusesWithoutOne()
        {
            // The wall stands three cells east of the generator and the battery far off at
            // (30,30); the generator must be gone, the wall must lose exactly 10 of 300 health,
            // and one history event must be logged.
            Game.Map("<thing def=\"GeothermalGenerator\" x=\"10\" z=\"10\" faction=\"Colony\" /><thing def=\"Wall\" x=\"13\" z=\"10\" faction=\"Colony\" /><thing def=\"Battery\" x=\"30\" z=\"30\" faction=\"Colony\" />");
            Assert.True(Game.Fire("BrokenBuildingGeothermal"));
            Assert.Empty(Game.Things("GeothermalGenerator"));
            Assert.Equal(300 - 10, Game.Things("Wall").Single().health);
            Assert.Single(Find.History.events);
            // Here the only geothermal generator has no faction and the colony owns just a solar
            // generator, so the incident must refuse.
            Game.Map("<thing def=\"GeothermalGenerator\" x=\"10\" z=\"10\" /><thing def=\"SolarGenerator\" x=\"20\" z=\"20\" faction=\"Colony\" />");
            Assert.False(Game.Fire("BrokenBuildingGeothermal"));
        }

        [Fact]
        public void ColonistStashDonatesAWeaponOrSilverForbiddenAtTheColonistsFeet()
        {
            bool weapon = false, silver = false;
            // Seeds 1 to 11 each give a fresh map; a weapon and silver must each turn up at least
            // once across them, which is checked after the loop.
            for (int seed = 1; seed < 12; seed++)
            {
                Game.Map(Game.Colonists, seed: seed);
                Assert.True(Game.Fire("ColonistStash"));
                // Exactly one item is on the map, and it stands on the cell of a free colonist
                // whose nickname appears in a letter.
                Thing gift = Find.Map.things.Single(t => t.def.category == EntityCategory.Item);
                Assert.True(gift.forbidden);
                Assert.Contains(Find.ListerPawns.FreeColonists, p => p.Position == gift.Position && Game.Letter(p.Name.nick));
                if (gift.def.defName == "Silver")
                {
                    silver = true;
                    Assert.InRange(gift.stackCount, 100, 399);
                    // The letter holds the stack count followed by a fixed suffix, so a stack of
                    // 250 must give 250 plus that suffix.
                    Assert.True(Game.Letter(gift.stackCount + "银"));
                }
                else
                {
                    weapon = true;
                    Assert.Equal(EquipmentType.Primary, gift.def.equipmentType);
                    Assert.True(Game.Letter(gift.def.label));
                }
            }
            Assert.True(weapon && silver);
            // With no colonists the incident still reports true but logs no history event.
            Game.Map("");
            Assert.True(Game.Fire("ColonistStash"));
            Assert.Empty(Find.History.events);
        }

        [Fact]
        public void EclipseSubEventAAngersOneAnimalRaceAndOnlyDuringAnEclipse()
        {
            const string animals = "<thing def=\"Muffalo\" x=\"5\" z=\"5\" /><thing def=\"Muffalo\" x=\"6\" z=\"5\" /><thing def=\"Hare\" x=\"7\" z=\"5\" />";
            Game.Map(Game.Colonists + animals);
            // Without the eclipse markup the incident refuses and Ann gains no thought.
            Assert.False(Game.Fire("EclipseSubEventA"));
            Assert.Empty(Thoughts(Game.Pawn("Ann")));
            int seed = 1;
            // Tries seeds from 1 upward until the incident succeeds and some pawn is at Minor
            // sanity, stopping once seed reaches 100.
            do
            {
                Game.Map(Eclipse + Game.Colonists + animals, seed: seed++);
            }
            while ((!Game.Fire("EclipseSubEventA") || !Find.ListerPawns.AllPawns.Any(p => p.MindState.Sanity == SanityState.Minor)) && seed < 100);
            ThingDef angered = Find.ListerPawns.AllPawns.First(p => p.MindState.Sanity == SanityState.Minor).def;
            // Each non-colonist is at Minor sanity exactly when it has the angered def, so either
            // both muffalo or only the hare are angered, never a mix.
            Assert.All(Find.ListerPawns.AllPawns.Where(p => !p.IsColonist), p => Assert.Equal(p.def == angered, p.MindState.Sanity == SanityState.Minor));
            Assert.True(Game.Letter(angered.label));
            Assert.Contains("EclipseSubEventAFeral", Thoughts(Game.Pawn("Bo")));
        }

        [Fact]
        public void EclipseSubEventBDropsForbiddenMetalOnlyDuringAnEclipse()
        {
            Game.Map(Game.Colonists);
            Assert.False(Game.Fire("EclipseSubEventB"));
            Game.Map(Eclipse + Game.Colonists);
            Assert.True(Game.Fire("EclipseSubEventB"));
            Thing metal = Game.Things("Metal").Single();
            Assert.InRange(metal.stackCount, 225, 674);
            Assert.True(metal.forbidden);
            Assert.Contains("EclipseSubEventBMeteor", Thoughts(Game.Pawn("Ann")));
            // A second firing on the same map must also succeed, and the latest mote line must
            // name the shifted position of the last Metal thing found.
            Assert.True(Game.Fire("EclipseSubEventB"));
            Assert.Equal("MOTE: micro sparks at " + Game.Things("Metal").Last().Position.ToVector3Shifted(), Log.lines.Last(l => l.StartsWith("MOTE")));
        }

        [Fact]
        public void MeteorShowerDropsFourToEightForbiddenMetalStacks()
        {
            Game.Map(Game.Colonists);
            Assert.True(Game.Fire("MeteorShower"));
            Thing[] metal = Game.Things("Metal");
            Assert.InRange(metal.Length, 4, 8);
            // Between 4 and 8 stacks, each forbidden and holding 35 to 224 metal.
            Assert.All(metal, m => Assert.True(m.forbidden && m.stackCount >= 35 && m.stackCount <= 224));
            Assert.Contains("MeteorShower", Thoughts(Game.Pawn("Bo")));
        }

        [Fact]
        public void MuffaloMigrateToOneEntryCellButNotInAridShrubland()
        {
            Game.Map("");
            Assert.True(Game.Fire("MuffaloMigration"));
            // On an empty map every pawn is a migrant; all 3 to 19 of them must share one cell,
            // and that cell lies on the map edge.
            Pawn[] herd = Find.ListerPawns.AllPawns.ToArray();
            Assert.InRange(herd.Length, 3, 19);
            Assert.All(herd, m => Assert.Equal(herd[0].Position, m.Position));
            Assert.True(herd[0].Position.OnEdge());
            // The second argument adds a biome attribute to the map; in arid shrubland no herd
            // arrives.
            Game.Map("", "biome=\"AridShrubland\"");
            Assert.False(Game.Fire("MuffaloMigration"));
            Assert.Empty(Find.ListerPawns.AllPawns);
        }

        [Fact]
        public void NauseaTiresAColonistAndLeavesTenVomitNearby()
        {
            Game.Map(Game.Colonists);
            Assert.True(Game.Fire("Nausea"));
            // Exactly one free colonist gets the Nauseated thought, and its rest level must be 10.
            Pawn sick = Find.ListerPawns.FreeColonists.Single(p => Thoughts(p).Contains("Nauseated"));
            Assert.Equal(10f, sick.rest.Rest.CurLevel);
            // Vomit on one cell can stack, so the stack counts are summed: 10 in all, however many
            // things carry them.
            Assert.Equal(10, Game.Things("FilthVomit").Sum(v => v.stackCount));
            // A squared horizontal distance of at most 9 keeps each vomit cell within 3 cells: an
            // offset of (2,2) gives 8 and passes, (3,1) gives 10 and fails.
            Assert.All(Game.Things("FilthVomit"), v => Assert.True((v.Position - sick.Position).LengthHorizontalSquared <= 9));
        }

        [Fact]
        public void RageVirusMaddensHalfTheColonistsAndTheRestAreImmune()
        {
            // Adds a third colony human, Cy, and a pirate prisoner, Pip.
            Game.Map(Game.Colonists + "<thing def=\"Human\" x=\"24\" z=\"20\" faction=\"Colony\" name=\"Cy\" /><thing def=\"Human\" x=\"10\" z=\"10\" faction=\"Pirate\" name=\"Pip\" prisoner=\"true\" />");
            Assert.True(Game.Fire("RageVirus"));
            // Of the three free colonists, one ends insane and two keep no sanity state.
            Assert.Equal(1, Find.ListerPawns.FreeColonists.Count(p => p.MindState.Sanity == SanityState.Insane));
            Assert.Equal(2, Find.ListerPawns.FreeColonists.Count(p => p.MindState.Sanity == SanityState.None));
            Assert.Equal(SanityState.Insane, Game.Pawn("Pip").MindState.Sanity);
            // The prisoner is made insane too, and three history events must be logged.
            Assert.Equal(3, Find.History.events.Count);
        }

        [Fact]
        public void RegenerateTreatsEveryInjuryOfAColonistInNeed()
        {
            // Cy starts with an old injury of 12 and a fresh one of 5; both must end treated at
            // quality 100 and no longer old.
            Game.Map(Game.Colonists + "<thing def=\"Human\" x=\"24\" z=\"20\" faction=\"Colony\" name=\"Cy\"><injury damage=\"12\" old=\"true\" /><injury damage=\"5\" /></thing>");
            Assert.True(Game.Fire("Regenerate"));
            // The letter must mention Cy.
            Assert.All(Game.Pawn("Cy").healthTracker.bodyModel.GetInjuries(), i => Assert.True(i.isTreated && !i.isOld && i.treatmentQuality == 100));
            Assert.True(Game.Letter("Cy"));
        }

        [Fact]
        public void SolarFlareHurtsByAgeAndRestsTheOldOnlyDuringAFlare()
        {
            Game.Map(Game.Colonists);
            Assert.False(Game.Fire("SolarFlareSubEventA"));
            // Adds Cy aged 30 to a flare map: Ann must end with health 25 to 59 and rest 10, Bo
            // with health 10 to 19, and Cy must keep 100 health but gain the cosmic radiation
            // thought.
            Game.Map("<condition>SolarFlare</condition>" + Game.Colonists + "<thing def=\"Human\" x=\"24\" z=\"20\" faction=\"Colony\" name=\"Cy\" age=\"30\" />");
            Assert.True(Game.Fire("SolarFlareSubEventA"));
            Assert.InRange(Game.Pawn("Ann").health, 25, 59);
            Assert.Equal(10f, Game.Pawn("Ann").rest.Rest.CurLevel);
            Assert.InRange(Game.Pawn("Bo").health, 10, 19);
            Assert.Equal(100, Game.Pawn("Cy").health);
            Assert.Contains("SolarFlareSubEventACosmicRadiation", Thoughts(Game.Pawn("Cy")));
            // When every pawn hit was old and left under 80, a downed colonist is healed.
            for (int seed = 1; seed < 6; seed++)
            {
                // Each age of 25 in the shared colonist markup becomes age 50 with downed set, and
                // seeds 1 to 5 are tried.
                Game.Map("<condition>SolarFlare</condition>" + Game.Colonists.Replace("age=\"25\"", "age=\"50\" downed=\"true\""), seed: seed);
                Assert.True(Game.Fire("SolarFlareSubEventA"));
                // Exactly one free colonist gets a letter holding its nickname followed by a fixed
                // text.
                Pawn healed = Find.ListerPawns.FreeColonists.Single(p => Game.Letter(p.Name.nick + "通过辐射"));
                Assert.InRange(healed.health, 25, 100);
                // The healed colonist ends with 25 to 100 health and is downed exactly while under
                // 30: 28 stays downed, 30 does not.
                Assert.Equal(healed.health < 30, healed.Downed);
            }
        }

        [Fact]
        public void StrokeDownsAColonistOfFortyOrMoreOnly()
        {
            // A lone colonist aged 45 is struck: Ann ends downed and has the ColonistStroke
            // thought.
            Game.Map("<thing def=\"Human\" x=\"20\" z=\"20\" faction=\"Colony\" name=\"Ann\" age=\"45\" />");
            Assert.True(Game.Fire("Stroke"));
            Assert.True(Game.Pawn("Ann").Downed);
            Assert.Contains("ColonistStroke", Thoughts(Game.Pawn("Ann")));
            // At age 39 the incident refuses and Bo stays up.
            Game.Map("<thing def=\"Human\" x=\"20\" z=\"20\" faction=\"Colony\" name=\"Bo\" age=\"39\" />");
            Assert.False(Game.Fire("Stroke"));
            Assert.False(Game.Pawn("Bo").Downed);
        }
    }
}
