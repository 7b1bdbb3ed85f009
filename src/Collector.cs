/*
 * An empty class that declares no fields, properties or methods.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    class Collector
    {
    }
}
