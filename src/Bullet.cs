/*
 * A projectile an enemy fires: it keeps the velocity it was given, since gravity is off and ground
 * friction leaves speed unchanged. It moves through the shared PhysicalObject update and queues
 * itself for removal as soon as that move meets terrain or a solid object, or once it has lived
 * past Lifetime updates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    /// <summary>
    /// Flies straight from its Owner and is gone on terrain or after a few seconds.
    /// </summary>
    public class Bullet : PhysicalObject
    {
        /// <summary>
        /// Compared with the inherited lifetime counter, which base.Update raises once per call;
        /// 240 updates are four seconds at MonoGame's default 60 updates per second.
        /// </summary>
        const int Lifetime = 240;

        public Ennemy Owner;
        static Texture2D texture;

        /// <summary>
        /// Takes its room from the owner and is not solid, so it never blocks the movement probes
        /// of other objects.
        /// </summary>
        public Bullet(Ennemy Owner, Vector2 feetPosition, Vector2 velocity) : base(Owner.ObjectRoom, new Vector2(16, 16), feetPosition, false)
        {
            this.Owner = Owner;
            Velocity = velocity;
            Gravity = 0;
            GroundFactor = 1;
        }

        public static new void LoadContent(ContentManager Content)
        {
            texture = Content.Load<Texture2D>("bullet");
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            base.Update(gameTime, world, player);
            // The collision flags are set inside base.Update, so this test must come after it; the
            // bullet stays in Stuff until the room applies RemovedStuff.
            if (wallcollision || groundcollision || lifetime > Lifetime)
            {
                ObjectRoom.RemovedStuff.Add(this);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, Hurtbox, Color.White, texture);
        }
    }
}
