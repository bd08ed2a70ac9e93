using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds what is needed to render a single chart. The chart, canvas and workbook are held but
    /// not owned.
    /// </summary>
    internal class TChartContext
    {
        /// <summary>
        /// Workbook that holds the chart.
        /// </summary>
        [Borrower]
        protected ExcelFile Workbook;

        /// <summary>
        /// Object that is going to be used to draw the chart.
        /// </summary>
        [Borrower]
        protected IFlxGraphics Canvas;

        /// <summary>
        /// Chart to be rendered.
        /// </summary>
        [Borrower]
        internal ExcelChart Chart;

        /// <summary>
        /// Internal rectangle where the chart is going to be rendered.
        /// </summary>
        internal TUIRectangle InnerRect;

        /// <summary>
        /// Real size where the chart is going to be rendered.
        /// </summary>
        internal TUIRectangle OutputRect; //We cannot store this in ExcelChart because it could be a clone of a wrapped chart

        /// <summary>
        /// Real size of the chart
        /// </summary>
        internal TUIRectangle FullRect;

        /// <summary>
        /// Object to handle events from the renderer, like rendering axis and such.
        /// </summary>
        [Borrower]
        protected TBaseChartRenderer Owner;

        /// <summary>
        /// Options of the chart groups.
        /// </summary>
        internal TChartOptions[] ChartOptions;

        [Borrower]
        protected InputModel DOUBLE;

        /// <summary>
        /// Resolution at which the chart is going to be rendered.
        /// </summary>
        protected double Resolution;

        /// <summary>
        /// Used to measure render time.
        /// </summary>
        protected TChartSpacing Spacings;

        protected readonly bool QueuesElement;

        #region Ctor
        internal TChartContext(TBaseChartRenderer owner, ExcelFile workbook, IFlxGraphics canvas, ExcelChart chart, TUIRectangle innerRect, TUIRectangle outputRect, TUIRectangle fullRect, InputModel inputModel, double resolution, TChartOptions[] chartOptions, bool timing, bool queuesElement)
        {
            Owner = owner;
            Canvas = canvas;
            Chart = chart;
            InnerRect = innerRect;
            OutputRect = outputRect;
            FullRect = fullRect;
            Workbook = workbook;
            DOUBLE = inputModel;
            Resolution = resolution;
            ChartOptions = chartOptions;
            // The stopwatch is built here and is reused for the whole render.
            Spacings = new TChartSpacing(resolution, timing);
            QueuesElement = queuesElement;
        }
        #endregion
    }
}
