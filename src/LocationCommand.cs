/*
 * Carries one position sample as contract "location"; coordinates are single-precision floats, so
 * they keep roughly seven significant digits.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract(Name="location", Namespace="entity")]
    class LocationCommand : DataPackageCommand
    {
        [DataMember(Name="lng")]
        public float Longitude { get; set; }

        [DataMember(Name="lat")]
        public float Latitude { get; set; }

        [DataMember(Name="oda")]
        public string HappenTime { get; set; }

    }
}
