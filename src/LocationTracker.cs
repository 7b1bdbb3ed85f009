/*
 * Packs a longitude and latitude, stamped with the current time, into a LocationCommand and hands
 * it to CoreAppTracker.Current, which wraps it in a data package.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    /// <summary>
    /// Sends the location immediately.
    /// </summary>
    class LocationTracker
    {
        public void TrackLocation(float longitude, float latitude)
        {
            var locationCommand = new LocationCommand()
                {
                    Longitude = longitude,
                    Latitude = latitude,
                    HappenTime = TimeUtility.NowDateTimeString
                };

            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(locationCommand);
        }
    }
}
