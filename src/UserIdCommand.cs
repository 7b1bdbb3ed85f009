/*
 * Links a user id to a package as contract "user", with HappenTime stored as text.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract(Name="user", Namespace="entity")]
    class UserIdCommand : DataPackageCommand
    {
        [DataMember(Name="uid")]
        public string UserId;

        [DataMember(Name="uda")]
        public string HappenTime { get; set; }

    }
}
