/*
 * Turns an InternetConnectionType value into the upper-case text reported for the connection;
 * NetworkInfoCollector calls it after reading the adapter type.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    static class InternetConnectionTypeHelper
    {
        public static string ConvertInternetTypeToString(InternetConnectionType internetType)
        {
            // This start value is always replaced, since every path through the switch assigns,
            // including default.
            string connectionTypeString = DefaultValues.DefaultTextValue;
            switch (internetType)
            {
                case InternetConnectionType.NotAvailable:
                    connectionTypeString = "NOTAVAILABLE";
                    break;
                case InternetConnectionType.Wifi:
                    connectionTypeString = "WIFI";
                    break;
                // Both GPRS and CDMA connections are reported as the single text GPRS.
                case InternetConnectionType.GprsOrCdma:
                    connectionTypeString = "GPRS";
                    break;
                case InternetConnectionType.Wcdma:
                    connectionTypeString = "WCDMA";
                    break;
                case InternetConnectionType.Cdma2000:
                    connectionTypeString = "CDMA2000";
                    break;
                case InternetConnectionType.CellNetwork:
                    connectionTypeString = "CELLNETWORK";
                    break;
                // Unknown has no case of its own, so it lands here and is reported as "-".
                default:
                    connectionTypeString = DefaultValues.DefaultTextValue;
                    break;
            }
            return connectionTypeString;
        }
    }
}
