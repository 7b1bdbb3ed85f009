/*
 * Records the app launch and keeps the session clock. TrackLaunching runs once: it starts the
 * clock and sends a LaunchingCommand filled with device and network details from the two
 * collectors. CoreAppTracker then reads GetSessionDuration and GetSessionId for every package
 * header. The duration accumulates in whole seconds across calls, and the id is created on first
 * request and kept for this object's lifetime.
 */
using System;
using Windows.ApplicationModel.Core;
using Windows.Foundation.Collections;
using Windows.System.UserProfile;

using Windows.Networking.Connectivity;
using Windows.System;

namespace Ralnotro.MobileDissector.Tracker
{
    class LaunchingTracker
    {
        /// <summary>
        /// Reference point for the next duration update; MinValue means launching has not been
        /// tracked yet.
        /// </summary>
        private DateTime _previousRecordedTime = DateTime.MinValue;
        private DateTime _suspendedTime = DateTime.MinValue;

        private bool _isInit = false;

        /// <summary>
        /// Whole seconds accumulated so far; only UpdateSessionDuration changes it.
        /// </summary>
        private int _totalDurationInSeconds = 0;

        private DateTime _launchingHappenTime = DateTime.MinValue;

        private SystemInfoCollector _systemInfoCollector;
        private NetworkInfoCollector _networkInfoCollector;

        public void TrackLaunching()
        {
            // Later calls return here, so at most one launch is sent and the session clock is not
            // restarted.
            if (_isInit) return;

            _previousRecordedTime = DateTime.Now;
            _launchingHappenTime = DateTime.Now;
            // The collectors must exist before PrepareDataPackageCommand runs, because it reads
            // them.
            _systemInfoCollector = new SystemInfoCollector();
            _networkInfoCollector = new NetworkInfoCollector();
            _isInit = true;
            
            var launchingDataPackageCommand = PrepareDataPackageCommand();
            CoreAppTracker.Current.NotifyDataPackageCommandReadyToSend(launchingDataPackageCommand);
        }

        /// <summary>
        /// Adds whole seconds elapsed since the last call, keeping fractions for the next one and
        /// clamping negative spans to 0; before TrackLaunching there is no reference time, so the
        /// total stays 0.
        /// </summary>
        void UpdateSessionDuration()
        {
            DateTime currentTime = DateTime.Now;
            if (_previousRecordedTime != DateTime.MinValue)
            {
                var timeSpan = currentTime - _previousRecordedTime;
                int duration = (int)timeSpan.TotalSeconds;
                if (duration <= 0)
                {
                    duration = 0;
                }
                // Only the whole seconds added are used up and the fraction carries over, e.g.
                // calls 0.8 and 1.6 seconds after the first give a total of 1, not 0.
                _totalDurationInSeconds += duration;
                // With a non-negative span, the reference moves forward by the seconds counted.
                // For example, previous 10:00:00 and now 10:00:02.7 adds 2 and leaves the
                // reference at 10:00:02. A negative span moves the reference to now instead.
                if (timeSpan.Ticks >= 0)
                {
                    currentTime = _previousRecordedTime.AddSeconds(duration);
                }
            }
            else
            {
                _totalDurationInSeconds = 0;
            }
            _previousRecordedTime = currentTime;
        }

        public int GetSessionDuration()
        {
            UpdateSessionDuration();
            return _totalDurationInSeconds;
        }

        private string _sessionId = null;
        /// <summary>
        /// Lazily creates a GUID in the N format (32 hex digits, no hyphens). It can be requested
        /// before TrackLaunching and nothing here resets it, so the same id spans suspends and
        /// resumes.
        /// </summary>
        public string GetSessionId()
        {
            if (String.IsNullOrEmpty(_sessionId))
            {
                _sessionId = Guid.NewGuid().ToString("N");
            }

            return _sessionId;
        }

        /// <summary>
        /// Called only after TrackLaunching has created the collectors. HappenTime is the moment of
        /// launch, while SendingTime is when the command is built. Custom fields get the default
        /// text, and flags such as IsRoot get a fixed constant.
        /// </summary>
        private DataPackageCommand PrepareDataPackageCommand()
        {
            var command = new LaunchingCommand();
            var coreApplicationTracker = CoreAppTracker.Current;

            command.AppVersion = coreApplicationTracker.AppVersion;
            command.CameraType = (int)_systemInfoCollector.GetCameraType();
            command.Carrier = _networkInfoCollector.GetCarrier();
            command.CustomProperty1 = DefaultValues.DefaultTextValue;
            command.CustomProperty2 = DefaultValues.DefaultTextValue;
            command.CustomProperty3 = DefaultValues.DefaultTextValue;
            command.CustomProperty4 = DefaultValues.DefaultTextValue;
            command.CustomProperty5 = DefaultValues.DefaultTextValue;
            command.CustomizedVersion = DefaultValues.DefaultTextValue;
            command.DeviceId = _systemInfoCollector.GetDeviceId();
            command.DeviceName = _systemInfoCollector.GetDeviceName();
            command.HappenTime = TimeUtility.GetDateTimeString(_launchingHappenTime);
            command.InternetConnectionType = _networkInfoCollector.GetInternetConnectionType();
            // Boolean probes are sent as 1 or 0.
            if (_systemInfoCollector.IsAccelerometerExist())
                command.IsAccelerometerSensorExist = 1;
            else
                command.IsAccelerometerSensorExist = 0;

            if (_systemInfoCollector.IsCompassExist())
                command.IsCompassExist = 1;
            else
                command.IsCompassExist = 0;
            command.IsCracked = -1;
            command.IsGpsExist = (int)_systemInfoCollector.GetGpsExistInfo();
            if (_systemInfoCollector.IsGyrometerExist())
                command.IsGyroscopeExist = 1;
            else
                command.IsGyroscopeExist = 0;
            command.IsJailBreak = -1;
            command.IsRoot = -1;

            command.Language = _systemInfoCollector.GetOSPreferredLanguage();
            command.Manufacturer = _systemInfoCollector.GetManufacturer();
            command.OperationSystem = _systemInfoCollector.GetOSName();
            command.Platform = 4;
            command.PromotionChannel = DefaultValues.DefaultTextValue;
            command.Resolution = _systemInfoCollector.GetScreenResolution();
            command.SendingTime = TimeUtility.GetDateTimeString(DateTime.Now);
            command.TimeZone = _systemInfoCollector.GetTimeZoneOffSet();

            return command;
        }

        void CoreApplication_Exiting(object sender, object e)
        {

        }

        void CoreApplication_Suspending(object sender, Windows.ApplicationModel.SuspendingEventArgs e)
        {
            _suspendedTime = DateTime.Now;
        }

        void CoreApplication_Resuming(object sender, object e)
        {

        }

        internal void Dispose()  { }
    }
}
