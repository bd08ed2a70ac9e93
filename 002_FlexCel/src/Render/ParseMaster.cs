#if (WPF)
using FlexCel.Pdf;
#else
#if (MONOTOUCH)
using System.Drawing.Drawing2D;
#endif
#endif


using FlexCel.Core;
namespace FlexCel.Render
{
    internal class ParseMaster//drawing zone.
    {
        #region SparkAssumptionFactory
        protected ExcelFile GenericList;

        protected FileScanJob CurIndent;
        internal ExcelChart LineMiddle;
        protected TUIRectangle InvalidUri;
        protected Property DestroyEvent;
        internal TChartOptions[] ChildNode;
        protected BarResolver ActiveEdges;
        protected double InvalidToken;

        internal ParseMaster(Property drawer, ExcelFile wb, FileScanJob g, ExcelChart Chart, TUIRectangle bounds, BarResolver fontRenderer, double printerScale, TChartOptions[] chartOptions)
        {
            this.DestroyEvent = drawer;
            this.CurIndent = g;
            this.LineMiddle = Chart;
            this.InvalidUri = bounds;
            this.GenericList = wb;
            this.ActiveEdges = fontRenderer;
            this.InvalidToken = printerScale;
            this.ChildNode = chartOptions;
        }
        #endregion
    }
}
