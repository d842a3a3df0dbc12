/*
 * Covers the start of a run and sprite frame handling. The mask starts 500 pixels above the feet
 * with no body, then settles as the slug at room 0's entrance after 120 frames. The shader's sheet
 * offsets come from a frame's row and column. Looping and one-shot sprites advance their frames,
 * report frame events and mark themselves over.
 */
using System;
using MaskGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
            // The run is started by hand inside fixture.Run, so the assertions below see the state
            // right after StartRun, before any step.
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
        public void TheBodyIsCutFromTheRowAndColumnOfItsFrame()
        {
            Start(Level("biomes 1 1", "#..@......\n##########"));
            Effect jam = null;
            fixture.Run(() =>
            {
                // Frame 3 of a sheet two frames wide and two high is the second of the second row.
                player.CurrentSprite = new Sprite(4, 10, 20, 100f, new Texture2D(game.GraphicsDevice, 20, 40), 1f, true, false, 1, 3);
                jam = game.Content.Load<Effect>("Jam2");
            });
            Draw();

            Assert.Equal(10f, jam.Parameters["spritesheet_offset_x"].GetValueSingle());
            Assert.Equal(20f, jam.Parameters["spritesheet_offset_y"].GetValueSingle());
        }

        [Fact]
        public void SpriteFramesRaiseTheirEventOnceAndEndTheAnimation()
        {
            // Each update passes 100 ms of elapsed time; the expected arrays show each call moving
            // a three-frame sprite on by one frame.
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

            // The looping sprite wraps from frame 2 back to 0 and counts as over once it has
            // wrapped; the one-shot sprite stays on its last frame with frame event -1.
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
