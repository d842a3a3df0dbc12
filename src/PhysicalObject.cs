/*
 * Base for the game's moving objects. Each Update advances the lifetime, rebuilds the hurtbox from
 * the feet, applies gravity and moves the object with collision probes against terrain and against
 * solid objects in every room. It then applies ground friction and moves the object into whichever
 * other room's horizontal span holds its feet. Subclasses set their velocity before calling the
 * base Update and read wallcollision and groundcollision after it. Positions are feet, the bottom
 * centre of the hurtbox, and each move rebuilds the box from them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public class PhysicalObject
    {
        public Room ObjectRoom;
        public Vector2 FeetPosition;
        public Vector2 Velocity;
        public Vector2 HurtboxSize;
        public Rectangle Hurtbox;
        /// <summary>
        /// Positive y is down: each update adds this to Velocity.Y, so by default the falling speed
        /// grows by one pixel per update.
        /// </summary>
        public float Gravity = 1f;
        /// <summary>
        /// Multiplies horizontal speed on each update spent on the ground: a speed of 10 becomes 9,
        /// then 8.1.
        /// </summary>
        public float GroundFactor = 0.9f;
        /// <summary>
        /// The share of speed kept, reversed, after a blocked move; the default 0 stops the object
        /// on that axis.
        /// </summary>
        public float WallBounceFactor;
        public float GroundBounceFactor;
        public Sprite CurrentSprite;
        public Sprite PreviousSprite;
        public bool wallcollision;
        public bool groundcollision;
        /// <summary>
        /// Updates since creation, counted at the start of each Update.
        /// </summary>
        public int lifetime;
        /// <summary>
        /// Solid objects block every other object's probes; the probes pass through non-solid ones.
        /// </summary>
        public bool is_solid;
        public bool push_player;
        public float push_force;
        /// <summary>
        /// Subclasses read this in their own Update and decide how to react.
        /// </summary>
        public bool player_hit;

        /// <summary>
        /// One generator shared by all objects, used for random particle velocities.
        /// </summary>
        public static Random r = new Random();
        public static SoundEffect RespawnSound;
        public static Texture2D dontgohere;

        public PhysicalObject(Room room, Vector2 hurtboxSize, Vector2 feetPosition, bool is_solid)
        {
            ObjectRoom = room;
            HurtboxSize = hurtboxSize;
            FeetPosition = feetPosition;
            this.is_solid = is_solid;
            // Built at once, so the box is valid before the first Update.
            Hurtbox = BoxAt(FeetPosition, HurtboxSize);
        }

        public static void LoadContent(ContentManager Content)
        {
            RespawnSound = Content.Load<SoundEffect>("respawn");
            dontgohere = Content.Load<Texture2D>("dontgohere");
        }

        /// <summary>
        /// The box of that size whose bottom centre is at the feet.
        /// </summary>
        public static Rectangle BoxAt(Vector2 feet, Vector2 size)
        {
            // Example: feet (100, 200) and size (60, 90) give x = floor(70) = 70 and y =
            // floor(110) = 110, a 60 by 90 box whose bottom edge is y = 200; Floor rounds
            // fractional feet down the same way for negative coordinates too.
            return new Rectangle((int)Math.Floor(feet.X - size.X / 2), (int)Math.Floor(feet.Y - size.Y), (int)size.X, (int)size.Y);
        }

        public virtual void Update(GameTime gameTime, World world, Player player)
        {
            lifetime++;
            // The box follows the feet even when something else moved them, as a respawn does.
            Hurtbox = BoxAt(FeetPosition, HurtboxSize);
            // Gravity enters the velocity before the probes, so this update's move already
            // includes it.
            ApplyForce(new Vector2(0, Gravity));
            CheckCollisions(world);
            // A probe two pixels down, made after the move, counts ground the object rests on or
            // sits just above.
            if (IsOnGround(world))
            {
                Velocity.X *= GroundFactor;
            }

            // The first room other than the current one whose span holds the feet becomes the
            // object's room; the vertical position is not checked.
            foreach (Room room in world.Rooms)
            {
                if (room != ObjectRoom && FeetPosition.X >= room.Bounds.Left && FeetPosition.X < room.Bounds.Right)
                {
                    // An object of a room's Stuff moves into the Stuff of the room it enters.
                    if (ObjectRoom.Stuff.Contains(this))
                    {
                        // Goes through the pending lists, so the change takes effect when the
                        // rooms apply them; an object outside its room's Stuff only has ObjectRoom
                        // changed.
                        ObjectRoom.RemovedStuff.Add(this);
                        room.NewStuff.Add(this);
                    }
                    ObjectRoom = room;
                    // Subclass hook, called when ObjectRoom already points at the new room.
                    CheckForRoomChange();
                    // Stops at the first match, so the object changes room at most once per
                    // update.
                    break;
                }
            }
        }

        public void ApplyForce(Vector2 force)
        {
            Velocity += force;
        }

        public bool IsOnGround(World world)
        {
            return Blocked(world, new Vector2(0, 2));
        }

        public bool CheckCollision(Rectangle box, Vector2 move)
        {
            // Rectangle is a struct, so offsetting the copy leaves the caller's box alone; the
            // question is whether that moved box meets this object's hurtbox.
            box.Offset(move);
            return box.Intersects(Hurtbox);
        }

        // Terrain or another solid object meets the hurtbox moved by move.
        bool Blocked(World world, Vector2 move)
        {
            // Terrain first, then each solid object in every room, not only in this object's room.
            if (world.CheckCollision(Hurtbox, move))
            {
                return true;
            }
            foreach (Room room in world.Rooms)
            {
                foreach (PhysicalObject obj in room.Stuff)
                {
                    // Skipping itself matters for a solid object, whose own hurtbox would
                    // otherwise block every one of its probes.
                    if (obj.is_solid && obj != this && obj.CheckCollision(Hurtbox, move))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual void CheckCollisions(World world)
        {
            // The probes round away from zero, so a fraction of a pixel still meets what is next
            // to the box. Vertical movement goes first.
            groundcollision = Blocked(world, new Vector2(0, Velocity.Y > 0 ? (float)Math.Ceiling(Velocity.Y) : (float)Math.Floor(Velocity.Y)));
            if (groundcollision)
            {
                // With the default factor 0 the vertical speed becomes zero, so the position
                // update below does not move the object on this axis.
                Velocity.Y = -GroundBounceFactor * Velocity.Y;
            }
            FeetPosition.Y += Velocity.Y;
            // Rebuilt before the horizontal probe, so that probe starts from the new height and a
            // diagonal move resolves as vertical, then horizontal.
            Hurtbox = BoxAt(FeetPosition, HurtboxSize);

            wallcollision = Blocked(world, new Vector2(Velocity.X > 0 ? (float)Math.Ceiling(Velocity.X) : (float)Math.Floor(Velocity.X), 0));
            if (wallcollision)
            {
                Velocity.X = -WallBounceFactor * Velocity.X;
            }
            FeetPosition.X += Velocity.X;
            Hurtbox = BoxAt(FeetPosition, HurtboxSize);
        }

        /// <summary>
        /// Empty by default; subclasses override it to react to entering a new room.
        /// </summary>
        public virtual void CheckForRoomChange()
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // An object without a sprite draws nothing here; Bullet, Car, Dog, Ennemy and JuiceBox
            // override Draw with their own textures.
            if (CurrentSprite != null)
            {
                CurrentSprite.DrawFromFeet(spriteBatch, FeetPosition);
            }
        }
    }
}
