using MaskGame;
using Xunit;

namespace MaskGame.Tests
{
    public class MaskTests : GameTest
    {
        public MaskTests(GameFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void TheFirstMaskFollowsTheBodyAsItMoves()
        {
            Start(Level("biomes 1 1", "#..@..............\n##################"));
            Assert.Same(new Mask(0).sprite, Player.MaskSprite);
            for (int i = 0; i < 10; i++)
            {
                Draw();
            }
            float offset = player.MaskPosition.X - player.FeetPosition.X;

            Tap(R);
            for (int i = 0; i < 40; i++)
            {
                Steps(1, None);
                Draw();
            }

            Assert.True(player.FeetPosition.X > 250);
            Assert.InRange(player.MaskPosition.X - player.FeetPosition.X, offset - 10, offset + 10);
        }

        [Fact]
        public void IdlingTwoThousandFramesPutsOnMaskSevenWhichTheSaveKeeps()
        {
            Start(Level("biomes 1 1", "#..@......\n##########"));

            Steps(2010, None);

            Assert.Same(new Mask(7).sprite, Player.MaskSprite);
            Assert.Contains(7, Save.Read().unlocked_masks);
        }
    }
}
