/*
 * Describes one error entry for the command list, serialized as contract "error" in namespace
 * "entity" with short keys; HappenTime is held as text and IsCaught as an int rather than a bool.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract(Name = "error", Namespace = "entity")]
    class ErrorCommand : DataPackageCommand
    {
        [DataMember(Name= "em")]
        public string Message { get; set; }

        [DataMember(Name = "en")]
        public string ExceptionName { get; set; }

        [DataMember(Name="st")]
        public string StackTrace { get; set; }

        [DataMember(Name="rda")]
        public string HappenTime { get; set; }

        [DataMember(Name="ic")]
        public int IsCaught { get; set; }
    }
}
