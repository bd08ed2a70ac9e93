/*
 * Abstract base, derived from Histogram, that leaves pen, brush and marker choices for series,
 * frames and lines to subclasses; its constructor only forwards every argument unchanged to the
 * base constructor.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
    internal abstract class MvxRequestedBy : Histogram
    {
        internal abstract TUIPen WithTotalCount(TChartOptions ActiveEvals, ChartSeriesOptions Int32Value, ChartSeriesOptions Member5, ChartSeriesOptions PathInfo, int PropertyMapped, bool UserState);

        internal abstract TUIPen InsertEntity(TChartFrameOptions ObjectIdValue, TUIColor BirthdayDate);

        /// <summary>
        /// Returns five results through out parameters, a pen, a brush, a number, a marker type and
        /// a size, which every override must assign before returning.
        /// </summary>
        internal abstract void GenTypedArg(ChartSeries RestCMD, ChartSeriesOptions Counter1, out TUIPen IsCustom, out TUIBrush SchedulerType, out double ConfigManager, out TChartMarkerType ZOrder, out TUISize ImageSource);

        internal abstract TUIPen PutIfAbsent(ChartLineOptions ByExpressions, TShapeOptionList ShortcutKey);
        
        internal abstract void AssetRewrite(APersistentSet FormatterType, int Phones, double TitleBar, out TUIColor DbMetadata, out string HasOverloads);

		public MvxRequestedBy(
            EmittedLinkTo		ThreeSection,
            ExcelFile			EventLogHTML,
			TShapeProperties	ViewResolver,
			FileTarget			IsPaused,
            TUIRectangle	    FooValueBar,
			double				HasEquals,
			TClippingStyle      NamingStyle):
            base(ThreeSection, EventLogHTML, ViewResolver, IsPaused, FooValueBar, HasEquals, NamingStyle)
        { }
    }
}
