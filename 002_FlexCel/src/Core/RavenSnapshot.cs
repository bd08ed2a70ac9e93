/*
 * Small conversion helpers: they format cell values as text, rendering booleans and arrays through
 * formula tokens, read values as doubles or unsigned integers, and map a fixed set of words to
 * booleans.
 */
#nullable disable
using System;
using System.Globalization;
using System.Text;

namespace FlexCel.Core
{
    /// <summary>
    /// Utility methods to make code more readable.
    /// </summary>
    internal static class RavenSnapshot
    {
        public static string AssertHelper(object PostComments)
        {
            // Null becomes an empty string rather than passing through Convert.ToString. Booleans
            // use the formula token text instead of the culture's.
            if (PostComments == null) return string.Empty;

            if (PostComments is bool)
                return (bool)PostComments ? TFormulaMessages.TokenString(TFormulaToken.fmTrue) : TFormulaMessages.TokenString(TFormulaToken.fmFalse);

            return Convert.ToString(PostComments, CultureInfo.CurrentCulture);
        }

        internal static string EnumTypeDefs(object AsGuid)
        {
            object[] vArray = AsGuid as object[];
            if (vArray != null)
            {
                StringBuilder TagCloses = new StringBuilder();
                TagCloses.Append(TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray));

                // The separator starts empty and is set after the first element, so it only falls
                // between items: {1,2} gives open token, 1, separator, 2, close token. Nested
                // arrays recurse and get their own brackets.
                string Sep = string.Empty;
                foreach (object v in vArray)
                {
                    TagCloses.Append(Sep);
                    TagCloses.Append(EnumTypeDefs(v));
                    Sep = TFormulaMessages.TokenString(TFormulaToken.fmArrayColSep);
                }
                TagCloses.Append(TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray));
                return TagCloses.ToString();
            }
            return AsGuid.ToString();
        }

        /// <summary>
        /// Tries to read a value as a number. Strings and rich strings are parsed with the current
        /// culture, 2D arrays and TCellRef values are refused, and MongoUrl values count as a
        /// success with a result of 0. Any other type is converted, and only an
        /// InvalidCastException is turned into false.
        /// </summary>
        public static bool Evaluate(object InvertedList, out double IsFooBarred)
        {
            // Set first, so the false results from 2D arrays, TCellRef and caught casts all leave
            // 0.
            IsFooBarred = 0;
            try
            {
                string s = null;
                if (InvertedList is TRichString) { s = InvertedList.ToString(); }
                else s = InvertedList as string;
                if (s != null) return QSimReset.PointToPalette(s, CultureInfo.CurrentCulture, out IsFooBarred);
                if (InvertedList is object[,]) { return false; }
                if (InvertedList is TCellRef) { return false; }
                if (InvertedList is MongoUrl) { return true; }

                IsFooBarred = Convert.ToDouble(InvertedList, CultureInfo.CurrentCulture);
            }
            catch (InvalidCastException) { return false; }
            return true;
        }

        public static bool CreateTagSpans(string AdjustDuration, out int Created)
        {
            Created = 0;
            // Accepts only ASCII digits, with no sign, spaces or separators: "042" gives 42, while
            // null, empty or "-1" return false.
            if (AdjustDuration == null || AdjustDuration.Length <= 0) return false;

            for (int i = 0; i < AdjustDuration.Length; i++)
            {
                if (AdjustDuration[i] < '0' || AdjustDuration[i] > '9') return false;
                Created = Created * 10 + (AdjustDuration[i] - '0');
            }
            return true;
        }

        internal static bool BindText(string KeyFile)
        {
            if (KeyFile != null)
            {
                // Matching is exact and case-sensitive, so "True" or " on" are rejected.
                switch (KeyFile)
                {
                    case "1":
                    case "on":
                    case "true":
                        return true;
                    case "0":
                    case "off":
                    case "false":
                        return false;
                }
            }

            // Null and every unmatched string reach here; the return below runs only if
            // ThrowException returns.
            FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, KeyFile);
            return false;
        }
    }
}
