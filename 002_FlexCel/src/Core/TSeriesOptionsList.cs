using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Options of a series: key -1 holds the options for the whole series, and each other key the options of one point.
	/// Use the [] operator to read the options of a point.
	/// </summary>
	public class TSeriesOptionsList : IEnumerable<KeyValuePair<int, ChartSeriesOptions>>
	{
		private readonly Dictionary<int, ChartSeriesOptions> ExactBinding = new Dictionary<int, ChartSeriesOptions>();

		/// <summary>
		/// Creates an empty list.
		/// </summary>
		public TSeriesOptionsList()
		{
		}

		/// <summary>
		/// Number of entries in the list.
		/// </summary>
		public int Count { get { return ExactBinding.Count; } }

		/// <summary>
		/// Options for a point, or for the whole series with key -1. Null if the point has no options of its own.
		/// </summary>
		public ChartSeriesOptions this[int pointNumber]
		{
			get
			{
				if (ExactBinding.TryGetValue(pointNumber, out ChartSeriesOptions Result)) return Result;
				return null;
			}
			set { ExactBinding[pointNumber] = value; }
		}

		/// <summary>
		/// Adds the options, keyed by their <see cref="ChartSeriesOptions.PointNumber"/>. A repeated point replaces the older options.
		/// </summary>
		public void Add(ChartSeriesOptions options)
		{
			if (options == null) return;
			ExactBinding[options.PointNumber] = options;
		}

		/// <summary>
		/// Removes every entry.
		/// </summary>
		public void Clear()
		{
			ExactBinding.Clear();
		}

		/// <summary>
		/// Returns the stored options.
		/// </summary>
		public ChartSeriesOptions[] GetValues()
		{
			ChartSeriesOptions[] Res = new ChartSeriesOptions[ExactBinding.Count];
			ExactBinding.Values.CopyTo(Res, 0);
			return Res;
		}

		/// <summary>
		/// Gets an enumerator over the entries of this list: each point number (-1 for the whole series) with its options.
		/// </summary>
		public IEnumerator<KeyValuePair<int, ChartSeriesOptions>> GetEnumerator()
		{
			return ExactBinding.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ExactBinding.GetEnumerator();
		}
	}
}
