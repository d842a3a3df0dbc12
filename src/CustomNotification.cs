/*
 * A line of menu text with the number of frames it has been shown, which Menu advances and uses to
 * drop it.
 */
namespace MaskGame
{
    public class CustomNotification
    {
        public string text;
        public int frames;

        public CustomNotification(string text)
        {
            this.text = text;
        }
    }
}
