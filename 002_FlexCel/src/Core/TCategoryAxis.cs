namespace FlexCel.Core
{
	/// <summary>
	/// A category (or date) axis of a chart.
	/// </summary>
	public class TCategoryAxis: TBaseAxis
	{
		/// <summary>
		/// Creates a category axis.
		/// </summary>
		/// <param name="aMin">First category, or first date for date axes.</param>
		/// <param name="aMax">Last category, or last date for date axes.</param>
		/// <param name="aMajorValue">Major unit of a date axis.</param>
		/// <param name="aMajorUnit">Units of <paramref name="aMajorValue"/>.</param>
		/// <param name="aMinorValue">Minor unit of a date axis.</param>
		/// <param name="aMinorUnit">Units of <paramref name="aMinorValue"/>.</param>
		/// <param name="aBaseUnit">Base unit of a date axis.</param>
		/// <param name="aCrossValue">Category where the value axis crosses this one.</param>
		/// <param name="aAxisOptions">Options of the axis.</param>
		/// <param name="aFont">Font of the labels.</param>
		/// <param name="aNumberFormat">Number format of the labels.</param>
		/// <param name="aNumberFormatLinkedToSource">True if the number format is taken from the source data.</param>
		/// <param name="aAxisLineOptions">Lines of the axis.</param>
		/// <param name="aTickOptions">Tick marks and labels.</param>
		/// <param name="aRangeOptions">Range options.</param>
		/// <param name="aCaption">Title of the axis. Null for none.</param>
		/// <param name="aAxisPos">Side of the plot area where the axis is drawn.</param>
		/// <param name="aLabelOffset">Distance of the labels to the axis, in percent (0 to 1000).</param>
		/// <param name="aLogBase">Base of a logarithmic scale.</param>
		public TCategoryAxis(int aMin, int aMax, int aMajorValue, TDateUnits aMajorUnit, int aMinorValue, TDateUnits aMinorUnit, TDateUnits aBaseUnit, int aCrossValue,
			TCategoryAxisOptions aAxisOptions, TFlxChartFont aFont, string aNumberFormat, bool aNumberFormatLinkedToSource, TAxisLineOptions aAxisLineOptions,
			TAxisTickOptions aTickOptions, TAxisRangeOptions aRangeOptions, TDataLabel aCaption, TChartAxisPos aAxisPos, int aLabelOffset, double aLogBase)
			: base(aFont, aNumberFormat, aNumberFormatLinkedToSource, aAxisLineOptions, aTickOptions, aCaption, aAxisPos, aLogBase)
		{
			Min = aMin;
			Max = aMax;
			MajorValue = aMajorValue;
			MajorUnit = aMajorUnit;
			MinorValue = aMinorValue;
			MinorUnit = aMinorUnit;
			BaseUnit = aBaseUnit;
			CrossValue = aCrossValue;
			AxisOptions = aAxisOptions;
			RangeOptions = aRangeOptions;
			LabelOffset = aLabelOffset;
		}

		/// <summary>First category, or first date for date axes.</summary>
		public int Min { get; set; }

		/// <summary>Last category, or last date for date axes.</summary>
		public int Max { get; set; }

		/// <summary>Major unit of a date axis.</summary>
		public int MajorValue { get; set; }

		/// <summary>Units of <see cref="MajorValue"/>.</summary>
		public TDateUnits MajorUnit { get; set; }

		/// <summary>Minor unit of a date axis.</summary>
		public int MinorValue { get; set; }

		/// <summary>Units of <see cref="MinorValue"/>.</summary>
		public TDateUnits MinorUnit { get; set; }

		/// <summary>Base unit of a date axis.</summary>
		public TDateUnits BaseUnit { get; set; }

		/// <summary>Category where the value axis crosses this one.</summary>
		public int CrossValue { get; set; }

		/// <summary>Options of the axis.</summary>
		public TCategoryAxisOptions AxisOptions { get; set; }

		/// <summary>Range options.</summary>
		public TAxisRangeOptions RangeOptions { get; set; }

		/// <summary>Distance of the labels to the axis, in percent (0 to 1000).</summary>
		public int LabelOffset { get; set; }
	}
}
