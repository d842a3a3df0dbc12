/*
 * Exercises the player's contact with the level's inhabitants: enemy touches and bullets, cars,
 * striking enemies and juice boxes, a buff's rolling kick, petting the dog, and the buff's landing
 * shake. Each test builds a small level with Level, starts a run and drives frames with Steps and
 * Tap. It then checks the juice lost, states, sprite names, counters or camera shake.
 */
using System.Linq;
using MaskGame;
using Microsoft.Xna.Framework;
using Xunit;

namespace MaskGame.Tests
{
    public class InhabitantTests : GameTest
    {
        public InhabitantTests(GameFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void TouchingAnEnemyThrowsThePlayerBackAndCostsMoreInLaterRooms()
        {
            // With "biomes 2 1", rooms 0 and 1 form the first biome and room 2 the second, so a
            // touch in room 2 is expected to cost about one juice more.
            Assert.Equal(5f, JuiceLostOnTouch(0), 0.5f);
            Assert.Equal(6f, JuiceLostOnTouch(2), 0.5f);
        }

        float JuiceLostOnTouch(int room)
        {
            // Three rooms of one floor row. Only room 0 gets the wall and the '@' entrance at
            // column 3.
            string[] rooms = { "..........\n##########", "..........\n##########", "..........\n##########" };
            rooms[0] = "#..@......\n##########";
            // Puts an E in column 7 of the room's top row, 350 to 400 px into the room.
            rooms[room] = rooms[room].Remove(7, 1).Insert(7, "E");
            Start(Level("biomes 2 1", rooms));
            // 175 px is the centre of column 3, four cells left of the enemy.
            player.FeetPosition.X = world.Rooms[room].Bounds.X + 175;
            Steps(2, None);
            float juice = player.juice;

            // The tap slides the player toward the enemy.
            Tap(R);
            // The player turning invulnerable marks the moment of the touch; the loop gives it at
            // most 40 frames.
            for (int i = 0; i < 40 && !player.invulnerability; i++)
            {
                Steps(1, None);
            }

            Assert.True(player.invulnerability);
            // A negative X velocity means the player was thrown back to the left, away from the
            // enemy.
            Assert.True(player.Velocity.X < 0);
            return juice - player.juice;
        }

        [Fact]
        public void AnEnemysBulletPushesThePlayerAndCostsOne()
        {
            // The enemy stands 13 cells to the right of the entrance.
            Start(Level("biomes 1 1", "#..@............E...\n####################"));
            Ennemy enemy = world.Rooms[0].Stuff.OfType<Ennemy>().Single();
            // Juice is read before each frame, so the drop measured in the frame where
            // player_touched turns true is the bullet's cost alone.
            for (int i = 0; i < 300 && !enemy.player_touched; i++)
            {
                float juice = player.juice;
                Steps(1, None);
                if (enemy.player_touched)
                {
                    Assert.Equal(1f, juice - player.juice, 0.35f);
                    Assert.True(player.Velocity.X < -1);
                }
            }
            Assert.True(enemy.player_touched);
            Steps(1, None);
            // One frame after the hit, no Bullet is left in the room.
            Assert.Empty(world.Rooms[0].Stuff.OfType<Bullet>());
        }

        [Fact]
        public void ACarCosts35()
        {
            Start(Level("biomes 1 1", "#.........@......\n#################"));
            // A run starts at 20 juice, below the car's 35, so the player first grows into a buff
            // to survive the hit.
            Grow(Player.PlayerForm.buff);
            // Waits out any invulnerability left from growing, so that the car's hit can count.
            for (int i = 0; i < 100 && player.invulnerability; i++)
            {
                Steps(1, None);
            }
            // The car is placed 300 px, six cells, to the left of the player.
            player.ObjectRoom.Stuff.Add(new Car(player.ObjectRoom, player.FeetPosition - new Vector2(300, 0)));
            float juice = player.juice;

            // Juice is taken just before each frame, so the difference at the end is the loss in
            // the frame the hit landed.
            for (int i = 0; i < 100 && !player.invulnerability; i++)
            {
                juice = player.juice;
                Steps(1, None);
            }

            Assert.Equal(35f, juice - player.juice, 0.35f);
        }

        [Fact]
        public void StrikingAnEnemyKnocksItOutCountsTheKillAndBouncesThePlayer()
        {
            Start(Level("biomes 1 1", "#..@...E......\n##############"));
            Ennemy enemy = world.Rooms[0].Stuff.OfType<Ennemy>().Single();

            // A tap, then a second press of R held for a frame, is the double tap that strikes.
            Tap(R);
            Steps(1, R);
            for (int i = 0; i < 30 && enemy.enemyState != Ennemy.EnemyState.knocked; i++)
            {
                Steps(1, None);
            }

            Assert.Equal(Ennemy.EnemyState.knocked, enemy.enemyState);
            Assert.False(enemy.is_solid);
            Assert.Equal(1, world.KillCount);
            Assert.Equal(0, world.InnocentHitCount);
            Assert.True(player.Velocity.X < 0);
            // The knocked-out enemy leaves exactly three juice particles in the room.
            Assert.Equal(3, world.Rooms[0].Stuff.OfType<JuiceParticle>().Count());
        }

        [Fact]
        public void BreakingAJuiceBoxLeavesJuiceToCollect()
        {
            Start(Level("biomes 1 1", "#..@...J......\n##############"));
            float juice = player.juice;

            // The same double tap breaks the box, and the 60 frames that follow let the player
            // collect the juice it leaves.
            Tap(R);
            Steps(1, R);
            Steps(60, None);

            Assert.Empty(world.Rooms[0].Stuff.OfType<JuiceBox>());
            Assert.True(player.juice > juice + 3);
        }

        [Theory]
        [InlineData('E')]
        [InlineData('T')]
        [InlineData('J')]
        public void ARollingBuffTurnsTowardATargetAheadAndWindsUpItsKick(char target)
        {
            // The target sits in column 5, two cells to the right of the entrance.
            Start(Level("biomes 1 1", "#..@." + target + "........\n##############"));
            Grow(Player.PlayerForm.buff);
            // Centre of column 3, facing left, away from the target, so the test checks that the
            // roll turns the buff around.
            player.FeetPosition.X = 175;
            player.PlayerDirection = -1;

            // Both keys are held for 30 frames, then R is held frame by frame, up to 40 frames,
            // until the kick wind-up sprite shows.
            Steps(30, B);
            bool windUp = false;
            for (int i = 0; i < 40 && !windUp; i++)
            {
                Steps(1, R);
                windUp = SpriteName == "player/buff_kick_before";
            }

            Assert.True(windUp);
            Assert.Equal(Player.PlayerState.roll, player.CurrentState);
            Assert.Equal(1, player.PlayerDirection);
        }

        [Fact]
        public void AHumanStandingByTheDogPetsIt()
        {
            // The dog stands in the cell next to the entrance.
            Start(Level("biomes 1 1", "#..@d.........\n##############"));
            Grow(Player.PlayerForm.human);

            for (int i = 0; i < 200 && SpriteName != "player/human_pet"; i++)
            {
                Steps(1, None);
            }
            Assert.Equal(Player.PlayerState.pet, player.CurrentState);
            // After 120 more frames the petting is over.
            Steps(120, None);

            Assert.Equal(Player.PlayerState.idle, player.CurrentState);
            Assert.Same(new Mask(14).sprite, Player.MaskSprite);
        }

        [Fact]
        public void TheBuffsHardLandingShakesTheView()
        {
            Start(Level("biomes 1 1", "#..@..........\n##############"));
            Grow(Player.PlayerForm.buff);
            // The shake is reset so that only the landing's shake is measured.
            Camera.shake = Vector2.Zero;

            // Both keys are held for 40 frames, and then the loop waits up to 120 frames for the
            // landing.
            Steps(40, B);
            for (int i = 0; i < 120 && player.CurrentState != Player.PlayerState.land; i++)
            {
                Steps(1, None);
            }

            Assert.Equal(Player.PlayerState.land, player.CurrentState);
            Assert.True(Camera.shake.Y > 100);
        }
    }
}
