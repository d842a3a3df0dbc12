/*
 * Eases a static camera toward the player's feet and adds a decaying random shake, rebuilding each
 * update the translation that puts the followed point at the horizontal centre, two thirds down
 * the viewport.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public static class Camera
    {
        public static Vector2 Position;
        public static Vector2 shake;
        public static Matrix Transform = Matrix.Identity;
        static Random random = new Random();

        public static void Shake(Vector2 amplitude)
        {
            shake = amplitude;
        }

        public static void Update(Player player, Viewport viewport)
        {
            if (!player.death)
            {
                // Covers a tenth of the remaining gap per update, so a 100-pixel gap becomes 90,
                // then 81; after death the camera holds still.
                Position += (player.FeetPosition - Position) * 0.1f;
            }
            // One random factor in [-1, 1) scales both axes, so the shake moves along the
            // amplitude's direction.
            Vector2 offset = shake * ((float)random.NextDouble() * 2f - 1f);
            // The shake dies out within about a third of a second.
            shake *= 0.8f;
            Transform = Matrix.CreateTranslation(new Vector3(new Vector2(viewport.Width / 2, viewport.Height * 2 / 3) - Position - offset, 0f));
        }
    }
}
