/*
 * Builds and evaluates aggregate tags that sum, average, count or take the minimum or maximum over
 * the records of a data source. Construction parses the aggregate name, the source field and two
 * optional expressions, then resolves the data source. When neither expression is set, evaluation
 * first asks the data source for a ready-made aggregate. Otherwise it walks every record, drops
 * those the filter rejects and the values TypeIcon.PutDefault accepts, and folds the rest into one
 * double.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A Node that calculates aggregates
    /// </summary>
    internal class KeyFrame : EMoveMethod
    {
        private readonly TAggregateType AggType;
        private object? CachedValue;
        private bool HasCachedResult;
        /// <summary>
        /// Passed to SetHint so that date values convert to numbers under the workbook's 1904 date
        /// setting.
        /// </summary>
        private readonly bool Dates1904;

        private KeyFrame(string aCaption, TOneCellValue aParent, CorpubPublish aDataSource,
            int aColumnIndex, NamespaceEntry aValueExpression, NamespaceEntry aFilterExpression, string aFilterText, TAggregateType aAggType, TValueType aValueType, bool aDates1904)
            :base(aCaption, aParent, aDataSource, aColumnIndex, aValueExpression, aFilterExpression, aFilterText, aValueType)
        {
            AggType = aAggType;
            Dates1904 = aDates1904;
        }

        internal static NodeList AddBindings(ExcelFile aXls, RegExNode aRegExNode,
            int aPosition, TOneCellValue aParent, TRichString aTag, TRichString aParams, CorpubPublish aDataSources,
            FlexCelReport aReport)
        {
            // There are four slots: the aggregate name, the source field and two optional
            // expressions. When not blank, the third argument becomes the value expression and the
            // fourth the filter expression.
            TRichString[] vars = new TRichString[4];
            MvxAppStart.WriteModifiers(aTag, aParams, vars, true);

            TAggregateType type = GetAggregateType(Anchor.LoadLayout(vars[0]));
            RefSym2.CountInCommon(vars[1], out string field, out string version, out TRichString tree, vars[2] != null);
            CorpubPublish data = aReport.SetHeaders(aDataSources, field, aTag);

            NamespaceEntry? filter = null;
            if (vars[2] != null && vars[2].ToString().Trim().Length > 0)
                filter = new NamespaceEntry(vars[2].ToString(), aXls, data, aReport, aRegExNode);

            NamespaceEntry? order = null;
            if (vars[3] != null && vars[3].ToString().Trim().Length > 0)
                order = new NamespaceEntry(vars[3].ToString(), aXls, data, aReport, aRegExNode);

            int countIndex = -1;
            // A column index is looked up only when there is no value expression. Otherwise -1 is
            // kept and AsWrite evaluates the expression instead.
            if (filter == null) countIndex = data.Descriptor.TestAddNull(version);

            return new KeyFrame(Convert.ToString(aTag, CultureInfo.CurrentCulture),
                aParent, data, countIndex, filter, order, Anchor.LoadLayout(vars[2]), type, TValueType.Aggregate, aXls.OptionsDates1904);
        }

        private static TAggregateType GetAggregateType(string aName)
        {

            // Names compare case-insensitively, and an unknown name raises ErrInvalidAggParameter.
            if (string.Equals(aName, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
            if (string.Equals(aName, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
            if (string.Equals(aName, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
            if (string.Equals(aName, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
            if (string.Equals(aName, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;

            FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, Anchor.LoadLayout(aName));
            return TAggregateType.Sum;
        }

        protected override void MarkAsChanged(int aRow, int aCol, int aRowOffset, int aColOffset,
            IndexedNode aResult)
        {
            aResult.FindDuration = MultiPolygon;
            if (HasCache())
            {
                aResult.HTTOPRIGHT = CachedValue;
                return;
            }

            SettingsEvents data = PollRate.Descriptor;
            // The shortcut is tried only when neither expression is set. If Resize reports false,
            // control falls through to the record loop.
            if (CommitSequence == null && MaxConstraint == null)
            {
                if (data.Resize(AggType, VerifyTypes(aResult), out object? result))
                {
                    aResult.HTTOPRIGHT = result;
                    CacheResult(aResult.HTTOPRIGHT);
                    return;
                }
            }

            double dRes = 0;

            // CompareTypeTo and ToColor run once before the loop. The finally block calls
            // ToReading after every record, including records left by continue or by an early
            // return.
            data.CompareTypeTo();
            data.ToColor();
            int matches = 0;
            bool firstRead = true;
            while (!data.GetMachine())
            {
                try
                {
                    if (InsertNonce(data, aRow, aCol, aRowOffset, aColOffset, aResult)) continue;

                    matches++;
                    double dVal = 0;
                    // Count never reads the value, so every record the filter keeps is counted,
                    // even one whose value the other aggregates would leave out.
                    if (AggType != TAggregateType.Count)
                    {
                        object? val = AsWrite(data, aRow, aCol, aRowOffset, aColOffset, aResult);
                        // Values this check accepts are left out: they do not change the sum, min,
                        // max or the count of matches for the average.
                        if (TypeIcon.PutDefault(val))
                        {
                            matches--;
                            continue;
                        }

                        // A value that cannot become a double ends the whole aggregate with #NUM!.
                        if (!CheckIdWindow.SetHint(val, out dVal, Dates1904))
                        {
                            aResult.HTTOPRIGHT = TFlxFormulaErrorValue.ErrNum;
                            return;
                        }
                    }

                    switch (AggType)
                    {
                        case TAggregateType.Count:
                            dRes++;
                            break;
                        case TAggregateType.Sum:
                        case TAggregateType.Average:
                            dRes += dVal;
                            break;
                        case TAggregateType.Min:
                            // firstRead seeds Min and Max with the first kept value, so the data
                            // is not compared against the starting 0.
                            if (firstRead)
                            {
                                dRes = dVal;
                                firstRead = false;
                            }
                            if (dVal < dRes) dRes = dVal;
                            break;
                        case TAggregateType.Max:
                            if (firstRead)
                            {
                                dRes = dVal;
                                firstRead = false;
                            }
                            if (dVal > dRes) dRes = dVal;
                            break;
                    }
                }
                finally
                {
                    data.ToReading();
                }
            }

            // Average divides by the number of kept values: 4 and 8 with one left-out value give
            // 12 / 2 = 6, and no kept values give #DIV/0!. With no matches, Sum, Count, Min and
            // Max all end at 0.
            if (AggType == TAggregateType.Average)
            {
                if (matches <= 0)
                {
                    aResult.HTTOPRIGHT = TFlxFormulaErrorValue.ErrDiv0;
                    CacheResult(aResult.HTTOPRIGHT);
                    return;
                }
                dRes /= matches;
            }

            aResult.HTTOPRIGHT = dRes;
            CacheResult(aResult.HTTOPRIGHT);

        }

        private bool HasCache()
        {
            return false;
        }

        private void CacheResult(object? aValue)
        {
            CachedValue = aValue;
            HasCachedResult = true;
        }
    }
}
