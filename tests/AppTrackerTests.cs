/*
 * Drives AppTracker end to end through the shared TrackerFixture: each test starts a fresh session
 * with Resume, calls the tracker, then reads what the AnalyticsReceiver collected as Package to
 * check the header (da) and the commands (cs). The tracker, the static device settings,
 * HttpClient.DefaultProxy and the config file are process-wide, so a test that changes one
 * restores it in a finally block. Next blocks up to ten seconds for a body, and AssertNothingSent
 * waits half a second to show silence.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Devices.Sensors;
using Xunit;

namespace Ralnotro.MobileDissector.Tracker.Tests
{
    /// <summary>
    /// The jobs through AppTracker, the stand-ins and the real DataSender, read off what the
    /// server stand-in receives.
    /// </summary>
    [Collection("AppTracker")]
    public class AppTrackerTests
    {
        /// <summary>
        /// The one fixture shared by every test in the collection; whatever a test leaves in the
        /// tracker or the static settings, the next test sees.
        /// </summary>
        private readonly TrackerFixture _fixture;

        public AppTrackerTests(TrackerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void InitializeSendsTheLaunchPackage()
        {
            // Uses the package kept from the fixture's Initialize, not a Resume, so this checks
            // the very first launch; ha, ca, ac, dn and mr follow from the accelerometer, the
            // back-panel camera, the adapter of type 71 and the Ralnotro Surface 1516 container
            // the fixture described.
            Package launch = _fixture.Launch;
            Assert.Equal("test-app-key", launch.Header.Text("ak"));
            Assert.Equal(1, launch.SerialNumber);
            Assert.Matches("^[0-9a-f]{32}$", launch.Header.Text("sid"));
            JsonElement command = launch.Command;
            Assert.Equal("launch:entity", command.Text("__type"));
            Assert.Equal("2.3.4", command.Text("av"));
            Assert.Equal(1, command.Number("ha"));
            Assert.Equal(2, command.Number("ca"));
            Assert.Equal("WIFI", command.Text("ac"));
            Assert.Equal("Surface (1516)", command.Text("dn"));
            Assert.Equal("Ralnotro", command.Text("mr"));
        }

        [Fact]
        public void ResumeStartsANewSessionOnTheSameDevice()
        {
            // A resume restarts serial numbers at 1 and issues a fresh session id, yet di must
            // match the first launch.
            Package launch = _fixture.Resume();
            Assert.Equal(1, launch.SerialNumber);
            Assert.NotEqual(_fixture.Launch.Header.Text("sid"), launch.Header.Text("sid"));
            Assert.Equal(_fixture.Launch.Command.Text("di"), launch.Command.Text("di"));
        }

        [Fact]
        public void TrackPageViewSendsEachPageWhenTheNextStartsOrOnSuspend()
        {
            _fixture.Resume();
            AppTracker.TrackPageView("Home");
            // A page is sent only once the next one starts, so Home arrives after Settings is
            // tracked; the 1.1-second pause is what lets its pdu reach the checked minimum of 1.
            Thread.Sleep(1100);
            AppTracker.TrackPageView("Settings");
            JsonElement home = _fixture.Next().Command;
            Assert.Equal("pv:entity", home.Text("__type"));
            Assert.Equal("Home", home.Text("pt"));
            Assert.True(home.Number("pdu") >= 1);

            CoreApplication.RaiseSuspending();
            // The suspend brings two packages: the one holding a single command must be the
            // still-open Settings page, and the other has no command, as the next test expects of
            // a suspend.
            Package[] suspended = _fixture.Next(2);
            Assert.Equal("Settings", suspended.Single(p => p.Commands.Length == 1).Command.Text("pt"));
        }

        [Fact]
        public void SuspendSendsAHeaderOnlyPackage()
        {
            _fixture.Resume();
            CoreApplication.RaiseSuspending();
            Package package = _fixture.Next();
            Assert.Empty(package.Commands);
            // Serial number 2 because the launch package took 1.
            Assert.Equal(2, package.SerialNumber);

            // A proxy that the send cannot use makes it throw; the deferral is still completed
            // well before Windows' deadline.
            IWebProxy proxy = HttpClient.DefaultProxy;
            // HttpClient.DefaultProxy is process-wide and is what routes sends to the receiver, so
            // this diverts every send until the finally block restores it.
            HttpClient.DefaultProxy = new WebProxy("ftp://127.0.0.1:21");
            try
            {
                var stopwatch = Stopwatch.StartNew();
                CoreApplication.RaiseSuspending();
                // RaiseSuspending waits up to five seconds for deferrals, so finishing under four
                // shows the deferral was completed despite the failed send rather than timed out.
                Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(4));
            }
            finally
            {
                HttpClient.DefaultProxy = proxy;
            }
        }

        [Fact]
        public void TrackEventSendsAnEventWithCountingSerialNumbers()
        {
            _fixture.Resume();
            AppTracker.TrackEvent("Open", "Catalog", "Item", 3);
            AppTracker.TrackEvent("Close");
            Package[] packages = _fixture.Next(2);
            Assert.Equal(new[] { 2, 3 }, packages.Select(p => p.SerialNumber));
            JsonElement command = packages.Single(p => p.Command.Text("ac") == "Open").Command;
            Assert.Equal("event:entity", command.Text("__type"));
            // ty is 1 for an event sent at once; the timed event in the next test carries 2.
            Assert.Equal(1, command.Number("ty"));
            Assert.Equal("Catalog", command.Text("car"));
            Assert.Equal("Item", command.Text("la"));
            Assert.Equal(3, command.Number("va"));

            // Sends less than a second apart still add up to the session's duration.
            for (int i = 0; i < 4; i++)
            {
                Thread.Sleep(700);
                AppTracker.TrackEvent("Tick");
            }
            // Four sends 700 ms apart span 2.8 seconds, so the last header's dur must reach 2 even
            // though no single gap reaches a second.
            Assert.True(_fixture.Next(4).Last().Header.Number("dur") >= 2);
        }

        [Fact]
        public void BeginEventSendsNothingUntilEndEvent()
        {
            _fixture.Resume();
            int eventId = AppTracker.BeginEvent("Play", "Video", "Intro", 7);
            _fixture.AssertNothingSent();
            AppTracker.EndEvent(eventId);
            JsonElement command = _fixture.Next().Command;
            Assert.Equal(2, command.Number("ty"));
            Assert.Equal("Play", command.Text("ac"));
            Assert.Equal("Video", command.Text("car"));
            Assert.Equal("Intro", command.Text("la"));
            Assert.Equal(7, command.Number("va"));
        }

        [Fact]
        public void EndEventSendsOnceAndOnlyForAnOpenId()
        {
            // The fixture's BeginEvent before Initialize had to return -1, the same value
            // tracking-off gives in InvalidConfigLeavesTrackingOff.
            Assert.Equal(-1, _fixture.EarlyEventId);
            _fixture.Resume();

            // Timed events begun and ended on several threads each send once, with their own
            // serial number. Enough begins, right after the launch, that unguarded ones lose
            // entries.
            var eventIds = new int[100000];
            Parallel.For(0, eventIds.Length, i => eventIds[i] = AppTracker.BeginEvent("Play"));
            // Every 100th id is ended, 1000 in all; as Next(1000) sorts by serial number, matching
            // 2 through 1001 shows each end sent once, with no serial number skipped or repeated.
            Parallel.ForEach(eventIds.Where((id, i) => i % 100 == 0), AppTracker.EndEvent);
            Assert.Equal(Enumerable.Range(2, 1000), _fixture.Next(1000).Select(p => p.SerialNumber));

            int eventId = AppTracker.BeginEvent("Play");
            // Of these four ends only the first EndEvent(eventId) may send: -1 and eventId + 1 are
            // expected to match no open event, and the repeat finds it already ended.
            AppTracker.EndEvent(-1);
            AppTracker.EndEvent(eventId + 1);
            AppTracker.EndEvent(eventId);
            AppTracker.EndEvent(eventId);
            Assert.Equal("Play", _fixture.Next().Command.Text("ac"));
            _fixture.AssertNothingSent();
        }

        [Fact]
        public void TrackErrorSendsTheCaughtException()
        {
            _fixture.Resume();
            try
            {
                // Throwing fills the exception's stack trace, which st must carry; a merely
                // constructed exception has none.
                throw new InvalidOperationException("Broken");
            }
            catch (InvalidOperationException exception)
            {
                // The true argument is expected back as ic = 1; the false in the empty-text test
                // gives 0.
                AppTracker.TrackError(exception, true);
            }
            JsonElement command = _fixture.Next().Command;
            Assert.Equal("error:entity", command.Text("__type"));
            Assert.Equal("Broken", command.Text("em"));
            Assert.Equal("System.InvalidOperationException", command.Text("en"));
            Assert.Contains(nameof(TrackErrorSendsTheCaughtException), command.Text("st"));
            Assert.Equal(1, command.Number("ic"));
        }

        [Fact]
        public void EmptyTextsBecomeDefaultsAndEmptyPagesOrNullErrorsAreDropped()
        {
            _fixture.Resume();
            AppTracker.TrackPageView("");
            AppTracker.TrackPageView("Home");
            AppTracker.TrackError((Exception)null, true);
            // Had the empty title counted as a page, starting Home would send it, so silence shows
            // it was dropped; Home stays open and unsent, and the null exception sends nothing.
            _fixture.AssertNothingSent();

            AppTracker.TrackEvent("");
            JsonElement eventCommand = _fixture.Next().Command;
            Assert.Equal(new[] { "-", "-", "-" }, new[] { "ac", "car", "la" }.Select(key => eventCommand.Text(key)));
            AppTracker.TrackError("", false);
            JsonElement errorCommand = _fixture.Next().Command;
            Assert.Equal(new[] { "-", "-", "-" }, new[] { "em", "st", "en" }.Select(key => errorCommand.Text(key)));
            Assert.Equal(0, errorCommand.Number("ic"));
        }

        [Fact]
        public void SetUserIdSendsAUserCommand()
        {
            _fixture.Resume();
            AppTracker.SetUserId("u-42");
            JsonElement command = _fixture.Next().Command;
            Assert.Equal("user:entity", command.Text("__type"));
            Assert.Equal("u-42", command.Text("uid"));
        }

        [Fact]
        public void SetLocationSendsALocationCommand()
        {
            _fixture.Resume();
            AppTracker.SetLocation(121.47f, 31.23f);
            JsonElement command = _fixture.Next().Command;
            Assert.Equal("location:entity", command.Text("__type"));
            Assert.Equal(121.47f, command.GetProperty("lng").GetSingle());
            Assert.Equal(31.23f, command.GetProperty("lat").GetSingle());
        }

        [Fact]
        public void LaunchTellsGyrometerAndCompassApart()
        {
            // The fixture set only an accelerometer, so a compass alone must give co 1 and gy 0;
            // the flag is static, hence the finally block.
            Compass.IsPresent = true;
            try
            {
                JsonElement command = _fixture.Resume().Command;
                Assert.Equal(0, command.Number("gy"));
                Assert.Equal(1, command.Number("co"));
            }
            finally
            {
                Compass.IsPresent = false;
            }
        }

        [Fact]
        public void LaunchCarriesTheScriptAppsOSText()
        {
            // The text set here must reach os at the next launch; null afterwards resets it for
            // later tests.
            ScriptAppTrackerAssistant.SetOSNameAndVersion("Windows 8.1 JS");
            try
            {
                Assert.Equal("Windows 8.1 JS", _fixture.Resume().Command.Text("os"));
            }
            finally
            {
                ScriptAppTrackerAssistant.SetOSNameAndVersion(null);
            }
        }

        [Fact]
        public void ValuableSessionSettingsDecideTheHeaderFlag()
        {
            // The fresh session has no page views and lasts seconds: defaults give 0; negative
            // thresholds still give 0 though any count exceeds them; a page-view threshold of 0
            // gives 1; duration threshold 0 alone gives 1; raising it to 180 seconds leaves
            // neither met, giving 0.
            _fixture.Resume();
            Assert.Equal(0, SendEventAndReadValuableFlag());
            AppTracker.SetValuableSessionPVNumberThreshold(-1);
            AppTracker.SetValuableSessionDurationThreshold(-1);
            Assert.Equal(0, SendEventAndReadValuableFlag());
            AppTracker.SetValuableSessionPVNumberThreshold(0);
            Assert.Equal(1, SendEventAndReadValuableFlag());
            AppTracker.SetValuableSessionPVNumberThreshold(5);
            AppTracker.SetValuableSessionDurationThreshold(0);
            Assert.Equal(1, SendEventAndReadValuableFlag());
            AppTracker.SetValuableSessionDurationThreshold(180);
            Assert.Equal(0, SendEventAndReadValuableFlag());

            // An explicit verdict cannot be taken back within the process, so it comes last.
            AppTracker.SetSessionValuable(true);
            Assert.Equal(1, SendEventAndReadValuableFlag());
        }

        private int SendEventAndReadValuableFlag()
        {
            AppTracker.TrackEvent("Open");
            return _fixture.Next().Header.Number("ss");
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<Config><AppKey>k</AppKey><AppVersion>1</AppVersion></Config>")]
        [InlineData("<MobileDissectorConfig><AppVersion>1</AppVersion></MobileDissectorConfig>")]
        [InlineData("<MobileDissectorConfig><AppKey>k</AppKey></MobileDissectorConfig>")]
        public void InvalidConfigLeavesTrackingOff(string config)
        {
            try
            {
                if (config == null)
                {
                    File.Delete(TrackerFixture.ConfigPath);
                }
                else
                {
                    File.WriteAllText(TrackerFixture.ConfigPath, config);
                }
                // The test expects the resume to read the config file anew; after it no call, the
                // suspend included, may send, and BeginEvent must return -1.
                CoreApplication.RaiseResuming();
                AppTracker.TrackPageView("Home");
                AppTracker.TrackEvent("Open");
                Assert.Equal(-1, AppTracker.BeginEvent("Play"));
                CoreApplication.RaiseSuspending();
                _fixture.AssertNothingSent();
            }
            finally
            {
                // Restoring the text read at fixture start lets the next Resume turn tracking back
                // on.
                File.WriteAllText(TrackerFixture.ConfigPath, _fixture.ValidConfig);
            }
        }
    }
}
