/*
 * A non-solid object that puts a human player into the petting state when the player stands idle
 * on the ground while overlapping it. A flag limits this to once per overlap and is rearmed when
 * the player leaves the dog's box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaskGame
{
    /// <summary>
    /// A harmless dog: a human standing idle by it pets it, once each time the player comes by.
    /// </summary>
    public class Dog : PhysicalObject
    {
        bool petted;
        static Texture2D texture;

        public Dog(Room room, Vector2 feetPosition) : base(room, new Vector2(60, 40), feetPosition, false)
        {
        }

        public static new void LoadContent(ContentManager Content)
        {
            texture = Content.Load<Texture2D>("dog");
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            base.Update(gameTime, world, player);
            // Rearming only on leaving means that staying next to the dog never triggers a second
            // pet.
            if (!Hurtbox.Intersects(player.Hurtbox))
            {
                petted = false;
            }
            else if (!petted && player.CurrentForm == Player.PlayerForm.human && player.CurrentState == Player.PlayerState.idle && player.IsOnGround(world))
            {
                player.CurrentState = Player.PlayerState.pet;
                // Set at once, so the rest of the same overlap does nothing, even after the player
                // returns to idle.
                petted = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Game1.DrawRectangle(spriteBatch, Hurtbox, Color.White, texture);
        }
    }
}
