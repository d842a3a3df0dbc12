/*
 * Hands out mask sprites by id from a static table loaded once, and records unlocked mask ids in
 * the save, writing the file only when an id is new.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public class Mask
    {
        // One shared sprite per mask id, whichever Mask hands it out.
        static Sprite[] sprites = new Sprite[24];

        public Sprite sprite;
        public Vector2 MaskOffset;

        public Mask(int id)
        {
            // An id outside 0 to 23 throws; the sprite is shared, so a change made through one
            // Mask shows on every Mask with that id.
            sprite = sprites[id];
        }

        public static Mask GetMask(int id)
        {
            return new Mask(id);
        }

        public static void LoadContent(ContentManager Content)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                // Each entry loads masks/mask plus its index as a single-frame sprite at scale 1,
                // facing right.
                sprites[i] = new Sprite(Content.Load<Texture2D>("masks/mask" + i), 1f, 1);
            }
        }

        public static void UnlockMask(int id)
        {
            // Checking first keeps the ids unique and avoids rewriting the file for a mask that is
            // already unlocked.
            if (!Save.Instance.unlocked_masks.Contains(id))
            {
                Save.Instance.unlocked_masks.Add(id);
                Save.Instance.Write();
            }
        }
    }
}
