using JaltaBex;
using Xunit;

namespace JaltaBexTests
{
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture fx;

        public StartTests(GameFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void StartShowsBoardScoreAndThreePieces()
        {
            Assert.Equal(61, fx.scene.matchInfoArr.Count);
            Assert.NotNull(fx.scene.getUIObjectByName("boardLayer"));
            for (int i = 0; i < 3; i++)
            {
                var slot = fx.scene.getUIObjectByName("mode_" + i) as JaltaBexContainer;
                Assert.NotNull(slot.getChildByName("hex_" + i) as JaltaBex.PHGame.BrickMode);
            }
        }
    }
}
