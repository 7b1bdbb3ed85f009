/*
 * Records one page view as contract "pv": the page title, an integer duration and the time as
 * text.
 */
using System.Runtime.Serialization;

namespace Ralnotro.MobileDissector.Tracker
{
    [DataContract(Name="pv", Namespace="entity")]
    class PageViewCommand : DataPackageCommand
    {
        [DataMember(Name="pt")]
        public string Title { get; set; }

        [DataMember(Name="pdu")]
        public int PageDuration { get; set; }

        [DataMember(Name="pda")]
        public string HappenTime { get; set; }
    }
}
