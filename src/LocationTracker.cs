namespace Ralnotro.MobileDissector.Tracker
{
    /// <summary>
    /// Accepts a location but currently records and sends nothing.
    /// </summary>
    class LocationTracker
    {
        public void TrackLocation(float longitude, float latitude)
        {

        }
    }
}
