/*
 * Joins the values of a data source's rows into one string with a separator. ReadDateTime splits
 * the tag into up to four trimmed parameters: a source spec, the separator, an optional value
 * expression and an optional filter. It resolves the source through the report. When no expression
 * is given, GroupData comes from the realm's AnimalProperty. ExpandCapacity walks the rows and
 * joins the string form of each kept value.
 */
using System;
using System.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Globalization;

namespace FlexCel.Report
{
    internal sealed class HtmlHelpers : DropModel
    {
        #region Private Methods
        private HtmlHelpers(string BaseURI, TOneCellValue OldState, MockRealm ValueIUser, int Translate, LayerManager FidOrder, LayerManager PrivateSetter, string Tagline, string BehaviorType, TValueType Artist) :
            base(BaseURI, OldState, ValueIUser, Translate, FidOrder, PrivateSetter, Tagline, Artist)
        {
            ImportedTypes = BehaviorType;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// The separator defaults to a single space when the second parameter is absent. Blank
        /// third or fourth parameters leave the matching LayerManager null, and GroupData stays -1
        /// whenever an expression is present.
        /// </summary>
        internal static BrushSorter ReadDateTime(ExcelFile ColumnType, Logging BlobContext, int TheTextBox, TOneCellValue Balance, TRichString KeyContainer, TRichString AsRegex, MockRealm NextRowKey, FlexCelReport Pathname)
        {
            TRichString[] RSs = new TRichString[4];
            DropPlace.ThisExplicit(KeyContainer, AsRegex, RSs, true); //Trim Parameter
            string DataRowVersion, s1;
            TRichString d2;
            DifferentItem.Permute(RSs[0], out DataRowVersion, out s1, out d2, RSs[2] != null);
            string OtherPathName = RSs[1] == null ? " " : Convert.ToString(DropPlace.ExampleWithout(RSs[1]), CultureInfo.InvariantCulture);

            MockRealm MinRealm = Pathname.AddKeywords(NextRowKey, DataRowVersion, KeyContainer);

            LayerManager SNested = null;
            if (RSs[2] != null && RSs[2].ToString().Trim().Length > 0)
                SNested = new LayerManager(RSs[2].ToString(), ColumnType, MinRealm, Pathname, BlobContext);

            LayerManager ValueOp = null;
            if (RSs[3] != null && RSs[3].ToString().Trim().Length > 0)
                ValueOp = new LayerManager(RSs[3].ToString(), ColumnType, MinRealm, Pathname, BlobContext);

            int GroupData = -1;
            if (SNested == null)
                GroupData = MinRealm.AnimalProperty.PutBlobImpl(s1);

            return new HtmlHelpers(Convert.ToString(KeyContainer, CultureInfo.CurrentCulture), Balance, MinRealm, GroupData, SNested, ValueOp, CV_special.EnumeratorTest(RSs[2]), OtherPathName, TValueType.Aggregate);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The finally block runs AddRef on every pass, including passes ended by continue. AsTask
        /// is the loop's only stop test.
        /// </summary>
        protected override void ExpandCapacity(int MessageBuilder, int ParsedOperator, int BodyString, int TextArea, RootDest LastRecord)
        {
            LastRecord.CsrfHookName = TestFileInput;
            MvxBinding MSF = WebmasterTools.AnimalProperty;
            MSF.SetCondition();
            StringBuilder sb = new StringBuilder();
            //End Init----------------
            bool Firsttime = true;
            while (!MSF.AsTask())
            {
                try
                {
                    if (GetMethodInfo(MSF, MessageBuilder, ParsedOperator, BodyString, TextArea, LastRecord)) continue;

                    object o = DrawEllipse(MSF, MessageBuilder, ParsedOperator, BodyString, TextArea, LastRecord);

                    // Rows for which GetCtorArgs is true, or that produce null, add nothing and no
                    // separator.
                    if (BlowUpModule.GetCtorArgs(o) || o == null) continue;
                    // A separator goes before every kept value except the first. Because Firsttime
                    // is cleared only after an append, values "a", null, "b" with ", " give "a,
                    // b".
                    if (!Firsttime && ImportedTypes != null) sb.Append(ImportedTypes);
                    sb.Append(o.ToString());
                    Firsttime = false;
                }
                finally
                {
                    MSF.AddRef();
                }
            }

            LastRecord.DayMap = sb.ToString();
        }
        #endregion

        #region Private Fields
        private string ImportedTypes;
        #endregion
    }
}
