namespace FlexCel.Core
{
	/// <summary>
	/// Markers of a series or point in a line, scatter or radar chart.
	/// </summary>
	public class ChartSeriesMarkerOptions
	{
		/// <summary>
		/// Creates the marker options.
		/// </summary>
		/// <param name="aLineFormat">Border of the marker.</param>
		/// <param name="aFill">Fill of the marker.</param>
		/// <param name="aMarkerType">Shape of the marker.</param>
		/// <param name="aAutomaticLineColors">If true, the border color is chosen automatically.</param>
		/// <param name="aAutomaticFillColors">If true, the fill color is chosen automatically.</param>
		/// <param name="aMarkerSize">Size of the marker, in twips.</param>
		/// <param name="aMarkerImageSize">Size of the picture when the marker is an image.</param>
		/// <param name="aAutomaticShape">If true, the shape is chosen automatically.</param>
		public ChartSeriesMarkerOptions(ChartLineOptions aLineFormat, TFillStyle aFill, TChartMarkerType aMarkerType, bool aAutomaticLineColors, bool aAutomaticFillColors,
			int aMarkerSize, TUISize aMarkerImageSize, bool aAutomaticShape)
		{
			LineFormat = aLineFormat;
			Fill = aFill;
			MarkerType = aMarkerType;
			AutomaticLineColors = aAutomaticLineColors;
			AutomaticFillColors = aAutomaticFillColors;
			MarkerSize = aMarkerSize;
			MarkerImageSize = aMarkerImageSize;
			AutomaticShape = aAutomaticShape;
		}

		/// <summary>
		/// Border of the marker.
		/// </summary>
		public ChartLineOptions LineFormat { get; set; }

		/// <summary>
		/// Fill of the marker.
		/// </summary>
		public TFillStyle Fill { get; set; }

		/// <summary>
		/// Shape of the marker.
		/// </summary>
		public TChartMarkerType MarkerType { get; set; }

		/// <summary>
		/// If true, the border color is chosen automatically.
		/// </summary>
		public bool AutomaticLineColors { get; set; }

		/// <summary>
		/// If true, the fill color is chosen automatically.
		/// </summary>
		public bool AutomaticFillColors { get; set; }

		/// <summary>
		/// Size of the marker, in twips.
		/// </summary>
		public int MarkerSize { get; set; }

		/// <summary>
		/// Size of the picture when the marker is an image.
		/// </summary>
		public TUISize MarkerImageSize { get; set; }

		/// <summary>
		/// If true, the shape is chosen automatically.
		/// </summary>
		public bool AutomaticShape { get; set; }
	}
}
