/*
 * Tests a value against a lower and upper bound according to a comparison mode, using dynamic
 * comparisons so any types with suitable operators can be compared. Bounds can come from
 * factories, which Reset calls again to restore them. Setting a bound directly also records a
 * factory the first time. The factory fields are not serialized, so after deserialization Reset
 * sets both bounds to null until new factories are assigned.
 */
using System;

namespace Teldalia.TrafficLane.Checker.Model
{
	[Serializable]
	public class Criterion
	{
		[NonSerialized]
		private Func<object> minimumFactory;
		[NonSerialized]
		private Func<object> maximumFactory;
		private object minimum;
		private object maximum;

		public string Display { get; set; }
		public ComparisonMode Mode { get; set; }
		public object Minimum
		{
			get
			{
				return this.minimum;
			}

			set
			{
				// Only the first assignment captures a factory, so after setting 5 and then 8,
				// Reset restores 5.
				if (this.minimumFactory == null)
					this.minimumFactory = () => value;
				this.minimum = value;
			}
		}
		public object Maximum
		{
			get
			{
				return this.maximum;
			}

			set
			{
				if (this.maximumFactory == null)
					this.maximumFactory = () => value;
				this.maximum = value;
			}
		}
		public Func<object> MinimumFactory
		{
			set
			{
				this.minimumFactory = value;
				// The factory is invoked immediately to set the current bound; a null factory
				// clears the bound to null.
				this.Minimum = value?.Invoke();
			}
		}
		public Func<object> MaximumFactory
		{
			set
			{
				this.maximumFactory = value;
				this.Maximum = value?.Invoke();
			}
		}

		public virtual void Reset()
		{
			this.minimum = this.minimumFactory?.Invoke();
			this.maximum = this.maximumFactory?.Invoke();
		}

		/// <summary>
		/// Operators bind at runtime, so types with no matching comparison operator throw a binder
		/// exception.
		/// </summary>
		public bool Matches(object value)
		{
			switch (this.Mode)
			{
				case ComparisonMode.LtMinOnly:
					return (dynamic)value < (dynamic)this.Minimum;
				case ComparisonMode.LeMinOnly:
					return (dynamic)value <= (dynamic)this.Minimum;
				case ComparisonMode.GtMaxOnly:
					return (dynamic)value > (dynamic)this.Maximum;
				case ComparisonMode.GeMaxOnly:
					return (dynamic)value >= (dynamic)this.Maximum;
				case ComparisonMode.LtMinOrGtMax:
					// With minimum 10 and maximum 20, the value 25 matches and 15 does not.
					return (dynamic)value < (dynamic)this.Minimum || (dynamic)this.Maximum < (dynamic)value;
				case ComparisonMode.LeMinOrGtMax:
					return (dynamic)value <= (dynamic)this.Minimum || (dynamic)this.Maximum < (dynamic)value;
				case ComparisonMode.LtMinOrGeMax:
					return (dynamic)value < (dynamic)this.Minimum || (dynamic)this.Maximum <= (dynamic)value;
				case ComparisonMode.LeMinOrGeMax:
					return (dynamic)value <= (dynamic)this.Minimum || (dynamic)this.Maximum <= (dynamic)value;
				case ComparisonMode.GtMinAndLtMax:
					return (dynamic)this.Minimum < (dynamic)value && (dynamic)value < (dynamic)this.Maximum;
				case ComparisonMode.GeMinAndLtMax:
					return (dynamic)this.Minimum <= (dynamic)value && (dynamic)value < (dynamic)this.Maximum;
				case ComparisonMode.GtMinAndLeMax:
					return (dynamic)this.Minimum < (dynamic)value && (dynamic)value <= (dynamic)this.Maximum;
				case ComparisonMode.GeMinAndLeMax:
					return (dynamic)this.Minimum <= (dynamic)value && (dynamic)value <= (dynamic)this.Maximum;
				// A mode not listed never matches.
				default:
					return false;
			}
		}
	}
}
