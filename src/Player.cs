/*
 * Runs the controllable character: a mask that falls onto a body and then lives in one of three
 * forms (slug, human, buff), chosen by how much juice it holds. Each Update advances frame
 * counters and runs a state machine per form that reads Input and applies forces. It then turns
 * juice thresholds into Upgrade, Downgrade or Death, picks a sprite for the resulting form and
 * state, and resolves contact with enemies, cars, bullets, pushers and juice pickups before the
 * base physics moves the body. LoseJuice spends juice and sprays particles; touching pickups
 * refills it. LoadContent must run before the constructor, because the constructor reads the
 * static slime hurtbox size and the unhabited sprite. DrawBody and DrawMask run after Update and
 * read the sprite and frame it chose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace MaskGame
{
    /// <summary>
    /// Player state lives in instance fields, while sprites, sounds and hurtbox sizes are static
    /// and shared. They are filled once by LoadContent and then picked from on each Update.
    /// </summary>
    public class Player : PhysicalObject
    {

        //Sprites

        static Sprite slug_idle;
        /// <summary>
        /// Slug-form animations. Each one used by DrawMask needs a MaskRelativePosition list with
        /// an entry for every frame it can show.
        /// </summary>
        static Sprite slug_walk;
        static Sprite slug_charge;
        static Sprite slug_hold;
        static Sprite slug_rise;
        static Sprite slug_top;
        static Sprite slug_fall;
        static Sprite slug_land;
        static Sprite slug_charge_attack;
        static Sprite slug_attack;
        static Sprite slug_punch_down;

        /// <summary>
        /// Human-form animations. human_to_bell plays once as an intro before the looping
        /// human_bell idle variant.
        /// </summary>
        static Sprite human_walk;
        static Sprite human_bell;
        static Sprite human_to_bell;
        static Sprite human_idle2;
        static Sprite human_pet;
        static Sprite human_charge;
        static Sprite human_hold;
        static Sprite human_rise;
        static Sprite human_top;
        static Sprite human_fall;
        static Sprite human_air_attack;
        static Sprite human_punch;
        static Sprite human_charge_punch;

        /// <summary>
        /// Animations played while the form changes. The form is already switched when they start,
        /// so they are chosen inside the target form's sprite switch.
        /// </summary>
        static Sprite slime_to_human;
        static Sprite human_to_slime;
        static Sprite human_to_buff;
        static Sprite buff_to_human;
        static Sprite unhabited;

        /// <summary>
        /// Buff-form animations. Several are single-image sprites built with the short Sprite
        /// constructor, so DrawMask reads entry 0 of their mask list.
        /// </summary>
        static Sprite buff_idle;
        static Sprite buff_walk;
        static Sprite buff_charge;
        static Sprite buff_hold;
        static Sprite buff_roll;
        static Sprite buff_raise;
        static Sprite buff_top;
        static Sprite buff_fall;
        static Sprite buff_hard_land;
        static Sprite buff_recover;
        static Sprite buff_kick;
        static Sprite buff_punch;
        static Sprite buff_punch_recover;
        static Sprite buff_punch_before;
        static Sprite buff_punch_smear;
        static Sprite buff_before_kick;
        static Sprite buff_before_crouch;
        static Sprite buff_crouch;

        /// <summary>
        /// Public and static, so the equipped mask sprite is shared by every Player instance and
        /// replaced by ChangeMask.
        /// </summary>
        public static Sprite MaskSprite;

        //Sounds

        static SoundEffect slime_slide;
        /// <summary>
        /// Played from the state machine and contact handling; jumplight and jumpheavy are loaded
        /// from the same asset in LoadContent.
        /// </summary>
        static SoundEffect slime_land;
        static SoundEffect slime_small_sound;
        static SoundEffect woosh;
        static SoundEffect getbit;
        static SoundEffect bell;
        static SoundEffect clap;
        static SoundEffect jumplight;
        static SoundEffect jumpheavy;
        static SoundEffect fallheavy;
        static SoundEffect bounce;

        static SoundEffect game_over;

        //Secret materials

        static Effect Jam;
        /// <summary>
        /// Shader and the texture it samples, set up in DrawBody before the body sprite is drawn.
        /// </summary>
        static Texture2D jam_texture;


        //properties
        static Vector2 slime_hurtboxSize;
        /// <summary>
        /// Hurtbox sizes for the three forms. Upgrade and Downgrade swap them in and use them to
        /// test whether the new body fits at the feet.
        /// </summary>
        static Vector2 human_hurtboxSize;
        static Vector2 buff_hurtboxSize;


        /// <summary>
        /// Top-left point where DrawMask draws the mask. In the unhabited form Update moves it
        /// instead, to animate the fall.
        /// </summary>
        public Vector2 MaskPosition;
        /// <summary>
        /// Offset of the mask image inside its sprite. DrawMask flips the sign of X to match
        /// PlayerDirection.
        /// </summary>
        public Vector2 MaskSpriteOffset;
        /// <summary>
        /// Pixel position of the mask inside the current body frame, looked up per frame in
        /// DrawMask.
        /// </summary>
        public Vector2 CurrentMaskPosition;
        /// <summary>
        /// Copied from CurrentSprite every Update, so DrawMask indexes the list that belongs to the
        /// sprite just chosen.
        /// </summary>
        List<Vector2> CurrentMaskPositionList;

        /// <summary>
        /// Each PlayerState is read only inside the branch of the current PlayerForm, so one state
        /// such as idle or attack acts differently per form.
        /// </summary>
        public enum PlayerState {unhabited, idle, run, charge_jump, jump, land, attack, slime_to_human, human_to_slime, air_attack, human_to_buff, buff_to_human, roll, recover, crouch, pet};
        public PlayerState CurrentState;
        public PlayerState PreviousState;
        /// <summary>
        /// dead is set by Death; unhabited is the form before the falling mask lands on the body.
        /// </summary>
        public enum PlayerForm {unhabited, dead, slug, human, buff, shoot}; 
        public PlayerForm CurrentForm;
        public PlayerForm PreviousForm;
        /// <summary>
        /// Kept from the last Update so that helpers without a world parameter, such as
        /// ReadFutureEnnemyCollision, Upgrade and CheckForRoomChange, can reach it.
        /// </summary>
        World world;

        /// <summary>
        /// Damage area. Update sets it to zero at the start of each tick, so it exists only in
        /// ticks where an attacking state sets a size.
        /// </summary>
        public Vector2 HitboxSize;
        public Vector2 HitboxOffset;
        /// <summary>
        /// Computed at the end of Update from the feet position after physics, via UpdateHitbox.
        /// </summary>
        public Rectangle Hitbox;
        /// <summary>
        /// 1 faces right and -1 faces left; it mirrors sprites, the mask anchor and offset
        /// hitboxes.
        /// </summary>
        public int PlayerDirection;

        /// <summary>
        /// Ticks spent in the current form, as seen at the start of Update; it also drives the
        /// shader scroll and the buff drain.
        /// </summary>
        public int form_frames { get; private set; }
        /// <summary>
        /// Ticks spent in the current state, as seen at the start of Update; it drives the
        /// 2000-tick idle mask unlock and the human run drain.
        /// </summary>
        public int state_frames { get; private set; }
        
        /// <summary>
        /// Counts returns to human idle and picks the idle animation: the bell variant plays when
        /// the count mod 3 is 2.
        /// </summary>
        public int human_idle_count;
        /// <summary>
        /// Ticks the jump input has been held; it sets jump strength and cost, and is cleared when
        /// the jump fires.
        /// </summary>
        int jumpcharge;
        /// <summary>
        /// Counted up by Invulnerability(); invulnerability ends once it passes 80 outside a
        /// transition.
        /// </summary>
        int invulnerability_frames;
        /// <summary>
        /// Grounded ticks during a slug attack; more than 15 of them end the attack.
        /// </summary>
        int punch_ground_counter;
        /// <summary>
        /// Ticks since the jump input was released. The jump fires after 3 of them for the human
        /// and 4 for the buff.
        /// </summary>
        int wait_before_jump;
        /// <summary>
        /// Ticks since a buff punch started; it times the lunge, the hitbox and the punch sprite
        /// sequence.
        /// </summary>
        int punch_frames;
        /// <summary>
        /// Finished pet animations; the 1st (with no kills) and the 3rd unlock masks.
        /// </summary>
        int dog_pet_count;
        /// <summary>
        /// Highest room index reached; it is used by the regular game-over score and the
        /// return-to-start mask unlock.
        /// </summary>
        int current_best_score;
        /// <summary>
        /// While true, enemy and car contact deals no damage and DrawBody blinks the sprite.
        /// </summary>
        public bool invulnerability;
        public bool death;
        /// <summary>
        /// Set during form-change animations and by Upgrade/Downgrade. Update clears it each tick,
        /// and it keeps invulnerability from expiring.
        /// </summary>
        public bool transition;
        /// <summary>
        /// These flags keep CheckForRoomChange from unlocking the same sequence mask twice.
        /// </summary>
        public bool peace_mask_obtained;
        public bool arrow_mask_obtained;
        public bool neutral_mask_obtained;
        /// <summary>
        /// Backing value for juice. Only this class writes it, through the private setter, and
        /// Update caps it at JuiceBar.BuffRange.Y outside the tutorial.
        /// </summary>
        float juice_amount;
        public float juice
        {
            get
            {
                return juice_amount;
            }
            private set
            {
                juice_amount = value;
            }
        }

        /// <summary>
        /// Used only for the pickup sound variation; other random draws go through r.
        /// </summary>
        Random random = new Random();

        
        /// <summary>
        /// Starts as an unhabited body one unit above the room entrance, with no bounce, and
        /// carries 20 juice. The mask is parked far above until MaskFall drops it, and the
        /// unhabited branch of Update then brings it down and turns the body into a slug.
        /// </summary>
        public Player(Room SpawnRoom) : base(SpawnRoom, slime_hurtboxSize, SpawnRoom.Entrance - new Vector2(0, 1), false)
        {
            ObjectRoom = SpawnRoom;
            CurrentState = PlayerState.unhabited;
            CurrentForm = PlayerForm.unhabited;
            human_idle_count = 0;
            juice = 20f;
            MaskPosition = FeetPosition;
            WallBounceFactor = 0f;
            GroundBounceFactor = 0f;
            GroundFactor = 0.95f;
            Gravity = 1.1f;
            CurrentSprite = unhabited;
            MaskSprite = Mask.GetMask(0).sprite;
            MaskSpriteOffset = Mask.GetMask(0).MaskOffset;
            // A Y of -10000 keeps the mask off screen and outside the fall window that Update
            // checks, until MaskFall moves it.
            MaskPosition = new Vector2(FeetPosition.Y, -10000f);
            HurtboxSize = slime_hurtboxSize;
            Velocity = new Vector2(0f, 0f);
            PlayerDirection = 1; //1 = RIGHT, -1 = LEFT

            dog_pet_count = 0;

            peace_mask_obtained = false;
            arrow_mask_obtained = false;
            neutral_mask_obtained = false;

            current_best_score = 0;

            MusicManager.special_music_volume = 1f;
        }

        /// <summary>
        /// Loads every texture, sound and the shader, builds the Sprite objects, and gives each
        /// sprite one mask anchor per frame. DrawMask indexes the list by frameIndex, so every list
        /// needs at least as many entries as its sprite has frames. The hurtbox sizes are set here
        /// too, which is why the constructor must come after this call.
        /// </summary>
        public static void LoadContent(ContentManager Content)
        {


            // The shader and its scrolling texture are used by DrawBody to texture the body.
            Jam = Content.Load<Effect>("Jam2");
            jam_texture = Content.Load<Texture2D>("player/slime_texture");


            // The unhabited sprite is the one the constructor assigns as the starting
            // CurrentSprite.
            unhabited = new Sprite(4, 181, 60, 85, Content.Load<Texture2D>("player/unhabited_juice"), 1f, false, false, 1, 0);

            slug_walk = new Sprite(4, 181, 60, 85, Content.Load<Texture2D>("player/maskrampantslide"), 1f, false, false, 1, 0);
            slug_idle = new Sprite(4, 181, 60, 150, Content.Load<Texture2D>("player/maskrampant_idle"), 1f, true, false, 1, 0);
            slug_charge = new Sprite(4, 196, 60, 50, Content.Load<Texture2D>("player/maskrampant_charge"), 1f, false, false, 1, 0);
            slug_hold = new Sprite(2, 187, 60, 220, Content.Load<Texture2D>("player/maskrampant_hold"), 1f, true, false, 1, 0);
            slug_rise = new Sprite(1, 200, 128, 220, Content.Load<Texture2D>("player/maskrampant_rise"), 1f, true, false, 1, 0);
            slug_top = new Sprite(1, 200, 128, 80, Content.Load<Texture2D>("player/maskrampant_top"), 1f, true, false, 1, 0);
            slug_fall = new Sprite(1, 200, 128, 220, Content.Load<Texture2D>("player/maskrampant_fall"), 1f, true, false, 1, 0);
            slug_attack = new Sprite(3, 181, 60, 50, Content.Load<Texture2D>("player/maskramapant_attack"), 1f, false, false, 1, 0);
            slug_charge_attack = new Sprite(3, 181, 60, 40, Content.Load<Texture2D>("player/maskrampant_charge_attack"), 1f, false, false, 1, 0);
            slug_land = new Sprite(4, 151, 35, 50, Content.Load<Texture2D>("player/maskrampant_land"), 1f, false, false, 1, 0);
            slug_punch_down = new Sprite(1, 200, 128, 220, Content.Load<Texture2D>("player/maskrampant_punch_fall"), 1f, true, false, 1, 0);

            slime_to_human = new Sprite(18, 161, 153, 60, Content.Load<Texture2D>("player/slime_to_human"), 1f, false, false, 1, 0);
            human_to_slime = new Sprite(6, 161, 153, 70, Content.Load<Texture2D>("player/human_to_slim"), 1f, false, false, 1, 0);

            human_walk = new Sprite(10, 129, 148, 100, Content.Load<Texture2D>("player/human_walk"), 1f, true, false, 1, 0);
            human_bell = new Sprite(8, 129, 148, 125, Content.Load<Texture2D>("player/human_bell"), 1f, true, false, 1, 0);
            human_to_bell = new Sprite(1, 129, 148, 150, Content.Load<Texture2D>("player/human_to_bell"), 1f, true, false, 1, 0);
            human_idle2 = new Sprite(8, 128, 148, 110, Content.Load<Texture2D>("player/human_idle2"), 1f, true, false, 1, 0);
            human_charge = new Sprite(2, 129, 148, 110, Content.Load<Texture2D>("player/human_charge_jump"), 1f, false, false, 1, 0);
            human_hold = new Sprite(6, 129, 148, 100, Content.Load<Texture2D>("player/human_hold"), 1f, true, false, 1, 0);
            human_rise = new Sprite(1, 129, 198, 50, Content.Load<Texture2D>("player/human_rise"), 1f, true, false, 1, 0);
            human_top = new Sprite(1, 129, 198, 100, Content.Load<Texture2D>("player/human_top"), 1f, true, false, 1, 0);
            human_fall = new Sprite(2, 129, 198, 200, Content.Load<Texture2D>("player/human_fall"), 1f, true, false, 1, 0);
            human_air_attack = new Sprite(3, 129, 198, 90, Content.Load<Texture2D>("player/human_air_attackl"), 1f, false, false, 1, 0);
            human_punch = new Sprite(2, 169, 198, 200, Content.Load<Texture2D>("player/human_punch"), 1f, false, false, 1, 0);
            human_charge_punch = new Sprite(16, 169, 198, 180, Content.Load<Texture2D>("player/human_charge_punch"), 1f, false, false, 1, 0);

            human_pet = new Sprite(12, 229, 148, 140, Content.Load<Texture2D>("player/human_pet"), 1f, false, false, 1, 0);

            human_to_buff = new Sprite(20, 208, 197, 50, Content.Load<Texture2D>("player/human_to_buff"), 1f, false, false, 1, 0);
            buff_to_human = new Sprite(7, 208, 254, 130, Content.Load<Texture2D>("player/buff_to_human"), 1f, false, false, 1, 0);

            buff_idle = new Sprite(8, 148, 154, 130, Content.Load<Texture2D>("player/buff_idle"), 1f, true, false, 1, 0);
            buff_walk = new Sprite(10, 193, 172, 90, Content.Load<Texture2D>("player/buff_walk"), 1f, true, false, 1, 0);
            buff_charge = new Sprite(3, 223, 197, 120, Content.Load<Texture2D>("player/buff_charge_jump"), 1f, false, false, 1, 0);
            buff_hold = new Sprite(2, 223, 197, 120, Content.Load<Texture2D>("player/buff_hold_jump"), 1f, true, false, 1, 0);
            buff_roll = new Sprite(3, 223, 197, 80, Content.Load<Texture2D>("player/buff_roll"), 1f, true, false, 1, 0);
            // The short constructor builds single-image sprites; DrawMask then reads entry 0 of
            // their mask list.
            buff_raise = new Sprite(Content.Load<Texture2D>("player/buff_raise"), 1f, 1);
            buff_top = new Sprite(Content.Load<Texture2D>("player/buff_top"), 1f, 1);
            buff_fall = new Sprite(Content.Load<Texture2D>("player/buff_fall"), 1f, 1);
            buff_kick = new Sprite(Content.Load<Texture2D>("player/buff_kick"), 1f, 1);
            buff_recover = new Sprite(Content.Load<Texture2D>("player/buff_recover"), 1f, 1);
            buff_hard_land = new Sprite(2, 223, 225, 150, Content.Load<Texture2D>("player/buff_hard_landt"), 1f, false, false, 1, 0);
            buff_punch = new Sprite(2, 247, 154, 100, Content.Load<Texture2D>("player/buff_punch"), 1f, false, false, 1, 0);
            buff_punch_recover = new Sprite(Content.Load<Texture2D>("player/buff_punch_recover"), 1f, 1);
            buff_punch_before = new Sprite(Content.Load<Texture2D>("player/buff_punch_before"), 1f, 1);
            buff_punch_smear = new Sprite(Content.Load<Texture2D>("player/buff_punch_smear"), 1f, 1);
            buff_before_crouch = new Sprite(Content.Load<Texture2D>("player/buff_before_crouch"), 1f, 1);
            buff_before_kick = new Sprite(Content.Load<Texture2D>("player/buff_kick_before"), 1f, 1);

            buff_crouch = new Sprite(Content.Load<Texture2D>("player/buff_crouch"), 1f, 1);


            slime_slide = Content.Load<SoundEffect>("player/slime_slide");
            slime_land = Content.Load<SoundEffect>("player/slime_land");
            slime_small_sound = Content.Load<SoundEffect>("player/slime_small_sound");
            woosh = Content.Load<SoundEffect>("player/woosh");
            getbit = Content.Load<SoundEffect>("player/getbit");
            bell = Content.Load<SoundEffect>("player/cloche");
            clap = Content.Load<SoundEffect>("player/clap");
            jumplight = Content.Load<SoundEffect>("player/jump");
            // Both jump sound fields get the same asset, so the light and heavy jumps differ only
            // in how they are played.
            jumpheavy = Content.Load<SoundEffect>("player/jump");
            bounce = Content.Load<SoundEffect>("player/bounce");
            fallheavy = Content.Load<SoundEffect>("player/fallheavy");

            game_over = Content.Load<SoundEffect>("music/game over");

            //position of mask on sprite
            slime_to_human.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(92, 97), 
                new Vector2(90, 97),
                new Vector2(89, 98),
                new Vector2(87, 71),
                new Vector2(84, 11),
                new Vector2(80, 6),
                new Vector2(75, 1),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4),
                new Vector2(73, 4)
            };

            // 6 entries, one per frame of the 6-frame human_to_slime sprite, tracing the mask as
            // it slides down into the slug.
            human_to_slime.MaskRelativePosition = new List<Vector2>() 
            {
                new Vector2(65, 18),
                new Vector2(72, 46),
                new Vector2(86, 69),
                new Vector2(97, 80),
                new Vector2(105, 88),
                new Vector2(117, 93)
            };

            //Only useful for the sprites that contain several types of animations to avoid the mask from flickering
            human_charge.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(58, 24),
                new Vector2(59, 31)
            };

            // Repeating pairs of positions make the mask bob with the 6-frame hold loop.
            human_hold.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(58, 38),
                new Vector2(58, 40),
                new Vector2(58, 38),
                new Vector2(58, 40),
                new Vector2(58, 38),
                new Vector2(58, 40)
            };

            human_to_buff.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
                new Vector2(87, 14),
            };

            buff_to_human.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(88, 71),
                new Vector2(88, 74),
                new Vector2(88, 64),
                new Vector2(87, 73),
                new Vector2(90, 95),
                new Vector2(94, 102),
                new Vector2(98, 114)
            };

            // One anchor per walk frame; the slug walk is not looped, so DrawMask reads the anchor
            // for the current frameIndex directly.
            slug_walk.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(117, 6), 
                new Vector2(117, 5),
                new Vector2(117, 4),
                new Vector2(117, 3),
            };

            slug_idle.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(117, 3), 
                new Vector2(117, 3),
                new Vector2(117, 3),
                new Vector2(117, 3),
            };

            slug_charge.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(86, 5), 
                new Vector2(84, 7),
                new Vector2(82, 10),
                new Vector2(82, 11),
            };

            slug_hold.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(82, 11), 
                new Vector2(83, 12),
            };

            slug_rise.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(88, 19)
            };

            slug_top.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(88, 19)
            };

            slug_fall.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(86, 78)
            };

            slug_land.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(117, -22), 
                new Vector2(117, -22),
                new Vector2(117, -20),
                new Vector2(117, -15),
            };

            slug_attack.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(40, 8), 
                new Vector2(43, 8),
                new Vector2(45, 8),
            };

            slug_charge_attack.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(98, 4), 
                new Vector2(71, 4),
                new Vector2(42, 4),
            };

            slug_punch_down.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(90, 2)
            };

            human_walk.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(53, 7), 
                new Vector2(55, 6),
                new Vector2(56, 2),
                new Vector2(57, 3),
                new Vector2(60, 6),
                new Vector2(63, 10),
                new Vector2(66, 12),
                new Vector2(67, 12),
                new Vector2(63, 8),
                new Vector2(58, 6)
            };

            human_to_bell.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(59, 15)
            };

            human_bell.MaskRelativePosition = new List<Vector2>()
            {
                 new Vector2(58, 10),
                 new Vector2(55, 6),
                 new Vector2(55, 5),
                 new Vector2(67, 12),
                 new Vector2(61, 5),
                 new Vector2(60, 8),
                 new Vector2(59, 8),
                 new Vector2(58, 8)
            };

            human_idle2.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(55, 7), 
                new Vector2(55, 7),
                new Vector2(55, 7),
                new Vector2(55, 7),
                new Vector2(55, 7),
                new Vector2(55, 7),
                new Vector2(55, 7),
                new Vector2(55, 7)
            };

            human_rise.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(63, 36)
            };

            human_top.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(57, 39)
            };

            human_fall.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(50, 42), 
                new Vector2(50, 41)
            };

            human_air_attack.MaskRelativePosition = new List<Vector2>()
            {
                 new Vector2(50, 41), 
                 new Vector2(50, 41), 
                 new Vector2(50, 41)
            };

            human_charge_punch.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2 (74, 61),
                new Vector2 (72, 61),
                new Vector2 (67, 61),
                new Vector2 (64, 60),
                new Vector2 (58, 62),
                new Vector2 (52, 63),
                new Vector2 (50, 64),
                new Vector2 (49, 65),
                new Vector2 (49, 65),
                new Vector2 (49, 65),
                new Vector2 (49, 65),
                new Vector2 (49, 65),
                new Vector2 (49, 65),
                new Vector2 (49, 65),
                new Vector2 (49, 65),
                new Vector2 (49, 65)
            };

            human_punch.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(119, 64),
                new Vector2(103, 65),
            };

            human_pet.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2 (111, 8),
                new Vector2 (114, 9),
                new Vector2 (133, 18),
                new Vector2 (153, 25),
                new Vector2 (156, 29),
                new Vector2 (148, 24),
                new Vector2 (144, 23),
                new Vector2 (148, 24),
                new Vector2 (152, 26),
                new Vector2 (123, 16),
                new Vector2 (117, 12),
                new Vector2 (113, 9)
            };

            buff_walk.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(82, -24),
                new Vector2(82, -24), 
                new Vector2(82, -23), 
                new Vector2(82, -18), 
                new Vector2(82, -11),
                new Vector2(82, -24),
                new Vector2(82, -24),
                new Vector2(82, -23),
                new Vector2(82, -18),
                new Vector2(82, -11)
            };

            buff_idle.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(70, -30),
                new Vector2(70, -30), 
                new Vector2(70, -30), 
                new Vector2(70, -30), 
                new Vector2(70, -30), 
                new Vector2(70, -30), 
                new Vector2(70, -30), 
                new Vector2(70, -30)
            };

            buff_charge.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(120, 52),
                new Vector2(151, 75),
                new Vector2(152, 78)
            };

            buff_hold.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(153, 80),
                new Vector2(153, 80)
            };

            buff_roll.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(141, 80),
                new Vector2(141, 80),
                new Vector2(141, 80)
            };
            buff_raise.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(96, 33),
            };
            buff_top.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(96, 33),
            };
            buff_fall.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(96, 33),
            };
            buff_kick.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(26, 75),
            };
            buff_recover.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(124, 76),
            };
            buff_hard_land.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(95, 161),
                new Vector2(95, 155),
            };
            buff_punch.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(170, -15),
                new Vector2(185, -10),
            };
            buff_punch_recover.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(120, -30),
            };
            buff_punch_before.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(100, -20),
            };
            buff_punch_smear.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(170, -15),
            };
            buff_crouch.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(105, 30),
            };
            buff_before_crouch.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(107, 50),
            };
            buff_before_kick.MaskRelativePosition = new List<Vector2>()
            {
                new Vector2(46, 105),
            };




            // Width and height measured up from the feet; UpdateHitbox and CheckCollisions center
            // the width on FeetPosition.X.
            slime_hurtboxSize = new Vector2(80f, 50f);
            human_hurtboxSize = new Vector2(60, 110);
            buff_hurtboxSize = new Vector2(90f, 115f);
        }

        /// <summary>
        /// One simulation tick. Counters come first, then a fall-out reset, default values, the
        /// state machine, invulnerability, juice thresholds, sprite choice, contact handling, and
        /// finally base.Update and the hitbox. The sprite is chosen after the state machine, so a
        /// state change made this tick shows at once. The hitbox is computed after base.Update, so
        /// it matches the moved position.
        /// </summary>
        public override void Update(GameTime gameTime, World world, Player player)
        {
            this.world = world;

            // A form that changed during the last tick shows here as a mismatch. Its counter
            // restarts at 0 and counts 1, 2, … on the ticks after that.
            if(PreviousForm == CurrentForm)
            {
                form_frames++;
            }
            else
            {
                form_frames = 0;
            }
            PreviousForm = CurrentForm;

            // Same scheme as form_frames: a state set in tick N gives state_frames 0 in tick N+1
            // and 1 in tick N+2.
            if (PreviousState == CurrentState)
            {
                state_frames++;
            }
            else
            {
                state_frames = 0;
            }
            PreviousState = CurrentState;

            // A body that has fallen more than 20000 units below its room entrance is put back
            // just above the entrance with no velocity.
            if (FeetPosition.Y > ObjectRoom.Entrance.Y + 20000)
            {
                FeetPosition = ObjectRoom.Entrance + new Vector2(0f, -1f);
                Velocity = new Vector2(0, 0);
            }

            //Default values
            HitboxSize = new Vector2(0, 0);
            // These defaults are reset every tick so that an attack hitbox, roll bounce, punch
            // ground factor or transition flag lasts only while a state keeps setting it.
            HitboxOffset = new Vector2(0, 0);
            WallBounceFactor = 0f;
            GroundBounceFactor = 0f;
            GroundFactor = 0.95f;
            transition = false;

            

            //currentform 
            switch (CurrentForm)
            {
                // Mask fall: X follows the body, and once the mask is within the 500-unit window
                // above the feet it drops faster the lower it gets. Let d = FeetY − 500 − MaskY.
                // The step is 1 − 0.05·d, so at d = 0 it moves 1 per tick, and 100 units lower (d
                // = −100) it moves 6 per tick.
                case PlayerForm.unhabited:
                    MaskPosition.X = FeetPosition.X - MaskSpriteOffset.X;
                    if (MaskPosition.Y + MaskSpriteOffset.Y >= FeetPosition.Y - 500)
                    MaskPosition.Y += 1f - 0.05f * (-MaskPosition.Y + FeetPosition.Y - 500f);
                    
                    // Landing: once the mask is within 50 units of the feet (after its offset),
                    // the body becomes an idle slug.
                    if (MaskPosition.Y + MaskSpriteOffset.Y > FeetPosition.Y - 50)
                    {
                        CurrentForm = PlayerForm.slug;
                        CurrentState = PlayerState.idle;
                    }
                    break;

                // The dead body is moved far above the level every tick so it no longer touches
                // anything.
                case PlayerForm.dead:
                    FeetPosition = new Vector2(FeetPosition.X, -1000000);
                    break;

                //slug ###################################################################
                case PlayerForm.slug:
                    switch (CurrentState)
                    {

                        //RUN #################################################
                        case PlayerState.run:

                            // Slug running moves in pulses. Holding both inputs or a double tap
                            // takes priority, and otherwise each time the walk animation ends it
                            // either stops or restarts with a new push.
                            if (Input.holdboth)
                            {
                                CurrentState = PlayerState.charge_jump;
                            }

                            else if (Input.double_tap)
                            {
                                SlimePunch();
                            }

                            else if (CurrentSprite.isOver)
                            {
                                if (Input.movement_direction == 0)
                                {
                                    CurrentState = PlayerState.idle;
                                }
                                else
                                {
                                    // Each pulse restarts the slide animation, pushes 12 units in
                                    // the input direction and costs 0.5 juice, with particles
                                    // thrown against the motion.
                                    CurrentSprite.ResetAnimation();
                                    

                                    ApplyForce(new Vector2(Input.movement_direction * 12f, 0));
                                    SoundEffectPlayer.Play(slime_slide, 0.65f, r.Next(0, 4) * 0.1f);
                                    LoseJuice(0.5f, -Velocity);
                                    PlayerDirection = Input.direction;
                                }
                            }

                            
                            break;

                        //IDLE ####################################################
                        case PlayerState.idle:
                        // Idle priorities, first match wins: charge a jump, punch, start running,
                        // drip juice on the idle frame event, or unlock mask 7 after exactly 2000
                        // unchanged idle ticks.
                        if (Input.holdboth)
                        {
                            CurrentState = PlayerState.charge_jump;
                        }

                        else if (Input.double_tap)
                        {
                            SlimePunch();
                        }
                        else if (Input.movement_direction != 0)
                        {
                            // The first running push is applied here, since run only pushes again
                            // when an animation ends.
                            CurrentSprite.ResetAnimation();
                                    

                            ApplyForce(new Vector2(Input.movement_direction * 12f, 0));
                            SoundEffectPlayer.Play(slime_slide, 0.65f, r.Next(0, 4) * 0.1f);
                            PlayerDirection = Input.direction;
                            CurrentState = PlayerState.run;
                        }
                        else if (CurrentSprite.frame_event == 1)
                        {
                            LoseJuice(0.3f, new Vector2(0, -5f));
                        }
                        else if (state_frames == 2000)
                        {
                            Mask.UnlockMask(7);
                            ChangeMask(7);
                        }
                        break;

                        //CHARGE JUMP
                        case PlayerState.charge_jump:
                            // Horizontal speed fades by 10% per tick while charging. On release
                            // the vertical speed is replaced by a jump of −4.9·ln(4·jumpcharge +
                            // 1): 30 ticks give ln 121 ≈ 4.80, a force of about −23.5, at a cost
                            // of 0.9 juice.
                            Velocity.X *= 0.9f;
                            if (Input.holdboth)
                            {
                                jumpcharge++;
                            }
                            else
                            {
                                Velocity.Y = 0;
                                ApplyForce(new Vector2(0, -4.9f * (float)Math.Log(4 * jumpcharge + 1)));
                                LoseJuice(jumpcharge * 0.03f, new Vector2(0, 1));
                                jumpcharge = 0;
                                CurrentState = PlayerState.jump;
                                SoundEffectPlayer.Play(slime_small_sound, 1f, 0f);
                            }
                            
                            break;

                        //JUMP
                        case PlayerState.jump:
                        // Landing ends the jump. In the air, pushing against the current motion
                        // steers while |vx| < √50 ≈ 7.1, and pushing either way steers while |vx|
                        // < √22 ≈ 4.7.
                        if (IsOnGround(world)) {
                                    PlayerDirection = Input.direction;
                                    CurrentState = PlayerState.land;
                            SoundEffectPlayer.Play(slime_land, 0.85f, 0f);
                                }
                                else if (Input.double_tap)
                                {
                                    SlimePunch();
                                }
                            else if ((Velocity.X * Input.instant_control_direction < 0) && Velocity.X * Velocity.X < 50)
                            {
                                ApplyForce(new Vector2(Input.instant_control_direction * 1.8f, 0f));
                            }
                            else if (Velocity.X * Velocity.X < 22f)
                            {
                                ApplyForce(new Vector2(Input.instant_control_direction * 1.8f, 0));
                            }
                            break;

                        //LAND
                        case PlayerState.land:
                            // A pending double tap cuts the landing animation short so the next
                            // action can start.
                            if (CurrentSprite.isOver || Input.double_tap_waiting)
                            {
                                CurrentState = PlayerState.idle;
                            }

                            break;

                        //ATTACK
                        case PlayerState.attack:
                            // The whole slug body is the hitbox during the attack.
                            HitboxSize = HurtboxSize;
                            if (IsOnGround(world))
                            {
                                // Grounded ticks are counted so that a slide along the ground ends
                                // after 15 ticks, or sooner once |vx| drops under 1.
                                punch_ground_counter++;
                            }

                            if (IsOnGround(world))
                            {
                                if (punch_ground_counter > 15 || Velocity.X * Velocity.X < 1)
                                {
                                    CurrentState = PlayerState.idle;
                                    punch_ground_counter = 0;
                                    SoundEffectPlayer.Play(slime_land, 0.7f, 1f);
                                }
                            }
                            else if (CurrentSprite == slug_attack)
                            {
                                // In the air with the attack sprite, a dash that stalls while
                                // rising gets 14 horizontal speed again, and one stopped by a wall
                                // is pushed down by 10.
                                if (Velocity.Y < 0 && Velocity.X * Velocity.X < 1)
                                {
                                    Velocity.X = 14 * PlayerDirection;
                                }
                                else if (wallcollision && Velocity.X == 0)
                                {
                                    ApplyForce(new Vector2(0, 10));
                                }
                            }

                            break;

                        //human to slime transition
                        case PlayerState.human_to_slime:
                            // The body stays flagged as transitioning until the animation ends.
                            // Setting invulnerability_frames to 40 then leaves about 40 more ticks
                            // before Invulnerability() can end it.
                            transition = true;
                            if (CurrentSprite.isOver)
                            {
                                CurrentState = PlayerState.idle;
                                invulnerability_frames = 40;
                            }
                            break;
                    }
                    break;

                //human ##################################################
                case PlayerForm.human:

                    // Checked before the state switch: a double tap in the air starts an air kick
                    // from any human state except air_attack itself. The flag set in the other
                    // branches tells Input whether a held charge punch may build up.
                    if (!IsOnGround(world) && Input.double_tap && CurrentState != PlayerState.air_attack)
                    {
                        AirKick();
                    }
                    else if (!transition && !Input.left && !Input.right && CurrentState != PlayerState.attack && CurrentState != PlayerState.air_attack)
                    {
                        Input.special_double_tap_waiting_allowed = true;
                    }
                    else
                    {
                        Input.special_double_tap_waiting_allowed = false;
                    }
                    // The charge count is capped at 180 so the idle branch sees exactly 180 and
                    // releases the punch.
                    if (Input.double_tap_waiting_frames > 180)
                    {
                        Input.double_tap_waiting_frames = 180;
                    }

                    switch (CurrentState)
                    {
                        // The charge count is cleared during the transition so input held through
                        // it does not fire a punch at its end.
                        case PlayerState.slime_to_human:
                            transition = true;
                            Input.double_tap_waiting_frames = 0;
                            if (CurrentSprite.isOver)
                            {
                                CurrentState = PlayerState.idle;
                                human_idle_count = 0;
                                invulnerability_frames = 40;
                            }
                            break;

                        //buff_to_human
                        case PlayerState.buff_to_human:
                            // During the shrink back from buff the body stays invulnerable, gets
                            // weak air steering, and claps on frame event 2.
                            transition = true;
                            invulnerability_frames = 40;
                            Input.double_tap_waiting_frames = 0;
                            // Airborne steering: pushing against the motion always adds 1;
                            // otherwise a push applies only while |vx| < √22 ≈ 4.7.
                            if (!IsOnGround(world))
                            {
                                if (Input.left || Input.right)
                                {
                                    if (Velocity.X * Input.instant_direction < 0f)
                                    {
                                        ApplyForce(new Vector2(Input.instant_direction * 1f, 0));
                                    }
                                    else if (Velocity.X * Velocity.X < 22f)
                                    {
                                        ApplyForce(new Vector2(Input.movement_direction * 1f, 0));
                                    }

                                }
                                else if (Velocity.X * Velocity.X < 22f)
                                {
                                    ApplyForce(new Vector2(Input.movement_direction * 1f, 0));
                                }
                            }
                            if (CurrentSprite.frame_event == 2)
                            {
                                SoundEffectPlayer.Play(clap, 1f, 0f);
                            }
                            if (CurrentSprite.isOver)
                            {
                                CurrentState = PlayerState.idle;
                                human_idle_count = 0;
                            }
                            break;

                        //WALK ####################################
                        case PlayerState.run:
                            // Walking drains 0.3 juice once every 60 ticks, at state_frames 2, 62,
                            // 122 and so on.
                            if (state_frames % 60 == 2)
                            {
                                LoseJuice(0.3f, new Vector2(-PlayerDirection * 3, -5f));
                            }
                            if (Input.movement_direction == 0)
                            {
                                CurrentState = PlayerState.idle;

                                human_idle_count++;
                            }
                            else
                            {
                                // A push of 1 per tick until the speed in the input direction
                                // reaches 5, which makes 5 the walking top speed.
                                if (Input.movement_direction == 1 && Velocity.X < Input.movement_direction * 5)
                                {
                                    ApplyForce(new Vector2(Input.movement_direction, 0));
                                    PlayerDirection = Input.direction;
                                }
                                if (Input.movement_direction == -1 && Velocity.X > Input.movement_direction * 5)
                                {
                                    ApplyForce(new Vector2(Input.movement_direction, 0));
                                    PlayerDirection = Input.direction;
                                }
                            }
                            break;

                        //IDLE ##############################
                        case PlayerState.idle:
                            // While a charge is held, the idle body turns toward the input. On the
                            // ground the pending double-tap flags are cleared so the charge is not
                            // taken as a tap.
                            if (CurrentSprite.frame_event == 3)
                            {
                                LoseJuice(0.2f, new Vector2(0, -5f));
                            }
                            if (Input.double_tap_waiting_frames > 0)
                            {
                                PlayerDirection = Input.instant_direction;
                                if (IsOnGround(world))
                                {
                                    Input.right_double_tap_waiting = false;
                                    Input.left_double_tap_waiting = false;
                                }
                            }
                            // Charged punch, released by the directional double-tap counters
                            // between 1 and 179 or by the held counter reaching its 180 cap.
                            if ((Input.special_double_tap_left > 0 && Input.special_double_tap_left < 180) || (Input.special_double_tap_right > 0 && Input.special_double_tap_right < 180) || Input.double_tap_waiting_frames == 180)
                            {
                                // The strength is 15·(int)ln(v²/2 + 5) for the largest counter v.
                                // At v = 60: ln 1805 ≈ 7.50 truncates to 7, giving 105, a push of
                                // 31.5 and a cost of about 2.6 juice. At v = 180 it gives 9 → 135,
                                // so the truncation makes the strength rise in steps of 15.
                                int charge_value = Math.Max(Math.Max(Input.special_double_tap_left, Input.special_double_tap_right), Input.double_tap_waiting_frames);
                                charge_value = 15 * (int)Math.Log(charge_value * charge_value * 0.5 + 5);
                                Input.double_tap_waiting_frames = 0;
                                // Both directions are marked to be ignored by the double-tap
                                // detector so releasing the charge does not start a new tap.
                                Input.ignore_left_fordoubletap = true;
                                Input.ignore_right_fordoubletap = true;
                                CurrentState = PlayerState.attack;
                                PlayerDirection = Input.instant_direction;
                                Velocity.Y = 0;
                                Velocity.X = 0;
                                LoseJuice(charge_value * 0.025f, new Vector2(Input.instant_direction * 10, 0));
                                
                                ApplyForce(new Vector2(0.3f * PlayerDirection * charge_value, -1));
                                SoundEffectPlayer.Play(woosh, 1f, 0f);
                            }
                            else if (Input.holdboth)
                            {
                                CurrentState = PlayerState.charge_jump;
                            }

                            else if (Input.movement_direction != 0)
                            {
                                CurrentState = PlayerState.run;
                            }

                            else if (PreviousSprite == human_bell && PreviousSprite.frame_event == 3)
                            {
                                SoundEffectPlayer.Play(bell, 0.7f, 0f);
                            }

                            else if (state_frames == 2000 && PreviousSprite != human_bell)
                            {
                                Mask.UnlockMask(7);
                                ChangeMask(7);
                            }
                            
                        break;

                    //CHARGE JUMP #################################
                    case PlayerState.charge_jump:
                        // Like the slug charge, but on release it waits through wait_before_jump
                        // until the third released tick. It then launches with vertical force
                        // −5.5·ln(3·jumpcharge + 1) plus 8 sideways, facing the input or, with no
                        // input, the current direction. At 60 ticks: ln 181 ≈ 5.20 gives about
                        // −28.6, at a cost of 3.6 juice.
                        Input.double_tap_waiting_frames = 0;
                        Velocity.X *= 0.9f;
                        if (Input.holdboth)
                        {
                            jumpcharge++;
                        }
                        else
                        {
                            wait_before_jump++;
                            if (wait_before_jump > 2)
                            {
                                SoundEffectPlayer.Play(jumplight, 0.5f, Math.Min(jumpcharge / 100f, 1f));
                                SoundEffectPlayer.Play(woosh, 1f, 0f);
                                wait_before_jump = 0;
                                int dir;
                                if (!Input.right && !Input.left)
                                {
                                    dir = PlayerDirection;
                                }
                                else { dir = Input.direction; }
                                Velocity.Y = 0;
                                ApplyForce(new Vector2(0, -5.5f * (float)Math.Log(3 * jumpcharge + 1)));
                                ApplyForce(new Vector2(dir * 8, 0));
                                PlayerDirection = dir;
                                LoseJuice(jumpcharge * 0.06f, new Vector2(0, 1));
                                jumpcharge = 0;
                                CurrentState = PlayerState.jump;
                            }
                        }
                        break;

                        // WALK JUMP

                        case PlayerState.jump:
                        // Juice drips on frame event 1 only while rising faster than 5.
                        if (CurrentSprite.frame_event == 1 && Velocity.Y < -5)
                        {
                            LoseJuice(0.03f, -Velocity);
                        }
                            if (IsOnGround(world))
                            {
                                PlayerDirection = Input.direction;
                                CurrentState = PlayerState.idle;
                                human_idle_count++;
                            }
                            else if (Velocity.X * Velocity.X < 32)
                            {
                                // Air steering: any push while |vx| < √32 ≈ 5.7, and a push
                                // against the motion while |vx| < √40 ≈ 6.3.
                                ApplyForce(new Vector2(Input.movement_direction * 2, 0));
                            }
                            else if (Math.Sign(Input.instant_control_direction * Velocity.X) < 0 && Velocity.X * Velocity.X < 40)
                            {
                                ApplyForce(new Vector2(Input.instant_control_direction * 2, 0));
                            }
                            break;

                         // air attack
                        case PlayerState.air_attack:

                            // Frame event 2 starts the dive: 10 sideways toward the input and 13
                            // downward.
                            if (CurrentSprite.frame_event == 2)
                            {
                                ApplyForce(new Vector2(Input.direction * 10, 13));
                                PlayerDirection = Input.direction;
                                SoundEffectPlayer.Play(woosh, 1f, 0f);
                            }

                            // The kick hurts only while not rising (Vy ≥ 0); the hitbox takes the
                            // human hurtbox size.
                            if (Velocity.Y >= 0)
                            {
                                HitboxSize = human_hurtboxSize;
                            }
                            // The state ends only after the kick sprite has finished and the body
                            // has slowed to Vy < 1, returning to jump in the air or idle on the
                            // ground.
                            if (PreviousSprite == human_air_attack)
                            {
                                if (PreviousSprite.isOver && Velocity.Y < 1 && !IsOnGround(world))
                                {
                                    CurrentState = PlayerState.jump;
                                }

                                if (PreviousSprite.isOver && Velocity.Y < 1 && IsOnGround(world))
                                {
                                    CurrentState = PlayerState.idle;
                                    human_idle_count++;
                                }
                            }
                            // A kick stopped dead sideways is nudged 3 units forward.
                            if (Velocity.X == 0)
                            {
                                ApplyForce(new Vector2(PlayerDirection * 3, 0));
                            }

                            break;
                            //attack
                        case PlayerState.attack:
                            // A nonzero offset makes UpdateHitbox place a 70×40 box from the feet
                            // X forward, 100 units above the feet, mirrored when facing left.
                            HitboxSize = new Vector2(70, 40);
                            HitboxOffset = new Vector2(0, -100);

                            // While moving faster than √8 ≈ 2.8, juice drips every 8 form ticks.
                            // The punch can end only in ticks without that drip, once its sprite
                            // has finished and forward speed is under 10.
                            if (Velocity.X * Velocity.X > 8 && form_frames % 8 == 1)
                            {
                                LoseJuice(0.1f, -Velocity);
                            }
                            else
                            { 
                                if (CurrentSprite == human_punch && CurrentSprite.isOver && Velocity.X * PlayerDirection < 10)
                                {
                                    CurrentState = PlayerState.idle;
                                    human_idle_count++;
                                }
                            }
                            
                            break;

                        //pet
                        case PlayerState.pet:
                            // The charge count is held at 0 so the petting animation is not
                            // interrupted by a charged punch.
                            Input.double_tap_waiting_frames = 0;
                            if (CurrentSprite == human_pet && CurrentSprite.isOver)
                            {
                                CurrentState = PlayerState.idle;
                                human_idle_count++;
                                dog_pet_count++;
                                // The first finished pet in a run with no kills unlocks mask 14;
                                // the third finished pet unlocks mask 4.
                                if (dog_pet_count == 1 && world.KillCount == 0)
                                {
                                    Mask.UnlockMask(14);
                                    ChangeMask(14);
                                }
                                else if (dog_pet_count == 3)
                                {
                                    Mask.UnlockMask(4);
                                    ChangeMask(4);
                                }
                            }
                            break;
                    }
                    break;


                //buff ############################################################################
                case PlayerForm.buff:

                    // After 300 ticks in buff form, juice drains every 5 ticks by
                    // 0.1·√(12·fullness + 1). That is 0.1 at fullness 0 and about 0.36 at fullness
                    // 1.
                    if (form_frames % 5 == 0 && form_frames > 300)
                    {
                        LoseJuice(0.1f * (float)Math.Sqrt(JuiceBar.fullness * 12f + 1), new Vector2(0f, 1f));
                    }
                    switch (CurrentState)
                    {

                        // Same end of transition as the other forms: idle with about 40 more ticks
                        // of invulnerability.
                        case PlayerState.human_to_buff:
                            transition = true;
                            if (CurrentSprite.isOver)
                            {
                                CurrentState = PlayerState.idle;
                                invulnerability_frames = 40;
                            }
                                    break;

                        //IDLE ##############################
                        case PlayerState.idle:
                            // Grounded idle brakes to 80% speed each tick.
                            if (IsOnGround(world))
                            {
                                Velocity.X *= 0.8f;
                            }
                            // Punch start: face the input and cancel any velocity that points
                            // backward. A small −3 recoil and a reset of punch_frames let the
                            // attack state time the wind-up.
                            if (Input.double_tap)
                            {
                                CurrentState = PlayerState.attack;
                                PlayerDirection = Input.instant_direction;
                                if(Velocity.X * PlayerDirection < 0)
                                {
                                    Velocity = new Vector2(0, 0);
                                }
                                ApplyForce(new Vector2(-Input.instant_direction * 3f, 0));
                                punch_frames = 0;
                            }

                            else if (Input.movement_direction != 0)
                            {
                                CurrentState = PlayerState.run;
                            }
                            else if (Input.holdboth)
                            {
                                CurrentState = PlayerState.charge_jump;
                            }
                            else if (state_frames == 2000 && PreviousSprite != human_bell)
                            {
                                Mask.UnlockMask(7);
                                ChangeMask(7);
                            }
                            break;

                        //CHARGE JUMP #################################
                        case PlayerState.charge_jump:
                        // On release the buff waits until the fourth released tick. With a
                        // direction held it rolls, and without one it jumps straight up.
                        if (Input.holdboth)
                        {
                            jumpcharge++;
                        }
                        else
                        {
                            wait_before_jump++;
                            if (wait_before_jump > 3)
                            {
                                Velocity.Y = 0;
                                SoundEffectPlayer.Play(jumpheavy, (float)r.NextDouble(), 0f);
                                SoundEffectPlayer.Play(woosh, 1f, 0);
                                wait_before_jump = 0;
                                if (Input.right || Input.left)
                                {
                                    PlayerDirection = Input.instant_direction;
                                    // Roll launch. At jumpcharge 40 the horizontal part is 3·ln 61
                                    // + 3 ≈ 15.3 toward the input and the vertical part is −10 −
                                    // 2·ln 69 ≈ −18.5. It costs 1 juice on top of the shared
                                    // charge cost.
                                    ApplyForce(new Vector2((3f * (float)Math.Log(1.5f * jumpcharge + 1) + 3f) * PlayerDirection, -10f - 2f * (float)Math.Log(1.7f * jumpcharge + 1)));
                                    CurrentState = PlayerState.roll;
                                               
                                    LoseJuice(1f, new Vector2(-PlayerDirection, -3f));
                                }
                                else
                                {
                                    // A straight jump gives −5.5·ln(3.3·jumpcharge + 1); at 40
                                    // ticks ln 133 ≈ 4.89, so about −26.9.
                                    ApplyForce(new Vector2(0, -5.5f * (float)Math.Log(3.3f * jumpcharge + 1)));
                                    CurrentState = PlayerState.jump;
                                }
                                // Both jump kinds also cost 0.05 juice per charged tick.
                                LoseJuice(jumpcharge * 0.05f, new Vector2(0, 1));
                                jumpcharge = 0;
                            }
                        }
                        break;

                    //WALK JUMP
                        case PlayerState.jump:
                            
                            // Same steering as the buff_to_human shrink, with double the push: 2
                            // against the motion, or 2 while |vx| < √22.
                            if (Input.right || Input.left)
                            {
                                if (Velocity.X * Input.instant_direction < 0)
                                {
                                    ApplyForce(new Vector2(Input.instant_direction * 2f, 0));
                                }
                                else if (Velocity.X * Velocity.X < 22f)
                                {
                                    ApplyForce(new Vector2(Input.movement_direction * 2f, 0));
                                }
                            }
                            else if (Velocity.X * Velocity.X < 22f)
                            {
                                ApplyForce(new Vector2(Input.movement_direction * 2f, 0));
                            }

                            if (IsOnGround(world))
                            {
                                // A heavy landing needs the top or fall sprite, that is, Vy > −3
                                // when the sprite was last chosen. Touching down while still
                                // rising fast just goes idle.
                                if (CurrentSprite == buff_fall || CurrentSprite == buff_top)
                                {
                                    VibrationManager.Vibrate(70);
                                    CurrentState = PlayerState.land;
                                    SoundEffectPlayer.Play(fallheavy, 1f, 0f);
                                    Camera.Shake(new Vector2(0, 250));
                                    // Two bursts of juice fly left and right from the bottom
                                    // corners of the hurtbox (x offset 0 and 1, y offset 1).
                                    LoseJuice(0.35f, new Vector2(-30, 0), false, 0f, 1f);
                                    LoseJuice(0.35f, new Vector2(30, 0), false, 1, 1f);
                                }
                                else
                                {
                                    CurrentState = PlayerState.idle;
                                }
                            }
                            break;

                        //ROLL #######################################
                        case PlayerState.roll:
                            // Each contact with a wall or the ground costs speed²/450 juice: at
                            // speed 15 that is 225/450 = 0.5. It also vibrates by 2·speed and
                            // plays a bounce whose last value rises with speed² up to 1.
                            if(wallcollision || groundcollision)
                            {
                                SoundEffectPlayer.Play(bounce, 1f, Math.Min(Velocity.LengthSquared() / 100f, 1f));
                                VibrationManager.Vibrate((int)(2 * Math.Sqrt(Velocity.LengthSquared())));
                                LoseJuice(Velocity.LengthSquared() / 450f, Velocity / 5f);
                            }
                            // 0.8 bounce makes the rolling body rebound from walls and ground at
                            // 80% of its speed, as CheckCollisions applies it.
                            WallBounceFactor = 0.8f;
                            GroundBounceFactor = 0.8f;

                            HitboxSize = HurtboxSize;
                            // A roll stopped sideways restarts at 5 toward the input, but only if
                            // the space 5 units ahead (lifted by Gravity) is free.
                            if(Velocity.X == 0 && !world.CheckCollision(Hurtbox, new Vector2(5 * Input.instant_direction, -Gravity)))
                            {
                                Velocity.X = 5 * Input.instant_direction;
                            }

                            

                            // The roll ends on the ground once the input no longer matches the
                            // direction of motion, or no direction is held. Bounce is cleared at
                            // once so recovery does not rebound.
                            if (IsOnGround(world) && (Input.instant_direction != Math.Sign(Velocity.X) || (!Input.left && !Input.right)))
                            {

                                CurrentState = PlayerState.recover;
                                GroundBounceFactor = 0f;
                                WallBounceFactor = 0f;
                            }

                            
                            break;

                        // WALK ####################################
                        case PlayerState.run:

                            // The camera shakes on footstep frame events 3 and 8.
                            if (CurrentSprite.frame_event == 3 || CurrentSprite.frame_event == 8)
                            {
                                Camera.Shake(new Vector2(0, 40));
                            }

                            if (Input.movement_direction == 0)
                            {
                                CurrentState = PlayerState.idle;
                                Velocity.X *= 0.5f;
                            }
                            else
                            {
                                // The buff walk sets speed directly to 8 instead of accelerating,
                                // and only while below 10 in that direction, so faster motion is
                                // not cut down.
                                if (Input.movement_direction == 1 && Velocity.X < Input.movement_direction * 10)
                                {
                                    Velocity.X = 8f;
                                    PlayerDirection = Input.direction;
                                }
                                else if (Input.movement_direction == -1 && Velocity.X > Input.movement_direction * 10)
                                {
                                    Velocity.X = -8f;
                                    PlayerDirection = Input.direction;
                                }
                                if (CurrentSprite.frame_event == 5)
                                {
                                    LoseJuice(0.3f, new Vector2(-PlayerDirection * 3, -5f));
                                }
                            }
                            break;
                        case PlayerState.land:
                            // The landing slides to a stop and, for its whole animation, uses a
                            // wide 270×20 hitbox centered on the feet.
                            Velocity.X *= 0.8f;

                            // With a zero offset UpdateHitbox centers this box on the feet and
                            // builds it upward, so it covers the ground on both sides.
                            HitboxSize = new Vector2(270f, 20f);
                            
                            if (CurrentSprite.isOver)
                            {
                                CurrentState = PlayerState.idle;
                            }
                            break;

                        //air attack, crouch
                        case PlayerState.air_attack:
                        case PlayerState.crouch:

                            HitboxSize = HurtboxSize;
                            // The kick and crouch hurt with the whole body and hand over to
                            // recover only on the ground after their sprite has run more than 150.
                            if (IsOnGround(world) && CurrentSprite.time > 150f)
                            {
                                CurrentState = PlayerState.recover;
                            }
                            break;

                            //recover
                        case PlayerState.recover:
                            
                            // The recovery pose lasts until grounded with sprite time above 150.
                            if (IsOnGround(world) && CurrentSprite.time > 150f)
                            {
                                CurrentState = PlayerState.idle;
                            }
                            break;

                        //attack!!
                        case PlayerState.attack:
                        // The punch runs on a lower ground factor (0.9) that it restores when it
                        // ends. The lunge of 15 fires at punch tick 5, and the hitbox sits 130
                        // units up from then until the recover sprite shows.
                        GroundFactor = 0.9f;
                        punch_frames += 1;
                        if(punch_frames == 5)
                        {
                            ApplyForce(new Vector2(PlayerDirection * 15f, 0));
                            SoundEffectPlayer.Play(woosh, 1f, 0f);
                        }
                        // Once the recover sprite has been showing for more than 65 the punch
                        // ends.
                        if(CurrentSprite != buff_punch_recover && punch_frames >= 5) {
                            HitboxOffset = new Vector2(0, -130);
                            HitboxSize = new Vector2(90, 53);
                        }
                        else if (buff_punch_recover.time > 65 && CurrentSprite == buff_punch_recover)
                        {
                            CurrentState = PlayerState.idle;
                            punch_frames = 0;
                            GroundFactor = 0.95f;
                        }
                        
                        break;
                }
                break;
            }

            //Invulnerability frames
            if (invulnerability)
            {
                // This counts down a running invulnerability; new invulnerability is started by
                // the hit and transition code.
                Invulnerability();
            }

            // Tutorial worlds skip death, form changes and the juice cap.
            if (!world.is_tutorial)
            {
                //Death
                if (juice <= 0)
                {
                    // Death is checked before Upgrade and Downgrade, so an empty tank ends the run
                    // even if a form change could also fire.
                    Death();
                }

                //Upgrade
                if (JuiceBar.IsFull)
                {
                    // The JuiceBar thresholds presumably read this player's juice, but only
                    // JuiceBar can say how. Upgrade and Downgrade may both run in the same tick.
                    Upgrade();
                }

                //Downgrade
                if (JuiceBar.IsEmpty)
                {
                    Downgrade();
                }
                
                //roof of juice
                if(juice > JuiceBar.BuffRange.Y)
                {
                    // Juice is capped at the top of the buff range.
                    juice = JuiceBar.BuffRange.Y;
                }
            }

           // Graphics

            PreviousSprite = CurrentSprite;
            // The sprite is chosen after the state machine. PreviousSprite is saved first, so the
            // reset test below and next tick's bell and air-kick checks can compare against it.
            switch (CurrentForm)
            {
                case PlayerForm.slug:
                    if (CurrentState == PlayerState.run)
                    {
                        CurrentSprite = slug_walk;
                    }
                    else if (CurrentState == PlayerState.idle)
                    {
                        CurrentSprite = slug_idle;
                    }
                    else if (CurrentState == PlayerState.charge_jump)
                    {
                        // jumpcharge·1000/60 turns ticks into milliseconds at 60 per second. While
                        // that is shorter than the whole charge animation the charge plays, then
                        // the hold loop takes over. For example, 12 ticks is 200 ms.
                        if ((jumpcharge * 1000f) / 60f < slug_charge.totalFrames * slug_charge.timeBetweenFrames)
                        {
                            CurrentSprite = slug_charge;
                        }
                        else
                        {
                            CurrentSprite = slug_hold;
                        }
                    }
                    else if (CurrentState == PlayerState.jump) {
                        // Rise, top and fall are split at ±3 vertical speed.
                        if (Velocity.Y < -3)
                        {
                            CurrentSprite = slug_rise;
                        }
                        else if (Velocity.Y > 3)
                        {
                            CurrentSprite = slug_fall;
                        }
                        else
                        {
                            CurrentSprite = slug_top;
                        }
                    }
                    else if (CurrentState == PlayerState.land) {
                        CurrentSprite = slug_land;
                    }
                    else if (CurrentState == PlayerState.attack) {
                        // A slug attack with no horizontal speed is shown as the downward punch.
                        if (Velocity.X != 0)
                        { CurrentSprite = slug_attack; }
                        else { CurrentSprite = slug_punch_down; }
                    }
                    else if (CurrentState == PlayerState.human_to_slime) {
                        CurrentSprite = human_to_slime;
                    }
                    break;


                case PlayerForm.human:
                    if (CurrentState == PlayerState.slime_to_human)
                    {
                        CurrentSprite = slime_to_human;
                    }
                    else if (CurrentState == PlayerState.buff_to_human)
                    {
                        CurrentSprite = buff_to_human;
                    }
                    else if (CurrentState == PlayerState.idle) //IDLE
                    {
                        // While a charge is building (1–179) the charge-punch animation shows in
                        // place of the idle poses.
                        if (Input.double_tap_waiting_frames > 0 && Input.double_tap_waiting_frames < 180)
                        {
                            CurrentSprite = human_charge_punch;
                        }
                        else if (
                                human_idle_count % 3 == 2)
                        {
                            // Bell idle: human_to_bell plays first and human_bell follows once it
                            // finishes. The bell stays as long as the counter allows, and other
                            // counts use human_idle2.
                            if (CurrentSprite == human_to_bell)
                            {
                                if (CurrentSprite.isOver)
                                {
                                    CurrentSprite = human_bell;
                                }
                            }
                            else if(CurrentSprite != human_bell)
                            {
                                CurrentSprite = human_to_bell;
                            }
                        }
                        else
                        {
                            CurrentSprite = human_idle2;
                        }

                    }
                    else if (CurrentState == PlayerState.run)
                    {
                        CurrentSprite = human_walk;
                    }
                    else if (CurrentState == PlayerState.charge_jump) // charge jump
                    {

                        if ((jumpcharge * 1000f) / 60f < human_charge.totalFrames * human_charge.timeBetweenFrames)
                        {
                            CurrentSprite = human_charge;
                        }
                        else
                        {
                            CurrentSprite = human_hold;
                        }
                    }
                    else if (CurrentState == PlayerState.jump) { // jump

                        if (Velocity.Y < -3)
                        {
                            CurrentSprite = human_rise;
                        }
                        else if (Velocity.Y > 3)
                        {
                            CurrentSprite = human_fall;
                        }
                        else {
                            CurrentSprite = human_top;
                        }
                    }
                    else if (CurrentState == PlayerState.air_attack)
                    {
                        CurrentSprite = human_air_attack;
                    }
                    else if (CurrentState == PlayerState.attack)
                    { 
                        CurrentSprite = human_punch;
                    }  
                    else if (CurrentState == PlayerState.pet)
                    {
                        CurrentSprite = human_pet;
                    }
                    break;

                case PlayerForm.buff:
                    if (CurrentState == PlayerState.human_to_buff)
                    {
                        CurrentSprite = human_to_buff;
                    }
                    else if (CurrentState == PlayerState.run)
                    {
                        CurrentSprite = buff_walk;
                    }
                    else if (CurrentState == PlayerState.idle)
                    {
                        CurrentSprite = buff_idle;
                    }
                    else if (CurrentState == PlayerState.charge_jump)
                    {
                        // Same millisecond test as the other forms, using the buff charge
                        // animation.
                        if ((jumpcharge * 1000f) / 60f < buff_charge.totalFrames * buff_charge.timeBetweenFrames)
                        {
                            CurrentSprite = buff_charge;
                        }
                        else
                        {
                            CurrentSprite = buff_hold;
                        }
                    }
                    else if (CurrentState == PlayerState.jump)
                    {
                        if (Velocity.Y < -3)
                        {
                            CurrentSprite = buff_raise;
                        }
                        else if (Velocity.Y > 3)
                        {
                            CurrentSprite = buff_fall;
                        }
                        else
                        {
                            CurrentSprite = buff_top;
                        }
                    }

                    else if (CurrentState == PlayerState.land)
                    {
                        CurrentSprite = buff_hard_land;
                    }

                    else if (CurrentState == PlayerState.roll)
                    {
                        // If the predicted path in the next 18 ticks touches an enemy, tube or
                        // juice box, the roll shows the kick wind-up facing that target.
                        if (ReadFutureEnnemyCollision(18))
                        {
                            PlayerDirection = ReadFutureEnnemyDirection(18);
                            CurrentSprite = buff_before_kick;
                        }
                        else
                        {
                            CurrentSprite = buff_roll;
                        }
                    }

                    else if (CurrentState == PlayerState.air_attack)
                    {
                        if (ReadFutureEnnemyCollision(18))
                        {
                            PlayerDirection = ReadFutureEnnemyDirection(18);
                            CurrentSprite = buff_before_kick;
                        }
                        else
                        {
                            CurrentSprite = buff_kick;
                        }
                    }
                    else if (CurrentState == PlayerState.crouch)
                    {
                        CurrentSprite = buff_crouch;
                    }
                    else if (CurrentState == PlayerState.recover)
                    {
                        CurrentSprite = buff_recover;
                    }
                    else if (CurrentState == PlayerState.attack)
                    {
                        // Punch sprites by punch_frames: wind-up for 0–4, smear for 5–6, then the
                        // punch while moving (speed² > 6) or before tick 16, then recover.
                        if(punch_frames < 5)
                        {
                            CurrentSprite = buff_punch_before;
                        }
                        else if(punch_frames == 5 || punch_frames == 6)
                        {
                            CurrentSprite = buff_punch_smear;
                        }
                        else if (Velocity.LengthSquared() > 6 || punch_frames < 16)
                        {
                            CurrentSprite = buff_punch;
                        }
                        else
                        {
                            CurrentSprite = buff_punch_recover;
                        }
                    }
                    break;
            }

            //Reset sprite animation if the current sprite is different from the previous one
            if(CurrentSprite != PreviousSprite)
            {
                // Restarting only when the sprite changes lets a sprite kept from the last tick
                // continue its animation.
                CurrentSprite.ResetAnimation();
            }

            //Updating sprite
            CurrentSprite.direction = PlayerDirection;
            // Direction is set before the frame update so the sprite is mirrored for this tick.
            CurrentSprite.UpdateFrame(gameTime);
            // Keeps DrawMask in step with the sprite that was just chosen.
            CurrentMaskPositionList = CurrentSprite.MaskRelativePosition;

            // The mask sprite animates on its own and faces the same way as the body.
            MaskSprite.direction = PlayerDirection;
            MaskSprite.UpdateFrame(gameTime);

            //Player EXTERNAL STIMULIS
            foreach (Room r in world.Rooms)
            {
                // Every object in every room is checked against the player's boxes.
                foreach(PhysicalObject obj in r.Stuff)
                {
                    if(obj is Ennemy)
                    {
                        Ennemy enn = (Ennemy)obj;
                        // An enemy damages or bumps the player only when its hitbox reaches the
                        // player's hurtbox and the player's hitbox is not touching the enemy's
                        // hurtbox, so a landing attack wins the exchange.
                        if (!enn.Hurtbox.Intersects(this.Hitbox) && enn.Hitbox.Intersects(this.Hurtbox))
                        {
                            Console.WriteLine("player auto bump");
                            // The bump points away horizontally, and upward only when the player's
                            // center is above the other's. With the player at (100, 50) and the
                            // enemy at (80, 80), (20, −30) normalizes and scales to about (8.3,
                            // −12.5).
                            Vector2 Bump = new Vector2(this.Hurtbox.Center.X - obj.Hurtbox.Center.X, Math.Min(this.Hurtbox.Center.Y, obj.Hurtbox.Center.Y) - obj.Hurtbox.Center.Y);
                            // Centers that coincide would give a zero vector that cannot be
                            // normalized, so the bump points straight up instead.
                            if(Bump == new Vector2(0, 0))
                            {
                                Bump = new Vector2(0f, -1f);
                            }
                            Bump.Normalize();
                            Bump *= 15f;
                            enn.player_touched = true;

                            // The bump velocity is taken only if moving by it would not run into
                            // level geometry.
                            if (!world.CheckCollision(Hurtbox, Bump))
                            {
                                Velocity = Bump;
                            }

                            // Knocked enemies and invulnerable players deal and take no damage. A
                            // hit uses the enemy damage path of LoseJuice and starts
                            // invulnerability.
                            if (enn.enemyState != Ennemy.EnemyState.knocked && !invulnerability)
                            {
                                if(enn.damage > 0)
                                {
                                    LoseJuice(enn.damage, Velocity, true);
                                    Invulnerability();
                                }
                            }
                        }
                    }
                    else if (obj is Car)
                    {
                        // Cars hit on hurtbox overlap alone, without the hitbox exception, and
                        // cost a fixed 35 juice through the non-enemy path.
                        if (((Car)obj).Hurtbox.Intersects(Hurtbox))
                        {
                            Console.WriteLine("player car bump");
                            Vector2 Bump = new Vector2(this.Hurtbox.Center.X - obj.Hurtbox.Center.X, Math.Min(this.Hurtbox.Center.Y, obj.Hurtbox.Center.Y) - obj.Hurtbox.Center.Y);
                            if (Bump == new Vector2(0, 0))
                            {
                                Bump = new Vector2(0f, -1f);
                            }
                            Bump.Normalize();
                            Bump *= 15f;

                            if (!world.CheckCollision(Hurtbox, Bump))
                            {
                                Velocity = Bump;
                            }

                            if (!invulnerability)
                            {
                                LoseJuice(35, Velocity, false);
                                Invulnerability();
                            }
                        }
                    }
                    else if (Hurtbox.Intersects(obj.Hurtbox))
                    {
                        // Pushing objects shove the player by their push_force. A zero horizontal
                        // difference is forced to −1 so the direction is defined.
                        if (obj.push_player)
                        {
                            Vector2 Bump = new Vector2(this.Hurtbox.Center.X - obj.Hurtbox.Center.X, Math.Min(this.Hurtbox.Center.Y, obj.Hurtbox.Center.Y) - obj.Hurtbox.Center.Y);
                            // The push is scaled after normalizing, so its length is push_force
                            // whatever the overlap.
                            if (Bump.X == 0)
                            {
                                Bump.X = -1;
                            }
                            Bump.Normalize();
                            Bump *= obj.push_force;
                            if (!world.CheckCollision(Hurtbox, Bump))
                            {
                                Velocity = Bump;
                            }
                        }
                        // A juice particle that is not a loss particle is collected: it is queued
                        // for removal and adds 1 juice unless already at the cap.
                        if (obj is JuiceParticle && !((JuiceParticle)obj).Loss)
                        {
                            r.RemovedStuff.Add(obj);
                            SoundEffectPlayer.Play(getbit, 1f, random.Next(0, 11) * 0.1f);
                            VibrationManager.Vibrate(15);
                            if (juice < JuiceBar.BuffRange.Y)
                            {
                                juice += 1;
                            }
                        }

                        // A bullet marks its owner as having touched the player and is queued for
                        // removal. It costs 1 juice through the non-enemy path, even during states
                        // immune to its push.
                        if (obj is Bullet)
                        {
                            ((Bullet)obj).Owner.player_touched = true;
                            obj.ObjectRoom.RemovedStuff.Add(obj);

                            // Attacking, charging and rolling ignore the knockback. On the ground
                            // the push is a quarter of the bullet speed; in the air it adds −5
                            // lift, only while the player is slower than half the bullet's speed.
                            if (CurrentState != PlayerState.attack && CurrentState != PlayerState.charge_jump && CurrentState != PlayerState.roll)
                            {
                                if (IsOnGround(world))
                                {
                                    ApplyForce(new Vector2(obj.Velocity.X / 4, 0));
                                }
                                else if (Velocity.X * Velocity.X < (obj.Velocity.X * obj.Velocity.X) / 4)
                                {
                                    ApplyForce(new Vector2(obj.Velocity.X / 4, -5));
                                }
                            }

                            LoseJuice(1f, obj.Velocity);
                        }
                    }
                }
            }
            // Physics runs after all state and contact changes to velocity. It calls this class's
            // CheckCollisions override.
            base.Update(gameTime, world, this);
            // The hitbox is rebuilt from the moved feet with the size and offset set earlier this
            // tick.
            Hitbox = UpdateHitbox(FeetPosition);
        }





        //draw body
        public void DrawBody(SpriteBatch spriteBatch)
        {
            // A dead player draws no body.
            if (!death)
            {
                Jam.Parameters["jam_texture"].SetValue(jam_texture);
                // Finds the current frame in the sprite sheet grid, with columns = texture width /
                // frame width, using integer division. With 4 columns, frameIndex 5 is column 1,
                // row 1, so U = frameWidth and V = frameHeight.
                float atlasU = (CurrentSprite.frameIndex % (CurrentSprite.Texture.Width / CurrentSprite.frameWidth)) * CurrentSprite.frameWidth;
                float atlasV = (CurrentSprite.frameIndex / (CurrentSprite.Texture.Width / CurrentSprite.frameWidth)) * CurrentSprite.frameHeight;
                Jam.Parameters["spritesheet_offset_x"].SetValue(atlasU);
                Jam.Parameters["spritesheet_offset_y"].SetValue(atlasV);
                Jam.Parameters["spritesheet_width"].SetValue((float)CurrentSprite.Texture.Width);
                Jam.Parameters["spritesheet_height"].SetValue((float)CurrentSprite.Texture.Height);
                Jam.Parameters["frame_number_x"].SetValue((float)CurrentSprite.Texture.Width / (float)CurrentSprite.frameWidth);
                Jam.Parameters["frame_number_y"].SetValue((float)CurrentSprite.Texture.Height / (float)CurrentSprite.frameHeight);
                Jam.Parameters["scroll"].SetValue(form_frames / 180f % 1); // le scroll se fait au bout de 180 frames
                Jam.CurrentTechnique.Passes[0].Apply();

                // Invulnerability blinks the body, visible 7 ticks out of every 15 of lifetime,
                // but a transition draws it steadily.
                if (invulnerability)
                {
                    if (transition)
                    {
                        CurrentSprite.DrawFromFeet(spriteBatch, FeetPosition);
                    }
                    else if (lifetime % 15 < 7)
                    {
                        CurrentSprite.DrawFromFeet(spriteBatch, FeetPosition);
                    }
                }
                else
                {
                    CurrentSprite.DrawFromFeet(spriteBatch, FeetPosition);
                }
            }
        }

        //mask sprite
        public void DrawMask(SpriteBatch spriteBatch)
        {
            // The mask offset's X sign follows the facing direction, so the anchor mirrors with
            // the body.
            if(PlayerDirection == 1)
            {
                MaskSpriteOffset.X = 1 * Math.Abs(MaskSpriteOffset.X);
            }
            else
            {
                MaskSpriteOffset.X = -1 * Math.Abs(MaskSpriteOffset.X);
            }

            // In the unhabited state the fall position from Update is kept, and only the draw
            // below runs.
            if(CurrentState != PlayerState.unhabited)
            {
                if (CurrentSprite.isAnimated)
                {
                    if (CurrentSprite.loopAnimation)
                    {
                        // Looped animations read the anchor one frame ahead, wrapping with
                        // totalFrames; non-looping ones use the current frame and still images use
                        // entry 0. The index must stay inside the sprite's mask list.
                        CurrentMaskPosition = CurrentMaskPositionList[(CurrentSprite.frameIndex + 1) % CurrentSprite.totalFrames];
                    }
                    else
                    {
                        CurrentMaskPosition = CurrentMaskPositionList[CurrentSprite.frameIndex];
                    }
                }
                else
                {
                    CurrentMaskPosition = CurrentMaskPositionList[0];
                }

                // MPosition is the top-left of the body frame drawn from the feet, less the mask
                // offset.
                Vector2 MPosition = FeetPosition - new Vector2(CurrentSprite.frameWidth / 2, CurrentSprite.frameHeight) - MaskSpriteOffset;
                
                if (PlayerDirection == 1) {
                    // The target adds twice the velocity as a lead. The new position is the
                    // average of target and old position, so the mask covers half the remaining
                    // gap per call: from 100 toward 140 it goes 120, 130, 135.
                    MaskPosition = (MPosition + 2 * Velocity + CurrentMaskPosition + MaskPosition) / 2;
                }
                else
                {
                    // Facing left, the anchor X is mirrored inside the frame as frameWidth −
                    // anchorX − maskWidth.
                    MaskPosition = (MPosition + 2 * Velocity + new Vector2(CurrentSprite.frameWidth - CurrentMaskPosition.X - MaskSprite.frameWidth, CurrentMaskPosition.Y) + MaskPosition) / 2;
                }
            }

            // The dead form hides the mask; Death leaves a DroppedMask in its place.
            if (CurrentForm != PlayerForm.dead)
            {
                MaskSprite.TopLeftDraw(spriteBatch, MaskPosition);
            }
        }

        //actions
        void SlimePunch()
        {
            // Slug punch. It costs 0.3 + 1.5·fullness juice, so it is dearer with a fuller bar.
            HitboxSize = HurtboxSize;
            SoundEffectPlayer.Play(woosh, 1f, 0f);
            CurrentState = PlayerState.attack;
            PlayerDirection = Input.direction;
            Velocity.Y = 0;
            Velocity.X = 0;
            LoseJuice(0.3f + JuiceBar.fullness * 1.5f, new Vector2(-Input.movement_direction * 10, 0));
            // Velocity is zeroed first, so the punch always leaves with this exact impulse: 14
            // toward the input and 13 upward.
            ApplyForce(new Vector2(14 * Input.movement_direction, -13f));
        }

        /// <summary>
        /// Starts the human air kick: 0.8 juice, a cleared charge, a reset velocity and a small hop
        /// of 3 toward the input and 10 upward. The air_attack state then dives on frame event 2.
        /// </summary>
        void AirKick()
        {
            LoseJuice(0.8f, new Vector2(-PlayerDirection, -5f));
            Input.double_tap_waiting_frames = 0;
            CurrentState = PlayerState.air_attack;
            Velocity = new Vector2(0, 0);
            PlayerDirection = Input.direction;
            ApplyForce(new Vector2(Input.direction * 3, -10));
        }

        /// <summary>
        /// Called both to start invulnerability (on hit or form change) and on each later Update to
        /// count it. The first call sets the count to 0 and then to 1. It ends after more than 80
        /// counted ticks, and never while transition is set.
        /// </summary>
        void Invulnerability()
        {
            if (!invulnerability)
            {
                invulnerability = true;
                invulnerability_frames = 0;
            }
            invulnerability_frames++;
            if (invulnerability_frames > 80 && !transition)
            {
                invulnerability = false;
            }
        }

        /// <summary>
        /// Predicts the next `frames` positions as FeetPosition + Velocity·i + (0, Gravity·i), a
        /// straight drift with a fixed downward step per tick. It reports whether the hitbox built
        /// at any of them touches an enemy, tube or juice box. The hitbox uses the current
        /// HitboxSize and offset; a zero size gives an empty box.
        /// </summary>
        bool ReadFutureEnnemyCollision(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Vector2 PredictedPosition = FeetPosition + Velocity * i + new Vector2(0, Gravity * i);
                Rectangle PredictedHitbox = UpdateHitbox(PredictedPosition);

                foreach (Room r in world.Rooms)
                {
                    foreach (PhysicalObject p in r.Stuff)
                    {
                        if(p is Ennemy || p is Tube || p is JuiceBox)
                        {
                            if(PredictedHitbox.Intersects(p.Hurtbox))
                            {
                                return true;
                            }
                        }
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Same prediction as ReadFutureEnnemyCollision. It returns the sign of the horizontal gap
        /// from the predicted hitbox to the first target hit, or 0 if none is hit or the centers
        /// line up.
        /// </summary>
        int ReadFutureEnnemyDirection(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Vector2 PredictedPosition = FeetPosition + Velocity * i + new Vector2(0, Gravity * i);
                Rectangle PredictedHitbox = UpdateHitbox(PredictedPosition);

                foreach (Room r in world.Rooms)
                {
                    foreach (PhysicalObject p in r.Stuff)
                    {
                        if (p is Ennemy || p is Tube || p is JuiceBox)
                        {
                            if (PredictedHitbox.Intersects(p.Hurtbox))
                            {
                                return Math.Sign(p.Hurtbox.Center.X - PredictedHitbox.Center.X);
                            }
                        }
                    }
                }

            }

            return 0;
        }

        /// <summary>
        /// Same prediction, limited to enemies and tubes. It returns the offset from the target's
        /// center to the player's current hurtbox center, or zero if none is hit.
        /// </summary>
        Vector2 ReadFutureEnnemyRelativePosition(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Vector2 PredictedPosition = FeetPosition + Velocity * i + new Vector2(0, Gravity * i);
                Rectangle PredictedHitbox = UpdateHitbox(PredictedPosition);

                foreach (Room r in world.Rooms)
                {
                    foreach (PhysicalObject p in r.Stuff)
                    {
                        if (p is Ennemy || p is Tube)
                        {
                            if (PredictedHitbox.Intersects(p.Hurtbox))
                            {
                                return Hurtbox.Center.ToVector2() - p.Hurtbox.Center.ToVector2();
                            }
                        }
                    }
                }
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// Builds the hitbox for a given feet position.
        /// </summary>
        Rectangle UpdateHitbox(Vector2 FPosition)
        {
            Rectangle hb = new Rectangle();
            // A zero size gives an empty rectangle at the origin, which the contact code treats as
            // no hitbox.
            if (HitboxSize != new Vector2(0, 0))
            {
                // A zero offset centers the box on the feet and builds it upward, like the
                // hurtbox.
                if (HitboxOffset == Vector2.Zero)
                {
                    hb.X = (int)Math.Floor(FPosition.X - HitboxSize.X / 2);
                    hb.Y = (int)Math.Floor(FPosition.Y - HitboxSize.Y);
                    hb.Width = (int)Math.Ceiling(HitboxSize.X);
                    hb.Height = (int)Math.Ceiling(HitboxSize.Y);
                }
                else
                {
                    hb.X = (int)Math.Floor(FPosition.X + HitboxOffset.X);
                    hb.Y = (int)Math.Floor(FPosition.Y + HitboxOffset.Y);
                    hb.Width = (int)Math.Ceiling(HitboxSize.X);
                    hb.Height = (int)Math.Ceiling(HitboxSize.Y);
                    // With an offset the box starts at feet + offset. Facing left it is shifted by
                    // −(w + 2·offsetX), which mirrors it about the feet: a span of [fx+ox,
                    // fx+ox+w] becomes [fx−ox−w, fx−ox].
                    if (PlayerDirection == -1)
                    {
                        hb.Offset(new Vector2(-1 * (HitboxSize.X + 2 * HitboxOffset.X), 0));
                    }
                }

            }
            else
            {
                hb = new Rectangle(0, 0, 0, 0);
            }
            return hb;
        }

        /// <summary>
        /// Takes juice and sprays particles from a point on the hurtbox (x_offset and y_offset are
        /// fractions of its width and height). Particles move along Direction·1.3 plus random
        /// spread.
        /// </summary>
        void LoseJuice(float Quantity, Vector2 Direction, bool ByEnnemy = false, float x_offset = 0.5f, float y_offset = 0.5f)
        {

            if (ByEnnemy)
            {
                // Enemy damage grows with room depth: Quantity·(0.5 + 0.05·index), capped at 50.
                // 20 damage in room 10 costs 20.
                float realloss = Quantity * (0.5f + ObjectRoom.index * 0.05f);
                if (realloss > 50)
                {
                    realloss = 50;
                }
                // Slug mercy: a big hit (over 30) that would empty the tank, but would not if it
                // were 15 smaller, leaves 4 juice instead. With 40 juice and a 45 loss it takes
                // 36.
                if (CurrentForm == PlayerForm.slug && realloss > 30 && juice - realloss < 0 && juice - (realloss - 15) > 0)
                { 
                    realloss = juice - 4;
                }
                // A NaN loss is not applied, so juice cannot become NaN here.
                if (!float.IsNaN(realloss))
                {
                    juice -= realloss;
                }
            }
            else if (!float.IsNaN(Quantity))
            {
                juice -= Quantity;
            }

            // The particle count is the raw Quantity clamped to 4–25 and rounded up by the loop:
            // 0.3 gives 4 particles and 4.5 gives 5. Enemy scaling does not change it.
            if (Quantity < 4)
            {
                Quantity = 4;
            }

            if (Quantity > 25)
            {
                Quantity = 25;
            }
            
            for (int i = 0; i < Quantity; i++)
            {
                r.Next(-10, 11);
                ObjectRoom.Particles.Add(new JuiceParticle(Hurtbox.Location.ToVector2() + new Vector2(Hurtbox.Width * x_offset, Hurtbox.Height * y_offset), Direction * 1.3f + new Vector2(r.Next(-5, 6), r.Next(-10, 0)), ObjectRoom, 1, true));
                
            }
        }

        /// <summary>
        /// Called from outside to throw the player. A near-zero horizontal part (|x| &lt; 0.71) is
        /// set to +0.5.
        /// </summary>
        public void Bump(Vector2 Bump)
        {
            if (Bump.X * Bump.X < 0.5f)
            {
                Bump.X = 0.5f;
            }

            // A rolling buff hit becomes a kick: it lifts with −8, keeps the bump's horizontal
            // speed, costs 0.5 juice and turns to face against that horizontal direction.
            if (CurrentState == PlayerState.roll)
            {
                CurrentState = PlayerState.air_attack;
                Velocity.Y = -8;
                Velocity.X = Bump.X;
                LoseJuice(0.5f, new Vector2(-PlayerDirection, -3f));
                if (Bump.X > 0)
                {
                    PlayerDirection = -1;
                }
                else
                {
                    PlayerDirection = 1;
                }
            }
            else
            {
                // An air kick is thrown at least 16 upward and its charge count is cleared; a
                // crouch is thrown 16 upward with half the horizontal part. Other states take the
                // bump as it is.
                if(CurrentState == PlayerState.air_attack)
                {
                    Bump.Y = Math.Min(Bump.Y, -16);
                    Input.double_tap_waiting_frames = 0;
                }
                else if(CurrentState == PlayerState.crouch)
                {
                    CurrentState = PlayerState.crouch;
                    Bump.Y = -16;
                    Bump.X = Bump.X / 2;
                }
                Velocity = Bump;
            }
        }

        /// <summary>
        /// Moves up one form when the bar fills. Each step needs the bigger hurtbox to fit at the
        /// feet, so a blocked change is tried again on later ticks while the bar stays full.
        /// </summary>
        void Upgrade()
        {
            Console.WriteLine("UPGRADE CALLED");
            if (CurrentForm == PlayerForm.slug)
            {
                Input.double_tap_waiting_frames = 0;
                // Slug to human: advances the tutorial unlock from 1 to 2, sets transition, starts
                // invulnerability, adds 5 juice and sends 30 particles out radially at speed 20.
                if (!world.CheckCollision(FeetPosition, human_hurtboxSize))
                {
                    if (Save.Instance.unlocked_tutorial == 1)
                    {
                        Save.Instance.unlocked_tutorial = 2;
                        Menu.Notifications.Add(new CustomNotification(Translator.Translate("new_tuto")));
                    }
                    transition = true;

                    Invulnerability();
                    juice += 5;

                    CurrentForm = PlayerForm.human;
                    CurrentState = PlayerState.slime_to_human;

                    HurtboxSize = human_hurtboxSize;

                    //particles
                    for (int i = 0; i < 30; i++)
                    {
                        // Random integer directions are normalized, so each particle gets the same
                        // speed in a random direction. A (0, 0) draw would have no direction.
                        Vector2 vel = new Vector2(r.Next(-100, 101), r.Next(-100, 101));
                        vel.Normalize();
                        vel *= 20;
                        ObjectRoom.Particles.Add(new JuiceParticle(Hurtbox.Center.ToVector2(), vel, ObjectRoom, 1, true));
                    }
                }
            }
            else if (CurrentForm == PlayerForm.human)
            {
                if (!world.CheckCollision(FeetPosition, buff_hurtboxSize))
                {
                    if (Save.Instance.unlocked_tutorial == 2)
                    {
                        Save.Instance.unlocked_tutorial = 3;
                        Menu.Notifications.Add(new CustomNotification(Translator.Translate("new_tuto")));
                    }
                    transition = true;

                    Invulnerability();
                    juice += 5;

                    CurrentForm = PlayerForm.buff;
                    
                    // Human to buff keeps a forward-moving punch as an attack; otherwise it plays
                    // the growth animation.
                    if(CurrentState == PlayerState.attack && Velocity.X * PlayerDirection > 0)
                    {
                        CurrentState = PlayerState.attack;
                    }
                    else
                    {
                        CurrentState = PlayerState.human_to_buff;
                    }

                    HurtboxSize = buff_hurtboxSize;

                    //particles
                    for (int i = 0; i < 30; i++)
                    {
                        Vector2 vel = new Vector2(r.Next(-100, 101), r.Next(-100, 101));
                        vel.Normalize();
                        vel *= 30;
                        ObjectRoom.Particles.Add(new JuiceParticle(Hurtbox.Center.ToVector2(), vel, ObjectRoom, 1, true));
                    }
                }
            }
            else if (CurrentForm == PlayerForm.buff)
            {
                // Already buff with a full bar: the code compares sprite references and, if the
                // equipped mask matches mask 0's, unlocks and equips mask 3.
                if(MaskSprite == new Mask(0).sprite)
                {
                    Mask.UnlockMask(3);
                    ChangeMask(3);
                }
            }
        }

        /// <summary>
        /// Moves down one form when the bar empties. Human to slug needs the slime hurtbox to fit
        /// and costs 2 juice. Buff to human has no fit check, costs 5 and clears the charge count.
        /// </summary>
        void Downgrade()
        {
            Console.WriteLine("DOWNGRADE CALLED");
            if (CurrentForm == PlayerForm.human)
            {
                if (!world.CheckCollision(FeetPosition, slime_hurtboxSize))
                {
                    transition = true;

                    Invulnerability();
                    juice -= 2;

                    CurrentForm = PlayerForm.slug;

                    // As in Upgrade, a forward-moving attack carries through the form change
                    // instead of the transition animation.
                    if (CurrentState == PlayerState.attack && Velocity.X * PlayerDirection > 0)
                    {
                        CurrentState = PlayerState.attack;
                    }
                    else
                    {
                        CurrentState = PlayerState.human_to_slime;
                    }

                    HurtboxSize = slime_hurtboxSize;
                }
            }
            else if (CurrentForm == PlayerForm.buff)
            {
                transition = true;

                Invulnerability();
                juice -= 5;

                CurrentForm = PlayerForm.human;
                CurrentState = PlayerState.buff_to_human;

                HurtboxSize = human_hurtboxSize;
                Input.double_tap_waiting_frames = 0;
            }
        }


        //mask falls from ceiling
        public void MaskFall()
        {
            // Drops the mask 500 units above the feet, right at the edge of the fall window the
            // unhabited branch of Update checks.
            MaskPosition = FeetPosition - new Vector2(0, 500);
        }

        /// <summary>
        /// Runs when the player may have changed room. It uses the world stored by Update, so it
        /// needs one Update first.
        /// </summary>
        public override void CheckForRoomChange()
        {
            // current_best_score only grows, so walking back does not lower it.
            if (ObjectRoom.index > current_best_score)
            {
                current_best_score = ObjectRoom.index;
            }

            //Mask unlockage on seq
            if (ObjectRoom.index == 1 && current_best_score >= world.CumulatedBiomesLength[world.CumulatedBiomesLength.Count - 1] && !arrow_mask_obtained)
            {
                // Coming back to room 1 after reaching at least the last cumulated biome length
                // unlocks mask 15, once per player.
                Mask.UnlockMask(15);
                ChangeMask(15);
                arrow_mask_obtained = true;
            }
            // Reaching room BiomesLength[0] + 2 with no kills unlocks mask 6, once.
            if (ObjectRoom.index == world.BiomesLength[0] + 2 && world.KillCount == 0 && !peace_mask_obtained)
            {
                Mask.UnlockMask(6);
                ChangeMask(6);
                peace_mask_obtained = true;
            }
            // Reaching room CumulatedBiomesLength[1] + 2 with no innocent hits unlocks mask 23,
            // once.
            if (ObjectRoom.index == world.CumulatedBiomesLength[1] + 2 && world.InnocentHitCount == 0 && !neutral_mask_obtained)
            {
                Mask.UnlockMask(23);
                ChangeMask(23);
                neutral_mask_obtained = true;
            }
        }

        //fonction de PhysiquigObject mais a quelques modifications pour qu'il soit adapté
        public override void CheckCollisions(World world)
        {
            // The velocity for the tests is rounded away from zero, so 0.2 is tested as 1 and −0.2
            // as −1, and sub-pixel moves still meet walls.
            Vector2 checkvelocity = Velocity;

            if (checkvelocity.Y > 0)
            {
                checkvelocity.Y = (float)Math.Ceiling(checkvelocity.Y);
            }
            if (checkvelocity.X > 0)
            {
                checkvelocity.X = (float)Math.Ceiling(checkvelocity.X);
            }
            if (checkvelocity.Y < 0)
            {
                checkvelocity.Y = (float)Math.Floor(checkvelocity.Y);
            }
            if (checkvelocity.X < 0)
            {
                checkvelocity.X = (float)Math.Floor(checkvelocity.X);
            }

            // Solid objects the predicted hitbox will touch are flagged player_hit; the flag does
            // not change the player's motion here.
            Rectangle predictedHitbox = UpdateHitbox(FeetPosition + checkvelocity);
            foreach (Room r in world.Rooms)
            {
                foreach (PhysicalObject obj in r.Stuff)
                {
                    if (obj.is_solid && obj != this && predictedHitbox.Intersects(obj.Hurtbox))
                    {
                        obj.player_hit = true;
                    }
                }
            }

            // Vertical first: the first solid object, or else the level, that blocks the vertical
            // move reflects Vy by GroundBounceFactor. With 0 the body stops; with 0.8 a Vy of 10
            // becomes −8.
            groundcollision = false;
            foreach (Room r in world.Rooms)
            {
                foreach (PhysicalObject obj in r.Stuff)
                {
                    if (!groundcollision && obj.is_solid && obj != this && obj.CheckCollision(Hurtbox, new Vector2(0, checkvelocity.Y)))
                    {
                        Velocity.Y = -(GroundBounceFactor) * Velocity.Y;
                        groundcollision = true;
                    }
                }
            }

            if (!groundcollision && world.CheckCollision(Hurtbox, new Vector2(0, checkvelocity.Y)))
            {
                Velocity.Y = -GroundBounceFactor * Velocity.Y;
                groundcollision = true;
            }
            // The vertical move is applied and the hurtbox refreshed before the horizontal test,
            // so walls are checked at the new height.
            FeetPosition.Y += Velocity.Y;
            Hurtbox.Y = (int)Math.Floor(FeetPosition.Y - HurtboxSize.Y);
            Hurtbox.Height = (int)Math.Floor(HurtboxSize.Y);
            

            // Horizontal pass in the same way, using WallBounceFactor.
            wallcollision = false;
            foreach (Room r in world.Rooms)
            {
                foreach (PhysicalObject obj in r.Stuff)
                {
                    if (!wallcollision && obj.is_solid && obj != this && obj.CheckCollision(Hurtbox, new Vector2(checkvelocity.X, 0)))
                    {
                        Velocity.X = -(WallBounceFactor) * Velocity.X;
                        wallcollision = true;
                    }
                }
            }

            if (!wallcollision && world.CheckCollision(Hurtbox, new Vector2(checkvelocity.X, 0)))
            {
                Velocity.X = -(Velocity.X * WallBounceFactor);
                wallcollision = true;
            }
            // The final X is applied and the hurtbox width re-centered on the feet.
            FeetPosition.X += Velocity.X;
            Hurtbox.X = (int)Math.Floor(FeetPosition.X - HurtboxSize.X / 2);
            Hurtbox.Width = (int)Math.Floor(HurtboxSize.X);
        }

        /// <summary>
        /// The first call opens the game-over menu and sprays death effects. Later calls only keep
        /// the dead flag and form.
        /// </summary>
        void Death()
        {
            if (!death)
            {
                // The run type is pacifist with no kills, neutral with no innocent hits, else
                // regular. The first two pass the current room index and regular passes the best
                // one.
                if (world.KillCount == 0)
                {
                    Menu.GameOverMenu(ObjectRoom.index, World.RunType.pacifist);
                }
                else if(world.InnocentHitCount == 0)
                {
                    Menu.GameOverMenu(ObjectRoom.index, World.RunType.neutral);
                }
                else
                {
                    Menu.GameOverMenu(current_best_score, World.RunType.regular);
                }

                

                SoundEffectPlayer.Play(game_over, 1f, 0f);

                for (int i = 0; i < 60; i++)
                {
                    Vector2 vel = new Vector2(r.Next(-100, 101), r.Next(-100, 101));
                    vel.Normalize();
                    vel *= 30;
                    // Death particles go to NewStuff rather than Particles, and the last argument
                    // is false, unlike the loss particles.
                    ObjectRoom.NewStuff.Add(new JuiceParticle(Hurtbox.Center.ToVector2(), vel, ObjectRoom, 1, false));
                }
                // The mask drops as a separate object with a random throw of about −12 to 11
                // sideways and −24 to −7 upward.
                ObjectRoom.NewStuff.Add(new DroppedMask(FeetPosition, new Vector2(r.Next(-10, 10), r.Next(-20, -5)) * 1.2f, MaskSprite, ObjectRoom));
                HurtboxSize = new Vector2(0, 0);
            }

            // The dead form is set on every call; Update's dead branch then moves the body far off
            // the level.
            death = true;
            CurrentForm = Player.PlayerForm.dead;
        }

        /// <summary>
        /// Equips mask ID by building Mask instances for its sprite and offset. The sprite goes
        /// into the static MaskSprite shared by the whole class.
        /// </summary>
        public void ChangeMask(int ID, bool drop_previous = true)
        {
            MaskSprite = new Mask(ID).sprite;
            MaskSpriteOffset = new Mask(ID).MaskOffset;
        }
    }
}
