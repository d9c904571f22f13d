/*
 * Lists ways a value may be tested against a minimum and a maximum, one-sided or as a range,
 * strict or inclusive.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public enum ComparisonMode
    {
        None,
        LtMinOnly,
        LeMinOnly,
        GtMaxOnly,
        GeMaxOnly,
        LtMinOrGtMax,
        LeMinOrGtMax,
        LtMinOrGeMax,
        LeMinOrGeMax,
        GtMinAndLtMax,
        GeMinAndLtMax,
        GtMinAndLeMax,
        GeMinAndLeMax
    }
}
