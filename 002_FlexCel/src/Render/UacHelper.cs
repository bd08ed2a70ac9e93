using System;
using System.Drawing;

#if (MONOTOUCH || MONODROID)
using PSize = System.Drawing.PointF;
using UIPen = System.Object;
using UIBrush = FlexCel.Core.TUIBrush;
using UIColor = System.Drawing.Color;
using UIImage = FlexCel.Core.TUIImage;
using UIRectangle = System.Drawing.RectangleF;
using UIFont = FlexCel.Core.TUIFont;
using UIFontStyle = System.Drawing.FontStyle;
using UIMargins = FlexCel.Core.FlxMarginsF;
using UISize = System.Drawing.SizeF;
#else
using PSize = FlexCel.Core.TPicturePoint;
using UIBrush = System.Drawing.Brush;
using UIColor = System.Drawing.Color;
using UIFont = System.Drawing.Font;
using UIFontStyle = System.Drawing.FontStyle;
using UIImage = System.Drawing.Image;
using UIMargins = FlexCel.Core.FlxMargins;
using UIPen = System.Drawing.Pen;
using UIRectangle = System.Drawing.Rectangle;
using UISize = System.Drawing.Size;
#endif

namespace FlexCel.Render
{
	internal abstract class UacHelper : TopicSettings
	{
		public UacHelper(FlexCel.Core.IconBarManager manager, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProperties, UserDatabase userDatabase, FlexCel.Core.TUIRectangle bounds, double zoom, FlexCel.Core.TClippingStyle clippingStyle)
			: base(manager, workbook, shapeProperties, userDatabase, bounds, zoom, clippingStyle)
		{
		}

		internal abstract  FlexCel.Core.TUIPen AddUsing(FlexCel.Core.TChartOptions chartOptions, FlexCel.Core.ChartSeriesOptions defaultOptions, FlexCel.Core.ChartSeriesOptions seriesOptions, FlexCel.Core.ChartSeriesOptions pointOptions, int seriesIndex, bool isLine);
		internal abstract  FlexCel.Core.TUIPen GetTimeAfter(FlexCel.Core.TChartFrameOptions frameOptions, FlexCel.Core.TUIColor defaultColor);
    internal abstract  void HasValidRule(FlexCel.Core.ChartSeries series, FlexCel.Core.ChartSeriesOptions seriesOptions, out FlexCel.Core.TUIPen markerPen, out FlexCel.Core.TUIBrush markerBrush, out double markerSize, out FlexCel.Core.TChartMarkerType markerType, out FlexCel.Core.TUISize markerExtent);
		internal abstract FlexCel.Core.TUIPen ToStringTest(FlexCel.Core.ChartLineOptions lineOptions, FlexCel.Core.TShapeOptionList shapeOptions);
		internal abstract  void GetDirectories(TableJoin table, int index, double value, out FlexCel.Core.TUIColor color, out string text);
	}
}
