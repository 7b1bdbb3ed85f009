/*
 * Static holder where the host supplies its screen resolution and OS name and version, for
 * internal readers to fetch later. The private constructor keeps it from being instantiated. Both
 * values start as null.
 */
using Windows.Foundation.Metadata;

namespace Ralnotro.MobileDissector.Tracker
{
    public sealed class ScriptAppTrackerAssistant
    {
        private static ScreenResolution _screenResolution;
        private static string _osNameAndVersion;

        private ScriptAppTrackerAssistant()
        {
        }

        public static void SetScreenResolution(int width, int height)
        {
            // Created on the first call and then updated in place, so GetScreenResolution returns
            // null until this runs.
            if (_screenResolution == null)
            {
                _screenResolution = new ScreenResolution();
            }
            _screenResolution.Width = width;
            _screenResolution.Height = height;
        }

        internal static ScreenResolution GetScreenResolution()
        {
            return _screenResolution;
        }

        public static void SetOSNameAndVersion(string osNameAndVersion)
        {
            _osNameAndVersion = osNameAndVersion;
        }

        internal static string GetOSNameAndVersion()
        {
            return _osNameAndVersion;
        }
    }
}
