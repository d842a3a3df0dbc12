using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    /// <summary>
    /// An enemy, or with no damage an innocent: it hurts on touch and shoots at the player in its
    /// room until the player's strike knocks it out.
    /// </summary>
    public class Ennemy : PhysicalObject
    {
        public enum EnemyState { active, knocked };

        const int CalmFrames = 60;
        const int ShootFrames = 120;

        public EnemyState enemyState = EnemyState.active;
        public float damage;
        public Rectangle Hitbox;
        public bool player_touched;
        int calm_frames;
        int shoot_frames;

        static Texture2D ennemy_texture;
        static Texture2D innocent_texture;

        public Ennemy(Room room, Vector2 feetPosition, float damage) : base(room, new Vector2(60, 90), feetPosition, true)
        {
            this.damage = damage;
        }

        public static new void LoadContent(ContentManager Content)
        {
            ennemy_texture = Content.Load<Texture2D>("ennemy");
            innocent_texture = Content.Load<Texture2D>("innocent");
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            if (player_hit && enemyState == EnemyState.active)
            {
                // Knocked out: it flies off away from the player, drops juice and the player
                // bounces off it.
                enemyState = EnemyState.knocked;
                is_solid = false;
                int side = Hurtbox.Center.X < player.Hurtbox.Center.X ? -1 : 1;
                Velocity = new Vector2(side * 12, -12);
                for (int i = 0; i < 3; i++)
                {
                    ObjectRoom.NewStuff.Add(new JuiceParticle(Hurtbox.Center.ToVector2(), new Vector2(r.Next(-4, 5), r.Next(-10, -4)), ObjectRoom, 1, false));
                }
                world.KillCount++;
                if (damage == 0)
                {
                    world.InnocentHitCount++;
                }
                player.Bump(new Vector2(-side * 6, -12));
            }

            // Once it has reached the player it holds off its attacks for a moment.
            if (player_touched)
            {
                calm_frames = CalmFrames;
                player_touched = false;
            }
            else if (calm_frames > 0)
            {
                calm_frames--;
            }

            if (enemyState == EnemyState.active && damage > 0 && calm_frames == 0 && player.ObjectRoom == ObjectRoom && ++shoot_frames >= ShootFrames)
            {
                shoot_frames = 0;
                Vector2 aim = player.Hurtbox.Center.ToVector2() - Hurtbox.Center.ToVector2();
                aim.Normalize();
                // The bullet starts just outside the enemy, on the player's side.
                Vector2 start = new Vector2(aim.X < 0 ? Hurtbox.Left - 12 : Hurtbox.Right + 12, Hurtbox.Center.Y);
                ObjectRoom.NewStuff.Add(new Bullet(this, start, aim * 8));
            }

            base.Update(gameTime, world, player);

            Hitbox = Rectangle.Empty;
            if (enemyState == EnemyState.active && calm_frames == 0)
            {
                Hitbox = Hurtbox;
                Hitbox.Inflate(8, 8);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, Hurtbox, enemyState == EnemyState.knocked ? Color.Gray : Color.White, damage > 0 ? ennemy_texture : innocent_texture);
        }
    }
}
