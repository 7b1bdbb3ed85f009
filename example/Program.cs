/*
 * Runs one scripted tracker session on a single thread. It first sets the stubbed Windows device
 * state and the script-app screen and OS values, and only then calls AppTracker.Initialize. Next
 * come page views, a counted event, a timed event, an error, a user id and a location. It ends by
 * raising suspend, resume and suspend again through the stubbed CoreApplication, with sleeps
 * keeping about a second between steps.
 */
using System;
using System.Threading;
using Ralnotro.MobileDissector.Tracker;
using Windows.ApplicationModel.Core;
using Windows.Devices.Enumeration;
using Windows.Devices.Sensors;
using Windows.Networking.Connectivity;

namespace Example
{
    /// <summary>
    /// Plays a script app and Windows around it: each call below sends one package to the
    /// analytics server.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // The device, as Windows would describe it.
            Accelerometer.IsPresent = true;
            DeviceInformation.VideoCapturePanels.Add(Panel.Back);
            NetworkInformation.InternetConnectionProfile = new ConnectionProfile { ProfileName = "Home", NetworkAdapter = new NetworkAdapter { IanaInterfaceType = 71 } };

            ScriptAppTrackerAssistant.SetScreenResolution(1366, 768);
            ScriptAppTrackerAssistant.SetOSNameAndVersion("Windows 8.1 JS");
            AppTracker.Initialize();

            AppTracker.TrackPageView("Home");
            Thread.Sleep(1000);
            AppTracker.TrackPageView("Catalog");
            Thread.Sleep(1000);
            AppTracker.TrackEvent("Open", "Catalog", "Item", 3);
            // The id that BeginEvent returns is what EndEvent takes to close that event, and the
            // sleep puts about a second between the two calls.
            int eventId = AppTracker.BeginEvent("Play", "Video");
            Thread.Sleep(1000);
            AppTracker.EndEvent(eventId);
            try
            {
                // The exception is thrown and caught rather than only constructed, so the one
                // handed to TrackError carries a stack trace.
                throw new InvalidOperationException("The item is out of stock.");
            }
            catch (InvalidOperationException exception)
            {
                AppTracker.TrackError(exception, true);
            }
            AppTracker.SetUserId("user-1");
            AppTracker.SetLocation(121.47f, 31.23f);
            Thread.Sleep(1000);

            // The user switches away and back, then closes the app.
            CoreApplication.RaiseSuspending();
            // By this point RaiseSuspending has returned, either after every deferral the suspend
            // handlers took was completed or after five seconds had passed.
            CoreApplication.RaiseResuming();
            AppTracker.TrackPageView("Home");
            Thread.Sleep(1000);
            CoreApplication.RaiseSuspending();
        }
    }
}
