/*
 * Static front end that forwards page views, events, errors, user id and location to a shared
 * CoreAppTracker, which it also publishes as CoreAppTracker.Current. Initialize must run first:
 * until then every forwarding call does nothing and BeginEvent returns -1. On each app resume the
 * tracker is disposed and replaced, and a launch is recorded again. Session thresholds live in one
 * shared settings object that also works before Initialize.
 */
using System;

namespace Ralnotro.MobileDissector.Tracker
{
    public sealed class AppTracker
    {
        private static CoreAppTracker _coreAppTracker;
        private static bool _isInit = false;
        /// <summary>
        /// Created with the class, so the session setters below work before Initialize.
        /// </summary>
        private static ValuableSessionSetting _setting = new ValuableSessionSetting();

        internal static bool IsDebug
        {
            get;
            set;
        }

        public static void Initialize()
        {
            // Keeps a second call from subscribing the lifecycle handlers twice and building
            // another tracker.
            if (_isInit)
            {
                return;
            }

            Windows.ApplicationModel.Core.CoreApplication.Resuming += CoreApplication_Resuming;
            Windows.ApplicationModel.Core.CoreApplication.Suspending += CoreApplication_Suspending;

            IsDebug = false;
            _coreAppTracker = new CoreAppTracker();
            CoreAppTracker.Current = _coreAppTracker;
            _isInit = true;

            _coreAppTracker.TrackLaunching();
        }

        static void CoreApplication_Suspending(object sender, Windows.ApplicationModel.SuspendingEventArgs e)
        {
        }

        /// <summary>
        /// A resume disposes the old tracker before publishing a new one and records a launch, so
        /// it counts like a fresh start; IsDebug is reset to false here, as in Initialize.
        /// </summary>
        static void CoreApplication_Resuming(object sender, object e)
        {
            if (_coreAppTracker != null)
            {
                _coreAppTracker.Dispose();
            }
            IsDebug = false;
            _coreAppTracker = new CoreAppTracker();
            CoreAppTracker.Current = _coreAppTracker;
            _isInit = true;

            _coreAppTracker.TrackLaunching();
        }

        public static void Test()
        {

        }

        public static void TrackPageView(string pageName)
        {
            if (!_isInit)
            {
                return;
            }

            _coreAppTracker.TrackPageView(pageName);
        }

        /// <summary>
        /// The shorter overloads pass null for a missing category and label and 0 for value.
        /// </summary>
        public static void TrackEvent(string action)
        {
            TrackEvent(action, null, null, 0);
        }

        public static void TrackEvent(string action, string category)
        {
            TrackEvent(action, category, null, 0);
        }

        public static void TrackEvent(string action, string category, string label)
        {
            TrackEvent(action, category, label, 0);
        }

        public static void TrackEvent(string action, string category, string label, int value)
        {
            if (!_isInit)
            {
                return;
            }

            _coreAppTracker.TrackEvent(action, category, label, value);
        }

        public static int BeginEvent(string action)
        {
            return BeginEvent(action, null, null, 0);
        }

        public static int BeginEvent(string action, string category)
        {
            return BeginEvent(action, category, null, 0);
        }

        public static int BeginEvent(string action, string category, string label)
        {
            return BeginEvent(action, category, label, 0);
        }

        /// <summary>
        /// ReturnValueName names the Windows Runtime return value EventId in metadata.
        /// </summary>
        [return: System.Runtime.InteropServices.WindowsRuntime.ReturnValueName("EventId")]
        public static int BeginEvent(string action, string category, string label, int value)
        {
            // -1 marks a call made before Initialize; EndEvent drops that id.
            if (!_isInit)
            {
                return -1;
            }

            return _coreAppTracker.BeginEvent(action, category, label, value);
        }

        public static void EndEvent(int eventId)
        {
            if (eventId == -1)
            {
                return;
            }

            if (!_isInit)
            {
                return;
            }

            _coreAppTracker.EndEvent(eventId);
        }

        public static void TrackError(System.Exception exception, bool isCaught)
        {
            // A null exception is ignored; otherwise its message, stack trace and full type name,
            // such as System.InvalidOperationException, are passed on.
            if (exception != null)
            {
                TrackError(exception.Message, exception.StackTrace, exception.GetType().FullName, isCaught);
            }
        }

        /// <summary>
        /// DefaultOverload makes this the overload Windows Runtime callers get among the
        /// two-argument TrackError methods.
        /// </summary>
        [Windows.Foundation.Metadata.DefaultOverload]
        public static void TrackError(string message, bool isCaught)
        {
            TrackError(message, null, null, isCaught);
        }

        public static void TrackError(string message, string stackTrace, bool isCaught)
        {
            TrackError(message, stackTrace, null, isCaught);
        }

        public static void TrackError(string message, string stackTrace, string exceptionType, bool isCaught)
        {
            if (!_isInit)
            {
                return;
            }

            _coreAppTracker.TrackError(message, stackTrace, exceptionType, isCaught);
        }

        public static void SetUserId(string userId)
        {
            if (!_isInit)
            {
                return;
            }

            _coreAppTracker.SetUserId(userId);
        }

        /// <summary>
        /// The argument order is longitude first, then latitude.
        /// </summary>
        public static void SetLocation(float longitude, float latitude)
        {
            if (!_isInit)
            {
                return;
            }

            _coreAppTracker.SetLocation(longitude, latitude);
        }

        /// <summary>
        /// Works before Initialize, but Initialize and each resume set IsDebug back to false, so
        /// call it after them.
        /// </summary>
        public static void SetDebug(bool isDebugEnabled)
        {
            IsDebug = isDebugEnabled;
        }

        public static void SetValuableSessionDurationThreshold(int timeInSeconds)
        {
            // Negative values are ignored and keep the earlier threshold; zero is accepted. The
            // page view count setter below follows the same rule.
            if (timeInSeconds < 0)
            {
                return;
            }

            _setting.ValuableSessionDurationThreshold = timeInSeconds;
        }

        public static void SetValuableSessionPVNumberThreshold(int pvCount)
        {
            if (pvCount < 0)
            {
                return;
            }

            _setting.ValuableSessionPVNumberThreshold = pvCount;
        }

        public static void SetSessionValuable(bool isValuableSession)
        {
            // IsSessionValuableSet records an explicit choice, so a false set here differs from
            // never having been set.
            _setting.IsSessionValuable = isValuableSession;
            _setting.IsSessionValuableSet = true;
        }

        /// <summary>
        /// Returns the shared instance itself, so later setter calls are visible to anyone holding
        /// it.
        /// </summary>
        internal static ValuableSessionSetting GetValuableSessionSetting()
        {
            return _setting;
        }
    }
}
