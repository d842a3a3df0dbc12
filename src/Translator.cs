/*
 * Maps the game's text keys to English strings held in one static dictionary, and Translate looks
 * a key up in it directly.
 */
using System.Collections.Generic;

namespace MaskGame
{
    public static class Translator
    {
        static Dictionary<string, string> english = new Dictionary<string, string>()
        {
            { "new_tuto", "New tutorial unlocked" },
            { "game_over", "Game over" },
            { "room", "Room reached:" },
            { "pacifist", "Pacifist run" },
            { "neutral", "Neutral run" },
            { "regular", "Regular run" },
            { "restart", "Hold both keys to start again" }
        };

        public static string Translate(string key)
        {
            // The dictionary indexer throws KeyNotFoundException for a key that is not in the
            // table.
            return english[key];
        }
    }
}
