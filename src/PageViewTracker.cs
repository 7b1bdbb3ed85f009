/*
 * Reports each page view when the next one starts, so the duration of a page is known when it is
 * sent. Only the current page name and start time are kept. TrackPageView sends the previous page
 * and makes the new one current. The Suspending handler sends the current page with a suspend
 * deferral and then clears it. Every non-empty page name is counted for CoreAppTracker's session
 * efficiency check.
 */
using System;
using Windows.ApplicationModel.Core;

namespace Ralnotro.MobileDissector.Tracker
{
    class PageViewTracker
    {
        private int _pvCount = 0;
        private string _previousPageName = null;
        private DateTime _previousPageHappenTime = DateTime.MinValue;

        public PageViewTracker()
        {
            CoreApplication.Resuming += CoreApplication_Resuming;
            CoreApplication.Suspending += CoreApplication_Suspending;
        }

        /// <summary>
        /// This handler does not check tracker availability itself. A pending page exists only
        /// after TrackPageView, which CoreAppTracker calls only when the tracker is enabled.
        /// </summary>
        void CoreApplication_Suspending(object sender, Windows.ApplicationModel.SuspendingEventArgs e)
        {
            if (_previousPageName == null) return;
            
            var command = new PageViewCommand();
            command.Title = _previousPageName;
            command.HappenTime = TimeUtility.GetDateTimeString(_previousPageHappenTime);

            var now = DateTime.Now;
            var timeSpan = now - _previousPageHappenTime;
            var durationInSeconds = (int)timeSpan.TotalSeconds;
            if (durationInSeconds < 0) durationInSeconds = 0;
            command.PageDuration = durationInSeconds;
            _previousPageHappenTime = now;
            // Clearing the page means the first view after a resume only starts timing and sends
            // nothing.
            _previousPageName = null;

            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(command, e.SuspendingOperation.GetDeferral());
        }

        void CoreApplication_Resuming(object sender, object e)
        {

        }

        public void TrackPageView(string pageName)
        {
            if (String.IsNullOrEmpty(pageName)) return;

            _pvCount += 1;

            // The first view only starts timing; nothing is sent until the next view or a suspend.
            if (_previousPageName == null)
            {
                _previousPageName = pageName;
                _previousPageHappenTime = DateTime.Now;
                return;
            }

            var command = new PageViewCommand();
            command.Title = _previousPageName;
            command.HappenTime = TimeUtility.GetDateTimeString(_previousPageHappenTime);

            var now = DateTime.Now;
            var timeSpan = now - _previousPageHappenTime;
            // Example: page A at 10:00:00 and page B at 10:00:45.9 sends A with duration 45, and B
            // becomes the page being timed.
            var durationInSeconds = (int)timeSpan.TotalSeconds;
            if (durationInSeconds < 0) durationInSeconds = 0;
            _previousPageHappenTime = now;
            _previousPageName = pageName;
            command.PageDuration = durationInSeconds;

            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(command);
        }

        public int GetPageViewCount()
        {
            return _pvCount;
        }

        internal void Dispose()
        {
            CoreApplication.Resuming -= CoreApplication_Resuming;
            CoreApplication.Suspending -= CoreApplication_Suspending;
        }
    }
}
