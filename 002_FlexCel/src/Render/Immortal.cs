/*
 * Declares the chart styling steps that a concrete renderer must supply on top of Pipelines. It
 * adds no state of its own and forwards every constructor argument to the base unchanged. The
 * abstract members return or output pens, brushes, colours, sizes and marker types for series,
 * frames and lines.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    abstract internal class Immortal: Pipelines
    {
        /// <summary>
        /// Arguments reach Pipelines in the same order they are received.
        /// </summary>
        public Immortal(MvxConsoleView canvas, ExcelFile IsTreeCurrentLineModification, TShapeProperties Bb, TimeAuto text_width, TUIRectangle CtrlFrame, TUIRectangle BackgroundColor, double SelectCount, TClippingStyle Longitude, bool RefreshTime)
            : base(canvas, IsTreeCurrentLineModification, Bb, text_width, CtrlFrame, BackgroundColor, SelectCount, Longitude, RefreshTime)
        { }

        internal abstract TUIPen GetOccurrences(TChartOptions type, ChartSeriesOptions constantNamed, ChartSeriesOptions autoKeyword, ChartSeriesOptions bUseAspectRatio, int selector, bool callback, int ValueHashCode);
        internal abstract TUIPen OnNextAsync(TChartFrameOptions zoomLevel, TUIColor eventUUID, TableType property);
        /// <summary>
        /// Returns several results at once through out parameters: a pen, a brush, a size value, a
        /// marker type and a size.
        /// </summary>
        internal abstract void PutTimeout(PortFinder matrix20, ChartSeriesOptions DefValue, ChartSeries Simple, OtherMap vPoint, bool ready, TPointF LogType, double Name, bool Active, out TUIPen PrintDocument, out TUIBrush cancelAspects, out double RubberHeight, out TChartMarkerType Account, out TUISize query);
        internal abstract TUIPen Unnormalize(ChartLineOptions Gs, TableType shapeName, bool checkChain);
        /// <summary>
        /// Produces both a colour and a string through out parameters.
        /// </summary>
        internal abstract void AllowAccess(MongoMessage Stamp1L, int Key, double Factory, out TUIColor NewName, out string ModulesDir);
        internal abstract TUIBrush FindEnumValue(MvxConsoleView canvas, ExcelFile workbook, TUIRectangle bounds, TChartFrameOptions frameOptions, TUIColor fillColor, TableType action);
    }
}
