/*
 * Keeps progress in a two-line text file, with the tutorial value on the first line and the
 * unlocked mask ids, separated by spaces, on the second. The static Instance is read when the
 * class is first used. Changes made through unlocked_tutorial or Mask.UnlockMask rewrite the whole
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MaskGame
{
    /// <summary>
    /// The progress kept between runs, in a small file in the user's application-data folder: read
    /// at start, written when it changes.
    /// </summary>
    public class Save
    {
        /// <summary>
        /// The Create option makes sure the application-data folder exists; Write creates the
        /// MaskGame subfolder.
        /// </summary>
        static readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "MaskGame", "save.txt");

        public static Save Instance = Read();

        /// <summary>
        /// The values used when no file exists: mask 0 unlocked and tutorial 1.
        /// </summary>
        public List<int> unlocked_masks = new List<int>() { 0 };
        int tutorial = 1;

        public int unlocked_tutorial
        {
            get { return tutorial; }
            set
            {
                tutorial = value;
                // Every assignment rewrites the file, even when the value does not change.
                Write();
            }
        }

        public static Save Read()
        {
            Save save = new Save();
            if (File.Exists(path))
            {
                string[] lines = File.ReadAllLines(path);
                save.tutorial = int.Parse(lines[0]);
                save.unlocked_masks = lines[1].Split(' ').Select(int.Parse).ToList();
            }
            return save;
        }

        public void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] { tutorial.ToString(), string.Join(" ", unlocked_masks) });
        }
    }
}
