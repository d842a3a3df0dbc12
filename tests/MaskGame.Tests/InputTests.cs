/*
 * Checks how the left and right keys drive the player: a tap slides the slug, holding both keys
 * sets the jump height, and a double tap strikes or charges a human's punch. The last test feeds
 * KeyboardState values straight into Input, one call per frame, and checks the flags it derives:
 * directions, the double-tap window, the charge count and the ignored hold.
 */
using System;
using MaskGame;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MaskGame.Tests
{
    public class InputTests : GameTest
    {
        /// <summary>
        /// A flat room 21 cells wide, with a wall on the left, the entrance in column 3 and one
        /// floor row.
        /// </summary>
        const string Flat = "#..@.................\n#####################";

        public InputTests(GameFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void TappingRightSlidesTheSlugRight()
        {
            Start(Level("biomes 1 1", Flat));
            float start = player.FeetPosition.X;

            Tap(R);
            Steps(20, None);

            // The slug must have moved more than one cell to the right.
            Assert.True(player.FeetPosition.X > start + 50);
            Assert.Equal(1, player.PlayerDirection);
        }

        [Fact]
        public void HoldingBothKeysThenReleasingJumpsHigherAfterALongerHold()
        {
            // A 60-frame hold must reach more than 50 px higher than a 5-frame hold.
            Assert.True(JumpHeight(60) > JumpHeight(5) + 50);
        }

        float JumpHeight(int hold)
        {
            Start(Level("biomes 1 1", Flat));
            // Y grows downward, so the highest point is the smallest Y, and the height is the
            // floor minus that value.
            float floor = player.FeetPosition.Y;
            float top = floor;
            Steps(hold, B);
            for (int i = 0; i < 60; i++)
            {
                Steps(1, None);
                top = Math.Min(top, player.FeetPosition.Y);
            }
            return floor - top;
        }

        [Fact]
        public void ADoubleTapStrikes()
        {
            Start(Level("biomes 1 1", Flat));

            Tap(R);
            Steps(1, R);

            Assert.Equal(Player.PlayerState.attack, player.CurrentState);
            // A hitbox with width above zero means the strike is live.
            Assert.True(player.Hitbox.Width > 0);
        }

        [Fact]
        public void AHumanChargesAPunchWhileTheDoubleTapIsHeldAndPunchesFurtherAfterALongerHold()
        {
            // The run left by PunchSpeed(2) carries on with a human player, and the lines below
            // use it after 40 quiet frames.
            Assert.True(PunchSpeed(60) > PunchSpeed(2));

            // Held on, the charge fires by itself at 180 frames.
            Steps(40, None);
            Tap(R);
            // Counting the tap's press, R has been held 171 frames here and the punch is still
            // charging. After 15 more, 186 in all, it has fired.
            Steps(170, R);
            Assert.Equal(Player.PlayerState.idle, player.CurrentState);
            Steps(15, R);
            Assert.Equal(Player.PlayerState.attack, player.CurrentState);
        }

        float PunchSpeed(int hold)
        {
            Start(Level("biomes 1 1", Flat));
            Grow(Player.PlayerForm.human);
            Tap(R);
            // The second press is held for hold frames. During that time the state stays idle and
            // the charge sprite shows.
            Steps(hold, R);
            Assert.Equal(Player.PlayerState.idle, player.CurrentState);
            Assert.Equal("player/human_charge_punch", SpriteName);

            // Releasing the key fires the punch, and its X velocity measures the charge.
            Steps(1, None);

            Assert.Equal(Player.PlayerState.attack, player.CurrentState);
            return player.Velocity.X;
        }

        [Fact]
        public void TheKeysKeepTheirDirectionsWindowsAndIgnoredHolds()
        {
            // Input is updated here with no game frame; each Update call counts as one frame.
            KeyboardState none = new KeyboardState();
            KeyboardState left = new KeyboardState(Keys.Left);
            KeyboardState right = new KeyboardState(Keys.Right);
            KeyboardState both = new KeyboardState(Keys.Left, Keys.Right);
            Input.Update(none);

            Input.Update(right);
            // Going from right alone to both keys sets holdboth and makes both direction readings
            // -1.
            Input.Update(both);
            Assert.True(Input.holdboth);
            Assert.Equal(-1, Input.direction);
            Assert.Equal(-1, Input.instant_direction);
            Assert.Equal(0, Input.instant_control_direction);
            // Back to right alone, both instant_direction and movement_direction return to 1.
            Input.Update(right);
            Assert.Equal(1, Input.instant_direction);
            Assert.Equal(1, Input.movement_direction);

            // A second press after the window is a first tap again.
            Input.Update(none);
            // With 21 empty frames since the last press, the window has passed and the left press
            // only waits as a first tap.
            for (int i = 0; i < 20; i++)
            {
                Input.Update(none);
            }
            Input.Update(left);
            Assert.False(Input.double_tap);
            Assert.True(Input.left_double_tap_waiting);

            // Player allows a charge for the next frame only.
            Input.special_double_tap_waiting_allowed = true;
            // One empty frame, then left again inside the window, gives a double tap with no
            // charge frames counted.
            Input.Update(none);
            Input.Update(left);
            Assert.True(Input.double_tap);
            Assert.Equal(0, Input.double_tap_waiting_frames);

            // A charge counts the frames the second press is held and reports them on release,
            // unless the hold is to be ignored.
            Input.Update(none);
            // Trace: left tap, release, charging allowed, left pressed (double tap) and held one
            // more frame, so the count is 2 and movement stops. The release reports 2 for the left
            // side and resets the count.
            Input.Update(left);
            Input.Update(none);
            Input.special_double_tap_waiting_allowed = true;
            Input.Update(left);
            Assert.True(Input.double_tap);
            Input.Update(left);
            Assert.Equal(2, Input.double_tap_waiting_frames);
            Assert.Equal(0, Input.movement_direction);
            Input.Update(none);
            Assert.Equal(2, Input.special_double_tap_left);
            Assert.Equal(0, Input.double_tap_waiting_frames);

            Input.Update(left);
            Input.Update(none);
            Input.special_double_tap_waiting_allowed = true;
            Input.Update(left);
            // The flag is set while the second press is held, so the release reports 0 and the
            // flag clears.
            Input.ignore_left_fordoubletap = true;
            Input.Update(left);
            Input.Update(none);
            Assert.Equal(0, Input.special_double_tap_left);
            Assert.False(Input.ignore_left_fordoubletap);
        }
    }
}
