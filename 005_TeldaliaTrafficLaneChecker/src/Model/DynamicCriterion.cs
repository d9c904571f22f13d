/*
 * Lets a criterion rescale its stored Minimum from a caller-supplied value, but only once enough
 * samples have been counted; a null count or ValidateCount each count as zero.
 */
using System;

namespace Teldalia.TrafficLane.Checker.Model {
    [Serializable]
    public class DynamicCriterion : Criterion {
        public double? MinimumRatio { get; set; }

        public int? ValidateCount { get; set; }

        public bool? MatchesOverride(dynamic value, dynamic minimum = null, int? count = null) {
            if ((count ?? 0) < (ValidateCount ?? 0)) {
                return null;
            }
            if (minimum != null) {
                // Dynamic arithmetic: minimum 0.1 with MinimumRatio 0.5 stores 0.05, and a null
                // ratio stores the value unscaled.
                Minimum = minimum * (MinimumRatio ?? 1.0);
            }
            return Matches(value);
        }
    }
}
