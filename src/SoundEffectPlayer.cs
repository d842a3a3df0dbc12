/*
 * Plays a sound effect once at the given volume and pitch, centred with a pan of 0.
 */
using Microsoft.Xna.Framework.Audio;

namespace MaskGame
{
    public static class SoundEffectPlayer
    {
        public static void Play(SoundEffect sound, float volume, float pitch)
        {
            sound.Play(volume, pitch, 0f);
        }
    }
}
