/*
 * Holds one conditional format of a sheet: its rules, its cell ranges, a pivot flag and, in
 * ReplayedOtp, the smallest rectangle holding all ranges. The shifting operations work in a fixed
 * order. They first move the range list, then hand each rule the top-left corner of the bounds as
 * it was before the change, and only then call CheckTargets to rebuild the bounds. The bounds also
 * act as a quick overlap test before copies and in ValidateSecret. The class converts to and from
 * the public TConditionalFormat and clones itself with a TCopyContext. In Uninitialize it gathers
 * the cell statistics its rules ask for and passes them to every rule.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class TCondFmt
    {
        /// <summary>
        /// Passed as the first argument to TCellRangeRecordList.AddOnce when RoundtripAsync builds
        /// a range list.
        /// </summary>
        internal const int SingleThread = 513;
        private TCondFmtRule[] rules;
        private bool isPivot;
        private TCellRangeRecordList ranges;
        /// <summary>
        /// Bounding rectangle of every range, or an empty TCellRangeRecord when there are none;
        /// RudeAbort and AddRule pass its fields by ref to range-list methods.
        /// </summary>
        internal TCellRangeRecord ReplayedOtp;
        /// <summary>
        /// Filled in Uninitialize only when a rule asks for unique or duplicate values; otherwise
        /// it is null, as each call resets it first.
        /// </summary>
        internal HashSet<DefaultMaker> GroupField;

        /// <summary>
        /// Chains with null bounds and then computes them from the ranges, so a format built here
        /// has bounds matching its ranges.
        /// </summary>
        internal TCondFmt(bool pivot, TCondFmtRule[] ruleList, TCellRangeRecordList rangeList) : this(pivot, ruleList, rangeList, null)
        {
            CheckTargets();
        }

        /// <summary>
        /// Takes the bounds as given without checking them against the ranges; a null here leaves
        /// ReplayedOtp null until CheckTargets runs.
        /// </summary>
        public TCondFmt(bool pivot, TCondFmtRule[] ruleList, TCellRangeRecordList rangeList, TCellRangeRecord bounds)
        {
            this.isPivot = pivot;
            this.rules = ruleList;
            this.ranges = rangeList;
            this.ReplayedOtp = bounds;
        }

        /// <summary>
        /// The setter swaps the array only; rules are read through this property in the loops
        /// below.
        /// </summary>
        public TCondFmtRule[] f782ef720e30741a281a1d5a90609cd59
        {
            get { return this.rules; }
            set { this.rules = value; }
        }

        public bool c7128870b72e3471a92e67c2cf4a32e4a
        {
            get { return this.isPivot; }
            set { this.isPivot = value; }
        }

        /// <summary>
        /// The setter replaces the list without touching ReplayedOtp, so CheckTargets has to run
        /// afterwards for overlap tests to stay right.
        /// </summary>
        public TCellRangeRecordList xcccdd6325a96400bb1314c5014c693b3
        {
            get { return this.ranges; }
            set { this.ranges = value; }
        }

        /// <summary>
        /// Hands the same map to each rule's GetElementName in array order; the ranges take no
        /// part.
        /// </summary>
        internal void AsNumberValue(TNameUsageMap pad)
        {
            for (int i = 0; i < this.f782ef720e30741a281a1d5a90609cd59.Length; i++)
                this.f782ef720e30741a281a1d5a90609cd59[i].GetElementName(pad);
        }

        internal void CheckTargets()
        {
            // With zero ranges the bounds become a fresh empty record rather than null, so later
            // reads of ReplayedOtp fields do not fail.
            if (this.ranges.kc9f4894f572547899aca8c5eee9c92be <= 0)
            {
                this.ReplayedOtp = new TCellRangeRecord();
                return;
            }

            // Starts from the record TestFindAll gives for the first range and widens each edge;
            // ranges at rows 1-2, cols 1-2 and rows 5-6, cols 3-4 give bounds at rows 1-6, cols
            // 1-4.
            this.ReplayedOtp = (TCellRangeRecord)this.ranges[0].TestFindAll();
            for (int i = this.ranges.kc9f4894f572547899aca8c5eee9c92be - 1; i >= 0; i--)
            {
                TCellRangeRecord range = this.ranges[i];
                if (range.FirstCol < this.ReplayedOtp.FirstCol)
                    this.ReplayedOtp.FirstCol = range.FirstCol;
                if (range.LastCol > this.ReplayedOtp.LastCol)
                    this.ReplayedOtp.LastCol = range.LastCol;
                if (range.FirstRow < this.ReplayedOtp.FirstRow)
                    this.ReplayedOtp.FirstRow = range.FirstRow;
                if (range.LastRow > this.ReplayedOtp.LastRow)
                    this.ReplayedOtp.LastRow = range.LastRow;
            }
        }

        /// <summary>
        /// Positive counts insert and negative counts delete, as ShowPolicy shows.
        /// </summary>
        internal void AvailableSeats(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext sheetInfo)
        {
            this.ranges.TestTwoInt32s(cellRange, rowCount, colCount, sheetInfo);
            // Rules get the first row and column of the bounds from before the shift, because
            // CheckTargets only runs after this loop.
            for (int i = 0; i < this.f782ef720e30741a281a1d5a90609cd59.Length; i++)
                this.f782ef720e30741a281a1d5a90609cd59[i].OnNextAsync(cellRange, this.ReplayedOtp.FirstRow, this.ReplayedOtp.FirstCol, rowCount, colCount, sheetInfo);
            this.CheckTargets();
        }

        internal void RudeAbort(TXlsCellRange sourceRange, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, TCopyContext sheetInfo)
        {
            // Overlap of the old bounds with the source, taken before any insert moves them; edges
            // are inclusive, so sharing a single row or column counts.
            bool flag = this.ReplayedOtp.FirstRow <= sourceRange.Bottom & this.ReplayedOtp.LastRow >= sourceRange.Top & this.ReplayedOtp.FirstCol <= sourceRange.Right & this.ReplayedOtp.LastCol >= sourceRange.Left;
            // Insert modes NoneDown and NoneRight skip the shift; any other mode first opens space
            // at the range InsertText returns.
            if (insertMode != TFlxInsertMode.NoneDown && insertMode != TFlxInsertMode.NoneRight)
                this.AvailableSeats(sourceRange.InsertText(destRow, destCol, insertMode), rowCount, colCount, sheetInfo);
            // Copying into the format's ranges happens only when the source touched the original
            // bounds and a copy mode other than None is asked for.
            if (!flag || copyMode == TRangeCopyMode.None)
                return;
            this.ranges.ValidateState(sourceRange, destRow, destCol, rowCount, colCount, ref this.ReplayedOtp.FirstRow, ref this.ReplayedOtp.LastRow, ref this.ReplayedOtp.FirstCol, ref this.ReplayedOtp.LastCol);
        }

        internal void AddRule(TXlsCellRange sourceRange, int destRow, int destCol, int rowOffset, int colOffset)
        {
            // IsXmlType may change the bounds through ref, but CheckTargets then rebuilds them
            // from the ranges.
            this.ranges.IsXmlType(sourceRange, destRow, destCol, rowOffset, colOffset, ref this.ReplayedOtp.FirstRow, ref this.ReplayedOtp.LastRow, ref this.ReplayedOtp.FirstCol, ref this.ReplayedOtp.LastCol);
            this.CheckTargets();
        }

        internal void ShowPolicy(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext sheetInfo, out bool isEmpty)
        {
            checked
            {
                // Deleting is an insert with negated counts; checked makes negating Int32.MinValue
                // throw OverflowException instead of wrapping.
                this.AvailableSeats(cellRange, 0 - rowCount, 0 - colCount, sheetInfo);
            }
            // Tells the caller no ranges are left after the deletion.
            isEmpty = this.xcccdd6325a96400bb1314c5014c693b3.kc9f4894f572547899aca8c5eee9c92be == 0;
        }

        internal void FileUpdated(TXlsCellRange cellRange, int rowOffset, int colOffset, TCopyContext sheetInfo)
        {
            // Same order as AvailableSeats: ranges move first, rules get the old top-left, bounds
            // are rebuilt last.
            this.ranges.JRawValue(cellRange, rowOffset, colOffset, sheetInfo);
            for (int i = 0; i < this.f782ef720e30741a281a1d5a90609cd59.Length; i++)
                this.f782ef720e30741a281a1d5a90609cd59[i].AddModule(cellRange, this.ReplayedOtp.FirstRow, this.ReplayedOtp.FirstCol, rowOffset, colOffset, sheetInfo);
            this.CheckTargets();
        }

        internal void ResolveEntity(TXlsCellRange cellRange, int rowOffset, int colOffset, TCopyContext sheetInfo)
        {
            this.FileUpdated(cellRange, rowOffset, colOffset, sheetInfo);
        }

        internal TCondFmt TestHelloWorld(TCopyContext sheetInfo)
        {
            // The new list takes this list's settings and is then filled by TestGreyscale from the
            // current ranges.
            TCellRangeRecordList newRanges = new TCellRangeRecordList(this.ranges.MaxLoc, this.ranges.AllEscaped, this.ranges.Nobody, this.ranges.StartTagExpr, this.ranges.CurrentTabPage);
            newRanges.TestGreyscale(this.ranges);
            TCondFmtRule[] newRules = new TCondFmtRule[this.rules.Length];
            for (int index = 0; index < newRules.Length; index++)
                newRules[index] = this.rules[index].FindByCode(sheetInfo);
            // The four-argument constructor keeps the bounds TestFindAll gives from the current
            // ones instead of recomputing them.
            return new TCondFmt(this.c7128870b72e3471a92e67c2cf4a32e4a, newRules, newRanges, (TCellRangeRecord)this.ReplayedOtp.TestFindAll());
        }

        internal TConditionalFormat ParseGetAcl(ISharedFormulaSource data)
        {
            // Rule count and order are kept index for index in the public form.
            TXlsCellRange[] resultRanges = this.ranges.TraceWindow(true);
            TConditionalFormatRule[] resultRules = new TConditionalFormatRule[this.rules.Length];
            for (int index = 0; index < resultRules.Length; ++index)
                resultRules[index] = this.rules[index].VolatileField(data);
            return new TConditionalFormat(resultRanges, resultRules, this.c7128870b72e3471a92e67c2cf4a32e4a);
        }

        internal static TCondFmt RoundtripAsync(ExcelFile workbook, TWorkbookGlobals order, TConditionalFormat condFormat)
        {
            // A null format, or one CheckIsValid rejects, goes to FlxMessages.ThrowException
            // before any list is built.
            if (condFormat == null)
                FlxMessages.ThrowException(FlxErr.ErrFormatConditionCantBeNull);
            CondFmtError condFmtError = condFormat.CheckIsValid();
            if (condFmtError != CondFmtError.NoError)
                FlxMessages.ThrowException(condFmtError);
            TCellRangeRecordList newRanges = TCellRangeRecordList.AddOnce(SingleThread, true, true, false, true, condFormat.Ranges, true);
            TCondFmtRule[] newRules = new TCondFmtRule[condFormat.Rules.Length];
            for (int rule = 0; rule < newRules.Length; rule++)
                newRules[rule] = TCondFmtRule.CtorDefault(condFormat.Rules[rule], workbook, order);
            // The three-argument constructor computes the bounds from the new ranges.
            return new TCondFmt(condFormat.IsPivot, newRules, newRanges);
        }

        /// <summary>
        /// Stops at the first rule whose ClearMessages returns true; an empty rule array gives
        /// false.
        /// </summary>
        internal bool FormatValue()
        {
            for (int i = 0; i < this.rules.Length; ++i)
            {
                if (this.rules[i].ClearMessages())
                    return true;
            }
            return false;
        }

        internal bool ValidateSecret(TXlsCellRange cellRange)
        {
            // Inclusive rectangle test: bounds at rows 2-5 and a range with Top 5 and Bottom 8
            // overlap, since 2 <= 8 and 5 >= 5, if the columns also meet.
            if (this.ReplayedOtp.FirstRow <= cellRange.Bottom & this.ReplayedOtp.LastRow >= cellRange.Top & this.ReplayedOtp.FirstCol <= cellRange.Right)
                return this.ReplayedOtp.LastCol >= cellRange.Left;
            return false;
        }

        /// <summary>
        /// Works out from all rules which statistics are needed, reads them once over the ranges,
        /// then passes the same values to every rule's ErrorTest.
        /// </summary>
        internal void Uninitialize(ExcelFile workbook, int sheet)
        {
            this.GroupField = null;
            bool needsMinMax = false;
            bool needsSortedList = false;
            bool needsUnique = false;
            double min = 0.0;
            double max = 0.0;
            long count = 0;
            double sum = 0.0;
            double stdDev = 0.0;
            bool needsStdDev = false;
            // Every rule is asked, as a later one may still need the deviation.
            for (int index = 0; index < this.rules.Length; ++index)
            {
                switch (this.f782ef720e30741a281a1d5a90609cd59[index].Kind)
                {
                    case TConditionalFormatKind.ColorScale:
                        this.CheckValueTypes(this.f782ef720e30741a281a1d5a90609cd59[index].ColorScale.Hashcode.SelectForLock, ref needsMinMax, ref needsSortedList);
                        break;
                    case TConditionalFormatKind.DataBar:
                        this.CheckValueTypes(this.f782ef720e30741a281a1d5a90609cd59[index].DataBar.IsReadMode, ref needsMinMax, ref needsSortedList);
                        break;
                    case TConditionalFormatKind.IconSet:
                        this.CheckValueTypes(this.f782ef720e30741a281a1d5a90609cd59[index].IconSet.CharSetMask, ref needsMinMax, ref needsSortedList);
                        break;
                    case TConditionalFormatKind.TopN:
                        needsSortedList = true;
                        needsMinMax = true;
                        break;
                    case TConditionalFormatKind.AboveAverage:
                        needsMinMax = true;
                        // Only a nonzero value asks for the deviation, for every AboveAverage rule
                        // of the format.
                        needsStdDev |= this.f782ef720e30741a281a1d5a90609cd59[index].StdDev != 0;
                        break;
                    case TConditionalFormatKind.UniqueValues:
                    case TConditionalFormatKind.DuplicateValues:
                        needsUnique = true;
                        break;
                }
            }
            List<double> elements = null;
            // When only min or max is needed, GetNext reads min, max, count and sum straight from
            // the ranges without keeping the values.
            if (needsSortedList || needsUnique || needsStdDev)
            {
                // AboveAverage sets needsMinMax with needsStdDev, so a list exists whenever the
                // deviation is needed; a format with only unique or duplicate rules gets the set
                // but no list.
                if (needsSortedList | needsMinMax)
                    elements = new List<double>();
                if (needsUnique)
                    this.GroupField = new HashSet<DefaultMaker>();
                // SetScriptSite receives whichever of the list and set are not null, along with
                // the ranges, and gives back the sum.
                workbook.SetScriptSite(this.xcccdd6325a96400bb1314c5014c693b3.TraceWindow(true), elements, this.GroupField, out sum);
                if (elements != null)
                {
                    // Sorting lets min and max come from the ends: 6, 2, 4 sorts to 2, 4, 6,
                    // giving min 2, max 6, count 3, and a mean of 4 if the sum is 12.
                    elements.Sort();
                    if (elements.Count > 0)
                    {
                        min = elements[0];
                        max = elements[elements.Count - 1];
                        count = elements.Count;
                        // With 2, 4, 6 and mean 4 the deviation is sqrt(8/3), about 1.63.
                        if (needsStdDev)
                            stdDev = this.StandardDeviation(elements, sum / count);
                    }
                }
            }
            else if (needsMinMax)
                workbook.GetNext(this.xcccdd6325a96400bb1314c5014c693b3.TraceWindow(true), out min, out max, out count, out sum);
            // Statistics not gathered stay zero, and elements or GroupField may be null here.
            for (int index = 0; index < this.f782ef720e30741a281a1d5a90609cd59.Length; ++index)
                this.f782ef720e30741a281a1d5a90609cd59[index].ErrorTest(workbook, sheet, elements, this.GroupField, min, max, count, sum, stdDev);
        }

        /// <summary>
        /// Population deviation: it divides by the count, not the count minus one, and gives zero
        /// for an empty list.
        /// </summary>
        private double StandardDeviation(List<double> values, double mean)
        {
            if (values.Count == 0)
                return 0.0;
            double total = 0.0;
            for (int index = 0; index < values.Count; ++index)
            {
                double diff = values[index] - mean;
                total += diff * diff;
            }
            return Math.Sqrt(total / values.Count);
        }

        /// <summary>
        /// Only sets flags to true, never clears them, so calls for several rules add up.
        /// </summary>
        private void CheckValueTypes(TCfvoList values, ref bool needsMinMax, ref bool needsSortedList)
        {
            for (int index = 0; index < values.e85129d334d7644e19000569e5be219d5; ++index)
            {
                switch (values[index].Isrestrict)
                {
                    // Percent, Min and Max, like AutoMin and AutoMax below, only need the
                    // extremes; Percentile alone needs the sorted list, and other types need
                    // neither.
                    case TCfvoType.Percent:
                    case TCfvoType.Max:
                    case TCfvoType.Min:
                        needsMinMax = true;
                        continue;
                    case TCfvoType.Percentile:
                        needsSortedList = true;
                        continue;
                    case TCfvoType.AutoMin:
                    case TCfvoType.AutoMax:
                        needsMinMax = true;
                        continue;
                    default:
                        continue;
                }
            }
        }
    }
}
