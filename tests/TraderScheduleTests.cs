using Verse;
using Xunit;

namespace DalbeVo.Tests
{
    public class TraderScheduleTests
    {
        // Seed 1 rolls a ship time inside the first cycle and a roll of 55 or more.
        [Fact]
        public void ATraderComesOnceInACycleWithAConsole()
        {
            Game.Map("<thing def=\"CommsConsole\" x=\"10\" z=\"10\" faction=\"Colony\" />", seed: 1);
            Game.Tick(300000);
            Assert.Single(Find.History.events, e => e.text.StartsWith("A trade ship is in range"));
        }

        [Fact]
        public void NoConsoleNoTrader()
        {
            Game.Map("", seed: 1);
            Game.Tick(300000);
            Assert.Empty(Find.History.events);
        }
    }
}
