/*
 * A non-solid object that patrols the floor: each update it sets its horizontal speed from its
 * direction, lets the shared physics move it, and reverses once a move meets terrain or a solid
 * object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    /// <summary>
    /// Drives along the floor at a steady speed and turns at walls.
    /// </summary>
    public class Car : PhysicalObject
    {
        const float Speed = 4f;

        int direction = 1;
        static Texture2D texture;

        public Car(Room room, Vector2 feetPosition) : base(room, new Vector2(100, 50), feetPosition, false)
        {
        }

        public static new void LoadContent(ContentManager Content)
        {
            texture = Content.Load<Texture2D>("car");
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            // Reset before base.Update on every frame, so neither ground friction nor the zeroed
            // speed after a blocked move carries over to the next frame.
            Velocity.X = Speed * direction;
            base.Update(gameTime, world, player);
            if (wallcollision)
            {
                // The flag describes the move just made, so the turn shows on the next update.
                direction = -direction;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, Hurtbox, Color.White, texture);
        }
    }
}
