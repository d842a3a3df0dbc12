/*
 * Describes an animation strip and draws its current frame. UpdateFrame turns elapsed milliseconds
 * into a frame index, marks the update on which the frame changes, and flags the animation as over
 * once it runs past the end. DrawFromFeet and TopLeftDraw cut that frame from a sheet laid out in
 * rows and draw it scaled and mirrored. ResetAnimation returns the time and frame to the start and
 * is needed before a finished sprite plays again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    public class Sprite
    {
        public int totalFrames;
        public int frameWidth;
        public int frameHeight;
        public float timeBetweenFrames; // milliseconds
        public Texture2D Texture;
        public float scale;
        public bool loopAnimation;
        public bool flipVertically;
        public int direction; //1 = RIGHT, -1 = LEFT (drawn mirrored)
        /// <summary>
        /// The index the animation starts at; totalFrames serves as the end index rather than a
        /// count from here.
        /// </summary>
        public int firstFrame;

        public int frameIndex;
        public float time;
        /// <summary>
        /// The frame entered on the latest update, or -1 when the frame did not change, so code
        /// waiting for a frame sees it only once.
        /// </summary>
        public int frame_event = -1;
        public bool isOver;
        public List<Vector2> MaskRelativePosition;

        public bool isAnimated
        {
            get { return totalFrames > 1; }
        }

        public Sprite(int totalFrames, int frameWidth, int frameHeight, float timeBetweenFrames, Texture2D Texture, float scale, bool loopAnimation, bool flipVertically, int direction, int firstFrame)
        {
            this.totalFrames = totalFrames;
            this.frameWidth = frameWidth;
            this.frameHeight = frameHeight;
            this.timeBetweenFrames = timeBetweenFrames;
            this.Texture = Texture;
            this.scale = scale;
            this.loopAnimation = loopAnimation;
            this.flipVertically = flipVertically;
            this.direction = direction;
            this.firstFrame = firstFrame;
            ResetAnimation();
        }

        /// <summary>
        /// A single frame that covers the whole texture and never loops; the 100 ms interval only
        /// decides when isOver becomes true.
        /// </summary>
        public Sprite(Texture2D Texture, float scale, int direction) : this(1, Texture.Width, Texture.Height, 100f, Texture, scale, false, false, direction, 0)
        {
        }

        public void ResetAnimation()
        {
            time = 0;
            frameIndex = firstFrame;
            isOver = false;
        }

        public void UpdateFrame(GameTime gameTime)
        {
            frame_event = -1;
            // Uses elapsed game time, so the animation speed follows the clock rather than the
            // number of updates.
            time += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Example: firstFrame 0, 100 ms per frame and 250 ms elapsed give frame 2.
            int frame = firstFrame + (int)(time / timeBetweenFrames);
            // Past the last frame the animation is over: a looping one starts again, the others
            // hold their last frame.
            if (frame >= totalFrames)
            {
                isOver = true;
                // Example: a looping strip of 4 frames maps frame 5 to 1, while a non-looping one
                // stays on frame 3.
                frame = loopAnimation ? frame % totalFrames : totalFrames - 1;
            }
            if (frame != frameIndex)
            {
                frameIndex = frame;
                frame_event = frame;
            }
        }

        public void DrawFromFeet(SpriteBatch spriteBatch, Vector2 feet)
        {
            // Scaling the half-width and full height puts the bottom centre of the scaled frame at
            // the feet; a 40 by 60 frame at scale 2 starts 40 pixels left of the feet and 120
            // above them.
            TopLeftDraw(spriteBatch, feet - new Vector2(frameWidth / 2f, frameHeight) * scale);
        }

        public void TopLeftDraw(SpriteBatch spriteBatch, Vector2 topLeft)
        {
            // Frames lie left to right and wrap to the next row.
            int columns = Texture.Width / frameWidth;
            // Example: a 256-pixel-wide sheet of 64-pixel frames has 4 columns, so frame 5 comes
            // from column 1 of row 1.
            Rectangle source = new Rectangle(frameIndex % columns * frameWidth, frameIndex / columns * frameHeight, frameWidth, frameHeight);
            // Only -1 mirrors the frame; any other direction draws it as it is.
            SpriteEffects effects = direction == -1 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            if (flipVertically)
            {
                effects |= SpriteEffects.FlipVertically;
            }
            spriteBatch.Draw(Texture, topLeft, source, Color.White, 0f, Vector2.Zero, scale, effects, 0f);
        }
    }
}
