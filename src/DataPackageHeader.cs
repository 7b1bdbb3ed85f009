/*
 * Holds the session header serialized under the package's "da" key; DataPackage's constructor
 * fills every property except SessionId, writing 1 into SendingPolicy and 0 into the three
 * flag-like ints.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract]
    class DataPackageHeader
    {
        [DataMember(Name = "sid")]
        public string SessionId { get; set; }

        [DataMember(Name ="sn")]
        public int SerialNumber { get; set; }

        [DataMember(Name="sp")]
        public int SendingPolicy { get; set; }

        [DataMember(Name="dur")]
        public int Duration { get; set; }

        [DataMember(Name="ise")]
        public int IsEnded { get; set; }

        [DataMember(Name="ss")]
        public int IsEfficientSession { get; set; }

        [DataMember(Name = "ak")]
        public string AppKey { get; set; }
    }

}
