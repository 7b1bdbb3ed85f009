/*
 * Describes one custom event entry, serialized as contract "event" in namespace "entity". Its "ac"
 * key also appears in LaunchingCommand, which causes no clash because each command is serialized
 * as its own JSON object.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract(Name="event", Namespace= "entity")]
    class EventCommand : DataPackageCommand
    {
        [DataMember(Name="ac")]
        public string Action { get; set; }

        [DataMember(Name="car")]
        public string Category { get; set; }

        [DataMember(Name = "ty")]
        public int EventType { get; set; }

        [DataMember(Name="la")]
        public string Label { get; set; }

        [DataMember(Name="va")]
        public int Value { get; set; }

        [DataMember(Name = "edu")]
        public int Duration { get; set; }

        [DataMember(Name = "eda")]
        public string HappenTime { get; set; }
    }
}
