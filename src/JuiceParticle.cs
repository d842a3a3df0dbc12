/*
 * Orange juice blobs drawn as squares sized 8 times their size. Lost juice takes its own simple
 * motion path each frame and fades out over LossLifetime frames. Other juice goes through the
 * PhysicalObject update, bouncing weakly off the ground.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public class JuiceParticle : PhysicalObject
    {
        public const int LossLifetime = 60;

        public bool Loss;

        /// <summary>
        /// Lost juice (Loss) flies off and fades out; the other juice falls and lies on the ground
        /// until the player collects it.
        /// </summary>
        public JuiceParticle(Vector2 position, Vector2 velocity, Room room, int size, bool Loss) : base(room, new Vector2(8 * size, 8 * size), position, false)
        {
            Velocity = velocity;
            this.Loss = Loss;
            GroundBounceFactor = 0.3f;
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            if (Loss)
            {
                // Lost juice skips the base update: it counts its age, takes gravity, then moves
                // straight by its velocity.
                lifetime++;
                ApplyForce(new Vector2(0, Gravity));
                FeetPosition += Velocity;
            }
            else
            {
                base.Update(gameTime, world, player);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Fades linearly with age: at lifetime 30, alpha is 1 - 30/60 = 0.5, and it reaches 0
            // at 60.
            float alpha = Loss ? 1f - (float)lifetime / LossLifetime : 1f;
            Game1.DrawRectangle(spriteBatch, BoxAt(FeetPosition, HurtboxSize), Color.Orange * alpha, Game1.Pixel);
        }
    }
}
