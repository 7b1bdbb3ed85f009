/*
 * Builds the one tracker the AppTracker tests share: a receiver on a free loopback port queues
 * each body, HttpClient.DefaultProxy sends everything there, the static Windows settings describe
 * a device, and calls made before Initialize must send nothing, so the first body taken is the
 * launch. Tests then take bodies with Next or AssertNothingSent, read them as Package, and start
 * fresh sessions with Resume.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using Receiver;
using Windows.ApplicationModel.Core;
using Windows.Devices.Enumeration;
using Windows.Devices.Enumeration.Pnp;
using Windows.Devices.Sensors;
using Windows.Networking.Connectivity;
using Xunit;

// AppTracker and the stand-ins hold process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralnotro.MobileDissector.Tracker.Tests
{
    [CollectionDefinition("AppTracker")]
    public class AppTrackerCollection : ICollectionFixture<TrackerFixture>
    {
    }

    /// <summary>
    /// The server stand-in on a free port, reached through the proxy setting, and the process's
    /// one AppTracker, initialized on a described device after calls that must be dropped.
    /// </summary>
    public sealed class TrackerFixture : IDisposable
    {
        public static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "MobileDissectorConfig.xml");

        private readonly BlockingCollection<string> _bodies = new BlockingCollection<string>();
        private readonly AnalyticsReceiver _receiver;

        public TrackerFixture()
        {
            // Binding port 0 lets the operating system choose a free port, which is read and then
            // released for the receiver to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _receiver = new AnalyticsReceiver(port, _bodies.Add);
            // Every HttpClient send now goes through the receiver as a proxy; its "+" prefix
            // accepts the request whatever Host it names.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);

            Accelerometer.IsPresent = true;
            DeviceInformation.VideoCapturePanels.Clear();
            DeviceInformation.VideoCapturePanels.Add(Panel.Back);
            NetworkInformation.InternetConnectionProfile = new ConnectionProfile { ProfileName = "Home", NetworkAdapter = new NetworkAdapter { IanaInterfaceType = 71 } };
            DescribeContainer(true);

            // None of these calls before Initialize may send, else its body would be taken below
            // in place of the launch; EndEvent(1) names an id no BeginEvent returned, as
            // EarlyEventId is expected to be -1.
            AppTracker.TrackPageView("Early");
            AppTracker.TrackEvent("Early");
            EarlyEventId = AppTracker.BeginEvent("Early");
            AppTracker.EndEvent(1);
            AppTracker.TrackError("Early", true);
            AppTracker.SetUserId("early");
            AppTracker.SetLocation(1, 2);
            AppTracker.Initialize();
            Launch = Next();
        }

        /// <summary>
        /// Auto-property initializers run before the constructor body, so this is the config file
        /// as found before any test rewrites it.
        /// </summary>
        public string ValidConfig { get; } = File.ReadAllText(ConfigPath);

        public int EarlyEventId { get; }

        public Package Launch { get; }

        public static void DescribeContainer(bool isLocalMachine)
        {
            PnpObject.ContainerProperties.Clear();
            PnpObject.ContainerProperties["System.Devices.LocalMachine"] = isLocalMachine;
            PnpObject.ContainerProperties["System.Devices.Manufacturer"] = "Ralnotro";
            PnpObject.ContainerProperties["System.Devices.ModelName"] = "Surface";
            PnpObject.ContainerProperties["System.Devices.ModelNumber"] = "1516";
        }

        public Package Next()
        {
            string body;
            Assert.True(_bodies.TryTake(out body, TimeSpan.FromSeconds(10)), "No package arrived.");
            return new Package(body);
        }

        /// <summary>
        /// Sends may overtake each other, so the packages come in serial-number order.
        /// </summary>
        public Package[] Next(int count)
        {
            return Enumerable.Range(0, count).Select(i => Next()).OrderBy(p => p.SerialNumber).ToArray();
        }

        public void AssertNothingSent()
        {
            string body;
            // Half a second of silence counts as nothing sent; on failure the message shows the
            // body that did arrive.
            Assert.False(_bodies.TryTake(out body, TimeSpan.FromMilliseconds(500)), "Unexpected package: " + body);
        }

        /// <summary>
        /// A new tracker through the stand-in's resume; returns its launch package.
        /// </summary>
        public Package Resume()
        {
            string stale;
            // Bodies left over by an earlier test are dropped so the next one taken is this
            // resume's launch.
            while (_bodies.TryTake(out stale))
            {
            }
            CoreApplication.RaiseResuming();
            return Next();
        }

        public void Dispose()
        {
            _receiver.Dispose();
        }
    }

    /// <summary>
    /// A body that the server stand-in received, "v=...&amp;json=...", with its JSON parsed.
    /// </summary>
    public sealed class Package
    {
        public Package(string body)
        {
            string marker = "&json=";
            // Everything after the first "&json=" is parsed as JSON as it stands.
            JsonElement json = JsonDocument.Parse(body.Substring(body.IndexOf(marker) + marker.Length)).RootElement;
            Header = json.GetProperty("da");
            Commands = json.GetProperty("cs").EnumerateArray().ToArray();
        }

        public JsonElement Header { get; }

        public JsonElement[] Commands { get; }

        public JsonElement Command
        {
            // Fails the test unless the package holds exactly one command.
            get { return Assert.Single(Commands); }
        }

        public int SerialNumber
        {
            get { return Header.Number("sn"); }
        }
    }

    public static class JsonElementExtensions
    {
        public static string Text(this JsonElement element, string key)
        {
            return element.GetProperty(key).GetString();
        }

        public static int Number(this JsonElement element, string key)
        {
            return element.GetProperty(key).GetInt32();
        }
    }
}
