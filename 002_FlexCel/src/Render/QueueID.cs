/*
 * Declares ResourceLoader, an abstract JsonMessage whose five abstract members turn chart, series,
 * line and frame options into pens, brushes, colors, marker settings and text. Declares QueueItem,
 * which holds the loader, workbook, canvas, chart, bounds, option array and a number passed to it
 * at construction.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal abstract class ResourceLoader : JsonMessage
	{
        internal abstract TUIPen GetPath(TChartOptions IsNotId, ChartSeriesOptions Insertions, ChartSeriesOptions GuidId, ChartSeriesOptions IsParams, int IsFinal, bool LastModified);
        internal abstract TUIPen GoToFile1(TChartFrameOptions Member3, TUIColor FormsAuth);
        internal abstract void DoAsPostAsync(ChartSeries IsInDesignTool, ChartSeriesOptions NewImageWidth, out TUIPen NullPointer, out TUIBrush ParentElement, out double UselessOption1, out TChartMarkerType IsSingleton, out TUISize Lastname);
        internal abstract TUIPen EndProperty(ChartLineOptions Interfaces, TShapeOptionList IsOverridable);
        internal abstract void ReadOverrides(SubDest2 SomeCoolValue, int Continuation, double Denominator, out TUIColor InterfaceName, out string CanceledText);
        #region Constructors
        /// <summary>
        /// All seven arguments are passed unchanged to the JsonMessage constructor; this
        /// constructor does nothing else.
        /// </summary>
        public ResourceLoader(StatsStorage Arguments, ExcelFile MoreData, TShapeProperties ADouble, CeilFunction CorArrayValue, TUIRectangle MapReduce, double CausesDirty, TClippingStyle ShouldValidate) : base(Arguments, MoreData, ADouble, CorArrayValue, MapReduce, CausesDirty, ShouldValidate)
        {
        }
        #endregion
	}
	
    internal class QueueItem
    {
        #region Protected Members

        protected ExcelFile NonScheduled;
        protected StatsStorage ColumnNumber;
        internal ExcelChart ColBegin;
        protected TUIRectangle PropertyCustom;
        protected ResourceLoader ParamDef;
        /// <summary>
        /// ColBegin and ReturnTo are internal, so code outside derived classes can read them; the
        /// other fields are protected.
        /// </summary>
        internal TChartOptions[] ReturnTo;
        protected DateTimeUtils Repositories;
		protected double HalfDown;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores each argument in its field as given, without any null checks.
        /// </summary>
        internal QueueItem(ResourceLoader IsVector, ExcelFile Minimize, StatsStorage TopMessage, ExcelChart PrivateBinPath, TUIRectangle ColorInHigh, DateTimeUtils LocalEndPoint, double Checkpoint, TChartOptions[] FormattingMode)
		{
            ParamDef = IsVector;
            ColumnNumber = TopMessage;
            ColBegin = PrivateBinPath;
			PropertyCustom = ColorInHigh;
			NonScheduled = Minimize;
			Repositories = LocalEndPoint;
			HalfDown = Checkpoint;
            ReturnTo = FormattingMode;
		}

        #endregion
    }
}
