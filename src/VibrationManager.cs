using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MaskGame
{
    /// <summary>
    /// The game was made for a phone's vibrator; here the first gamepad rumbles, when one is
    /// connected.
    /// </summary>
    public static class VibrationManager
    {
        static double remaining;

        public static void Vibrate(int ms)
        {
            if (GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                GamePad.SetVibration(PlayerIndex.One, 1f, 1f);
                remaining = ms;
            }
        }

        public static void Update(GameTime gameTime)
        {
            if (remaining > 0)
            {
                remaining -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (remaining <= 0)
                {
                    GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
                }
            }
        }
    }
}
