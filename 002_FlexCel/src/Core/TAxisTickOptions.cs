namespace FlexCel.Core
{
	/// <summary>
	/// Tick marks and tick labels of a chart axis.
	/// </summary>
	public class TAxisTickOptions
	{
		/// <summary>
		/// Creates the tick options.
		/// </summary>
		/// <param name="aMajorTickType">Major tick marks.</param>
		/// <param name="aMinorTickType">Minor tick marks.</param>
		/// <param name="aLabelPosition">Where the labels are drawn.</param>
		/// <param name="aBackgroundMode">Background of the labels.</param>
		/// <param name="aLabelFill">Fill behind the labels. Null for none.</param>
		/// <param name="aLabelColor">Color of the labels.</param>
		/// <param name="aRotation">Rotation of the labels in degrees. Null for automatic.</param>
		public TAxisTickOptions(TTickType aMajorTickType, TTickType aMinorTickType, TAxisLabelPosition aLabelPosition, TBackgroundMode aBackgroundMode,
			TShapeFill aLabelFill, TDrawingColor aLabelColor, int? aRotation)
		{
			MajorTickType = aMajorTickType;
			MinorTickType = aMinorTickType;
			LabelPosition = aLabelPosition;
			BackgroundMode = aBackgroundMode;
			LabelFill = aLabelFill;
			LabelColor = aLabelColor;
			Rotation = aRotation;
		}

		/// <summary>Major tick marks.</summary>
		public TTickType MajorTickType { get; set; }

		/// <summary>Minor tick marks.</summary>
		public TTickType MinorTickType { get; set; }

		/// <summary>Where the labels are drawn.</summary>
		public TAxisLabelPosition LabelPosition { get; set; }

		/// <summary>Background of the labels.</summary>
		public TBackgroundMode BackgroundMode { get; set; }

		/// <summary>Fill behind the labels. Null for none.</summary>
		public TShapeFill LabelFill { get; set; }

		/// <summary>Color of the labels.</summary>
		public TDrawingColor LabelColor { get; set; }

		/// <summary>Rotation of the labels in degrees. Null for automatic.</summary>
		public int? Rotation { get; set; }
	}
}
