/*
 * Defines the root object posted to the tracking endpoint and builds its starting state: a header
 * with fixed policy values and a command list holding one LaunchingCommand stamped with the
 * construction time. DataSender later looks that launch command up, stamps its sending time and
 * serializes the whole package to JSON under the short DataMember names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract(Name="DataPackage")]
    partial class DataPackage
    {
        [DataMember(Name ="v")]
        public string Version;

        [DataMember(Name="czn")]
        public string CzName;

        [DataMember(Name="chn")]
        public string ChName;

        [DataMember(Name="da")]
        public DataPackageHeader Header;

        [DataMember(Name="cs")]
        public List<DataPackageCommand> Commands;


        /// <summary>
        /// Only czName, appKey, serialNumber and appVersion come from the caller; the header's
        /// SessionId is left null and the launch command's device fields stay null or 0 here.
        /// </summary>
        public DataPackage(string czName, string appKey, int serialNumber, string appVersion)
        {
            Version = "1.0";
            CzName = czName;
            ChName = "";
            Header = new DataPackageHeader();
            Header.SendingPolicy = 1;
            Header.Duration = 0;
            Header.IsEnded = 0;
            Header.IsEfficientSession = 0;
            Header.SerialNumber = serialNumber;
            Header.AppKey = appKey;

            Commands = new List<DataPackageCommand>();
            LaunchingCommand launchCommand = new LaunchingCommand();
            launchCommand.Platform = 6;
            launchCommand.CustomizedVersion = "Default";
            launchCommand.TimeZone = "UTC";
            launchCommand.IsRoot = 0;
            launchCommand.PromotionChannel = " ";
            launchCommand.CustomProperty1 = " ";
            launchCommand.CustomProperty2 = " ";
            launchCommand.CustomProperty3 = " ";
            launchCommand.CustomProperty4 = " ";
            launchCommand.CustomProperty5 = " ";
            DateTime now = DateTime.Now;
            launchCommand.HappenTime = TimeUtility.GetDateTimeString(now);
            // Placeholder in the same yyyy-MM-dd HH:mm:ss shape; DataSender overwrites it just
            // before posting.
            launchCommand.SendingTime = "0001-01-01 00:00:00";
    
            launchCommand.AppVersion = appVersion;

            Commands.Add(launchCommand);
        }
    }
}
