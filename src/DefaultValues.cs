/*
 * Supplies the "-" placeholder used wherever a value could not be read.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    static class DefaultValues
    {
        public static string DefaultTextValue { get { return "-"; } }
    }
}
