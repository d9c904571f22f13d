/*
 * Judges template-match scores either against inherited fixed bounds or against tolerances
 * relative to earlier scores, with criteria nested as a tree. MatchesOverride tries children in
 * order, depth first, and remembers which node of the first matching subtree matched; if none
 * match, the node applies its own tolerances once it has score history, or else the inherited
 * Matches. Update appends a score to this node and to each descendant, and Reset clears them all.
 * The tolerances compare a new score with scores already added, so calling Update before
 * MatchesOverride would make PreviousMaxValue equal the score itself.
 */
using MathNet.Numerics.Statistics;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Model {
    [Serializable]
    public class TemplateMatchingCriterion : Criterion {
        /// <summary>
        /// Set by MatchesOverride to the node that matched; MatchedCriterion falls back to this
        /// node while it is null.
        /// </summary>
        private TemplateMatchingCriterion matchedCriterion;

        /// <summary>
        /// Excluded from serialization, so a deserialized criterion has null Metadata.
        /// </summary>
        [NonSerialized]
        private BitmapMetadata metadata;

        public BitmapMetadata Metadata {
            get => metadata;
            set => metadata = value;
        }

        public Scalar Scalar { get; set; }

        public double? AlphaCorrection { get; set; }

        public Criterion DescendingTolerance { get; set; }

        public DynamicCriterion StandardDeviationDescendingTolerance { get; set; }

        public IEnumerable<TemplateMatchingCriterion> Children { get; set; }

        public bool UpdatesTemplate { get; set; }

        /// <summary>
        /// Zero when no score is stored, the default of LastOrDefault.
        /// </summary>
        public double PreviousMaxValue => maxValues.LastOrDefault();

        /// <summary>
        /// Null while StandardDeviationDescendingTolerance is unset or fewer than its ValidateCount
        /// scores exist; a null ValidateCount never holds the statistics back, because comparing
        /// with null is false.
        /// </summary>
        public double? AverageMaxValue => HasInvalidStatistics ? null : new double?(Statistics.Mean(maxValues));

        public double? PopulationStandardDeviationMaxValue => HasInvalidStatistics ? null : new double?(Statistics.PopulationStandardDeviation(maxValues));

        public TemplateMatchingCriterion MatchedCriterion => matchedCriterion ?? this;

        private IList<double> maxValues = new List<double>();

        /// <summary>
        /// Tolerances apply only with at least one stored score and at least one tolerance set;
        /// otherwise the inherited bound check runs.
        /// </summary>
        private bool CanMatchTolerance => maxValues.Count > 0 && (DescendingTolerance != null || StandardDeviationDescendingTolerance != null);

        private bool HasInvalidStatistics => !(StandardDeviationDescendingTolerance is DynamicCriterion criterion) ||
            maxValues.Count < criterion.ValidateCount;

        /// <summary>
        /// Children are cleared before this node, and the score history is cleared after the base
        /// reset.
        /// </summary>
        public override void Reset() {
            if (Children != null) {
                foreach (var child in Children) {
                    child.Reset();
                }
            }
            base.Reset();
            maxValues.Clear();
        }

        public virtual bool MatchesOverride(double maxValue) {
            matchedCriterion = null;
            if (Children != null) {
                foreach (var child in Children) {
                    // The first child that matches wins, so the order of Children sets precedence.
                    if (child.MatchesOverride(maxValue)) {
                        matchedCriterion = child.MatchedCriterion;
                        return true;
                    }
                }
            }
            return CanMatchTolerance ? MatchesTolerance(maxValue) : Matches(maxValue);
        }

        public virtual void Update(double maxValue) {
            if (Children != null) {
                foreach (var child in Children) {
                    child.Update(maxValue);
                }
            }
            maxValues.Add(maxValue);
        }

        private bool MatchesTolerance(double maxValue) {
            // A null DescendingTolerance passes; the drop is previous minus current, so previous
            // 0.9 and current 0.85 hand 0.05 to its Matches.
            if (!(DescendingTolerance?.Matches(PreviousMaxValue - maxValue) ?? true)) {
                return false;
            }
            // Scores 0.8 and 1.0 give mean 0.9 and population deviation 0.1, so a new score of 0.7
            // is checked as a drop of 0.2 against a minimum of 0.1 times MinimumRatio.
            var standardDeviationMatch = StandardDeviationDescendingTolerance?.MatchesOverride(
                Statistics.Mean(maxValues) - maxValue,
                Statistics.PopulationStandardDeviation(maxValues),
                maxValues.Count
            );
            // A null result, from too few scores or no standard-deviation tolerance, counts as a
            // match.
            return standardDeviationMatch ?? true;
        }
    }
}
