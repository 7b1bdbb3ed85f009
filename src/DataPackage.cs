using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    /// <summary>
    /// Serialized payload: header and commands; Version is excluded from the serialized data.
    /// </summary>
    [DataContract]
    class DataPackage
    {
        public DataPackage()
        {
            Commands = new List<DataPackageCommand>();
        }

        [IgnoreDataMember]
        public string Version { get; set; }

        [DataMember(Name = "header")]
        public DataPackageHeader Header { get; set; }

        [DataMember(Name = "commands")]
        public IList<DataPackageCommand> Commands;
    }
}
