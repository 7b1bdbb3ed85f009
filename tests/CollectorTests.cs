/*
 * Checks how NetworkInfoCollector and SystemInfoCollector turn the static device settings into
 * launch values, each test setting the state it needs and calling a collector directly, without
 * the receiver or the tracker: connection type and carrier from the connection profile, camera
 * type from the video-capture panels, language from the UI culture, device name from the PnP
 * container, and resolution from the script-app assistant.
 */
using System;
using System.Globalization;
using Windows.Devices.Enumeration;
using Windows.Networking.Connectivity;
using Xunit;

namespace Ralnotro.MobileDissector.Tracker.Tests
{
    /// <summary>
    /// The rules by which the collectors read the stand-in device into launch facts.
    /// </summary>
    public class CollectorTests
    {
        /// <summary>
        /// Types 6 and 71 give WIFI and 243 and 244 CELLNETWORK, the carrier being the profile name
        /// only for the latter; other types give "-", and no profile gives NOTAVAILABLE.
        /// </summary>
        [Theory]
        [InlineData(6u, "WIFI", "-")]
        [InlineData(71u, "WIFI", "-")]
        [InlineData(243u, "CELLNETWORK", "Carrier")]
        [InlineData(244u, "CELLNETWORK", "Carrier")]
        [InlineData(1u, "-", "-")]
        [InlineData(null, "NOTAVAILABLE", "-")]
        public void ConnectionTypeAndCarrierFollowTheAdapter(uint? ianaInterfaceType, string connectionType, string carrier)
        {
            NetworkInformation.InternetConnectionProfile = null;
            if (ianaInterfaceType.HasValue)
            {
                NetworkInformation.InternetConnectionProfile = new ConnectionProfile { ProfileName = "Carrier", NetworkAdapter = new NetworkAdapter { IanaInterfaceType = ianaInterfaceType.Value } };
            }
            var collector = new NetworkInfoCollector();
            Assert.Equal(connectionType, collector.GetInternetConnectionType());
            Assert.Equal(carrier, collector.GetCarrier());
        }

        /// <summary>
        /// Each word adds one camera on that panel and "-" one without an enclosure location: none
        /// gives None, Back with Front gives FrontAndBack, a camera without location gives Unknown.
        /// </summary>
        [Theory]
        [InlineData("", (int)CameraType.None)]
        [InlineData("Front", (int)CameraType.Front)]
        [InlineData("Back", (int)CameraType.Back)]
        [InlineData("Back Front", (int)CameraType.FrontAndBack)]
        [InlineData("-", (int)CameraType.Unknown)]
        public void CameraTypeFollowsThePanels(string panels, int cameraType)
        {
            DeviceInformation.VideoCapturePanels.Clear();
            foreach (string panel in panels.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (panel == "-")
                {
                    DeviceInformation.VideoCapturePanels.Add(null);
                }
                else
                {
                    DeviceInformation.VideoCapturePanels.Add(Enum.Parse<Panel>(panel));
                }
            }
            Assert.Equal((CameraType)cameraType, new SystemInfoCollector().GetCameraType());
        }

        /// <summary>
        /// Chinese tags lose the script subtag, zh-Hans-CN becoming zh-CN; other names are
        /// lowercased whole.
        /// </summary>
        [Theory]
        [InlineData("zh-Hans-CN", "zh-CN")]
        [InlineData("zh-Hant-TW", "zh-TW")]
        [InlineData("fr-FR", "fr-fr")]
        public void PreferredLanguageShortensChineseTagsAndLowersOthers(string culture, string language)
        {
            CultureInfo previous = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo(culture);
                Assert.Equal(language, new SystemInfoCollector().GetOSPreferredLanguage());
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
        }

        /// <summary>
        /// The name is model and number, "Surface (1516)"; a container not marked local machine
        /// gives "- (-)".
        /// </summary>
        [Theory]
        [InlineData(true, "Surface (1516)")]
        [InlineData(false, "- (-)")]
        public void DeviceNameComesOnlyFromTheLocalMachineContainer(bool isLocalMachine, string deviceName)
        {
            TrackerFixture.DescribeContainer(isLocalMachine);
            Assert.Equal(deviceName, new SystemInfoCollector().GetDeviceName());
        }

        [Fact]
        public void ResolutionIsWhatTheScriptAppSetElseDefault()
        {
            // The "-" default holds only while nothing in the process has set a resolution, and
            // the 1366 by 768 set here stays for later tests.
            Assert.Equal("-", new SystemInfoCollector().GetScreenResolution());
            ScriptAppTrackerAssistant.SetScreenResolution(1366, 768);
            Assert.Equal("1366*768", new SystemInfoCollector().GetScreenResolution());
        }
    }
}
