/*
 * Reads one value from a data source at a row and column computed when the expression is
 * evaluated. AddPutRoute requires the data source name and the third argument. It finds the source
 * by walking the LoadedTriggers chain for a case-insensitive ToolBar match, falling back to
 * GeoNearAs, and compiles the second and third arguments into expressions. PercentEncode evaluates
 * the row and column and reads the value with StatusOnColon1. If either index is out of range and
 * a fourth argument exists, that argument is returned instead.
 */
using FlexCel.Core;
using System;
using System.Globalization;


namespace FlexCel.Report
{
    internal class TcpService : OAuthStrings
    {
        [Borrower]
        protected PanoramaTile MissingType;

        protected Authority NameBytes;
        protected Authority IlStart;
        private readonly TRichString CbProlog;

        protected TcpService(string Succeed, TOneCellValue ImageSize, PanoramaTile OAuthVersion, Authority Mimetypes, Authority CommitStampEnd, TRichString Bodies, TValueType SelectLambda)
            : base(Succeed, SelectLambda, -1)
        {
            MissingType = OAuthVersion;
            NameBytes = CommitStampEnd;
            IlStart = Mimetypes;
            CbProlog = Bodies;
        }

        internal static OAuthStrings AddPutRoute(ExcelFile BuilderStack, MouseHover DefaultTitle, int LuisServiceIds, TOneCellValue RewriteHtml, TRichString IfMatch, TRichString ObjectCount, PanoramaTile MyList, FlexCelReport FillColor)
        {
            TRichString[] Args = new TRichString[4];
            AtomController.GetComplete(IfMatch, ObjectCount, Args, true);
            if (Args[0] == null || Args[1] == null || Args[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IfMatch.ToString());

            string DataSource = Args[0].ToString().Trim();
            string ColumnName = Args[1].ToString().Trim();
            string Row = Args[2].ToString().Trim();

            // Only the data source name and the third argument must be non-blank; a blank second
            // argument is allowed.
            if (DataSource.Length == 0 || Row.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IfMatch.ToString());

            PanoramaTile Morning = MyList;
            while (Morning != null && !string.Equals(Morning.ToolBar, DataSource, StringComparison.OrdinalIgnoreCase))
            {
                Morning = Morning.LoadedTriggers;
            }

            // The fallback also runs when a tile with a matching name exists but has no Morning
            // context.
            if (Morning == null || Morning.Morning == null) Morning = FillColor.GeoNearAs(MyList, DataSource, IfMatch);
            Authority CustomErrors = string.IsNullOrEmpty(ColumnName) ? null : new Authority(ColumnName, BuilderStack, MyList, FillColor, DefaultTitle);
            Authority IsVariable = new Authority(Row, BuilderStack, MyList, FillColor, DefaultTitle);

            // The second argument's expression goes into IlStart and the third's into NameBytes.
            // PercentEncode reads IlStart as the row and NameBytes as the column.
            return new TcpService(Convert.ToString(IfMatch, CultureInfo.CurrentCulture), RewriteHtml, Morning, CustomErrors, IsVariable, Args[3], TValueType.Aggregate);
        }

        protected override void PercentEncode(int AnIEnumerable, int MaxReadSize, int Profile, int LastMessage, MvxStoreSetup ShowSpinner)
        {
            ShowSpinner.GatewayTimeout = InternalIpCmd;
            FakeContext fakeContext = MissingType.Morning;

            object OVersion;
            // Without an IlStart expression, the row is the source's current DateTimeValue.
            if (IlStart == null)
            {
                OVersion = (double)MissingType.Morning.DateTimeValue;
            }
            else
            {
                OVersion = IlStart.RoundingNeeded(AnIEnumerable, MaxReadSize, Profile, LastMessage, ShowSpinner.MD5Hash, ShowSpinner.Vshape);
            }

            // A row that is not a double raises ErrInvalidRow. Convert.ToInt32 then rounds half to
            // even, so 2.5 gives 2 and 3.5 gives 4.
            if (!(OVersion is double))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRow, OVersion.TestOneTwo());
            }
            int Row = Convert.ToInt32(OVersion, CultureInfo.CurrentCulture);

            int ColumnIndex = -1;
            object SchemaVersion = NameBytes.RoundingNeeded(AnIEnumerable, MaxReadSize, Profile, LastMessage, ShowSpinner.MD5Hash, ShowSpinner.Vshape);

            // A numeric result is used directly as the column index; anything else is looked up as
            // a column name with FetchChildren.
            if (SchemaVersion is double)
            {
                ColumnIndex = Convert.ToInt32(SchemaVersion, CultureInfo.CurrentCulture);
            }
            else
            {
                ColumnIndex = fakeContext.FetchChildren(SchemaVersion.TestOneTwo());
            }

            // Rows must lie in [0, LineTotal) and columns in [0, PluginsPath). Without a fourth
            // argument, out-of-range indices still go to StatusOnColon1.
            if (Row < 0 || Row >= fakeContext.LineTotal || ColumnIndex < 0 || ColumnIndex >= fakeContext.PluginsPath)
            {
                if (CbProlog != null)
                {
                    ShowSpinner.VarianceMask = CbProlog;
                    return;
                }
            }

            ShowSpinner.VarianceMask = fakeContext.StatusOnColon1(Row, ColumnIndex);
        }
    }
}
