/*
 * DotEvent and DurationEvent codes; the default value 0 has no name.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    internal enum EventType
    {
        DotEvent = 1,
        DurationEvent = 2,
    }
}
