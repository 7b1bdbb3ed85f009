using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    /// <summary>
    /// Serialized payload: version, header and commands, declared in DataPackage.Contract.cs.
    /// </summary>
    partial class DataPackage
    {
        public DataPackage()
        {
            Commands = new List<DataPackageCommand>();
        }
    }
}
