using System;
using System.IO;

namespace MaskGame
{
    public static class Program
    {
        /// <summary>
        /// Starts the game on the level file given as the first argument, else on
        /// Content/levels/world.txt.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string level = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Content", "levels", "world.txt");
            using (Game1 game = new Game1(level))
            {
                game.Run();
            }
        }
    }
}
