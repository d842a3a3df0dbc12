/*
 * Shows the player's juice as a 300-pixel bar measured only within the current form's range, so
 * each form's bar fills from empty to full over its own stretch of the juice scale. Range picks
 * the human or buff range and falls back to the slug range for any other form. fullness, IsFull
 * and IsEmpty compare player.juice with that range, so player must be set before any of them is
 * used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public static class JuiceBar
    {
        // One juice range per form, (bottom, top), each starting where the last one ends.
        public static Vector2 SlugRange = new Vector2(0, 30);
        public static Vector2 HumanRange = new Vector2(30, 60);
        public static Vector2 BuffRange = new Vector2(60, 100);

        public static Player player;

        static Vector2 Range
        {
            get
            {
                if (player.CurrentForm == Player.PlayerForm.human)
                {
                    return HumanRange;
                }
                if (player.CurrentForm == Player.PlayerForm.buff)
                {
                    return BuffRange;
                }
                return SlugRange;
            }
        }

        public static float fullness
        {
            // Example: a human with 45 juice gives (45 - 30) / (60 - 30) = 0.5, half a bar; juice
            // under 30 clamps to 0 and over 60 to 1.
            get { return MathHelper.Clamp((player.juice - Range.X) / (Range.Y - Range.X), 0f, 1f); }
        }

        public static bool IsFull
        {
            get { return player.juice >= Range.Y; }
        }

        public static bool IsEmpty
        {
            get { return player.juice <= Range.X; }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, new Rectangle(20, 20, 300, 24), Color.Black, Game1.Pixel);
            // The orange fill is drawn over the black background, with its width cut to whole
            // pixels.
            Game1.DrawRectangle(spriteBatch, new Rectangle(20, 20, (int)(300 * fullness), 24), Color.Orange, Game1.Pixel);
        }
    }
}
