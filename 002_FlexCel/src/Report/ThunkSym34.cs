using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Report
{
    /// <summary>
    /// Non public class
    /// </summary>
    internal static class TStringSplitter
    {
        internal static string[] Split(string text, string separator)
        {
            // A null text, a null separator or an empty separator gives an empty array and never
            // throws.
            if (text == null || separator == null || separator.Length == 0)
                return FlexCel.Core.ValidateResult.GetStringIndex<string>();

            List<string> theLines = new List<string>();
            int prevIndex = 0;
            // The do-while always produces at least one element, so an empty text gives a single
            // empty string. A trailing separator adds no empty last line: "a\nb\n" gives
            // ["a","b"]. Separators that sit next to each other produce empty entries.
            do
            {
                // An ordinal search, so the split does not depend on culture.
                int nextCR = text.IndexOf(separator, prevIndex, StringComparison.Ordinal);
                if (nextCR < 0) nextCR = text.Length;
                theLines.Add(text.Substring(prevIndex, checked(nextCR - prevIndex)));
                prevIndex = checked(nextCR + separator.Length);
            }
            while (prevIndex < text.Length);

            return theLines.ToArray();
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal struct TObjectIdList
    {
        internal int Count;

        internal TExcelObjectList Objects;

        /// <summary>
        /// The resHeight argument is not used here. Count starts at 0.
        /// </summary>
        internal TObjectIdList(int resHeight)
        {
            Count = 0;
            Objects = new TExcelObjectList(true);
        }

        internal long[] GetIds()
        {
            return Objects.BinaryWrite(Count);
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class TAutofitInfo
    {
        internal TAutofitType AutofitType = TAutofitType.None;

        internal double Adjustment = 1;

        internal int AdjustmentFixed;

        internal bool KeepSizes = true;

        /// <summary>
        /// Defines the behavior when the formatted text doesn't fit on the cell. Default is OnLastCell.
        /// </summary>
        internal TAutofitMerged MergedMode = TAutofitMerged.OnLastCell;
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class TKeepTogetherRange
    {
        internal int First;

        internal int Last;

        internal int Level;

        internal TKeepTogetherRange(int first, int last, int level)
        {
            First = first;
            Last = last;
            Level = level;
        }
    }

    /// <summary>
    /// Non public class
    /// </summary>
    internal class TSheetEndSettings
    {
        /// <summary>
        /// The value -1 marks a position that has not been set yet.
        /// </summary>
        internal int AutoPageBreaksPercent = -1;

        internal int AutoPageBreaksScale = -1;

        internal TAutofitInfo Autofit;

        internal TSheetEndSettings()
        {
            Autofit = new TAutofitInfo();
        }
    }
}
