using Microsoft.Xna.Framework.Input;

namespace MaskGame
{
    /// <summary>
    /// The two-key controls: one side walks, both held charge a jump, a double tap strikes, and a
    /// double tap held down charges a punch that fires when the key is let go.
    /// </summary>
    public static class Input
    {
        // Frames within which a second press on the same side makes a double tap.
        const int DoubleTapWindow = 15;

        public static bool left;
        public static bool right;
        public static bool holdboth;
        public static int direction = 1;
        public static int instant_direction = 1;
        public static int instant_control_direction;
        public static int movement_direction;

        public static bool double_tap;
        public static bool double_tap_waiting;
        public static bool left_double_tap_waiting;
        public static bool right_double_tap_waiting;

        public static bool special_double_tap_waiting_allowed;
        public static int double_tap_waiting_frames;
        public static int special_double_tap_left;
        public static int special_double_tap_right;
        public static bool ignore_left_fordoubletap;
        public static bool ignore_right_fordoubletap;

        static int left_tap_frames;
        static int right_tap_frames;
        static int charging_side;

        public static void Update(KeyboardState keyboard)
        {
            bool was_left = left;
            bool was_right = right;
            left = keyboard.IsKeyDown(Keys.Left);
            right = keyboard.IsKeyDown(Keys.Right);
            holdboth = left && right;
            if (left && !was_left)
            {
                direction = -1;
            }
            if (right && !was_right)
            {
                direction = 1;
            }
            instant_control_direction = left == right ? 0 : (right ? 1 : -1);
            instant_direction = instant_control_direction == 0 ? direction : instant_control_direction;

            double_tap = false;
            special_double_tap_left = UpdateSide(-1, left, was_left, ref left_double_tap_waiting, ref left_tap_frames, ref ignore_left_fordoubletap);
            special_double_tap_right = UpdateSide(1, right, was_right, ref right_double_tap_waiting, ref right_tap_frames, ref ignore_right_fordoubletap);
            double_tap_waiting = left_double_tap_waiting || right_double_tap_waiting;
            movement_direction = double_tap_waiting_frames > 0 ? 0 : instant_control_direction;
            // Player allows the next charge anew each frame, and only in human form.
            special_double_tap_waiting_allowed = false;
        }

        // Returns, on the frame the charging key of that side is released, how many frames it was
        // held; 0 otherwise.
        static int UpdateSide(int side, bool held, bool was_held, ref bool waiting, ref int tap_frames, ref bool ignore)
        {
            int released = 0;
            if (held && !was_held && !ignore)
            {
                if (waiting)
                {
                    double_tap = true;
                    waiting = false;
                    if (special_double_tap_waiting_allowed)
                    {
                        charging_side = side;
                    }
                }
                else
                {
                    waiting = true;
                    tap_frames = 0;
                }
            }
            else if (waiting && ++tap_frames > DoubleTapWindow)
            {
                waiting = false;
            }

            if (charging_side == side)
            {
                if (!held)
                {
                    if (!ignore)
                    {
                        released = double_tap_waiting_frames;
                    }
                    double_tap_waiting_frames = 0;
                    charging_side = 0;
                }
                else if (!ignore)
                {
                    double_tap_waiting_frames++;
                }
            }
            if (!held)
            {
                ignore = false;
            }
            return released;
        }
    }
}
