/*
 * Connection kind codes: Unknown is -1 and named kinds start at 1, so 0 has no name.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    internal enum InternetConnectionType
    {
        Unknown = -1,
        NotAvailable = 1,
        Wifi = 2,
        GprsOrCdma = 3,
        Wcdma = 4,
        Cdma2000 = 5,
        CellNetwork = 6,
    }
}
