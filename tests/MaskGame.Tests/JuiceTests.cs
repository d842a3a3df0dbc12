/*
 * Covers how juice drives the player's form and the end of a run. Feeding juice fills the bar and
 * grows the slug into a human and then a buff, unlocking tutorials. Hits shrink it back, and
 * reaching zero ends the run with a run type set by the kill and innocent counts, until both keys
 * start a new run. A tutorial level keeps the slug alive and at slug size.
 */
using System.Linq;
using MaskGame;
using Microsoft.Xna.Framework;
using Xunit;

namespace MaskGame.Tests
{
    public class JuiceTests : GameTest
    {
        /// <summary>
        /// A flat room 18 cells wide with the entrance in column 3.
        /// </summary>
        const string Flat = "#..@..............\n##################";

        public JuiceTests(GameFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void CollectingJuiceFillsTheBarAndGrowsTheSlugIntoAHumanThenABuff()
        {
            // Starting from tutorial 1 with no notifications lets the test check the unlock and
            // that exactly one notification appears.
            Save.Instance.unlocked_tutorial = 1;
            Menu.Notifications.Clear();
            Start(Level("biomes 1 1", Flat));
            Assert.Equal(20f, player.juice, 0.5f);

            Feed(5);
            Assert.Equal(25f, player.juice, 0.5f);
            // 25 juice over a slug bar of 30 gives 25 / 30, about 0.83.
            Assert.Equal(25f / 30f, JuiceBar.fullness, 0.02f);
            // Five more make 30, which turns the slug into a human and raises the unlocked
            // tutorial to 2.
            Feed(5);

            Assert.Equal(Player.PlayerForm.human, player.CurrentForm);
            Assert.Equal(2, Save.Instance.unlocked_tutorial);
            Assert.Equal("New tutorial unlocked", Menu.Notifications.Single().text);
            // After growing, the bar shows only 10% to 20% full for the new form.
            Assert.InRange(JuiceBar.fullness, 0.1f, 0.2f);

            Grow(Player.PlayerForm.buff);
            Assert.Equal(3, Save.Instance.unlocked_tutorial);
        }

        [Fact]
        public void HitsLowerTheBarAndTheBodyShrinksBack()
        {
            Start(Level("biomes 1 1", Flat));
            Grow(Player.PlayerForm.buff);
            float juice = player.juice;

            // A car placed at the player's feet hits at once.
            player.ObjectRoom.Stuff.Add(new Car(player.ObjectRoom, player.FeetPosition));
            Steps(2, None);

            // The hit costs more than 35 juice and drops the buff to human, and 100 frames later
            // the body has shrunk to a slug.
            Assert.True(player.juice < juice - 35);
            Assert.Equal(Player.PlayerForm.human, player.CurrentForm);
            Steps(100, None);
            Assert.Equal(Player.PlayerForm.slug, player.CurrentForm);
        }

        [Fact]
        public void AtZeroThePlayerBurstsDropsItsMaskAndBothKeysStartANewRun()
        {
            Start(Level("biomes 1 1", Flat));
            // Starting at 20 juice, the car's hit takes the slug to zero within three frames.
            player.ObjectRoom.Stuff.Add(new Car(player.ObjectRoom, player.FeetPosition));
            Steps(3, None);

            Assert.True(player.death);
            Assert.True(Menu.game_over);
            Assert.Equal(0, Menu.score);
            // No kills and no innocents hit give a pacifist run.
            Assert.Equal(World.RunType.pacifist, Menu.runType);
            Assert.Single(world.Rooms[0].Stuff.OfType<DroppedMask>());
            // The burst leaves 60 juice particles that are not marked Loss.
            Assert.Equal(60, world.Rooms[0].Stuff.OfType<JuiceParticle>().Count(juice => !juice.Loss));

            Player dead = player;
            // 50 frames of both keys are not enough to restart, but 70 are, after which a new
            // Player replaces the dead one.
            Steps(50, B);
            Assert.Same(dead, player);
            Steps(20, B);
            Assert.NotSame(dead, player);
            Assert.False(Menu.game_over);
            Assert.False(player.death);
        }

        [Fact]
        public void TheRunTypeFollowsTheKillsAndTheInnocentsHit()
        {
            // One kill and no innocents make a neutral run; two kills and one innocent make a
            // regular run.
            Assert.Equal(World.RunType.neutral, RunTypeAfter(1, 0));
            Assert.Equal(World.RunType.regular, RunTypeAfter(2, 1));
        }

        World.RunType RunTypeAfter(int kills, int innocents)
        {
            Start(Level("biomes 1 1", Flat));
            // The counters are set directly, just before the fatal hit is placed.
            world.KillCount = kills;
            world.InnocentHitCount = innocents;
            player.ObjectRoom.Stuff.Add(new Car(player.ObjectRoom, player.FeetPosition));
            Steps(2, None);
            return Menu.runType;
        }

        [Fact]
        public void InATutorialTheSlugNeitherGrowsNorDies()
        {
            // The header puts "tutorial" on its own line after "biomes 1", as the World parser
            // expects.
            Start(Level("biomes 1\ntutorial", Flat));

            player.ObjectRoom.Stuff.Add(new Car(player.ObjectRoom, player.FeetPosition));
            Steps(2, None);
            // The juice goes below zero, yet the player does not die.
            Assert.True(player.juice < 0);
            Assert.False(player.death);

            // Even after 60 juice the slug does not grow.
            Feed(60);
            Assert.True(player.juice > 40);
            Assert.Equal(Player.PlayerForm.slug, player.CurrentForm);
        }
    }
}
