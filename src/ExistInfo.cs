/*
 * Three-state presence flag whose default value 0 means NotExist.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    internal enum ExistInfo
    {
        Unknown = -1,
        NotExist = 0,
        Exist = 1,
    }
}
