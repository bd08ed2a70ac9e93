using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Error bars of a series in a chart.
	/// </summary>
	public class TChartErrorBars
	{
		/// <summary>
		/// Creates the error bars.
		/// </summary>
		/// <param name="aDirection">Direction of the bars.</param>
		/// <param name="aBarType">Which bars are drawn.</param>
		/// <param name="aErrorType">How the size of the bars is found.</param>
		/// <param name="aIsTShaped">True if the bars end with a cap.</param>
		/// <param name="aNumValue">Amount for fixed, percentage and standard deviation error types.</param>
		/// <param name="aLineOptions">Line of the bars.</param>
		/// <param name="aCustomDefPlus">Formula with the plus amounts of a custom error type.</param>
		/// <param name="aCustomValuesPlus">Plus amounts of a custom error type.</param>
		/// <param name="aCustomDefMinus">Formula with the minus amounts of a custom error type.</param>
		/// <param name="aCustomValuesMinus">Minus amounts of a custom error type.</param>
		public TChartErrorBars(TChartErrorBarDirection aDirection, TChartErrorBarBarType aBarType, TChartErrorBarErrorType aErrorType, bool aIsTShaped, double aNumValue,
			ChartLineOptions aLineOptions, string aCustomDefPlus, object[] aCustomValuesPlus, string aCustomDefMinus, object[] aCustomValuesMinus)
		{
			Direction = aDirection;
			BarType = aBarType;
			ErrorType = aErrorType;
			IsTShaped = aIsTShaped;
			NumValue = aNumValue;
			LineOptions = aLineOptions;
			CustomDefPlus = aCustomDefPlus;
			CustomValuesPlus = aCustomValuesPlus;
			CustomDefMinus = aCustomDefMinus;
			CustomValuesMinus = aCustomValuesMinus;
		}

		/// <summary>Direction of the bars.</summary>
		public TChartErrorBarDirection Direction { get; set; }

		/// <summary>Which bars are drawn.</summary>
		public TChartErrorBarBarType BarType { get; set; }

		/// <summary>How the size of the bars is found.</summary>
		public TChartErrorBarErrorType ErrorType { get; set; }

		/// <summary>True if the bars end with a cap.</summary>
		public bool IsTShaped { get; set; }

		/// <summary>Amount for fixed, percentage and standard deviation error types.</summary>
		public double NumValue { get; set; }

		/// <summary>Line of the bars.</summary>
		public ChartLineOptions LineOptions { get; set; }

		/// <summary>Formula with the plus amounts of a custom error type.</summary>
		public string CustomDefPlus { get; set; }

		/// <summary>Plus amounts of a custom error type.</summary>
		public object[] CustomValuesPlus { get; set; }

		/// <summary>Formula with the minus amounts of a custom error type.</summary>
		public string CustomDefMinus { get; set; }

		/// <summary>Minus amounts of a custom error type.</summary>
		public object[] CustomValuesMinus { get; set; }

		/// <summary>
		/// Size of the bar in the positive direction for each point, as calculated by <see cref="CalcErrorValues"/>. Null when there is no plus bar.
		/// </summary>
		public double[] ValuesPlus { get; private set; }

		/// <summary>
		/// Size of the bar in the negative direction for each point, as calculated by <see cref="CalcErrorValues"/>. Null when there is no minus bar.
		/// </summary>
		public double[] ValuesMinus { get; private set; }

		/// <summary>
		/// For standard deviation bars, the mean of all values the bars are drawn around. 0 for the other types.
		/// </summary>
		public double StdAvg { get; private set; }

		/// <summary>
		/// Calculates <see cref="ValuesPlus"/>, <see cref="ValuesMinus"/> and <see cref="StdAvg"/>.
		/// Standard deviation and standard error use the values of every series of the chart, as Excel does.
		/// </summary>
		/// <param name="seriesCount">Number of series in the chart.</param>
		/// <param name="pointCount">Number of points of the series.</param>
		/// <param name="getValue">Returns the value of a point (series index, point index).</param>
		/// <param name="hasValue">Returns true if a point (series index, point index) has a value.</param>
		/// <param name="seriesIndex">Index of the series these bars belong to.</param>
		public void CalcErrorValues(int seriesCount, int pointCount, Func<int, int, double> getValue, Func<int, int, bool> hasValue, int seriesIndex)
		{
			double[] amounts = new double[pointCount];
			StdAvg = 0;
			switch (ErrorType)
			{
				case TChartErrorBarErrorType.FixedValue:
					for (int i = 0; i < pointCount; i++) amounts[i] = NumValue;
					break;

				case TChartErrorBarErrorType.Percentage:
					for (int i = 0; i < pointCount; i++)
						if (hasValue(seriesIndex, i)) amounts[i] = Math.Abs(getValue(seriesIndex, i)) * NumValue / 100.0;
					break;

				case TChartErrorBarErrorType.StdDev:
				case TChartErrorBarErrorType.StdErr:
					{
						double sum = 0, sum2 = 0;
						int n = 0;
						for (int s = 0; s < seriesCount; s++)
						{
							for (int i = 0; i < pointCount; i++)
							{
								if (!hasValue(s, i)) continue;
								double v = getValue(s, i);
								sum += v; sum2 += v * v; n++;
							}
						}

						double amount = 0;
						if (n > 1)
						{
							if (ErrorType == TChartErrorBarErrorType.StdDev)
							{
								StdAvg = sum / n;
								double var = (sum2 - n * StdAvg * StdAvg) / (n - 1);
								amount = NumValue * Math.Sqrt(Math.Max(0, var));
							}
							else
							{
								amount = Math.Sqrt(sum2 / ((n - 1.0) * n));
							}
						}
						for (int i = 0; i < pointCount; i++) amounts[i] = amount;
					}
					break;

				case TChartErrorBarErrorType.Custom:
					ValuesPlus = CustomAmounts(CustomValuesPlus, pointCount);
					ValuesMinus = CustomAmounts(CustomValuesMinus, pointCount);
					ApplyBarType();
					return;

				default:
					amounts = null;
					break;
			}

			ValuesPlus = amounts;
			ValuesMinus = amounts == null ? null : (double[])amounts.Clone();
			ApplyBarType();
		}

		/// <summary>
		/// Top of the error bar of a point: the value plus the point's amount in <see cref="ValuesPlus"/>,
		/// or the value itself when the bars have no plus side or the point has no amount.
		/// </summary>
		internal double GetModule(double value, int pointIndex)
		{
			if (ValuesPlus == null || pointIndex < 0 || pointIndex >= ValuesPlus.Length) return value;
			return value + ValuesPlus[pointIndex];
		}

		/// <summary>
		/// Bottom of the error bar of a point: the value minus the point's amount in <see cref="ValuesMinus"/>,
		/// or the value itself when the bars have no minus side or the point has no amount.
		/// </summary>
		internal double PollAsync(double value, int pointIndex)
		{
			if (ValuesMinus == null || pointIndex < 0 || pointIndex >= ValuesMinus.Length) return value;
			return value - ValuesMinus[pointIndex];
		}

		private static double[] CustomAmounts(object[] values, int pointCount)
		{
			double[] Result = new double[pointCount];
			if (values == null || values.Length == 0) return Result;
			for (int i = 0; i < pointCount; i++)
			{
				// A single value applies to every point.
				object v = values.Length == 1 ? values[0] : (i < values.Length ? values[i] : null);
				if (v is double) Result[i] = Math.Abs((double)v);
			}
			return Result;
		}

		private void ApplyBarType()
		{
			switch (BarType)
			{
				case TChartErrorBarBarType.Plus: ValuesMinus = null; break;
				case TChartErrorBarBarType.Minus: ValuesPlus = null; break;
				case TChartErrorBarBarType.None: ValuesPlus = null; ValuesMinus = null; break;
			}
		}
	}
}
