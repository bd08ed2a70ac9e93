/*
 * Declares an abstract renderer base that hands its full construction state to MemberRefTable and
 * leaves six styling lookups to subclasses, which turn chart, series, line and frame options into
 * pens, brushes, colors and marker settings.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    abstract internal class PortableServer: MemberRefTable
    {
        #region Tokens

        #endregion

        #region Constructors
        /// <summary>
        /// Adds no state of its own; every argument goes to the base constructor in the same order,
        /// so a subclass must supply all ten.
        /// </summary>
        protected PortableServer(MailTarget LastChangeDate, ExcelFile Easting, TShapeProperties Dockerfile, UntypedExpr IsFamily, TUIRectangle FavoriteNumber, TUIRectangle ClientName, double Member4, TClippingStyle Endtime, bool BeepCount, bool IsConnecting)
            : base (LastChangeDate, Easting, Dockerfile, IsFamily, FavoriteNumber, ClientName, Member4, Endtime, BeepCount, IsConnecting)
        {
        }
        #endregion

        #region Functions
        #region Abstract
        internal abstract TUIPen BoolBasic(TChartOptions PageSize, ChartSeriesOptions OpeningBracket, ChartSeriesOptions SpaRoom13, ChartSeriesOptions ThreadLocks, int RChevronToken, bool BeforeMap, int PublicAccess);
 			
        internal abstract TUIPen TryAction(TChartFrameOptions RegisterMap, TUIColor FalseBool, InsideBehavior BindingParser);

        /// <summary>
        /// Returns its results only through the five out parameters, so an implementation must
        /// assign every one of them before returning.
        /// </summary>
        internal abstract void GetBySubject(MixinsFixture HttpGone, ChartSeriesOptions BindingCreator, ChartSeries BufferState, ComposedCast MaxDepth, bool Bibliography, TPointF EndPoint, double LineId, bool TokenGenerator, out TUIPen MessageHandler, out TUIBrush Street, out double DBPassword, out TChartMarkerType DepartureTime, out TUISize RouteName);
		
        internal abstract TUIPen OutlineParams(ChartLineOptions Charset, InsideBehavior ExampleUrl, bool VariableName);

        /// <summary>
        /// Produces both a color and a string through out parameters instead of a return value.
        /// </summary>
        internal abstract void NormalizeUri(UserCast StatusId, int Shopping, int IsCollapsed, string IsPInvokeImpl, double CustomState, out TUIColor TagName, out string TabStrip);

        internal abstract TUIBrush CanBuildFrom(MailTarget StoreColor, ExcelFile XriResolver, TUIRectangle PageLocation, TChartFrameOptions Translation, TUIColor IsCount, InsideBehavior Interceptor);

		#endregion
		#endregion
    }
}
