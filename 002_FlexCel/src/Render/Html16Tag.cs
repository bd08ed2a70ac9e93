using FlexCel.Core;
#if(!COMPACTFRAMEWORK)
using System.Drawing.Drawing2D;
#endif
#if (WPF)
using FlexCel.Render.DrawingConstants;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Pen = System.Windows.Media.Pen;
#else
using System.Drawing;
#endif
namespace FlexCel.Render
{
    internal sealed class OpenIdHelper
    {
        internal readonly IFlxGraphics TcpPortJson;
        private readonly double Scale;
        internal TUIRectangle MovableRange;
        internal TUIRectangle SourceFile;
        internal TUIRectangle ErrorLabel;


        internal OpenIdHelper(IFlxGraphics canvas, TUIRectangle bounds, TUIRectangle secondRect, TUIRectangle thirdRect, double scale)
        {
            TcpPortJson = canvas;
            MovableRange = bounds;
            SourceFile = secondRect;
            ErrorLabel = thirdRect;
            Scale = scale;
        }


        internal TUISize TestAsString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
        {
            return TcpPortJson.MeasureString(text, font, info);
        }


        internal bool NewJob(BundleObject axis, ref double x, double width)
        {
            if (axis != null && axis.Dissoc)
            {
                if (axis.TopLeftOffset && !axis.CurrentSize)
                    x = MovableRange.Left + MovableRange.Right - x - width;
                return true;
            }
            return false;
        }

        internal double Unpack(BundleObject firstAxis, BundleObject secondAxis, double x, double width)
        {
            if (!NewJob(firstAxis, ref x, width))
                NewJob(secondAxis, ref x, width);
            return x;
        }
        internal bool IsCLSCompliant(BundleObject axis, ref double y, double height)
        {
            if (axis != null && !axis.Dissoc)
            {
                if (axis.TopLeftOffset && !axis.CurrentSize)
                    y = MovableRange.Top + MovableRange.Bottom - y - height;
                return true;
            }

            return false;
        }

        internal double ListTest(BundleObject firstAxis, BundleObject secondAxis, double y, double height)
        {
            if (!IsCLSCompliant(firstAxis, ref y, height))
                IsCLSCompliant(secondAxis, ref y, height);
            return y;
        }


        internal double GetJsonWrite(BundleObject firstAxis, BundleObject secondAxis, double value, bool isX)
        {
            if (isX)
                return Unpack(firstAxis, secondAxis, value, 0);

            return ListTest(firstAxis, secondAxis, value, 0);
        }

        internal void FileOpen(BundleObject firstAxis, BundleObject secondAxis, ref TUIRectangle rect)
        {
            rect.X = Unpack(firstAxis, secondAxis, rect.Left, rect.Width);
            rect.Y = ListTest(firstAxis, secondAxis, rect.Top, rect.Height);
        }

        internal void AnimateShow(BundleObject firstAxis, BundleObject secondAxis, ref TUIRectangle rect, ref double[] xPositions, ref double[] yPositions, StringLiteral lines, double offsetFactor, double lengthFactor)
        {
            double oldY = rect.Y;
            rect.Y = ListTest(firstAxis, secondAxis, rect.Y, rect.Height);
            if (yPositions != null)
            {
                for (int i = 0; i < yPositions.Length; i++)
                {
                    yPositions[i] += rect.Y - oldY;
                }
            }

            if (xPositions != null)
            {
                for (int i = 0; i < xPositions.Length; i++)
                {
                    xPositions[i] = Unpack(firstAxis, secondAxis, xPositions[i], lines[i].ReadIndex * lengthFactor - lines[i].StatePlayback * offsetFactor);
                }
            }

            rect.X = Unpack(firstAxis, secondAxis, rect.X, rect.Width);
        }

        internal void GetReplies(BundleObject firstAxis, BundleObject secondAxis, TUIBrush brush, TUIRectangle rect)
        {
            TcpPortJson.FillRectangle(brush, Unpack(firstAxis, secondAxis, rect.Left, rect.Width), ListTest(firstAxis, secondAxis, rect.Top, rect.Height), rect.Width, rect.Height);
        }
        internal void SearchMulti(BundleObject firstAxis, BundleObject secondAxis, TUIBrush brush, double x, double y, double width, double height)
        {
            TcpPortJson.FillRectangle(brush, Unpack(firstAxis, secondAxis, x, width), ListTest(firstAxis, secondAxis, y, height), width, height);
        }
        internal void RepeatSimple(BundleObject firstAxis, BundleObject secondAxis, TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
        {
            TcpPortJson.DrawAndFillRectangle(pen, brush, (Unpack(firstAxis, secondAxis, x, width)), ListTest(firstAxis, secondAxis, y, height), width, height);
        }
        internal void GetSourceRange(BundleObject firstAxis, BundleObject secondAxis, TUIImage image, double x, double y, double width, double height)
        {
            if (image == null) return;
            TcpPortJson.DrawImage(image, new TUIRectangle(Unpack(firstAxis, secondAxis, x, width), ListTest(firstAxis, secondAxis, y, height), width, height),
                new TUIRectangle(0, 0, image.Width, image.Height), -1, 0, 65536, 0, TUIColor.Empty, null, null);
        }
        internal void ApplyRules(BundleObject firstAxis, BundleObject secondAxis, TUIPen pen, double x1, double y1, double x2, double y2)
        {
            TcpPortJson.DrawLine(pen, Unpack(firstAxis, secondAxis, x1, 0), ListTest(firstAxis, secondAxis, y1, 0), Unpack(firstAxis, secondAxis, x2, 0), ListTest(firstAxis, secondAxis, y2, 0));
        }
        internal void SetRawValue(BundleObject firstAxis, BundleObject secondAxis, TUIPen pen, TPointF[] points)
        {
            TPointF[] newPoints = points;

            if (firstAxis != null && firstAxis.TopLeftOffset || secondAxis != null && secondAxis.TopLeftOffset)
            {
                newPoints = new TPointF[points.Length];
                for (int i = 0; i < points.Length; i++)
                    newPoints[i] = new TPointF(Unpack(firstAxis, secondAxis, points[i].X, 0), ListTest(firstAxis, secondAxis, points[i].Y, 0));
            }

            TcpPortJson.DrawLines(pen, newPoints);
        }
        internal void LoadCljScript(BundleObject firstAxis, BundleObject secondAxis, TUIPen pen, TUIBrush brush, TPointF[] points, bool option)
        {
            TPointF[] newPoints = points;

            if (firstAxis != null && firstAxis.TopLeftOffset || secondAxis != null && secondAxis.TopLeftOffset)
            {
                newPoints = new TPointF[points.Length];
                for (int i = 0; i < points.Length; i++)
                    newPoints[i] = new TPointF(Unpack(firstAxis, secondAxis, points[i].X, 0), ListTest(firstAxis, secondAxis, points[i].Y, 0));

            }
            TcpPortJson.DrawAndFillBeziers(pen, brush, newPoints, option);
        }

        internal void Grouping2(BundleObject firstAxis, BundleObject secondAxis, TUIPen pen, TUIBrush brush, TPointF[] points)
        {
            TPointF[] newPoints = points;

            if (firstAxis != null && firstAxis.TopLeftOffset || secondAxis != null && secondAxis.TopLeftOffset)
            {
                newPoints = new TPointF[points.Length];
                for (int i = 0; i < points.Length; i++)
                    newPoints[i] = new TPointF(Unpack(firstAxis, secondAxis, points[i].X, 0), ListTest(firstAxis, secondAxis, points[i].Y, 0));
            }
            TcpPortJson.DrawAndFillPolygon(pen, brush, newPoints);
        }
        public void CanSerialize()
        {
            TcpPortJson.RestoreState();
        }

        public void FinalizeType()
        {
            TcpPortJson.SaveState();
        }
    }

    internal abstract class MvxApplication : BlackBranch
    {
        protected MvxApplication(IFlxGraphics canvas, ExcelFile workbook, TShapeProperties shapeProps, ToDoLU renderInfo, TUIRectangle chartBounds, TUIRectangle drawBounds, double zoom, TClippingStyle clipping, bool option1, bool option2, bool option3)
            : base(canvas, workbook, shapeProps, renderInfo, chartBounds, drawBounds, zoom, clipping, option1, option2, option3)
        {
        }

        internal abstract TUIPen OnFocusItem(TChartOptions chartOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions defaultOptions, ChartSeriesOptions pointOptions, int seriesIndex,
            bool option, int pointIndex);

        internal abstract TUIPen DrawRectangle(TChartFrameOptions frame, TUIColor defaultColor, LeafCmplx32 context);

        internal abstract void DeSerialize(UnaryPixelOp state, ChartSeriesOptions seriesOptions, ChartSeries series, NullableInfo info, bool option,
            TPointF point, double value, bool secondOption, out TUIPen pen, out TUIBrush brush, out
                double markerSize, out TChartMarkerType markerType, out TUISize size);

        internal abstract void StarRegister2(UnaryPixelOp state, TChartOptions chartOptions, TPointF point, TScatterChartOptions scatterOptions, out TUIPen pen,
            out TUIBrush brush, out TUIBrush secondBrush, double x, double y, bool option);

        internal abstract TUIPen HttpUrl3(ChartLineOptions lineOptions, LeafCmplx32 context, bool option);

        internal abstract void AsSingleton(BundleObject axis, int index, int count, string text, double value, out TUIColor color,
            out string resultText);

        internal abstract TUIBrush CheckContext(IFlxGraphics canvas, ExcelFile workbook, TUIRectangle rect, TChartFrameOptions frame, TUIColor defaultColor,
            LeafCmplx32 context);
    }
}
