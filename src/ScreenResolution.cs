/*
 * Holds a width and height and renders them as text like 480*800.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    class ScreenResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public override string ToString()
        {
            return string.Format("{0}*{1}", Width, Height);
        }
    }
}
