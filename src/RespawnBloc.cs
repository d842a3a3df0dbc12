/*
 * Defines an invisible-in-logic hazard zone: whenever the player's hurtbox overlaps it, the player
 * is moved to a fixed respawn point, stopped and a sound plays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public class RespawnBloc : PhysicalObject
    {
        Vector2 RespawnPosition;
        /// <summary>
        /// The base receives Rect's size and its bottom-centre point, e.g. Rect (0,0,32,16) gives
        /// (16,16).
        /// </summary>
        public RespawnBloc(Rectangle Rect, Room SpawnRoom, Vector2 RespawnPosition) : base(SpawnRoom, new Vector2(Rect.Width, Rect.Height), new Vector2(Rect.X+0.5f*Rect.Width, Rect.Y+Rect.Height), false)
        {
            Gravity = 0;
            this.RespawnPosition = RespawnPosition;
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            if (player.Hurtbox.Intersects(Hurtbox))
            {
                player.FeetPosition = RespawnPosition;
                // Clearing velocity stops the player keeping their fall speed after the move.
                player.Velocity = Vector2.Zero;
                SoundEffectPlayer.Play(RespawnSound, 0.5f, 0f);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, Hurtbox, Color.White, dontgohere);
        }
    }
}
