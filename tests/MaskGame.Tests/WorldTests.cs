/*
 * Exercises the world. It covers floor and wall collision, crossing into the next room, and the
 * respawn zones and fall limit that put the player back at the entrance. It also covers how a
 * level file becomes biomes, rooms and their objects, and how objects move to the room they fly
 * into. Levels are text grids of 50-pixel cells whose top row lies at y 400, as the expected
 * entrances and rectangles show.
 */
using System.IO;
using System.Linq;
using MaskGame;
using Microsoft.Xna.Framework;
using Xunit;

namespace MaskGame.Tests
{
    public class WorldTests : GameTest
    {
        public WorldTests(GameFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void TheSlugStandsOnTheFloorAndStopsAtAWall()
        {
            Start(Level("biomes 1 1", "#...@......\n###########"));
            Assert.True(player.IsOnGround(world));

            Steps(120, L);

            // Column 0 is wall up to x 50 and the floor row begins at y 450, so the hurtbox must
            // stay right of 50 and above 450.
            Assert.True(player.Hurtbox.Left >= 50);
            Assert.True(player.Hurtbox.Bottom <= 450);
            Assert.True(player.IsOnGround(world));
        }

        [Fact]
        public void WalkingRightEntersTheNextRoom()
        {
            Start(Level("biomes 1 1", "#..@.....\n#########", ".........\n#########"));

            // Taps are repeated with pauses, at most 30 times, and the loop stops as soon as the
            // player is in room 1.
            for (int i = 0; i < 30 && player.ObjectRoom.index == 0; i++)
            {
                Tap(R);
                Steps(20, None);
            }

            Assert.Equal(1, player.ObjectRoom.index);
            Assert.True(player.FeetPosition.X >= world.Rooms[1].Bounds.Left);
        }

        [Fact]
        public void ARespawnZoneSendsThePlayerBackToTheEntranceAtRest()
        {
            Start(Level("biomes 1 1", "#..@.......\n#####...###\n#####RRR###\n###########"));
            // x 325 is the middle of column 6, above the gap in row 1 that opens onto the R cells,
            // so the player falls into the respawn zone.
            player.FeetPosition = new Vector2(325, 400);

            Steps(20, None);

            Assert.Equal(world.Rooms[0].Entrance.X, player.FeetPosition.X);
            // Two pixels of tolerance above the entrance allow for where the player comes to rest.
            Assert.InRange(player.FeetPosition.Y, world.Rooms[0].Entrance.Y - 2, world.Rooms[0].Entrance.Y);
            Assert.True(player.Velocity.LengthSquared() < 5);
        }

        [Fact]
        public void FallingFarBelowTheEntrancePutsThePlayerBackAboveIt()
        {
            Start(Level("biomes 1 1", "#..@....\n########"));
            Vector2 entrance = world.Rooms[0].Entrance;
            // Being 20001 pixels below the entrance and 300 to the side, the player must be reset
            // within a single step.
            player.FeetPosition = entrance + new Vector2(300, 20001);
            player.Velocity = new Vector2(0, 40);

            Steps(1, None);

            Assert.Equal(entrance.X, player.FeetPosition.X);
            Assert.InRange(player.FeetPosition.Y, entrance.Y - 2, entrance.Y);
        }

        [Fact]
        public void TheLevelFileMakesTheRoomsBiomesAndInhabitants()
        {
            string path = Path.GetTempFileName();
            // Rooms are 8 cells wide, so room 1 starts at x 400 and room 2 at 800. Each run of R
            // cells becomes one rectangle, 100 and 150 pixels wide. Biome lengths 1, 2 and 3 sum
            // to 1, 3 and 6, matching the six rooms.
            File.WriteAllText(path, Level("biomes 1 2 3\ntutorial", "@.E.i.dC\n########", "T.J.*...\n########", "RR..RRR.\n########", "........", "........", "........"));

            World level = new World(path);

            Assert.Equal(new[] { 1, 2, 3 }, level.BiomesLength);
            Assert.Equal(new[] { 1, 3, 6 }, level.CumulatedBiomesLength);
            Assert.True(level.is_tutorial);
            Assert.Equal(Enumerable.Range(0, 6), level.Rooms.Select(room => room.index));
            Assert.Equal(400, level.Rooms[1].Bounds.Left);
            Assert.Equal(new Vector2(25, 450), level.Rooms[0].Entrance);
            Assert.Equal(new[] { "Ennemy", "Ennemy", "Dog", "Car", "Tube", "JuiceBox", "JuiceParticle", "RespawnBloc", "RespawnBloc" },
                level.Rooms.SelectMany(room => room.Stuff).Select(obj => obj.GetType().Name));
            Assert.Equal(new[] { 0f, 10f }, level.Rooms[0].Stuff.OfType<Ennemy>().Select(enemy => enemy.damage).OrderBy(d => d));
            Assert.Equal(new[] { new Rectangle(800, 400, 100, 50), new Rectangle(1000, 400, 150, 50) }, level.Rooms[2].Stuff.Select(zone => zone.Hurtbox));
            // One pixel decides it: a box at y 451 hits the floor that begins at 450, while one at
            // 450 does not.
            Assert.True(level.CheckCollision(new Vector2(25, 451), new Vector2(10, 10)));
            Assert.False(level.CheckCollision(new Vector2(25, 450), new Vector2(10, 10)));
        }

        [Fact]
        public void AnObjectFlyingIntoAnotherRoomMovesIntoThatRoomsStuff()
        {
            Start(Level("biomes 1 1", "#..@.....\n#########", ".........\n#########"));
            // Rooms here are 9 cells wide, so room 1 begins at x 450; the particle starts 20 short
            // of that edge, moving 20 to the right.
            JuiceParticle juice = new JuiceParticle(new Vector2(430, 440), new Vector2(20, 0), world.Rooms[0], 1, false);
            world.Rooms[0].Stuff.Add(juice);

            Steps(10, None);

            Assert.Same(world.Rooms[1], juice.ObjectRoom);
            Assert.DoesNotContain(juice, world.Rooms[0].Stuff);
            Assert.Contains(juice, world.Rooms[1].Stuff);
        }
    }
}
