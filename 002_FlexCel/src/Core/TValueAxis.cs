namespace FlexCel.Core
{
	/// <summary>
	/// A value axis of a chart.
	/// </summary>
	public class TValueAxis: TBaseAxis
	{
		/// <summary>
		/// Creates a value axis.
		/// </summary>
		/// <param name="aMin">Minimum value.</param>
		/// <param name="aMax">Maximum value.</param>
		/// <param name="aMajor">Major unit.</param>
		/// <param name="aMinor">Minor unit.</param>
		/// <param name="aCrossValue">Value where the other axis crosses this one.</param>
		/// <param name="aAxisOptions">Options of the axis.</param>
		/// <param name="aFont">Font of the labels.</param>
		/// <param name="aNumberFormat">Number format of the labels.</param>
		/// <param name="aNumberFormatLinkedToSource">True if the number format is taken from the source data.</param>
		/// <param name="aAxisLineOptions">Lines of the axis.</param>
		/// <param name="aTickOptions">Tick marks and labels.</param>
		/// <param name="aCaption">Title of the axis. Null for none.</param>
		/// <param name="aAxisPos">Side of the plot area where the axis is drawn.</param>
		/// <param name="aLogBase">Base of a logarithmic scale.</param>
		public TValueAxis(double aMin, double aMax, double aMajor, double aMinor, double aCrossValue, TValueAxisOptions aAxisOptions,
			TFlxChartFont aFont, string aNumberFormat, bool aNumberFormatLinkedToSource, TAxisLineOptions aAxisLineOptions, TAxisTickOptions aTickOptions,
			TDataLabel aCaption, TChartAxisPos aAxisPos, double aLogBase)
			: base(aFont, aNumberFormat, aNumberFormatLinkedToSource, aAxisLineOptions, aTickOptions, aCaption, aAxisPos, aLogBase)
		{
			Min = aMin;
			Max = aMax;
			Major = aMajor;
			Minor = aMinor;
			CrossValue = aCrossValue;
			AxisOptions = aAxisOptions;
		}

		/// <summary>Minimum value.</summary>
		public double Min { get; set; }

		/// <summary>Maximum value.</summary>
		public double Max { get; set; }

		/// <summary>Major unit.</summary>
		public double Major { get; set; }

		/// <summary>Minor unit.</summary>
		public double Minor { get; set; }

		/// <summary>Value where the other axis crosses this one.</summary>
		public double CrossValue { get; set; }

		/// <summary>Options of the axis.</summary>
		public TValueAxisOptions AxisOptions { get; set; }
	}
}
