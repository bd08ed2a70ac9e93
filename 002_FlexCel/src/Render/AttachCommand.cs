/*
 * Declares the abstract set of pen, marker and grid-style lookups that chart renderers implement,
 * on top of the drawing state passed through to MongoUtils. The legend code calls SendNull,
 * GenUnboxArg and GetJobKeys on an instance of it.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal abstract class AttachCommand: MongoUtils
	{
		#region Abstract

		/// <summary>
		/// Returns the pen for a series line from chart-wide, series-wide and per-point options.
		/// The selected flag is passed straight through, and the legend passes true only for box
		/// markers.
		/// </summary>
		internal abstract TUIPen SendNull(TChartOptions options, ChartSeriesOptions defSeriesOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions selectedseriesoptions, int seriesNumber, bool selected);

		/// <summary>
		/// Returns the pen for a frame's border, with frameBorder as the color to use by default.
		/// </summary>
		internal abstract TUIPen GenUnboxArg(TChartFrameOptions frame, TUIColor frameBorder);

		/// <summary>
		/// Supplies a series' marker border, fill, size, type and preferred size through out
		/// parameters. The caller owns the returned pen and brush and must dispose them.
		/// </summary>
		internal abstract void GetJobKeys(ChartSeries s, ChartSeriesOptions so, out TUIPen markerborder, out TUIBrush markerfill, out double markerSize, out TChartMarkerType markerType, out TUISize preferredSize);

		internal abstract TUIPen ReadAsInt32Int(ChartLineOptions chartLines, TShapeOptionList shapeOptions);

		internal abstract void Redden(Language L, int gridThickness, double lineSize, out TUIColor gridColor, out string gridPattern);
		#endregion

		public AttachCommand(SourceWithList sourceWithList, ExcelFile workbook, TShapeProperties shapeProperties, NullProcessor drawHidden,  
			TUIRectangle rect, double scale, TClippingStyle clippingStyle)
			: base(sourceWithList, workbook, shapeProperties, drawHidden, rect, scale, clippingStyle)
		{
		}
	}
}
