namespace FlexCel.Core
{
	/// <summary>
	/// A text in a chart: a data label, the chart title or an axis title.
	/// </summary>
	public class TDataLabel
	{
		/// <summary>
		/// Creates an empty label.
		/// </summary>
		public TDataLabel()
		{
			DataPointIndex = -1;
		}

		/// <summary>Element the label is attached to.</summary>
		public TLinkOption LinkedTo { get; set; }

		/// <summary>Series of the label (for data labels).</summary>
		public int SeriesIndex { get; set; }

		/// <summary>Point of the label (for data labels), or -1 for every point of the series.</summary>
		public int DataPointIndex { get; set; }

		/// <summary>Font, color and alignment of the text.</summary>
		public TChartTextOptions TextOptions { get; set; }

		/// <summary>What the label shows and where.</summary>
		public TDataLabelOptions LabelOptions { get; set; }

		/// <summary>Border and fill of the label. Null for none.</summary>
		public TChartFrameOptions Frame { get; set; }

		/// <summary>Number format of the label.</summary>
		public string NumberFormat { get; set; }

		/// <summary>True if the number format is taken from the source data.</summary>
		public bool NumberFormatLinkedToSource { get; set; }

		/// <summary>Formula of the text, when it comes from cells. Null otherwise.</summary>
		public string LabelDefinition { get; set; }

		/// <summary>Values of the text: strings or rich strings.</summary>
		public object[] LabelValues { get; set; }

		/// <summary>Position of the label in the form of xls files.</summary>
		public TXlsChartLabelPosition PositionXls { get; set; }

		/// <summary>Position of the label relative to the chart. Null for the automatic position.</summary>
		public TChartRelativeRectangle? PositionZeroBased { get; set; }

		/// <summary>True if leader lines join the labels to their points (pie charts).</summary>
		public bool LeaderLines { get; set; }

		/// <summary>Line of the leader lines. Null for the default.</summary>
		public ChartLineOptions LeaderLineStyle { get; set; }

		/// <summary>Rectangle the label was drawn in, filled when the chart is rendered.</summary>
		public TUIRectangle EnclosingRect { get; set; }

		/// <summary>Rotation in degrees of <see cref="EnclosingRect"/>, filled when the chart is rendered.</summary>
		public double EnclosingRectRotation { get; set; }

		/// <summary>
		/// Returns a copy of the label. Text and label options are copied too.
		/// </summary>
		public TDataLabel Clone()
		{
			TDataLabel Result = (TDataLabel)MemberwiseClone();
			if (TextOptions != null) Result.TextOptions = TextOptions.Clone();
			if (LabelOptions != null) Result.LabelOptions = LabelOptions.Clone();
			if (LabelValues != null) Result.LabelValues = (object[])LabelValues.Clone();
			return Result;
		}
	}
}
