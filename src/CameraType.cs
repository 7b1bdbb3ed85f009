/*
 * Camera availability codes; the default value 0 has no name.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    internal enum CameraType
    {
        Unknown = -1,
        None = 1,
        Back = 2,
        Front = 3,
        FrontAndBack = 4,
    }
}
