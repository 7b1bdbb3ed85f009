namespace Ralnotro.MobileDissector.Tracker
{
    /// <summary>
    /// Accepts a user id but currently records and sends nothing.
    /// </summary>
    class UserIdTracker
    {
        public void TrackUserId(string userId)
        {

        }
    }
}
