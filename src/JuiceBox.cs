/*
 * A solid box that acts once the shared player_hit flag is set on it. It then queues its own
 * removal and spawns eight juice particles from its centre with random upward velocities.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    /// <summary>
    /// A solid box that the player's strike breaks, leaving juice to collect.
    /// </summary>
    public class JuiceBox : PhysicalObject
    {
        static Texture2D texture;

        public JuiceBox(Room room, Vector2 feetPosition) : base(room, new Vector2(50, 100), feetPosition, true)
        {
        }

        public static new void LoadContent(ContentManager Content)
        {
            texture = Content.Load<Texture2D>("juicebox");
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            if (player_hit)
            {
                // Cleared at once so the particles spawn only once, even though the box stays in
                // Stuff until the room applies RemovedStuff.
                player_hit = false;
                ObjectRoom.RemovedStuff.Add(this);
                for (int i = 0; i < 8; i++)
                {
                    // Random.Next excludes its upper bound, so the x speed runs from -5 to 5 and
                    // the y speed from -12 to -5, which is always upward.
                    ObjectRoom.NewStuff.Add(new JuiceParticle(Hurtbox.Center.ToVector2(), new Vector2(r.Next(-5, 6), r.Next(-12, -4)), ObjectRoom, 1, false));
                }
            }
            base.Update(gameTime, world, player);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, Hurtbox, Color.White, texture);
        }
    }
}
