/*
 * Builds a level from a text file into rooms laid side by side, each with its own terrain cells,
 * objects and particles. Collision checks test a box against the terrain of every room. Each
 * frame, Update first steps all objects and particles, then applies the additions and removals the
 * rooms queued, then steps the player. Draw paints each room's terrain, objects and particles in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public class World
    {
        public enum RunType { pacifist, neutral, regular };

        /// <summary>
        /// Side of one grid cell in pixels; every cell rectangle and every room bound is a multiple
        /// of it.
        /// </summary>
        public const int CellSize = 50;

        public List<Room> Rooms = new List<Room>();
        public List<int> BiomesLength = new List<int>();
        /// <summary>
        /// Running totals of BiomesLength: for "biomes 2 1" the list is [2, 1] and this one is [2,
        /// 3].
        /// </summary>
        public List<int> CumulatedBiomesLength = new List<int>();
        public int KillCount;
        public int InnocentHitCount;
        public bool is_tutorial;

        /// <summary>
        /// Reads a level file: "biomes" and the rooms per biome, "tutorial" if it is one, then each
        /// "room" followed by its grid, one line per row of cells, the rooms laid left to right.
        /// </summary>
        public World(string path)
        {
            Room room = null;
            int row = 0;
            List<(Rectangle, Room)> zones = new List<(Rectangle, Room)>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split(' ');
                // Words are split on single spaces, so "biomes" must be the first word and the
                // lengths must follow it with one space each.
                if (words[0] == "biomes")
                {
                    for (int i = 1; i < words.Length; i++)
                    {
                        BiomesLength.Add(int.Parse(words[i]));
                        // Entry i-1 adds the new length to the entry before it. For "biomes 2 1":
                        // i=1 gives 2, and i=2 gives 1 + 2 = 3.
                        CumulatedBiomesLength.Add(BiomesLength[i - 1] + (i > 1 ? CumulatedBiomesLength[i - 2] : 0));
                    }
                }
                else if (line == "tutorial")
                {
                    is_tutorial = true;
                }
                else if (line == "room")
                {
                    room = new Room();
                    room.index = Rooms.Count;
                    // Each room starts where the previous one ends. A first room 10 cells wide has
                    // Right 500, so the second room starts at X 500.
                    room.Bounds.X = Rooms.Count > 0 ? Rooms[Rooms.Count - 1].Bounds.Right : 0;
                    Rooms.Add(room);
                    // Row restarts at 0, so every room's grid starts at Y 0.
                    row = 0;
                }
                else if (room != null)
                {
                    for (int col = 0; col < line.Length; col++)
                    {
                        // The cell at col 3, row 2 of a room at X 500 is the rectangle (650, 100,
                        // 50, 50).
                        Rectangle cell = new Rectangle(room.Bounds.X + col * CellSize, row * CellSize, CellSize, CellSize);
                        // Bottom centre of the cell; for that cell it is (675, 150), where objects
                        // stand.
                        Vector2 feet = new Vector2(cell.Center.X, cell.Bottom);
                        switch (line[col])
                        {
                            case '#': room.Terrain.Add(cell); break;
                            case '@': room.Entrance = feet; break;
                            case 'R':
                                // One zone per run of R cells.
                                if (col > 0 && line[col - 1] == 'R')
                                {
                                    // The previous character being R means the last zone came from
                                    // this same row, so horizontal runs merge into one rectangle,
                                    // while vertical runs stay separate zones.
                                    zones[zones.Count - 1] = (Rectangle.Union(zones[zones.Count - 1].Item1, cell), room);
                                }
                                else
                                {
                                    zones.Add((cell, room));
                                }
                                break;
                            case 'E': room.Stuff.Add(new Ennemy(room, feet, 10)); break;
                            case 'i': room.Stuff.Add(new Ennemy(room, feet, 0)); break;
                            case 'd': room.Stuff.Add(new Dog(room, feet)); break;
                            case 'C': room.Stuff.Add(new Car(room, feet)); break;
                            case 'T': room.Stuff.Add(new Tube(room, feet)); break;
                            case 'J': room.Stuff.Add(new JuiceBox(room, feet)); break;
                            case '*': room.Stuff.Add(new JuiceParticle(feet, Vector2.Zero, room, 1, false)); break;
                        }
                    }
                    // Width is set by the widest row seen so far, and height grows by one cell per
                    // grid row.
                    room.Bounds.Width = Math.Max(room.Bounds.Width, line.Length * CellSize);
                    row++;
                    room.Bounds.Height = row * CellSize;
                }
            }
            // A zone sends the player to its room's Entrance, which a later row may hold.
            foreach ((Rectangle zone, Room zoneRoom) in zones)
            {
                zoneRoom.Stuff.Add(new RespawnBloc(zone, zoneRoom, zoneRoom.Entrance));
            }
        }

        /// <summary>
        /// Rectangle is a struct, so Offset moves only this copy. Every room's terrain is scanned,
        /// not only the current room's, and the result is true on the first overlap found.
        /// </summary>
        public bool CheckCollision(Rectangle box, Vector2 move)
        {
            box.Offset(move);
            foreach (Room room in Rooms)
            {
                foreach (Rectangle cell in room.Terrain)
                {
                    if (cell.Intersects(box))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool CheckCollision(Vector2 feet, Vector2 size)
        {
            // Tests the box that the feet and size give where it stands, with no move.
            return CheckCollision(PhysicalObject.BoxAt(feet, size), Vector2.Zero);
        }

        /// <summary>
        /// Objects add and remove through NewStuff and RemovedStuff, because changing a List inside
        /// its foreach throws. The queued changes are applied in a second pass after every room has
        /// been stepped.
        /// </summary>
        public void Update(GameTime gameTime, Player player)
        {
            foreach (Room room in Rooms)
            {
                foreach (PhysicalObject obj in room.Stuff)
                {
                    obj.Update(gameTime, this, player);
                }
                foreach (JuiceParticle particle in room.Particles)
                {
                    particle.Update(gameTime, this, player);
                }
                // A particle is dropped once its lifetime reaches LossLifetime.
                room.Particles.RemoveAll(particle => particle.lifetime >= JuiceParticle.LossLifetime);
            }
            foreach (Room room in Rooms)
            {
                // Additions go in before removals, so an object both added and removed in the same
                // frame ends up gone.
                room.Stuff.AddRange(room.NewStuff);
                room.Stuff.RemoveAll(room.RemovedStuff.Contains);
                room.NewStuff.Clear();
                room.RemovedStuff.Clear();
            }
            // The player is stepped last, after the world's changes are applied, and is passed in
            // as its own player argument.
            player.Update(gameTime, this, player);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Within each room, terrain is drawn first, then objects, then particles.
            foreach (Room room in Rooms)
            {
                foreach (Rectangle cell in room.Terrain)
                {
                    Game1.DrawRectangle(spriteBatch, cell, Color.DarkSlateGray, Game1.Pixel);
                }
                foreach (PhysicalObject obj in room.Stuff)
                {
                    obj.Draw(spriteBatch);
                }
                foreach (JuiceParticle particle in room.Particles)
                {
                    particle.Draw(spriteBatch);
                }
            }
        }
    }
}
