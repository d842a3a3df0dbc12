/*
 * Holds a global volume for special music, starting at full volume.
 */
namespace MaskGame
{
    public static class MusicManager
    {
        public static float special_music_volume = 1f;
    }
}
