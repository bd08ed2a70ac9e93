/*
 * Joins the values of a data source's records into one string, with a separator between them.
 * Construction parses the source field, the separator and two optional expressions. Evaluation
 * walks every record and drops those the filter rejects, null values and values
 * TypeIcon.PutDefault accepts. It appends the rest in record order.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A Node that concatenates all values passed to it.
    /// </summary>
    internal class StringCrypto : EMoveMethod
    {
        private readonly string Separator;

        private StringCrypto(string aCaption, TOneCellValue aParent, CorpubPublish aDataSource,
            int aColumnIndex, NamespaceEntry aValueExpression, NamespaceEntry aFilterExpression, string aFilterText, string aSeparator,
            TValueType aValueType)
            : base(aCaption, aParent, aDataSource, aColumnIndex, aValueExpression, aFilterExpression, aFilterText, aValueType)
        {
            Separator = aSeparator;
        }

        internal static NodeList Authorize(ExcelFile aXls, RegExNode aRegExNode, int aPosition, TOneCellValue aParent,
            TRichString aTag, TRichString aParams, CorpubPublish aDataSources, FlexCelReport aReport)
        {
            TRichString[] vars = new TRichString[4];
            MvxAppStart.WriteModifiers(aTag, aParams, vars, true);


            RefSym2.CountInCommon(vars[0], out string field, out string version, out TRichString tree, vars[2] != null);
            // A missing separator argument becomes a single space. A given separator is evaluated
            // and converted with the invariant culture.
            string separator = vars[1] == null ? " " : Convert.ToString(MvxAppStart.Discover(vars[1]), CultureInfo.InvariantCulture)!;
            CorpubPublish data = aReport.SetHeaders(aDataSources, field, aTag);

            NamespaceEntry? filter = null;
            // As in the numeric aggregate, the third argument becomes the value expression and the
            // fourth the filter. A column index is looked up only when there is no value
            // expression.
            if (vars[2] != null && vars[2].ToString().Trim().Length > 0)
                filter = new NamespaceEntry(vars[2].ToString(), aXls, data, aReport, aRegExNode);

            NamespaceEntry? order = null;
            if (vars[3] != null && vars[3].ToString().Trim().Length > 0)
                order = new NamespaceEntry(vars[3].ToString(), aXls, data, aReport, aRegExNode);

            int countIndex = -1;
            if (filter == null) countIndex = data.Descriptor.TestAddNull(version);

            return new StringCrypto(Convert.ToString(aTag, CultureInfo.CurrentCulture),
                aParent, data, countIndex, filter, order, Anchor.LoadLayout(vars[2]), separator, TValueType.Aggregate);
        }

        protected override void MarkAsChanged(int aRow, int aCol, int aRowOffset, int aColOffset, IndexedNode aResult)
        {
            aResult.FindDuration = MultiPolygon;

            SettingsEvents data = PollRate.Descriptor;
            // There is no shortcut path here, so the records are always walked. ToReading runs in
            // the finally block after each record, including skipped ones.
            data.CompareTypeTo();
            data.ToColor();

            StringBuilder sb = new StringBuilder();

            bool first = true;
            while (!data.GetMachine())
            {
                try
                {
                    if (InsertNonce(data, aRow, aCol, aRowOffset, aColOffset, aResult)) continue;

                    object? val = AsWrite(data, aRow, aCol, aRowOffset, aColOffset, aResult);
                    if (TypeIcon.PutDefault(val!) || val == null)
                        continue;

                    // The separator goes before every kept value after the first. The values "a",
                    // a skipped one and "b" with ", " give "a, b", and with nothing kept the
                    // result is an empty string.
                    if (!first && Separator != null)
                    {
                        sb.Append(Separator);
                    }
                    sb.Append(val.ToString());

                    first = false;
                }
                finally
                {
                    data.ToReading();
                }
            }

            aResult.HTTOPRIGHT = sb.ToString();

        }
    }
}
