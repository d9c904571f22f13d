/*
 * Collects the rates passed to Update and reports their mean and population standard deviation, or
 * null for either whenever the result is NaN, as with no recorded rates; Reset clears the rates
 * along with the base state.
 */
using System;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model
{
    [Serializable]
    public class CalculateExfoliationCriterion : TemplateMatchingCriterion
    {
        private IList<double> rates = new List<double>();
        public double? AverageRate
        {
            get
            {
                // Example: rates 2 and 4 give a mean of 3 and a population deviation of 1.
                var average = MathNet.Numerics.Statistics.Statistics.Mean(this.rates);
                if (!double.IsNaN(average))
                    return average;

                return null;
            }
        }
        public double? PopulationStandardDeviationRate
        {
            get
            {
                var sigma = MathNet.Numerics.Statistics.Statistics.PopulationStandardDeviation(this.rates);
                if (!double.IsNaN(sigma))
                    return sigma;

                return null;
            }
        }

        public override void Reset()
        {
            base.Reset();
            this.rates.Clear();
        }

        public override void Update(double rate)
        {
            this.rates.Add(rate);
        }

    }
}
