using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    /// <summary>
    /// Empty base so the command list can hold every command type; each subclass supplies its own
    /// contract name.
    /// </summary>
    [DataContract(Name="dataPackageCommand")]
    abstract partial class DataPackageCommand
    {
    }
}
