/*
 * Criteria for an efficient session: by default 5 page views or 180 seconds of session duration.
 * Setting IsSessionValuableSet makes IsSessionValuable decide instead.
 */
namespace Ralnotro.MobileDissector.Tracker
{
    class ValuableSessionSetting
    {
        public ValuableSessionSetting()
        {
            ValuableSessionPVNumberThreshold = 5;
            ValuableSessionDurationThreshold = 180;

            IsSessionValuableSet = false;
            IsSessionValuable = false;
        }

        public int ValuableSessionPVNumberThreshold { get; set; }
        public int ValuableSessionDurationThreshold { get; set; }
        public bool IsSessionValuableSet { get; set; }
        public bool IsSessionValuable { get; set; }
    }
}
