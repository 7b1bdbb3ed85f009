// Stand-in for the Windows Runtime (sensors, device enumeration, connectivity and user
// preferences), which these machines lack. The device's facts are plain settable state, empty
// until the host describes the device.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Devices.Sensors
{
    /// <summary>
    /// A sensor kind: GetDefault gives one where the host has set IsPresent, else null.
    /// </summary>
    public abstract class Sensor<TSensor> where TSensor : Sensor<TSensor>, new()
    {
        public static bool IsPresent { get; set; }

        public static TSensor GetDefault()
        {
            if (IsPresent)
            {
                return new TSensor();
            }
            else
            {
                return null;
            }
        }
    }

    public sealed class Accelerometer : Sensor<Accelerometer>
    {
    }

    public sealed class Compass : Sensor<Compass>
    {
    }

    public sealed class Gyrometer : Sensor<Gyrometer>
    {
    }
}

namespace Windows.Devices.Enumeration
{
    /// <summary>
    /// The stand-in knows the device's cameras only.
    /// </summary>
    public enum DeviceClass
    {
        VideoCapture = 4,
    }

    public enum Panel
    {
        Unknown = 0,
        Front = 1,
        Back = 2,
        Top = 3,
        Bottom = 4,
        Left = 5,
        Right = 6,
    }

    public sealed class EnclosureLocation
    {
        public Panel Panel { get; internal set; }
    }

    public sealed class DeviceInformation
    {
        /// <summary>
        /// Host side: one entry a camera, with the panel it sits on, or null where it has no
        /// enclosure location.
        /// </summary>
        public static List<Panel?> VideoCapturePanels { get; } = new List<Panel?>();

        public EnclosureLocation EnclosureLocation { get; private set; }

        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(DeviceClass deviceClass)
        {
            var devices = new List<DeviceInformation>();
            foreach (Panel? panel in VideoCapturePanels)
            {
                var device = new DeviceInformation();
                if (panel.HasValue)
                {
                    device.EnclosureLocation = new EnclosureLocation { Panel = panel.Value };
                }
                devices.Add(device);
            }
            return new AsyncOperation<DeviceInformationCollection>(Task.FromResult(new DeviceInformationCollection(devices)));
        }
    }

    public sealed class DeviceInformationCollection : ReadOnlyCollection<DeviceInformation>
    {
        internal DeviceInformationCollection(IList<DeviceInformation> devices) : base(devices)
        {
        }
    }
}

namespace Windows.Devices.Enumeration.Pnp
{
    public enum PnpObjectType
    {
        DeviceContainer = 2,
    }

    public sealed class PnpObject
    {
        /// <summary>
        /// Host side: the properties of the one device container that the stand-in knows.
        /// </summary>
        public static Dictionary<string, object> ContainerProperties { get; } = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> Properties { get; private set; }

        /// <summary>
        /// Gives those of the container's properties that were asked for.
        /// </summary>
        public static IAsyncOperation<PnpObject> CreateFromIdAsync(PnpObjectType type, string id, IEnumerable<string> requestedProperties)
        {
            var properties = new Dictionary<string, object>();
            foreach (string key in requestedProperties)
            {
                object value;
                if (ContainerProperties.TryGetValue(key, out value))
                {
                    properties[key] = value;
                }
            }
            return new AsyncOperation<PnpObject>(Task.FromResult(new PnpObject { Properties = properties }));
        }
    }
}

namespace Windows.Networking.Connectivity
{
    public static class NetworkInformation
    {
        /// <summary>
        /// Host side: the connection to the internet, null where there is none.
        /// </summary>
        public static ConnectionProfile InternetConnectionProfile { get; set; }

        public static ConnectionProfile GetInternetConnectionProfile()
        {
            return InternetConnectionProfile;
        }
    }

    public sealed class ConnectionProfile
    {
        public string ProfileName { get; set; }

        public NetworkAdapter NetworkAdapter { get; set; }
    }

    public sealed class NetworkAdapter
    {
        public uint IanaInterfaceType { get; set; }
    }
}

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        /// <summary>
        /// The current UI culture's name, "en-US" where it is the invariant culture.
        /// </summary>
        public static IReadOnlyList<string> Languages
        {
            get
            {
                string name = CultureInfo.CurrentUICulture.Name;
                if (name.Length == 0)
                {
                    name = "en-US";
                }
                return new[] { name };
            }
        }
    }
}
