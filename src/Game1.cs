/*
 * Sets up the window and content, then runs the game loop. LoadContent creates the one-pixel
 * texture and loads each type's static assets before the first run starts. Step reads the keys and
 * then advances the input, the menu, the world, the camera and the vibration in that order. Draw
 * renders in four sprite batch passes. StartRun rebuilds the world and player from the level file
 * and repoints the static JuiceBar, Camera and Menu state at them, so it serves both the first run
 * and every restart.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MaskGame
{
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// A white 1x1 texture; DrawRectangle stretches and tints it to fill solid rectangles such
        /// as the juice bar.
        /// </summary>
        public static Texture2D Pixel;

        public string level;
        public World world;
        public Player player;

        public Game1(string level)
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            this.level = level;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Pixel = new Texture2D(GraphicsDevice, 1, 1);
            Pixel.SetData(new[] { Color.White });

            // Each type keeps its assets in static fields, loaded once here before StartRun builds
            // objects that draw with them.
            PhysicalObject.LoadContent(Content);
            Player.LoadContent(Content);
            Mask.LoadContent(Content);
            Ennemy.LoadContent(Content);
            Bullet.LoadContent(Content);
            Car.LoadContent(Content);
            Tube.LoadContent(Content);
            JuiceBox.LoadContent(Content);
            Dog.LoadContent(Content);
            Menu.LoadContent(Content);
            StartRun();
        }

        /// <summary>
        /// A new run on the level file: the mask drops onto the slug in the first room.
        /// </summary>
        public void StartRun()
        {
            // A fresh World from the level path replaces the previous run's objects.
            world = new World(level);
            player = new Player(world.Rooms[0]);
            player.MaskFall();
            // JuiceBar reads the player statically, so it must be pointed at the new player or it
            // would keep showing the old one.
            JuiceBar.player = player;
            // Snapping the camera keeps the tenth-per-update easing from panning across the level
            // from the last run's position.
            Camera.Position = player.FeetPosition;
            Menu.game_over = false;
        }

        protected override void Update(GameTime gameTime)
        {
            // Forwards the live keyboard; Step takes the keys as a parameter, so a frame can also
            // be run with chosen keys.
            Step(Keyboard.GetState(), gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// One frame of the game with those keys held.
        /// </summary>
        public void Step(KeyboardState keyboard, GameTime gameTime)
        {
            if (keyboard.IsKeyDown(Keys.Escape))
            {
                Exit();
            }
            // Input goes first because the menu check below and the world read its flags this
            // frame.
            Input.Update(keyboard);
            Menu.Update();
            // The game-over screen shows for a second before both keys start a new run.
            if (Menu.game_over && Menu.frames > 60 && Input.holdboth)
            {
                // Happens before world.Update, so this same frame already steps the new world.
                StartRun();
            }
            // The world moves before the camera, so the camera follows where the player ended this
            // frame.
            world.Update(gameTime, player);
            Camera.Update(player, GraphicsDevice.Viewport);
            VibrationManager.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // Separate Begin and End pairs fix the layering: the world first, then the player's
            // body, then the mask on top.
            spriteBatch.Begin(transformMatrix: Camera.Transform);
            world.Draw(spriteBatch);
            spriteBatch.End();

            // Player applies its Jam2 pass itself, so the body is drawn in immediate mode.
            spriteBatch.Begin(SpriteSortMode.Immediate, transformMatrix: Camera.Transform);
            player.DrawBody(spriteBatch);
            spriteBatch.End();

            spriteBatch.Begin(transformMatrix: Camera.Transform);
            player.DrawMask(spriteBatch);
            spriteBatch.End();

            // No transform here, so the juice bar and menu text sit at fixed screen pixels.
            spriteBatch.Begin();
            JuiceBar.Draw(spriteBatch);
            Menu.Draw(spriteBatch);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        public static void DrawRectangle(SpriteBatch spriteBatch, Rectangle rectangle, Color color, Texture2D texture)
        {
            // Stretches the texture over the rectangle and multiplies it by color; white leaves it
            // unchanged.
            spriteBatch.Draw(texture, rectangle, color);
        }
    }
}
