/*
 * Abstract base layered on SettingStatus that declares the methods returning pens, brushes, colors
 * and marker settings for chart series, frame and line options. Subclasses decide how those
 * options become drawing objects. The constructor forwards all of its arguments unchanged to the
 * base, and this class keeps no state of its own.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal abstract class SearchPane:SettingStatus
    {

        internal abstract TUIPen PopulatePerson(TChartOptions notEmptyIndexHint, ChartSeriesOptions resultCallback, ChartSeriesOptions checker, ChartSeriesOptions operation, int emptyBuilderException, bool mostDirty, int unused1);

        internal abstract TUIPen IsClsCompliant(TChartFrameOptions tagFrameView, TUIColor position, SubDestination xValue);
        /// <summary>
        /// Returns its results only through out parameters: a pen, a brush, a double, the marker
        /// type and a TUISize. As C# requires, every override must assign all of them before
        /// returning.
        /// </summary>
        internal abstract void HandleGrouping(BinaryPixelOp markerStyle, ChartSeriesOptions source, ChartSeries rowItem, EmailCardData scopeHash, bool mergeRow, TPointF sheetFont, double currencyFormat, bool encodingFrame, out TUIPen checkInline, out TUIBrush target, out double readOnlyDict, out TChartMarkerType updateMatrix, out TUISize valList);
        internal abstract TUIPen ExpandGitAcl(ChartLineOptions offsets, SubDestination dataSourceType, bool shouldHandleGrouping);
        /// <summary>
        /// Takes a CV_PUBSYMFLAGS object and yields both a color and a string through out
        /// parameters, which every override must assign.
        /// </summary>
        internal abstract void LoadList(CV_PUBSYMFLAGS stacktrace, int firstNextLanguage, double dataUpdateIndex, out TUIColor writePacket, out string logoffUriParam);
        internal abstract TUIBrush ReadImageFrom(CV_CFL_DATA persistedElement, ExcelFile regHiveAppName, TUIRectangle windowSize, TChartFrameOptions tbMainTextBox, TUIColor inEventMap, SubDestination inCallback);

        public SearchPane(CV_CFL_DATA iteratorPosition, ExcelFile addressValidation, TShapeProperties sCPW1250, RgbFunction fromObviousMult, TUIRectangle promptAddress, TUIRectangle status, double inlines, TClippingStyle orientationCalculations, bool chartLabel)
            : base(iteratorPosition, addressValidation, sCPW1250, fromObviousMult, promptAddress, status, inlines, orientationCalculations, chartLabel)
        {
        }
    }
}
