/*
 * Holds the on-screen text: timed notifications and the game-over block. Update runs once per
 * frame; it advances a shared frame counter and each notification's age, then drops the
 * notifications older than 180 frames. GameOverMenu turns on the game-over block and resets the
 * counter that Game1 uses to delay the restart. Draw stacks the notification lines first and the
 * game-over lines after them, 40 pixels apart from y = 70, at five times scale.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public static class Menu
    {
        const int NotificationFrames = 180;

        public static List<CustomNotification> Notifications = new List<CustomNotification>();
        public static bool game_over;
        public static int frames;
        public static int score;
        public static World.RunType runType;
        static SpriteFont font;

        public static void LoadContent(ContentManager Content)
        {
            font = Content.Load<SpriteFont>("font");
        }

        public static void GameOverMenu(int score, World.RunType runType)
        {
            game_over = true;
            frames = 0;
            Menu.score = score;
            Menu.runType = runType;
        }

        public static void Update()
        {
            // Counts on every frame; only the reset in GameOverMenu makes it measure time since
            // the game ended.
            frames++;
            foreach (CustomNotification notification in Notifications)
            {
                notification.frames++;
            }
            // Removing after the loop avoids changing the list inside the foreach; a new
            // notification is drawn at ages 1 to 180 and removed at 181.
            Notifications.RemoveAll(notification => notification.frames > NotificationFrames);
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            List<string> lines = Notifications.ConvertAll(notification => notification.text);
            if (game_over)
            {
                // The run type's enum name serves as a translation key next to the fixed keys.
                lines.AddRange(new[] { Translator.Translate("game_over"), Translator.Translate("room") + " " + score, Translator.Translate(runType.ToString()), Translator.Translate("restart") });
            }
            for (int i = 0; i < lines.Count; i++)
            {
                spriteBatch.DrawString(font, lines[i], new Vector2(20, 70 + 40 * i), Color.White, 0f, Vector2.Zero, 5f, SpriteEffects.None, 0f);
            }
        }
    }
}
