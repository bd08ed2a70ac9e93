using System;
using FlexCel.Core;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
#nullable disable
namespace FlexCel.Report
{
    internal class EventResult : TTagValue
    {
        /// <summary>
        /// Builds the tag from the string form of text, converted with the current culture; none of
        /// the other arguments affect the result.
        /// </summary>
        private EventResult(string text)
            : base(text, TValueType.SwapChartSeries, -1)
        {
        }

        internal static TTagValue EmitWriteField(ExcelFile xls, TLevelExpressions sharedSteps, int position, TOneCellValue valueSource, TRichString text, TRichString fullText, TBand assignment, FlexCelReport report)
        {
            return new EventResult(Convert.ToString((string)text, CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Evaluation marks the result with SwapChartSeries before the base TTagValue evaluation
        /// runs, so whatever the base writes arrives with that flag already true.
        /// </summary>
        protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue result)
        {
            result.SwapChartSeries = true;
            base.DoEvaluate(row, col, rowOffset,
                colOffset, result);
        }
    }

    /// <summary>
    /// Holds the ordered tag values that make up one cell, plus optional row and column format
    /// lookups, and merges them into a single TReportValue.
    /// </summary>
    public class TOneCellValue : IDisposable
    {
        private readonly List<TTagValue> FItems;

        internal TOneCellValue(ExcelFile xls)
        {
            FItems = new List<TTagValue>();
            Xls = xls;
            LiteralSingle = false;

        }

        internal void Add(TTagValue item)
        {
            FItems.Add(item);
        }

        internal TTagValue this[int index]
        {
            get
            {
                return FItems[index];
            }
            set
            {
                FItems[index] = value;
            }
        }

        internal int Count { get { return FItems.Count; } }

        /// <summary>
        /// Returns null when there is no format source. Otherwise it evaluates the source cell at
        /// the same position, evaluates the parameter cells, and asks the dictionary for a format
        /// keyed by the text of the source value, scoped to range.
        /// </summary>
        private static TConfigFormat FindFormat(int row, int col, int rowOffset, int colOffset, TFormatDictionaries aggregate, TOneCellValue source, ExcelFile xls, TXlsCellRange range, TOneCellValue[] parameters)
        {
            if (source == null)
                return null;

            TReportValue subResult = new TReportValue();
            source.Evaluate(row, col, rowOffset,
                colOffset, subResult);

            object[] values = TFormatDictionaries.EvaluateParams(xls, row, col, rowOffset,
                colOffset, parameters);

            return aggregate.FindFormat(FlexCel.Core.ReactiveList.ValueToText(subResult.Value), xls, range, values);
        }
        /// <summary>
        /// A negative XF leaves result.XF untouched during evaluation.
        /// </summary>
        internal int XF;
        internal TFormatDictionaries RowFormats;
        internal TFormatDictionaries ColFormats;
        internal TOneCellValue RowFormatSource;
        internal TOneCellValue ColFormatSource;
        internal TOneCellValue[] RowFormatParams;
        internal TOneCellValue[] ColFormatParams;
        internal int AfterInsertion;
        /// <summary>
        /// Xls is shared with the caller, so Dispose releases the owned cells and parameters but
        /// never Xls.
        /// </summary>
        [Borrower]
        internal ExcelFile Xls;
        internal bool LiteralSingle;
        internal void Evaluate(int row, int col, int rowOffset, int colOffset, TReportValue result)
        {
            EnumAddition(row, col, rowOffset, colOffset, result, true);
        }

        /// <summary>
        /// Only a cell made of exactly one tag can be mapped; zero or several tags yield #N/A
        /// instead of a value.
        /// </summary>
        internal void MapProperty(int row, int col, int rowOffset, int colOffset, TReportValue result)   
        {
            if (FItems.Count != 1)
                result.Value = TFlxFormulaErrorValue.ErrNA;
            else
                FItems[0].AddWidget(row, col, rowOffset, colOffset, result);
        }

        /// <summary>
        /// With allowNonString false the outcome is always text, even for a lone number, because
        /// the first branch of the final choice is skipped.
        /// </summary>
        internal void EnumAddition(int row, int col, int rowOffset, int colOffset, TReportValue result, bool allowNonString)
        {
            if (XF >= 0)
                result.XF = XF;

            // Row and col are shifted by one plus the offset, so row 4 with rowOffset 2 gives a
            // range over row 7 from column 1 to FlxConsts.MaxColCount; the column range works the
            // same way across all rows. checked makes an overflowing offset throw rather than
            // wrap.
            TXlsCellRange rowRange = checked(new TXlsCellRange(row + 1 + rowOffset, 1, row + 1 + rowOffset, FlxConsts.MaxColCount));
            TXlsCellRange colRange = checked(new TXlsCellRange(1, col + 1 + colOffset, FlxConsts.MaxRowCount, col + 1 + colOffset));
            result.RowFormat = FindFormat(row, col, rowOffset, colOffset, RowFormats, RowFormatSource, Xls, rowRange, RowFormatParams);
            result.ColFormat = FindFormat(row, col, rowOffset, colOffset, ColFormats, ColFormatSource, Xls, colRange, ColFormatParams);

            // Formats are resolved before this reset, so a cell with no tags still returns its row
            // and column formats with a null value.
            result.Value = null;
            if (FItems.Count <= 0)
                return;

            int valueCount = 0;
            object lastValue = null;
            StringBuilder text = new StringBuilder();
            List<TRTFRun> runs = null;

            foreach (TTagValue item in FItems)
            {
                result.Value = null; //so an exception like NotImplemented does not carry over.

                item.Evaluate(row, col, rowOffset, colOffset, result);

                if (result.Value != null)
                {
                    // Only non-null values are counted; a tag that returns null adds no text and
                    // no run.
                    valueCount = checked(valueCount + 1);
                    lastValue = result.Value;
                    TRichString trs = result.Value as TRichString;

                    if (trs != null)
                    {
                        for (int i =0; i < trs.RTFRunCount; i=checked(i+1))
                        {
                            TRTFRun run = new TRTFRun();
                            run.FontIndex = trs.RTFRun(i).FontIndex;
                            // Run positions inside the rich string are relative to that string, so
                            // they are shifted by the text already gathered: a run at 0 in a part
                            // appended after "Total: " starts at 7.
                            run.FirstChar = checked(trs.RTFRun(i).FirstChar + text.Length);

                            // Runs that start before 0 or past the end of the combined text are
                            // dropped.
                            if (TestDBRef(run, checked(text.Length + trs.Length)))
                                IsBaseType(i, ref runs, text, run);
                        }
                    }
                    else if (item.FontIndex >= 0)
                    {
                        // A plain value gets one run at its start only when its tag carries its
                        // own font.
                        TRTFRun run = new TRTFRun();
                        run.FontIndex = item.FontIndex;
                        run.FirstChar = text.Length;
                        IsBaseType(0, ref runs, text, run);
                    }
                    text.Append(FlexCel.Core.ReactiveList.ArrayToText(result.Value));
                }
            }
            // A single non-string value such as 42 passes through unchanged. With two values,
            // "Total: " and 42, their text forms are joined into one string, and into a
            // TRichString only when some part added a font run.
            if (valueCount <= 1 && allowNonString && !(lastValue is string))
                result.Value = lastValue;
            else if (runs == null || runs.Count <= 0)
                result.Value = text.ToString();
            else
                result.Value = new TRichString(text.ToString(), runs, Xls);
        }

        /// <summary>
        /// Appends run to the list, creating the list on first use. The overwrite check applies
        /// only to the first run of each part, so runs from the same rich string are never merged
        /// with each other.
        /// </summary>
        private static void IsBaseType(int runIndex, ref List<TRTFRun> runs, StringBuilder text, TRTFRun run)
        {
            if (runs == null)
                runs = new List<TRTFRun>();

            if (runIndex == 0 && runs.Count > 0 && runs[checked(runs.Count - 1)].FirstChar >= text.Length)
                runs[checked(runs.Count - 1)] = run; //if the last font is unused, replace it with this font, do not add a new one.
            else
                runs.Add(run);
        }

        /// <summary>
        /// Accepts a run whose start lies within 0 to maxLength inclusive.
        /// </summary>
        private static bool TestDBRef(TRTFRun run, int maxLength)
        {
            if (run.FirstChar < 0)
                return false;
            if (run.FirstChar > maxLength)
                return false;

            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each owned tag, format source and non-null parameter cell is disposed; null entries in
        /// the parameter arrays are skipped.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                foreach (TTagValue item in FItems)
                    item.Dispose();

                if (RowFormatSource != null)
                    RowFormatSource.Dispose();
                if (ColFormatSource != null)
                    ColFormatSource.Dispose();
                if (RowFormatParams != null)
                {
                    for (int i = 0; i < RowFormatParams.Length; i=checked(i+1))
                    {
                        if (RowFormatParams[i] != null)
                            RowFormatParams[i].Dispose();
                    }
                }

                if (ColFormatParams != null)
                {
                    for (int i = 0; i < ColFormatParams.Length; i=checked(i+1))
                    {
                        if (ColFormatParams[i] != null)
                            ColFormatParams[i].Dispose();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Owns two arrays of cell values and, when disposed, disposes every non-null cell in both.
    /// </summary>
    internal class Desaturate : IDisposable
    {
        internal TOneCellValue[] VIRTUAL;
        internal int InsertionIndex;
        internal TOneCellValue[] TimeZoneLabel;
        #region IDisposable Members

        public void Dispose()
        {
            if (VIRTUAL != null)
            {
                foreach (var cell in VIRTUAL)
                {
                    if (cell != null) cell.Dispose();
                }
            }
            if (TimeZoneLabel != null)
            {
                foreach (var cell in TimeZoneLabel)
                {
                    if (cell != null) cell.Dispose();
                }
            }
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
