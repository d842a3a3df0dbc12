/*
 * A tube is a solid 50 by 100 physical object standing on a feet position, which pushes the player
 * with a force of 10 and draws one shared texture over its hurtbox.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    /// <summary>
    /// A solid tube; a player caught inside it is pushed out.
    /// </summary>
    public class Tube : PhysicalObject
    {
        static Texture2D texture;

        public Tube(Room room, Vector2 feetPosition) : base(room, new Vector2(50, 100), feetPosition, true)
        {
            push_player = true;
            push_force = 10f;
        }

        /// <summary>
        /// The texture is static and shared by every tube, so it must be loaded before the first
        /// Draw.
        /// </summary>
        public static new void LoadContent(ContentManager Content)
        {
            texture = Content.Load<Texture2D>("tube");
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, Hurtbox, Color.White, texture);
        }
    }
}
