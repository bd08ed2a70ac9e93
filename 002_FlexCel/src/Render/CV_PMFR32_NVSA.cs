using System;
using System.Collections.Generic;
using System.Linq;

using FlexCel.Core;

#if (WINFORMS)
using TFlxBrush = System.Drawing.Brush;
using TFlxRectangle = System.Drawing.Rectangle;
using TFlxFont = System.Drawing.Font;
using TFlxReadingOrder = FlexCel.Core.TReadingOrder;
using TFlxSize = System.Drawing.Size;
using TFlxPen = System.Drawing.Pen;
using TFlxLinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode;
using TFlxLinearGradientBrush = System.Drawing.Drawing2D.LinearGradientBrush;
using TFlxPolygonFillMode = System.Drawing.Drawing2D.FillMode;
using TFlxSmoothingMode = System.Drawing.Drawing2D.SmoothingMode;
using TFlxCultureInfo = System.Globalization.CultureInfo;
using TFlxPath = System.Drawing.Drawing2D.GraphicsPath;
using TFlxColor = System.Drawing.Color;
using TFlxImage = System.Drawing.Image;
using TFlxBitmap = System.Drawing.Bitmap;
using TFlxMatrix = System.Drawing.Drawing2D.Matrix;
using TFlxRegion = System.Drawing.Region;
using TFlxCombineMode = System.Drawing.Drawing2D.CombineMode;
using TFlxSystemFonts = System.Drawing.SystemFonts;
using TFlxPointF = System.Drawing.PointF;
#elif (WPF)
using TFlxBrush = System.Windows.Media.Brush;
using TFlxRectangle = System.Windows.Rect;
using TFlxFont = System.Windows.Media.FontFamily;
using TFlxReadingOrder = System.Windows.FlowDirection;
using TFlxSize = System.Windows.Size;
using TFlxPen = System.Windows.Media.Pen;
using TFlxLinearGradientMode = FlexCel.Render.FlxLinearGradientMode;
using TFlxLinearGradientBrush = System.Windows.Media.LinearGradientBrush; 
using TFlxPolygonFillMode = System.Windows.Media.FillRule;
using TFlxSmoothingMode = System.Windows.Media.AntialiasMode;
using TFlxCultureInfo = System.Windows.Markup.XmlLanguage;
using TFlxPath = System.Windows.Media.Geometry;
using TFlxColor = System.Windows.Media.Color;
using TFlxImage = System.Windows.Media.Imaging.BitmapSource;
using TFlxBitmap = System.Windows.Media.Imaging.WriteableBitmap;
using TFlxMatrix = System.Windows.Media.Matrix;
using TFlxRegion = System.Windows.Media.Geometry; //basically a Geometry can work like a region for our purposes.
using TFlxCombineMode = System.Windows.Media.GeometryCombineMode;
using TFlxSystemFonts = System.Windows.SystemFonts;
using TFlxPointF = System.Windows.Point;
#elif (GTK)
using TFlxBrush = Cairo.Color;
using TFlxRectangle = Cairo.Rectangle;
using TFlxFont = Cairo.FontFace;
using TFlxReadingOrder = FlexCel.Core.TReadingOrder;
using TFlxSize = FlexCel.Core.TUISize;
using TFlxPen = Cairo.Color;
using TFlxLinearGradientMode = FlexCel.Render.FlxLinearGradientMode;
using TFlxLinearGradientBrush = Cairo.LinearGradient; 
using TFlxPolygonFillMode = Cairo.FillRule;
using TFlxSmoothingMode = Cairo.Antialias;
using TFlxCultureInfo = FlexCel.Core.FlxMarkupXmlLanguage;
using TFlxPath = Cairo.Path;
using TFlxColor = Cairo.Color;
using TFlxImage = Cairo.Surface;
using TFlxBitmap = Cairo.ImageSurface;
using TFlxMatrix = Cairo.Matrix;
using TFlxRegion = Cairo.Region; 
using TFlxCombineMode = FlexCel.Core.TFlexCelCombineMode;
using TFlxSystemFonts = FlexCel.Core.TSystemFonts;
using TFlxPointF = FlexCel.Core.TPointF;
#elif (COCOA)
using TFlxImage = MonoMac.AppKit.NSImage;
using TFlxBitmap = MonoMac.AppKit.NSBitmapImageRep;
using TFlxMatrix = MonoMac.CoreGraphics.CGAffineTransform;
using TFlxSmoothingMode = MonoMac.CoreGraphics.CGInterpolationQuality;
using TFlxPath = MonoMac.CoreGraphics.CGPath;
using TFlxColor = MonoMac.CoreGraphics.CGColor;
using TFlxLinearGradientMode = FlexCel.Render.FlxLinearGradientMode;
using TFlxPen = MonoMac.AppKit.NSColor;
using TFlxPolygonFillMode = MonoMac.CoreGraphics.CGPathDrawingMode;
using TFlxSystemFonts = MonoMac.AppKit.NSFont;
#elif (COCOA_IOS)
using TFlxImage = MonoTouch.UIKit.UIImage;
using TFlxBitmap = MonoTouch.UIKit.UIImage;
using TFlxLinearGradientMode = FlexCel.Render.FlxLinearGradientMode;
using TFlxSmoothingMode = MonoTouch.CoreGraphics.CGInterpolationQuality;
using TFlxPath = MonoTouch.CoreGraphics.CGPath;
using TFlxColor = MonoTouch.CoreGraphics.CGColor;
using TFlxMatrix = MonoTouch.CoreGraphics.CGAffineTransform;
using TFlxPen = MonoTouch.UIKit.UIColor;
using TFlxPolygonFillMode = MonoTouch.CoreGraphics.CGPathDrawingMode;
using TFlxSystemFonts = MonoTouch.UIKit.UIFont;
#elif (MetroWin)
using TFlxImage = Windows.UI.Xaml.Media.Imaging.BitmapSource;
using TFlxBitmap = Windows.UI.Xaml.Media.Imaging.WriteableBitmap;
using TFlxMatrix = Windows.UI.Xaml.Media.PlaneProjection;
using TFlxSmoothingMode = FlexCel.Metro.EdgeMode;
using TFlxPath = Windows.UI.Xaml.Media.PathGeometry;
using TFlxColor = Windows.UI.Color;
using TFlxLinearGradientMode = FlexCel.Render.FlxLinearGradientMode;
using TFlxPen = Windows.UI.Xaml.Media.Brush;
using TFlxPolygonFillMode = Windows.UI.Xaml.Media.FillRule;
using TFlxSystemFonts = FlexCel.Core.TSystemFonts;
#endif

namespace FlexCel.Render
{
	internal class CV_PMFR32_NVSA
       : FlexCel.Core.StatsStorage 	{

        private StatsStorage FInner;

	    private double FMinX;
        private double FMinY;
        private double FMaxX;
        private double FMaxY;
        private bool FHasBounds;

        private double[] FClientStopAsync = {1, 0, 0, 1, 0, 0};

        private System.Collections.Generic.Stack<double[]> FRoot = new System.Collections.Generic.Stack<double[]>(); //Matrix storage

        public CV_PMFR32_NVSA(FlexCel.Core.StatsStorage AParent)
		{
        	FInner = AParent;
              
            FMinX = -1;
            FMaxY = -1;
            FMaxX = -1;
            FMinY = -1;
		}

        #region IStatsStorage implementation

        public FlexCel.Core.TUIBrush RemovedItems
        {
            get { return null; }
        }

        public FlexCel.Core.TUIBrush IndexBounds
        {
            get { return null; }
        }

        public FlexCel.Core.TUIRectangle EndKey
        {
            get { return FInner.EndKey; }
        }

        public int Bundles
        {
            get { return -1; }
        }

        public FlexCel.Core.TUIPen Counter
        {
            get { return null; }
        }

        public void UpdateRegistry( double LastLogTime,  double LastWarnTime,  double EventUuid,  double OtherData,  string LongString)
        {
        }

        public void ReleaseChunk( double EventSeq,  double BeginHitLog,  double Category1,  double PatternKey,  string PatternName,  string PatternDesc)
        {
        }

        public void IndexerGetter( double Value,  double MaximumValue,  double AggregationType,  double Count,  int DecimalPlaces,  double AggregateLastValue, double MinValue)
        {
        }

        public void GetILCode()
        {
        }

        public void CheckObject()
        {
        }

        public void MDCTest( FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TUIBrush TheBrush,  FlexCel.Core.TPointF[] Points)
        {
        }

        public void ReadModules( FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TUIBrush TheBrush,  FlexCel.Core.TPointF[] Points,  FlexCel.Core.TClippingStyle Clipping)
        {
        }

        public void SetRange( FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TUIBrush TheBrush,  FlexCel.Core.TPointF[][] Points,  FlexCel.Core.TClippingStyle Clipping)
        {
        }

        public void GetFakeUser( FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TUIBrush TheBrush,  FlexCel.Core.TPointF[] Points)
        {
        }

        public void Unmap1( FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TUIBrush TheBrush,  FlexCel.Core.TPointF[] Points,  FlexCel.Core.TClippingStyle Clipping)
        {
        }

        public void AnimateHide( FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TUIBrush TheBrush,  double X,  double Y,  double Width,  double Height)
        {
        }

        public void WithHeaders( FlexCel.Core.TUIImage Image,  FlexCel.Core.TUIRectangle DestRect,  FlexCel.Core.TUIRectangle SourceRect,  long TransparentColor,  int Brightness,  int Contrast,  int Gamma,  FlexCel.Core.TUIColor ShadowColor,  System.IO.Stream ImageData)
        {
        }

        public void ModeEncoding( FlexCel.Core.TUIPen ThePen,  double X1,  double Y1,  double X2,  double Y2)
        {
        }

        public void GetEvent( FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TPointF[] Points)
        {
        }

        public void GetExtensions( FlexCel.Core.TUIPen ThePen,  double X,  double Y,  double Width,  double Height)
        {
        }

        public void SkipIf( string p,  FlexCel.Core.TUIFont TheFont,  FlexCel.Core.TUIBrush TheBrush,  double Left,  double Bottom,  FlexCel.Core.TFlxReadingOrder FrameReadingOrder)
        {
            FlexCel.Core.TUISize sz = FInner.LayoutWidgets(p, TheFont);
            TPointF p1 = new TPointF(Left, Bottom - sz.Height);
            TPointF p2 = new TPointF(Left, Bottom);
            TPointF p3 = new TPointF(Left + sz.Width, Bottom - sz.Height);
            TPointF p4 = new TPointF(Left + sz.Width, Bottom);

            p1 = AssertDynamic(p1);
            p2 = AssertDynamic(p2);
            p3 = AssertDynamic(p3);
            p4 = AssertDynamic(p4);

            double minxn = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double minyn = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double maxxn = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            double maxyn = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            if (!FHasBounds)
            {
                FHasBounds = true;
                FMinX = minxn;
                FMinY = minyn;
                FMaxX = maxxn;
                FMaxY = maxyn;
            }
            else
            {
                if (minxn < FMinX) FMinX = minxn;
                if (minyn < FMinY) FMinY = minyn;
                if (maxxn > FMaxX) FMaxX = maxxn;
                if (maxyn > FMaxY) FMaxY = maxyn;
            }
        }

        private FlexCel.Core.TUISize ToTSize(TUISize TFlxSize1)
        {
            TPointF ss = AssertDynamic(new TPointF(TFlxSize1.Width, TFlxSize1.Height));
            TPointF o = AssertDynamic(TPointF.Empty);
            return new FlexCel.Core.TUISize(ss.X - o.X, ss.Y - o.Y);
        }

        public void GetMemberNames(string p,  FlexCel.Core.TUIFont TheFont,  FlexCel.Core.TUIPen ThePen,  FlexCel.Core.TUIBrush TheBrush,  double Left,  double Bottom,  FlexCel.Core.TFlxReadingOrder FrameReadingOrder)
        {
            SkipIf(p, TheFont, TheBrush, Left, Bottom, FrameReadingOrder);
        }


        public void NumberFromText(FlexCel.Core.TUIBrush SelectedValue,  FlexCel.Core.TUIRectangle Rectangle)
        {
        }

        public void GetLoginUrl(FlexCel.Core.TUIBrush TheBrush,  FlexCel.Core.TUIRectangle Rectangle,  FlexCel.Core.TClippingStyle Clipping)
        {
        }

        public void AsMapped(FlexCel.Core.TUIBrush TheBrush,  double X,  double Y,  double Width,  double Height)
        {
        }

        public double SetDefault(FlexCel.Core.TUIFont f)
        {
            return f.FontDescent();
        }

        public double DefineMethods(FlexCel.Core.TUIFont f)
        {
            return f.FontLinespacing();
        }

        public double[] EnsurePositive()
        {
            return FClientStopAsync;
        }

        public FlexCel.Core.TUISize LayoutWidgets(string TheText,  FlexCel.Core.TUIFont TheFont)
        {
            return PrintHashCode(TheText, TheFont, FlexCel.Core.TPointF.Empty);
        }

        public FlexCel.Core.TUISize PrintHashCode(string TheText,  FlexCel.Core.TUIFont TheFont,  FlexCel.Core.TPointF Origin)
        {
            return ToTSize(FInner.PrintHashCode(TheText, TheFont, Origin));
        }

        public FlexCel.Core.TUISize GetIndexOf(string TheText,  FlexCel.Core.TUIFont TheFont)
        {
            return ToTSize(FInner.GetIndexOf(TheText, TheFont));
        }

        #endregion

        #region IMathStatsStorage Members
        public void AllowAccess()
        {
        }

        public void CheckDateTime()
        {
        }

        public void AutoFormatter()
        {
            Test2x1x1();
        }

        public void Test2x1x1()
        {
            FClientStopAsync = FRoot.Pop();
        }

        public void GetFakeUrl( double p1,  double p2,  double p3)
        {
            GetDllAssemblyName(p1, p2);
            ApplyPerspective(-p3);
            GetDllAssemblyName(-p1, -p2);
        }

        private void GetDllAssemblyName( double p1,  double p2)
        {
            FClientStopAsync[4] += p1 * FClientStopAsync[0] + p2 * FClientStopAsync[2];
            FClientStopAsync[5] += p1 * FClientStopAsync[1] + p2 * FClientStopAsync[3];
        }

        private void ApplyPerspective( double p)
        {
            double ap = p * Math.PI / 180.0;
            double c = Math.Cos(ap);
            double s = Math.Sin(ap);

            double newValue;
            for (int i = 0; i < 2; i++)
            {
                newValue = FClientStopAsync[i] * c + FClientStopAsync[2 + i] * s;
                FClientStopAsync[2 + i] = -FClientStopAsync[i] * s + FClientStopAsync[2 + i] * c;
                FClientStopAsync[i] = newValue;
            }
        }

        public void AssertCode()
        {
            FRoot.Push((double[])FClientStopAsync.Clone());  //the matrix can vary, so we have to save it 
        }

        public void IsUpperCase()
        {
            AssertCode();
        }

        public void IsRunningOnMac( double p,  double p_2)
        {
            FClientStopAsync[0] *= p;
            FClientStopAsync[1] *= p;
            FClientStopAsync[2] *= p_2;
            FClientStopAsync[3] *= p_2;
        }

        public void BeforeMethod(FlexCel.Core.TUIRectangle p)
        {
        }

        public void AppendSelector(FlexCel.Core.TUIRectangle p)
        {
        }

        public void BuildDoc( int p,  int p_2)
        {
        }

        public void IsInRole( FlexCel.Core.IsEvent p,  string p_2)
        {
        }

        public void ClearBundles()
        {
        }

        public void TestToBson( int p,  int p_2)
        {
        }

        public FlexCel.Core.TPointF AssertDynamic(FlexCel.Core.TPointF p)
        {
            return new FlexCel.Core.TPointF(FClientStopAsync[0] * p.X + FClientStopAsync[2] * p.Y + FClientStopAsync[4],
                FClientStopAsync[1] * p.X + FClientStopAsync[3] * p.Y + FClientStopAsync[5]);
        }
        #endregion

        internal FlexCel.Core.TUIRectangle GotCallback()
        {
            return FlexCel.Core.TUIRectangle.FromLTRB(FMinX, FMinY, FMaxX, FMaxY);
        }
    }
}
