/*
 * Gathers device and environment facts: a stored device id, hardware model data from the PnP
 * device container, sensor and camera presence, screen size, OS name, preferred language and
 * time-zone offset. The hardware query and the camera scan are cached in fields, so each runs once
 * per instance after it completes and later calls return the stored result. Asynchronous Windows
 * Runtime calls are wrapped in tasks and waited on, so every public method is synchronous and
 * blocks its caller. Values that cannot be read come back as "-" through DefaultValues.
 */
using System;
using System.Linq;
using Windows.Devices.Sensors;
using Windows.Storage.Streams;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.System.UserProfile;
using Windows.Devices.Enumeration.Pnp;


namespace Ralnotro.MobileDissector.Tracker
{
    class SystemInfoCollector
    {
        #region Fields

        /// <summary>
        /// The key under which the device id is stored.
        /// </summary>
        private const string DeviceIdKey = "SysInfo_DeviceId";

        /// <summary>
        /// The device hardware information
        /// </summary>
        private DeviceHardwareInformation _deviceHardwareInformation;

        /// <summary>
        /// whether the camera type has been checked.
        /// </summary>
        private bool _isCameraTypeChecked;

        /// <summary>
        /// The Operation System Name
        /// </summary>
        private string _osName;

        /// <summary>
        /// The camera type
        /// </summary>
        private CameraType _cameraType = CameraType.Unknown;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the device id.
        /// </summary>
        /// <returns>Returns the device id.</returns>
        public string GetDeviceId()
        {
            // The id is looked up under DeviceIdKey in DataStore.Default; the first call creates
            // it and every later call that finds the key returns the stored text instead.
            var dataStore = DataStore.Default;
            if (dataStore.ContainsKey(DeviceIdKey))
            {
                // The cast assumes the stored value is a string; any other type under this key
                // would throw InvalidCastException.
                return (string)dataStore[DeviceIdKey];
            }
            // Format N writes the GUID as 32 hexadecimal digits without hyphens or braces.
            var toStoreString = Guid.NewGuid().ToString("N");
            // Storing before returning keeps the id the same for later lookups; without it each
            // call would make a new one.
            dataStore[DeviceIdKey] = toStoreString;
            return toStoreString;
        }

        /// <summary>
        /// Returns the device name, i.e. (Model Number)
        /// </summary>
        /// <returns>Returns the device name</returns>
        public string GetDeviceName()
        {
            // After this call the field is non-null, because FillDeviceHardwareInformation assigns
            // an object on every path, including when an exception is caught.
            FillDeviceHardwareInformation();
            // With no data this gives "- (-)"; a device reporting model name X and model number Y
            // gives "X (Y)".
            return string.Format("{0} ({1})",this._deviceHardwareInformation.ModelName,this._deviceHardwareInformation.ModelNumber);
        }


        /// <summary>
        /// Returns the device manufacturer.
        /// </summary>
        /// <returns>Returns the device manufacturer.</returns>
        public string GetManufacturer()
        {
            FillDeviceHardwareInformation();
            // Stays "-" when the query failed, returned nothing, or did not report a local
            // machine.
            return _deviceHardwareInformation.Manufacturer;
        }

        /// <summary>
        /// Returns the screen resolution
        /// </summary>
        /// <returns>returns the screen resolution</returns>
        public string GetScreenResolution()
        {
            // A null result from ScriptAppTrackerAssistant turns into "-"; otherwise the size is
            // rendered as Width*Height, for example 480*800.
            ScreenResolution screen = ScriptAppTrackerAssistant.GetScreenResolution();
            if (screen == null)
            {
                return DefaultValues.DefaultTextValue;
            }

            return screen.ToString();
        }

        /// <summary>
        /// Returns whether device supports gyrometer
        /// </summary>
        /// <returns>Returns whether device supports gyrometer</returns>
        public bool IsGyrometerExist()
        {
            // GetDefault returns null when no such sensor exists, which is the only thing checked
            // here; the sensor object itself is discarded.
            Gyrometer gyrometer = Gyrometer.GetDefault();
            if (gyrometer == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns whether device supports accelerometer
        /// </summary>
        /// <returns>true if the accelerometer exists</returns>
        public bool IsAccelerometerExist()
        {
            // Same null check as IsGyrometerExist, applied to the accelerometer.
            Accelerometer accelerometer = Accelerometer.GetDefault();
            if (accelerometer == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns whether device supports compass
        /// </summary>
        /// <returns>Returns whether device supports compass</returns>
        public bool IsCompassExist()
        {
            Compass compass = Compass.GetDefault();
            if (compass == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns whether device supports gps or not
        /// </summary>
        /// <returns>return whether device supports gps or not</returns>
        public ExistInfo GetGpsExistInfo()
        {
            // No hardware is queried; the answer is always ExistInfo.Unknown.
            return ExistInfo.Unknown;
        }

        /// <summary>
        /// Returns the camera type
        /// </summary>
        /// <returns>Returns the camera type</returns>
        public CameraType GetCameraType()
        {
            // The cached answer is used only after a scan finished; if a scan throws, the flag
            // stays false and the next call scans again.
            if (_isCameraTypeChecked)
            {
                return _cameraType;
            }
            // The scan runs on a worker task and this thread blocks on task.Wait, so the caller
            // gets a plain value; a failure inside surfaces as an AggregateException from Wait.
            var task = Task.Factory.StartNew(() =>
            {
                // FindAllAsync is converted to a Task and waited on inside the worker, listing
                // every video capture device.
                Task<DeviceInformationCollection> camTask = DeviceInformation.FindAllAsync(DeviceClass.VideoCapture).AsTask();
                camTask.Wait();
                DeviceInformationCollection devices = camTask.Result;

                bool hasFrontCamera = false;
                bool hasBackCamera = false;

                foreach (var cam in devices)
                {
                    EnclosureLocation camLoc = cam.EnclosureLocation;
                    // Devices without an enclosure location give no panel information and are
                    // skipped, though they still count toward devices.Count below.
                    if (camLoc == null)
                    {
                        continue;
                    }
                    // Only Front and Back panels set a flag; every other panel is ignored.
                    switch (camLoc.Panel)
                    {
                        case Panel.Unknown:
                            break;
                        case Panel.Front:
                            hasFrontCamera = true;
                            break;
                        case Panel.Back:
                            hasBackCamera = true;
                            break;
                        case Panel.Top:
                            break;
                        case Panel.Left:
                            break;
                        case Panel.Right:
                            break;
                        case Panel.Bottom:
                            break;
                    }
                }

                CameraType cameraType = CameraType.Unknown;
                // if count > 0, then this system does have video capture devices
                if (devices.Count > 0)
                {
                    // Example: one back and one front camera give FrontAndBack; a single back
                    // camera gives Back.
                    if (hasBackCamera && hasFrontCamera == true)
                    {
                        cameraType = CameraType.FrontAndBack;
                    }
                    else if (hasBackCamera == true && hasFrontCamera == false)
                    {
                        cameraType = CameraType.Back;
                    }
                    else if (hasBackCamera == false && hasFrontCamera == true)
                    {
                        cameraType = CameraType.Front;
                    }
                    else
                    {
                        // Reached when cameras exist but none reports a front or back panel, for
                        // instance a camera with no enclosure location.
                        cameraType = CameraType.Unknown;
                    }
                }
                else
                {
                    // No video capture devices at all is reported as None, which differs from
                    // Unknown.
                    cameraType = CameraType.None;
                }
                return cameraType;
            });
            task.Wait();
            // Result and flag are written together after a successful scan, which makes later
            // calls return without scanning.
            _cameraType = task.Result;
            _isCameraTypeChecked = true;
            return _cameraType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the device hardware information
        /// </summary>
        private void FillDeviceHardwareInformation()
        {
            // A non-null field means the query already ran, whether it succeeded or fell back to
            // defaults, so it is not repeated on this instance.
            if (this._deviceHardwareInformation != null)
            {
                return;
            }
            try
            {
                // The PnP query runs on a worker task and is blocked on through task.Result; any
                // exception, wrapped or not, is caught below and yields default values.
                Task<DeviceHardwareInformation> task = Task.Factory.StartNew(() =>
                {
                    var pnpObj = PnpObject.CreateFromIdAsync(PnpObjectType.DeviceContainer, "{00000000-0000-0000-FFFF-FFFFFFFFFFFF}",
                        new[] { "System.ItemNameDisplay", 
                            "System.Devices.LocalMachine",
                            "System.Devices.DeviceDescription1",
                            "System.Devices.DeviceDescription2", 
                            "System.Devices.Manufacturer",
                            "System.Devices.ModelName",
                            "System.Devices.ModelNumber",
                            "System.Devices.FriendlyName"}).AsTask().Result;
                    // Starts from all-"-" values and IsLocalMachine false, so an empty result is
                    // treated like a non-local device.
                    DeviceHardwareInformation deviceHardwareInformation = new DeviceHardwareInformation();
                    // No result
                    if (pnpObj == null || pnpObj.Properties == null || pnpObj.Properties.Count == 0)
                    {
                        return deviceHardwareInformation;
                    }
                    // Each key is copied only if present; absent ones keep "-". A value of another
                    // type than string would make its cast throw, which the outer catch turns into
                    // defaults.
                    var resultProperties = pnpObj.Properties;
                    if (resultProperties.ContainsKey("System.ItemNameDisplay"))
                    {
                        deviceHardwareInformation.ItemNameDisplay = (string)pnpObj.Properties["System.ItemNameDisplay"];
                    }
                    if (resultProperties.ContainsKey("System.Devices.LocalMachine"))
                    {
                        // The converted value decides below whether any of the collected data is
                        // kept.
                        deviceHardwareInformation.IsLocalMachine = Convert.ToBoolean(pnpObj.Properties["System.Devices.LocalMachine"]);
                    }
                    if (resultProperties.ContainsKey("System.Devices.DeviceDescription1"))
                    {
                        deviceHardwareInformation.DeviceDescription1 = (string)pnpObj.Properties["System.Devices.DeviceDescription1"];
                    }
                    if (resultProperties.ContainsKey("System.Devices.DeviceDescription2"))
                    {
                        deviceHardwareInformation.DeviceDescription2 = (string)pnpObj.Properties["System.Devices.DeviceDescription2"];
                    }
                    if (resultProperties.ContainsKey("System.Devices.Manufacturer"))
                    {
                        deviceHardwareInformation.Manufacturer = (string)pnpObj.Properties["System.Devices.Manufacturer"];
                    }
                    if (resultProperties.ContainsKey("System.Devices.ModelName"))
                    {
                        deviceHardwareInformation.ModelName = (string)pnpObj.Properties["System.Devices.ModelName"];
                    }
                    if (resultProperties.ContainsKey("System.Devices.ModelNumber"))
                    {
                        deviceHardwareInformation.ModelNumber = (string)pnpObj.Properties["System.Devices.ModelNumber"];
                    }
                    if (resultProperties.ContainsKey("System.Devices.FriendlyName"))
                    {
                        deviceHardwareInformation.FriendlyName = (string)pnpObj.Properties["System.Devices.FriendlyName"];
                    }
                    return deviceHardwareInformation;
                });
                var deviceHardwareInformation = task.Result;
                // Data is kept only when the container reports itself as the local machine;
                // otherwise every field goes back to "-", including a manufacturer that was read.
                if (deviceHardwareInformation.IsLocalMachine == false)
                {
                    this._deviceHardwareInformation = new DeviceHardwareInformation();
                }
                else
                {
                    _deviceHardwareInformation = deviceHardwareInformation;
                }
            }
            catch (Exception)
            {
                // Assigning here too keeps the field non-null, so callers never see a null object
                // and the query is not retried.
                _deviceHardwareInformation = new DeviceHardwareInformation();
            }
        }

        /// <summary>
        /// Reads the first entry of the user's language list, lower-cases it and maps the five
        /// script-tagged Chinese tags to region-only forms; for example zh-Hant-TW becomes zh-TW.
        /// </summary>
        public string GetOSPreferredLanguage()
        {
            string lowerCaseString = GlobalizationPreferences.Languages[0].ToLower();
            if (lowerCaseString.Equals("zh-hans-cn"))
            {
                return "zh-CN";
            }
            else if (lowerCaseString.Equals("zh-hans-sg"))
            {
                return "zh-SG";
            }
            else if (lowerCaseString.Equals("zh-hant-mo"))
            {
                return "zh-MO";

            }
            else if (lowerCaseString.Equals("zh-hant-hk"))
            {
                return "zh-HK";
            }
            else if (lowerCaseString.Equals("zh-hant-tw"))
            {
                return "zh-TW";
            }
            else
            {
                // Any other tag is returned lower-cased, so en-US comes back as en-us.
                return lowerCaseString;
            }
        }


        /// <summary>
        /// Returns the Operation System Name
        /// </summary>
        /// <returns>Operation System Name</returns>
        public string GetOSName()
        {
            // The text a script app supplied, else fixed text; the OS version is not queried.
            string osNameAndVersion = ScriptAppTrackerAssistant.GetOSNameAndVersion();
            if (osNameAndVersion != null)
            {
                return osNameAndVersion;
            }
            // Fallback when no script app supplied a name.
            return "windows 8";
        }

        /// <summary>
        /// Returns the system TimeZone offset from UTC, i.e. if user set the TimeZone to "+08" 
        /// will return "08"
        /// </summary>
        /// <returns>The system TimeZone offset from UTC</returns>
        public string GetTimeZoneOffSet()
        {
            // BaseUtcOffset is the standard offset without daylight saving, and the cast cuts off
            // fractions toward zero: +05:30 gives 5 and -03:30 gives -3.
            int timezoneInteger = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalHours;

            // D2 pads to two digits and keeps the sign, so 8 becomes "08" and -5 becomes "-05"; no
            // plus sign is written.
            return string.Format("{0:D2}", timezoneInteger);
        }


        /// <summary>
        /// Device Hardware Information related to model
        /// </summary>
        private class DeviceHardwareInformation
        {
            /// <summary>
            /// Every text property starts as "-" and IsLocalMachine as false, which is the state
            /// FillDeviceHardwareInformation falls back to on failure.
            /// </summary>
            public DeviceHardwareInformation()
            {
                // add default value first
                Manufacturer = DefaultValues.DefaultTextValue;
                ItemNameDisplay = DefaultValues.DefaultTextValue;
                DeviceDescription1 = DefaultValues.DefaultTextValue;
                DeviceDescription2 = DefaultValues.DefaultTextValue;
                FriendlyName = DefaultValues.DefaultTextValue;
                ModelName = DefaultValues.DefaultTextValue;
                ModelNumber = DefaultValues.DefaultTextValue;
                IsLocalMachine = false;
            }
            public string Manufacturer { get; set; }
            public string ItemNameDisplay { get; set; }
            public string DeviceDescription1 { get; set; }
            public string DeviceDescription2 { get; set; }
            public string FriendlyName { get; set; }
            public string ModelName { get; set; }
            public string ModelNumber { get; set; }
            public bool IsLocalMachine { get; set; }
        }


        #endregion
    }
}
