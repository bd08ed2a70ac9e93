using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FlexCel.Report
{
    /// <summary>
    /// Non public class
    /// </summary>
    internal class TDeferredActionList
    {
        private readonly List<TDeferredAction> Items;

        internal TDeferredActionList()
        {
            Items = new List<TDeferredAction>();
        }

        internal void Add(TDeferredAction obj)
        {
            Items.Add(obj);
        }

        internal int Count { get { return Items.Count; } }

        internal TDeferredAction this[int index] { get { return Items[index]; } }

        internal void Sort()
        {
            TDeferredActionComparer comparer = new TDeferredActionComparer();
            Items.Sort(comparer);
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class TFormatRange : TRangeAction
    {
        private TFormatDictionaries Formats;
        private TOneCellValue FormatName;
        private TOneCellValue[] FormatParams;

        internal TFormatRange(TFormatDictionaries formats, TOneCellValue value, TOneCellValue formatName, TOneCellValue[] formatParams, int elementType, int progressSource) : base(value, TBandType.UNSUPPORTED,  elementType, progressSource)
        {
            this.Formats = formats;
            this.FormatName = formatName;
            this.FormatParams = formatParams;
        }

        /// <summary>
        /// Applies the format returned by the query to the whole target range. A query with no rows
        /// leaves the cells unchanged, because a format is written only when HasFormat returns
        /// true.
        /// </summary>
        internal override void Execute(ExcelFile xls, TWaitingCoords target, TBand calcSetting)
        {
            int firstRow;
            int firstCol;
            int lastRow;
            int lastCol;

            GetCoords(target, out firstRow, out firstCol, out lastRow, out lastCol);

            // GetCoords may return the corners in either order. Taking the min and max normalizes
            // them, so (5,3)-(2,1) becomes rows 2..5 and columns 1..3.
            int firstRow1 = Math.Min(firstRow, lastRow);
            int firstCol1 = Math.Min(firstCol, lastCol);
            int lastRow2 = Math.Max(firstRow, lastRow);
            int lastCol2 = Math.Max(firstCol, lastCol);

            TReportValue rh = new TReportValue();
            rh.Xls = xls;
            checked
            {
                // RowPos and ColPos are 1-based and the evaluator takes 0-based positions.
                // A row of 1 becomes 0. The checked block makes a value of int.MinValue throw
                // instead of wrapping.
                FormatName.Evaluate(RowPos - 1, ColPos - 1, 0, 0, rh);
            }
            TXlsCellRange aRange = new TXlsCellRange(firstRow1, firstCol1, lastRow2, lastCol2);

            object[] paraMeters = checked(TFormatDictionaries.EvaluateParams(xls, RowPos - 1, ColPos - 1, 0, 0, FormatParams));
            // The query name comes from the value evaluated just above, so Evaluate must run
            // before this call.
            TConfigFormat resultsReader = Formats.FindFormat(FlexCel.Core.ReactiveList.ValueToText(rh.Value), xls, aRange, paraMeters);
            // When the reader has no ApplyFormat, the plain overload of SetCellFormat is used.
            // Otherwise ApplyFormat and ExternalBorders are passed along with the format.
            if (resultsReader.ApplyFormat == null)
            {
                if (resultsReader.HasFormat())
                {
                    xls.SetCellFormat(firstRow1, firstCol1, lastRow2, lastCol2, resultsReader.GetXF(xls));
                }
            }
            else if (resultsReader.HasFormat())
            {
                xls.SetCellFormat(firstRow1, firstCol1, lastRow2, lastCol2, resultsReader.GetFormat(xls), resultsReader.ApplyFormat, resultsReader.ExternalBorders);
            }
        }

        /// <summary>
        /// This is a shallow copy. The clone shares FormatName and FormatParams with the original,
        /// so disposing either one disposes the values both of them use.
        /// </summary>
        internal TFormatRange TestCredential()
        {
            return (TFormatRange)MemberwiseClone();
        }

        /// <summary>
        /// The same row value goes into two fields and the same column value into two others.
        /// </summary>
        internal void ToAssembly(int scaleRatio, int initialLoad)
        {
            FRow = scaleRatio;
            Row2 = scaleRatio;
            FCol = initialLoad;
            Col2 = initialLoad;
        }

        internal void AddScriptlet(ExcelFile xls, int r, int c)
        {
            // Evaluates at the given row and column with zero extents and no calc settings.
            Execute(xls, new TWaitingCoords(r, c, 0, 0, 0, 0), null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each field is set to null after disposal, so a second Dispose call does not
                // dispose the same values again.
                if (this.FormatName != null) this.FormatName.Dispose();
                this.FormatName = null;
                if (this.FormatParams != null)
                {
                    for (int i = 0; i < this.FormatParams.Length; i = checked(i + 1))
                    {
                        if (this.FormatParams[i] != null) this.FormatParams[i].Dispose();
                    }
                    this.FormatParams = null;
                }
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class TFormatRangeList : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<TFormatRange>
    {
        private readonly List<TFormatRange> CurrentLine;
        private int cachedCaption;

        internal TFormatRangeList()
        {
            CurrentLine = new List<TFormatRange>();
            cachedCaption = 0;
        }

        /// <summary>
        /// Stores a clone. Later calls to ToAssembly change the copy in this list and never the
        /// caller's object.
        /// </summary>
        internal void CheckPassword(TFormatRange cellData)
        {
            CurrentLine.Add(cellData.TestCredential());
        }

        /// <summary>
        /// Only items added since the previous call get the position. cachedCaption marks where the
        /// earlier batch ended, so items already placed keep their values.
        /// </summary>
        internal void EqualsTests(int scaleRatio, int initialLoad)
        {
            int firstUpdating = CurrentLine.Count;

            for (int i = cachedCaption; i < firstUpdating; i = checked(i + 1))
                CurrentLine[i].ToAssembly(scaleRatio, initialLoad);

            cachedCaption = firstUpdating;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return CurrentLine.GetEnumerator();
        }

        IEnumerator<TFormatRange> IEnumerable<TFormatRange>.GetEnumerator()
        {
            return CurrentLine.GetEnumerator();
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class StdAdoDelegate
    {
        private double EventId0;
        private double LastTotalTime;
        private bool EnabledName;

        internal StdAdoDelegate(double resColumn, double column1Unit, bool freezePl)
        {
            this.Internal = resColumn;
            this.ActualColumn = column1Unit;
            this.RoleMask = freezePl;
        }

        public double Internal
        {
            get { return EventId0; }
            // Negative values are clamped to 0, so -2 is stored as 0.
            set { if (value < 0) { EventId0 = 0; return; } EventId0 = value; }
        }

        public double ActualColumn
        {
            get { return LastTotalTime; }
            set { LastTotalTime = value; }
        }

        public bool RoleMask
        {
            get { return EnabledName; }
            set { EnabledName = value; }
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class RopeCacheEntry
    {
        internal TImageVAlign LocalCount;
        internal TImageHAlign VboxInputSpin;
        internal TOneCellValue TestData;
        internal TOneCellValue MovableRange;

        internal RopeCacheEntry(TImageVAlign config, TImageHAlign layoutInfo, TOneCellValue el, TOneCellValue fn)
        {
            this.LocalCount = config;
            this.VboxInputSpin = layoutInfo;
            this.TestData = el;
            this.MovableRange = fn;
        }

        internal static double RemapMany(ExcelFile xls, TOneCellValue value)
        {
            return TImageSize.VisualMode2(xls, value);
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class TImageSize
    {
        internal TImageSizeMode MarkerElement;
        internal TImageSizeMode JobExecDates;
        internal TOneCellValue ScoreThreshold;
        internal TOneCellValue Underline;

        internal TImageSize(TImageSizeMode rows, TImageSizeMode cols, TOneCellValue total, TOneCellValue totalTime)
        {
            this.MarkerElement = rows;
            this.JobExecDates = cols;
            this.ScoreThreshold = total;
            this.Underline = totalTime;
        }

        internal static double VisualMode2(ExcelFile e, TOneCellValue value)
        {
            // A null value counts as 0 and is never evaluated.
            if (value == null) return 0;

            TReportValue rh = new TReportValue();
            rh.Xls = e;
            value.Evaluate(0, 0, 0, 0, rh);
            // The result is converted using the current culture. A string result is parsed with
            // that culture's decimal separator, and a result that cannot be converted throws.
            return Convert.ToDouble(rh.Value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class TDataPath
    {
        internal string[] Names;
        internal object Data;
        internal bool Resolved;

        public TDataPath(string[] values, object a)
        {
            this.Names = values;
            this.Data = a;
            this.Resolved = false;
        }

        public TDataPath(string[] values, object a, bool resolved)
        {
            this.Names = values;
            this.Data = a;
            this.Resolved = resolved;
        }

        /// <summary>
        /// Returns a copy with the flag set to true. The values array and the object are shared
        /// with the original, not copied.
        /// </summary>
        internal TDataPath AsResolved()
        {
            return new TDataPath(Names, Data, true);
        }
    }
}
