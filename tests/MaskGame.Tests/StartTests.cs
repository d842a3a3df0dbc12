using System;
using MaskGame;
using Microsoft.Xna.Framework;
using Xunit;

namespace MaskGame.Tests
{
    public class StartTests : GameTest
    {
        public StartTests(GameFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void TheMaskFallsAndTheSlugTakesFormAtTheEntranceOfRoomZero()
        {
            fixture.Run(() =>
            {
                game.level = GameFixture.WorldTxt;
                game.StartRun();
            });
            Assert.Equal(Player.PlayerForm.unhabited, player.CurrentForm);
            Assert.Equal(player.FeetPosition.Y - 500, player.MaskPosition.Y);

            Steps(120, None);

            Assert.Equal(Player.PlayerForm.slug, player.CurrentForm);
            Assert.Equal(0, player.ObjectRoom.index);
            Assert.Equal(world.Rooms[0].Entrance.X, player.FeetPosition.X);
            Assert.True(player.IsOnGround(world));
        }

        [Fact]
        public void SpriteFramesRaiseTheirEventOnceAndEndTheAnimation()
        {
            GameTime tenth = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
            Sprite loop = new Sprite(3, 10, 10, 100f, null, 1f, true, false, 1, 0);
            Sprite once = new Sprite(3, 10, 10, 100f, null, 1f, false, false, 1, 0);
            int[] loopEvents = new int[5];
            int[] onceFrames = new int[5];
            for (int i = 0; i < 5; i++)
            {
                loop.UpdateFrame(tenth);
                once.UpdateFrame(tenth);
                loopEvents[i] = loop.frame_event;
                onceFrames[i] = once.frameIndex;
            }

            Assert.Equal(new[] { 1, 2, 0, 1, 2 }, loopEvents);
            Assert.True(loop.isOver);
            Assert.Equal(new[] { 1, 2, 2, 2, 2 }, onceFrames);
            Assert.Equal(-1, once.frame_event);
            Assert.True(once.isOver);

            loop.ResetAnimation();
            Assert.False(loop.isOver);
            Assert.Equal(0, loop.frameIndex);
        }
    }
}
