/*
 * Holds state for chart-drawing code and has no drawing logic of its own. The constructor stores
 * the settings, workbook, graphics target, chart, three rectangles (chart, X axis, Y axis), a
 * UdtSym, chart options and two flags. Fields are protected or internal, so subclasses and other
 * render code read them directly.
 */
using FlexCel.Core;

using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal class GlowData
	{
		#region Private Members

		[Borrower]
		protected ExcelFile wmapStatus;
		[Borrower]
		protected IFlxGraphics confidence;
		[Borrower]
		internal ExcelChart chart;
		internal TUIRectangle RevisionDetails;
		internal TUIRectangle backgroundPosition;
		internal TUIRectangle getDataControl;
		[Borrower]
		protected BrushSorter settingsKeys;
		internal TChartOptions[] innerState;
		[Borrower]
		protected UdtSym privateBound;
		protected double privateJavaEmbedDirectory;
		protected OptionsBase queue;
		protected readonly bool ignoreMeans;
		#endregion

		#region Private methods
		#endregion

		#region Friend members

		internal GlowData(BrushSorter settings, ExcelFile wbook, IFlxGraphics iGraph, ExcelChart x, TUIRectangle chartRect, TUIRectangle XAxisRect, TUIRectangle YAxisRect, UdtSym YRecordSet, double value, TChartOptions[] TChartProperties, bool xLight, bool borderPath){
			settingsKeys = settings;
			confidence = iGraph;
			chart = x;
			RevisionDetails = chartRect;
			backgroundPosition = XAxisRect;
			getDataControl = YAxisRect;
			wmapStatus = wbook;
			privateBound = YRecordSet;
			privateJavaEmbedDirectory = value;
			innerState = TChartProperties;
			// queue is the only member built here rather than passed in; it is made from the same
			// double kept in privateJavaEmbedDirectory plus the xLight flag.
			queue = new OptionsBase(value, xLight);
			ignoreMeans = borderPath;
		}
		#endregion
	}
}
