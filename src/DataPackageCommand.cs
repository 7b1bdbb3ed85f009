/*
 * Abstract base of the commands a DataPackage carries; the KnownType attributes let the data
 * contract serializer handle the six listed subclasses polymorphically.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [KnownType(typeof(UserIdCommand))]
    [KnownType(typeof(PageViewCommand))]
    [KnownType(typeof(LaunchingCommand))]
    [KnownType(typeof(LocationCommand))]
    [KnownType(typeof(EventCommand))]
    [KnownType(typeof(ErrorCommand))]
    abstract partial class DataPackageCommand
    {
        protected DataPackageCommand()
        {
        }
    }
}
