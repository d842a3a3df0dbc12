using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Threading;
using MaskGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MaskGame.Tests
{
    /// <summary>
    /// One real game (window and GraphicsDevice under Xvfb) with its content loaded, shared by
    /// every test. MonoGame wants its own thread, so the game runs on one thread of its own; the
    /// tests run one after the other since the game keeps static state.
    /// </summary>
    public class GameFixture
    {
        public static readonly string WorldTxt = Path.Combine(AppContext.BaseDirectory, "Content", "levels", "world.txt");

        public Game1 game;
        BlockingCollection<Action> work = new BlockingCollection<Action>();

        [ModuleInitializer]
        internal static void KeepSaveAway()
        {
            // A folder that does not exist yet, as on a new user's machine.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Directory.CreateTempSubdirectory("maskgame").FullName, "config"));
        }

        public GameFixture()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.Start();
            Run(() =>
            {
                game = new Game1(WorldTxt);
                game.RunOneFrame();
            });
        }

        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    [Collection("game")]
    public abstract class GameTest
    {
        public const string L = "L", R = "R", B = "LR", None = "";
        protected GameFixture fixture;
        protected Game1 game;

        protected GameTest(GameFixture fixture)
        {
            this.fixture = fixture;
            game = fixture.game;
        }

        protected Player player
        {
            get { return game.player; }
        }

        protected World world
        {
            get { return game.world; }
        }

        /// <summary>
        /// Starts a run on that level text and waits for the mask to land on the slug.
        /// </summary>
        protected void Start(string level)
        {
            game.level = Path.GetTempFileName();
            File.WriteAllText(game.level, level);
            Steps(2, None);
            fixture.Run(game.StartRun);
            for (int i = 0; i < 300 && player.CurrentForm == Player.PlayerForm.unhabited; i++)
            {
                Steps(1, None);
            }
            Steps(2, None);
        }

        /// <summary>
        /// Frames of the game with keys held: L left, R right, LR both.
        /// </summary>
        protected void Steps(int frames, string keys)
        {
            KeyboardState keyboard = new KeyboardState(Array.ConvertAll(keys.ToCharArray(), k => k == 'L' ? Keys.Left : Keys.Right));
            fixture.Run(() =>
            {
                for (int i = 0; i < frames; i++)
                {
                    game.Step(keyboard, new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
                }
            });
        }

        /// <summary>
        /// Taps: a key held for a frame then released for a frame, as many times as asked.
        /// </summary>
        protected void Tap(string keys, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Steps(1, keys);
                Steps(1, None);
            }
        }

        /// <summary>
        /// Puts that much juice to collect under the player, as a level's '*' or a broken box does.
        /// </summary>
        protected void Feed(int juice)
        {
            for (int i = 0; i < juice; i++)
            {
                player.ObjectRoom.Stuff.Add(new JuiceParticle(player.FeetPosition - new Vector2(0, 1), Vector2.Zero, player.ObjectRoom, 1, false));
            }
            Steps(2, None);
        }

        protected void Grow(Player.PlayerForm form)
        {
            for (int i = 0; i < 100 && player.CurrentForm != form; i++)
            {
                Feed(1);
                Steps(player.transition ? 80 : 0, None);
            }
            Steps(80, None);
        }

        /// <summary>
        /// Rooms of the level, each the rows given under eight rows of air.
        /// </summary>
        protected static string Level(string header, params string[] rooms)
        {
            string text = header + "\n";
            foreach (string room in rooms)
            {
                string air = new string('.', room.IndexOf('\n') < 0 ? room.Length : room.IndexOf('\n')) + "\n";
                text += "room\n" + string.Concat(Enumerable.Repeat(air, 8)) + room + "\n";
            }
            return text;
        }

        /// <summary>
        /// Draws the player as Game1 does, on the game's thread.
        /// </summary>
        protected void Draw()
        {
            fixture.Run(() =>
            {
                SpriteBatch spriteBatch = new SpriteBatch(game.GraphicsDevice);
                spriteBatch.Begin(SpriteSortMode.Immediate);
                player.DrawBody(spriteBatch);
                spriteBatch.End();
                spriteBatch.Begin();
                player.DrawMask(spriteBatch);
                spriteBatch.End();
            });
        }

        protected string SpriteName
        {
            get { return player.CurrentSprite.Texture.Name; }
        }
    }
}
