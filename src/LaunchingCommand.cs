/*
 * Carries the device, app and environment description sent in each package as contract "launch" in
 * namespace "entity". DataPackage's constructor fills Platform, CustomizedVersion, TimeZone,
 * IsRoot, PromotionChannel, the five custom properties, AppVersion and both times, and DataSender
 * overwrites SendingTime just before posting. The other members start as null or 0.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract(Name = "launch", Namespace = "entity")]
    class LaunchingCommand : DataPackageCommand
    {
        [DataMember(Name = "di")]
        public string DeviceId { get; set; }

        [DataMember(Name = "dn")]
        public string DeviceName { get; set; }

        [DataMember(Name = "mr")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// ScreenResolution.ToString and SystemInfoCollector.GetScreenResolution produce text of
        /// the form Width*Height, for example 480*800.
        /// </summary>
        [DataMember(Name = "rn")]
        public string Resolution { get; set; }

        /// <summary>
        /// Sensor flags are ints here, whereas SystemInfoCollector's sensor checks return bool, so
        /// a value must be converted before assignment.
        /// </summary>
        [DataMember(Name = "gy")]
        public int IsGyroscopeExist { get; set; }

        [DataMember(Name = "ha")]
        public int IsAccelerometerSensorExist { get; set; }

        [DataMember(Name = "co")]
        public int IsCompassExist { get; set; }

        [DataMember(Name = "gps")]
        public int IsGpsExist { get; set; }

        /// <summary>
        /// An int, while SystemInfoCollector.GetCameraType returns a CameraType enum.
        /// </summary>
        [DataMember(Name = "ca")]
        public int CameraType { get; set; }

        [DataMember(Name = "pl")]
        public int Platform { get; set; }

        [DataMember(Name = "os")]
        public string OperationSystem { get; set; }

        [DataMember(Name ="md")]
        public string CustomizedVersion { get; set; }

        /// <summary>
        /// A string, matching NetworkInfoCollector.GetInternetConnectionType, which yields texts
        /// such as WIFI or "-".
        /// </summary>
        [DataMember(Name ="ac")]
        public string InternetConnectionType { get; set; }

        [DataMember(Name="cr")]
        public string Carrier { get; set; }

        [DataMember(Name="l")]
        public string Language { get; set; }

        [DataMember(Name="tz")]
        public string TimeZone { get; set; }

        [DataMember(Name="jb")]
        public int IsJailBreak { get; set; }

        [DataMember(Name ="pr")]
        public int IsCracked { get; set; }

        [DataMember(Name = "ro")]
        public int IsRoot { get; set; }

        [DataMember(Name = "av")]
        public string AppVersion { get; set; }

        [DataMember(Name = "ch")]
        public string PromotionChannel { get; set; }

        [DataMember(Name = "c1")]
        public string CustomProperty1 { get; set; }

        [DataMember(Name = "c2")]
        public string CustomProperty2 { get; set; }

        [DataMember(Name = "c3")]
        public string CustomProperty3 { get; set; }

        [DataMember(Name = "c4")]
        public string CustomProperty4 { get; set; }

        [DataMember(Name = "c5")]
        public string CustomProperty5 { get; set; }

        [DataMember(Name="lda")]
        public string HappenTime { get; set; }

        /// <summary>
        /// Starts as a placeholder from DataPackage and is overwritten with the current local time
        /// by DataSender.RequestSendDataAsync.
        /// </summary>
        [DataMember(Name="sda")]
        public string SendingTime { get; set; }
    }
}
