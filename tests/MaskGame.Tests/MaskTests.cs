/*
 * Checks how the worn mask is chosen and placed. One test checks that the mask keeps a steady
 * horizontal offset from the feet while the body walks. Another checks that idling switches to
 * mask 7 and records it in the save file under XDG_CONFIG_HOME. A third checks that a human
 * walking back into room 1 of world.txt, after visiting room 5, gets mask 15. Each test starts a
 * level through the shared fixture and drives it with frame steps, taps and draws.
 */
using System;
using System.IO;
using MaskGame;
using Microsoft.Xna.Framework;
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
            // The offset is taken only after ten draws, so it is measured where drawing has placed
            // the mask; the final check allows 10 pixels either way around it.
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

            // 2010 frames runs ten frames past the two thousand named in the test.
            Steps(2010, None);

            Assert.Same(new Mask(7).sprite, Player.MaskSprite);
            Assert.Contains(7, Save.Read().unlocked_masks);
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "MaskGame", "save.txt")));
        }

        [Fact]
        public void OnWorldTxtAHumanBackInRoomOneFromTheLastRoomPutsOnMaskFifteen()
        {
            Start(File.ReadAllText(GameFixture.WorldTxt));
            Grow(Player.PlayerForm.human);

            // Walks over the edge into the last room, then from room 2 over the edge into room 1.
            player.FeetPosition = new Vector2(world.Rooms[5].Bounds.Left - 30, world.Rooms[5].Entrance.Y);
            Steps(20, R);
            // Room 5 has to be reached first, and the next assertion shows that mask 15 is not yet
            // worn there.
            Assert.Equal(5, player.ObjectRoom.index);
            Assert.NotSame(new Mask(15).sprite, Player.MaskSprite);
            player.FeetPosition = new Vector2(world.Rooms[2].Bounds.Left + 30, world.Rooms[2].Entrance.Y);
            Steps(20, L);

            Assert.Equal(1, player.ObjectRoom.index);
            Assert.Equal(Player.PlayerForm.human, player.CurrentForm);
            Assert.Same(new Mask(15).sprite, Player.MaskSprite);
            Assert.Contains(15, Save.Read().unlocked_masks);
        }
    }
}
