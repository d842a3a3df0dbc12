using Microsoft.Xna.Framework;

namespace MaskGame
{
    /// <summary>
    /// The mask the dead player drops: it falls, comes to rest and is drawn with its sprite.
    /// </summary>
    public class DroppedMask : PhysicalObject
    {
        public DroppedMask(Vector2 position, Vector2 velocity, Sprite sprite, Room room) : base(room, new Vector2(sprite.frameWidth, sprite.frameHeight), position, false)
        {
            Velocity = velocity;
            CurrentSprite = sprite;
        }
    }
}
