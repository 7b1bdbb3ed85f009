using System;

namespace Ralnotro.MobileDissector.Tracker
{
    /// <summary>
    /// Sends the user id immediately; an empty id gets the default value.
    /// </summary>
    class UserIdTracker
    {
        public void TrackUserId(string userId)
        {
            if (String.IsNullOrEmpty(userId)) userId = DefaultValues.DefaultTextValue;

            var userIdCommand = new UserIdCommand()
                {
                    UserId = userId,
                    HappenTime = TimeUtility.NowDateTimeString
                };

            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(userIdCommand);
        }
    }
}
