namespace FlexCel.Core
{
	/// <summary>
	/// Options shared by value and category axes.
	/// </summary>
	public abstract class TBaseAxis
	{
		/// <summary>
		/// Creates the shared options of an axis.
		/// </summary>
		protected TBaseAxis(TFlxChartFont aFont, string aNumberFormat, bool aNumberFormatLinkedToSource, TAxisLineOptions aAxisLineOptions, TAxisTickOptions aTickOptions,
			TDataLabel aCaption, TChartAxisPos aAxisPos, double aLogBase)
		{
			Font = aFont;
			NumberFormat = aNumberFormat;
			NumberFormatLinkedToSource = aNumberFormatLinkedToSource;
			AxisLineOptions = aAxisLineOptions;
			TickOptions = aTickOptions;
			Caption = aCaption;
			AxisPos = aAxisPos;
			LogBase = aLogBase;
		}

		/// <summary>Font of the labels.</summary>
		public TFlxChartFont Font { get; set; }

		/// <summary>Number format of the labels.</summary>
		public string NumberFormat { get; set; }

		/// <summary>True if the number format is taken from the source data.</summary>
		public bool NumberFormatLinkedToSource { get; set; }

		/// <summary>Lines of the axis.</summary>
		public TAxisLineOptions AxisLineOptions { get; set; }

		/// <summary>Tick marks and labels.</summary>
		public TAxisTickOptions TickOptions { get; set; }

		/// <summary>Title of the axis. Null for none.</summary>
		public TDataLabel Caption { get; set; }

		/// <summary>Side of the plot area where the axis is drawn.</summary>
		public TChartAxisPos AxisPos { get; set; }

		/// <summary>Base of a logarithmic scale.</summary>
		public double LogBase { get; set; }

		/// <summary>True if the axis is hidden.</summary>
		public bool Deleted { get; set; }
	}
}
