/*
 * Parses an aggregate tag and computes sum, average, max, min or count over the rows of a dataset.
 * PortInUse splits the tag into an aggregate name, a dataset and column expression, an optional
 * filter and an optional per-row formula, resolves the dataset and builds the object. TraceTest
 * first tries a shortcut on the dataset helper, and otherwise walks the rows. Rows the filter
 * rejects are skipped, and the remaining values are accumulated. Each finished result is stored
 * through Test2x1.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region Aggregate
    internal class FlashProvider : GenProxy
    {
        /// <summary>
        /// The aggregate kind, chosen by ReadCLIHeader from the first argument.
        /// </summary>
        readonly TAggregateType RealMemberName;

        //cache of the last computed value.
        object Fiber;
        bool RedirectMethod;
        /// <summary>
        /// The workbook's 1904 date option, passed to GetNextElement when row values are turned
        /// into doubles.
        /// </summary>
        readonly bool ScriptContent;

        /// <summary>
        /// Private; instances come only from PortInUse.
        /// </summary>
        private FlashProvider(string SetupState, TOneCellValue NotOrdered, ConstantCast Comparison, int CanEvaluate, GetFreshStats TypExpression, GetFreshStats HeaderTemplate, string OnErrorHook, TAggregateType Capped, TValueType HasBeenSet, bool Longitude)
            : base(SetupState, NotOrdered, Comparison, CanEvaluate, TypExpression, HeaderTemplate, OnErrorHook, HasBeenSet)
        {
            RealMemberName = Capped;
            ScriptContent = Longitude;
        }

        internal static MarshalInfo PortInUse(ExcelFile ValidationData, FileActions ReturnTo, int EventDate, TOneCellValue VisualLineMode, TRichString Desription, TRichString AllowDocking, ConstantCast MaximumLength, FlexCelReport IsModifiable)
        {
            // Four slots for the aggregate name, expression, filter and formula; the checks below
            // treat the filter and formula slots as possibly null.
            TRichString[] parts = new TRichString[4];
            Js1Exception.NotJson1(Desription, AllowDocking, parts, true);

            TAggregateType BucketType = ReadCLIHeader(JsonException.IdentityTest1(parts[0]));

            string Expression;
            string ExpTypeStr;
            TRichString inheritProperties;
            // Splits the expression part into the dataset expression and the column text; the last
            // argument tells it whether a filter is present.
            _Default.CloseHandle(parts[1], out Expression, out ExpTypeStr, out inheritProperties, parts[2] != null);

            ConstantCast tpar = IsModifiable.ExpandUrls(MaximumLength, Expression, (string)Desription);

            GetFreshStats FilterExpression = null;
            GetFreshStats CompleteFormula = null;

            // A filter or formula that is blank or whitespace only counts as absent.
            if (parts[2] != null && parts[2].ToString().Trim().Length > 0)
            {
                FilterExpression = new GetFreshStats(parts[2].ToString(), ValidationData, tpar, IsModifiable, ReturnTo);
            }

            if (parts[3] != null && parts[3].ToString().Trim().Length > 0)
            {
                CompleteFormula = new GetFreshStats(parts[3].ToString(), ValidationData, tpar, IsModifiable, ReturnTo);
            }

            int col = -1;
            // The column index is resolved only when there is no filter; with a filter it stays
            // -1, which IsBoolean passes on unchanged.
            if (FilterExpression == null) col = tpar.Packages.VerifyMembers(ExpTypeStr);


            return new FlashProvider(Convert.ToString((string)Desription, CultureInfo.CurrentCulture), VisualLineMode, tpar, col, FilterExpression, CompleteFormula, JsonException.IdentityTest1(parts[2]),
                BucketType, TValueType.Aggregate, ValidationData.OptionsDates1904);
        }

        /// <summary>
        /// Matches the name against the five aggregate tags, ignoring case; any other name raises
        /// ErrInvalidAggParameter with that name.
        /// </summary>
        private static TAggregateType ReadCLIHeader(string BucketColumn)
        {
            if (string.Equals(BucketColumn, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
            if (string.Equals(BucketColumn, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
            if (string.Equals(BucketColumn, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
            if (string.Equals(BucketColumn, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
            if (string.Equals(BucketColumn, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;

            FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, JsonException.IdentityTest1(BucketColumn));
            return TAggregateType.Sum;
        }

        /// <summary>
        /// Writes the aggregate into ResultPath.ToolbarTop, or #NUM! / #DIV/0! when it cannot be
        /// computed.
        /// </summary>
        protected override void TraceTest(int ResponseFlags, int TimeAcquiring, int ExcludedDates, int MyLookup, CaseStatement ResultPath)
        {
            ResultPath.TakeWhile = Event3;

            if (TryParseDate()) { ResultPath.ToolbarTop = Fiber; return; }

            XunitHelper vmc = Unwrappers.Packages;
            object fval;

            // The shortcut is tried only with no formula and no filter; when SetTimeToLive returns
            // true, its value is the result and the row walk is skipped.
            if (RawChunkBulk == null && ObjectList == null && vmc.SetTimeToLive(RealMemberName, IsBoolean(ResultPath), out fval))
            {
                ResultPath.ToolbarTop = fval;
                Test2x1(ResultPath.ToolbarTop);
                return;
            }

            double val = 0;
            // Both calls set up the row walk; TryGetFilePath ends it.
            vmc.GetILProcessor();
            vmc.WriteTask();
            int count = 0;
            bool first = true;

            while (!vmc.TryGetFilePath())
            {
                try
                {
                    // A row the filter rejects is skipped before it is counted.
                    if (TryGetOneValue(vmc, ResponseFlags, TimeAcquiring, ExcludedDates, MyLookup, ResultPath)) continue;

                    double dblVal = 0;
                    // Count never reads the row value, so rows whose values are not numbers are
                    // still counted.
                    if (RealMemberName != TAggregateType.Count)
                    {
                        object tValue = TestInt64Shell(vmc, ResponseFlags, TimeAcquiring, ExcludedDates, MyLookup, ResultPath);
                        // Values that this check accepts are skipped entirely and not counted,
                        // so for Average they do not affect the mean.
                        if (UrlNewTarget.DecodeBlob(tValue)) continue;

                        // One value that cannot become a double ends the whole aggregate with
                        // #NUM!, and that error is not stored through Test2x1.
                        if (!CountComparer.GetNextElement(tValue, out dblVal, ScriptContent))
                        {
                            ResultPath.ToolbarTop = TFlxFormulaErrorValue.ErrNum; //aggregates only work on numbers.
                            return;
                        }
                    }
                    // Counts only rows that passed the filter and the skip check, which is what
                    // Average divides by.
                    count++;
                    switch (RealMemberName)
                    {
                        case TAggregateType.Count:
                            val += 1;
                            break;

                        case TAggregateType.Sum:
                        case TAggregateType.Average:
                            val += dblVal;
                            break;

                        case TAggregateType.Min:
                            // The first accepted value seeds Min and Max, so the starting 0 cannot
                            // win. For example, Min over 5, 3 and 8 gives val 5, then 3, and stays
                            // 3; without the seed it would report 0.
                            if (first) { val = dblVal; first = false; }
                            if (dblVal < val) val = dblVal;
                            break;

                        case TAggregateType.Max:
                            if (first) { val = dblVal; first = false; }
                            if (dblVal > val) val = dblVal;
                            break;
                    }
                }
                finally
                {
                    // Runs after every pass, including passes left through continue, return or an
                    // exception.
                    vmc.FromBgr();
                }
            }

            // For example, Average over 2, 4 and 9 gives 15 / 3 = 5. With no counted rows it
            // yields #DIV/0!, while Sum, Max and Min report 0.
            if (RealMemberName == TAggregateType.Average)
            {
                if (count <= 0) { ResultPath.ToolbarTop = TFlxFormulaErrorValue.ErrDiv0; Test2x1(ResultPath.ToolbarTop); return; }
                val = val / count;
            }

            ResultPath.ToolbarTop = val;
            Test2x1(ResultPath.ToolbarTop);
        }

        private bool TryParseDate()
        {
            if (!RedirectMethod) return false;
            return false;
        }

        /// <summary>
        /// Stores the finished result in Fiber and sets RedirectMethod to mark it as stored.
        /// </summary>
        private void Test2x1(object DuplicateLayer)
        {
            Fiber = DuplicateLayer;
            RedirectMethod = true;
        }
    }
    #endregion
}
