/*
 * Central entry point of the tracker: its constructor reads a required XML config from the app's
 * install folder and, only if that succeeds, enables the Track methods, which otherwise return at
 * once. Each Track call is forwarded to one sub-tracker. That sub-tracker builds a command and
 * hands it back through the static Current to NotifyDataPackageCommandReadyToSend. That method
 * fills one shared, reused header with the app key, session id, duration and a rising serial
 * number, wraps the command in a package and starts the send. On suspend, a package without a
 * command is sent while a deferral holds the suspension open.
 */
using System;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Core;

using System.IO;
using System.Xml.Linq;
using Windows.Storage;
using Windows;
using System.Threading.Tasks;

namespace Ralnotro.MobileDissector.Tracker
{
    class CoreAppTracker
    {
        /// <summary>
        /// The launching tracker also supplies the session id and duration for every package
        /// header, and the page view tracker supplies the view count used by IsEfficientSession.
        /// </summary>
        private readonly ErrorTracker _errorTracker;
        private readonly EventTracker _eventTracker;
        private readonly LaunchingTracker _launchingTracker;
        private readonly LocationTracker _locationTracker;
        private readonly PageViewTracker _pageViewTracker;
        private readonly UserIdTracker _userIdTracker;

        /// <summary>
        /// Set only by LoadConfigFileAsync; while false, every Track method and the suspend handler
        /// do nothing and BeginEvent returns -1.
        /// </summary>
        private bool _isTrackerAvailable;

        /// <summary>
        /// Guards the shared header so concurrent sends cannot interleave its updates and serial
        /// numbers.
        /// </summary>
        private readonly object _lockedObject = new object();

        /// <summary>
        /// Created on the first send and reused for every later one, so its SerialNumber keeps
        /// counting across packages.
        /// </summary>
        private DataPackageHeader _dataPackageHeader;

        /// <summary>
        /// Sub-trackers are created before the config is loaded, and the PageViewTracker
        /// constructor subscribes to Suspending itself. The constructor blocks until the load ends,
        /// so availability is settled when it returns.
        /// </summary>
        public CoreAppTracker()
        {
            PreviousExecutionState = ApplicationExecutionState.NotRunning;

            _isTrackerAvailable = false;

            _errorTracker = new ErrorTracker();
            _eventTracker = new EventTracker();
            _launchingTracker = new LaunchingTracker();
            _locationTracker = new LocationTracker();
            _pageViewTracker = new PageViewTracker();
            _userIdTracker = new UserIdTracker();
            CoreApplication.Suspending += CoreApplication_Suspending;

            // Running the load on a pool thread lets its awaits resume there rather than on the
            // caller's synchronization context, which Wait is blocking. LoadConfigFileAsync
            // catches every exception, so Wait does not throw for a failed load.
            Task.Run(() =>
            {
                var task = LoadConfigFileAsync();
                task.Wait();
            }).Wait();
        }

        
        void CoreApplication_Resuming(object sender, object e)
        {

        }

        /// <summary>
        /// Sends a package with no command, so the header's final duration and efficiency flag go
        /// out before the app is suspended.
        /// </summary>
        void CoreApplication_Suspending(object sender, SuspendingEventArgs e)
        {
            if (!_isTrackerAvailable) return;
            NotifyDataPackageCommandReadyToSend(null, e.SuspendingOperation.GetDeferral());
        }

        public ApplicationExecutionState PreviousExecutionState { get; set; }

        /// <summary>
        /// Sub-trackers send through this property, so it must hold a tracker before any Track call
        /// reaches them.
        /// </summary>
        public static CoreAppTracker Current { get; set; }

        #region Track APIs

        /// <summary>
        /// Only the first call sends a launch, because LaunchingTracker ignores later ones; the
        /// session duration starts counting from that call.
        /// </summary>
        public void TrackLaunching()
        {
            if (!_isTrackerAvailable) return;
            _launchingTracker.TrackLaunching();
        }

        public void TrackEvent(string action, string category, string label, int value)
        {
            if (!_isTrackerAvailable) return;
                _eventTracker.Track(action, category, label, value);
        }

        /// <summary>
        /// Returns an id for EndEvent. The event tracker's ids start at 1, so the -1 returned when
        /// the tracker is disabled never matches a pending event.
        /// </summary>
        public int BeginEvent(string action, string category, string label, int value)
        {
            if (!_isTrackerAvailable) return -1;
            return _eventTracker.BeginTrack(action, category, label, value);
        }

        public void EndEvent(int eventId)
        {
            if (!_isTrackerAvailable) return;
            _eventTracker.EndTrack(eventId);
        }

        public void TrackPageView(string pageName)
        {
            if (!_isTrackerAvailable) return;
                _pageViewTracker.TrackPageView(pageName);
        }

        public void TrackError(string message, string stackTrace, string exceptionType, bool isCaught)
        {
            if (!_isTrackerAvailable) return;
                _errorTracker.TrackError(message, stackTrace, exceptionType, isCaught);
        }

        public void SetUserId(string userId)
        {
            if (!_isTrackerAvailable) return;
                _userIdTracker.TrackUserId(userId);
        }

        public void SetLocation(float longitude, float latitude)
        {
            if (!_isTrackerAvailable) return;
                _locationTracker.TrackLocation(longitude, latitude);
        }

        #endregion

        /// <summary>
        /// Sends without a deferral; the sub-trackers use this outside a suspend.
        /// </summary>
        public void NotifyDataPackageCommandReadyToSend(DataPackageCommand dataPackageCommand)
        {
            NotifyDataPackageCommandReadyToSend(dataPackageCommand, null);
        }

        /// <summary>
        /// Being async void, callers cannot await the send or observe its outcome. A null command
        /// gives a package that carries only the header.
        /// </summary>
        public async void NotifyDataPackageCommandReadyToSend(DataPackageCommand dataPackageCommand, SuspendingDeferral deferral)
        {
            Task sendTask;
            // The send serializes the package before its first await, so filling the shared header
            // and serializing it stay under one lock when several threads send at once.
            lock (_lockedObject)
            {
                if (_dataPackageHeader == null)
                {
                    _dataPackageHeader = new DataPackageHeader();
                }

                _dataPackageHeader.AppKey = AppKey;

                // GetSessionDuration advances the launching tracker's reference time.
                // IsEfficientSession calls it again just after, which adds only the whole seconds
                // elapsed in between.
                _dataPackageHeader.Duration = _launchingTracker.GetSessionDuration();
                if (IsEfficientSession())
                    _dataPackageHeader.IsEfficientSession = 1;
                else
                    _dataPackageHeader.IsEfficientSession = 0;

                _dataPackageHeader.IsEnded = 1;
                // IsEnded and SendingPolicy get the same constants on every package, whatever the
                // command.
                _dataPackageHeader.SendingPolicy = 2;
                _dataPackageHeader.SessionId = _launchingTracker.GetSessionId();
                // The header is the same object each time, so the serial number grows by one per
                // package sent through this tracker.
                _dataPackageHeader.SerialNumber += 1;

                var dataSender = new DataSender();

                var dataPackage = new DataPackage();

                dataPackage.Header = _dataPackageHeader;
                dataPackage.Version = "1.2.0.0";
                if (dataPackageCommand != null)
                {
                    dataPackage.Commands.Add(dataPackageCommand);
                }

                sendTask = dataSender.RequestSendDataAsync(dataPackage);
            }

            try
            {
                await sendTask;
            }
            catch (Exception)
            {
                // Other failures are dropped like DataSender's HTTP failures; out of an async void
                // method they would end the app.
            }
            finally
            {
                // Completed however the send ends, so a failed send cannot hold the suspend.
                if (deferral != null)  deferral.Complete();
            }
        }

        public string AppKey { get; set; }

        public string AppVersion { get; set; }

        /// <summary>
        /// An explicit IsSessionValuable setting overrides the thresholds; otherwise the session
        /// counts if either threshold is reached. With the ValuableSessionSetting defaults, 200
        /// seconds gives true, 60 seconds with 5 page views gives true, and 60 seconds with 4 gives
        /// false.
        /// </summary>
        private bool IsEfficientSession()
        {
            var setting = AppTracker.GetValuableSessionSetting();

            if (setting.IsSessionValuableSet)
            {
                return setting.IsSessionValuable;
            }

            var sessionDuration = _launchingTracker.GetSessionDuration();
            if (sessionDuration >= setting.ValuableSessionDurationThreshold) return true;

            var pvCount = _pageViewTracker.GetPageViewCount();
            if (pvCount >= setting.ValuableSessionPVNumberThreshold) return true;

            return false;
        }
        
        /// <summary>
        /// Any failure, from a missing file to a malformed or incomplete config, leaves the tracker
        /// disabled instead of throwing.
        /// </summary>
        private async Task LoadConfigFileAsync()
        {
            try
            {
                StorageFolder storageFolder = Windows.ApplicationModel.Package.Current.InstalledLocation;
                StorageFile configFile = await storageFolder.GetFileAsync("MobileDissectorConfig.xml");
                await ParseConfigFileAsync(configFile);

                // Set only after the parse succeeds, so AppKey and AppVersion are filled whenever
                // the tracker is enabled.
                _isTrackerAvailable = true;
            }
            catch (FileNotFoundException)
            {
                _isTrackerAvailable = false;
            }
            catch (Exception)
            {
                _isTrackerAvailable = false;
            }
        }

        /// <summary>
        /// The root must be named MobileDissectorConfig without an XML namespace and must have
        /// AppKey and AppVersion children. For example,
        /// &lt;MobileDissectorConfig&gt;&lt;AppKey&gt;k&lt;/AppKey&gt;&lt;AppVersion&gt;1.0&lt;/AppVersion&gt;&lt;/MobileDissectorConfig&gt;
        /// sets AppKey to k. An empty element is accepted and yields an empty string, and other
        /// elements are ignored.
        /// </summary>
        private async Task ParseConfigFileAsync(StorageFile configFile)
        {
            using (var stream = (await configFile.OpenSequentialReadAsync()).AsStreamForRead())
            {
                var xmlDocument = XElement.Load(stream);
                if (xmlDocument.Name != "MobileDissectorConfig")
                    throw new Exception("MobileDissectorConfig.xml's format is invalid.");

                var appKeyElement = xmlDocument.Element("AppKey");
                var appVersionElement = xmlDocument.Element("AppVersion");

                if (appKeyElement == null)
                    throw new Exception("MobileDissectorConfig.xml's <AppKey> section is required.");
                if (appVersionElement == null)
                    throw new Exception("MobileDissectorConfig.xml's <AppVersion> section is required.");

                AppKey = appKeyElement.Value;
                AppVersion = appVersionElement.Value;
            }
        }

        /// <summary>
        /// Removes the constructor's suspend subscription and the page view tracker's; it leaves
        /// Current and availability unchanged.
        /// </summary>
        public void Dispose()
        {
            CoreApplication.Suspending -= CoreApplication_Suspending;
            if (_launchingTracker != null)  _launchingTracker.Dispose();
            if (_pageViewTracker != null)  _pageViewTracker.Dispose();
        }
    }
}
