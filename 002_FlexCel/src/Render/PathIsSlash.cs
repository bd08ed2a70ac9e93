/*
 * Holds the shared context a chart renderer needs: the workbook, chart, three rectangles, chart
 * options, a set operation and a numeric factor. The constructor fills every field from its
 * arguments and also builds a DataApi from the same factor and the ReadState flag.
 */
namespace FlexCel.Render
{
    internal class PathIsSlash
    {
        [FlexCel.Core.Borrower]
        protected FlexCel.Core.ExcelFile JoinInfo;
        [FlexCel.Core.Borrower]
        protected FlexCel.Core.MvxConsoleView InactiveCode;
        [FlexCel.Core.Borrower]
        internal FlexCel.Core.ExcelChart Session;
        internal FlexCel.Core.TUIRectangle FailedCount;
        internal FlexCel.Core.TUIRectangle MethodPtr;
        internal FlexCel.Core.TUIRectangle WriterField;
        [FlexCel.Core.Borrower]
        protected Immortal ExtraHigh;
        internal FlexCel.Core.TChartOptions[] DefaultRadius2;
        [FlexCel.Core.Borrower]
        protected FlexCel.Core.SetOperation AbnormalExit;
        protected double Compgenx;
        protected DataApi LocaleEN;
        protected readonly bool FieldPtr;
        internal PathIsSlash(Immortal DBPassword, FlexCel.Core.ExcelFile SuperClassMap, FlexCel.Core.MvxConsoleView Translation, FlexCel.Core.ExcelChart TargetObject, FlexCel.Core.TUIRectangle WhitelistHosts, FlexCel.Core.TUIRectangle BrushWidth, FlexCel.Core.TUIRectangle CanonicalUrl, FlexCel.Core.SetOperation OptionTwo, double RelevantFormat, FlexCel.Core.TChartOptions[] IsNonUserCode, bool ReadState, bool Progress)
        {
            this.ExtraHigh = DBPassword;
            this.InactiveCode = Translation;
            this.Session = TargetObject;
            this.FailedCount = WhitelistHosts;
            this.MethodPtr = BrushWidth;
            this.WriterField = CanonicalUrl;
            this.JoinInfo = SuperClassMap;
            this.AbnormalExit = OptionTwo;
            this.Compgenx = RelevantFormat;
            this.DefaultRadius2 = IsNonUserCode;
            // Created here rather than passed in, so each instance gets a new DataApi built from
            // RelevantFormat and ReadState.
            this.LocaleEN = new DataApi(RelevantFormat, ReadState);
            // FieldPtr is readonly, so this constructor is the only place where it can be set.
            this.FieldPtr = Progress;
        }
    }
}
