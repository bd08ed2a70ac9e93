/*
 * Looks up TShapePresetGuideType operations by name, allowing an optional signed integer before
 * the name and digits after it. A static table, built once from every enum value, maps each name
 * without its first three characters to a FileInput whose Tracer factors are 1 and 1. SetRenderers
 * parses the input and looks up the bare name. When either parsed number is not 1, it returns a
 * new FileInput that carries them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Core
{
    #region PathGenerator
    internal static class LocalMinima
    {
        #region Private Methods

        private static Dictionary<string, FileInput> UrlEncodeChar()
        {
            Dictionary<string, FileInput> ret = new Dictionary<string, FileInput>();
            foreach (TShapePresetGuideType el in KVPair.EnumGetValues<TShapePresetGuideType>())
            {
                string pattern = OpenAssembly(el);
                ret.Add(pattern, new FileInput(pattern, new Tracer(el, 1, 1)));
            }
            return ret;
        }

        private static string OpenAssembly(TShapePresetGuideType el)
        {
            return KVPair.EnumGetName(el).Substring(3);
        }

        #endregion Private Methods

        #region Internal Methods

        /// <summary>
        /// Returns false when the bare name is not in the table. The leading number comes back in
        /// GetCollection's third out parameter, which here is div. Example: "-2abc5" gives name
        /// "abc", div −2 and mul 5.
        /// </summary>
        internal static bool SetRenderers(string libraryName, out FileInput availableId)
        {
            double mul, div;
            string expr;
            GetCollection(libraryName, out expr, out div, out mul);
            if (!InitProvided.TryGetValue(expr, out availableId)) return false;
            if (mul != 1 || div != 1)
            {
                // The new entry is named with the full input string, not the bare name.
                availableId = new FileInput(libraryName, new Tracer(availableId.HiRange.Inspector , div, mul));
            }
            return true;
        }

        /// <summary>
        /// The sign and digits before the name become the third out value, and the trailing digits
        /// the fourth; both stay 1 when absent. Input made only of a sign and digits returns early
        /// with both numbers at 1. Trace "-2abc5": start stops at 2, end at 4, so opname is "abc".
        /// </summary>
        private static void GetCollection(string exp, out string opname, out double mul, out double div)
        {
            mul = 1;
            div = 1;
            opname = string.Empty;

            int start = 0;
            if (exp.Length > 0 && (exp[0] == '-' || exp[0] == '+')) start++;
            while (start < exp.Length && Char.IsDigit(exp[start])) start++;

            if (start >= exp.Length) return;

            int end;
            for (end = exp.Length - 1; end >= 0; end--)
            {
                if (!Char.IsDigit(exp[end])) break;
            }

            if (end < start) return;
            if (start > 0)
            {
                mul = Convert.ToInt32(exp.Substring(0, start), CultureInfo.InvariantCulture);
            }
            if (end < exp.Length - 1)
            {
                div = Convert.ToInt32(exp.Substring(end + 1), CultureInfo.InvariantCulture);
            }
            opname = exp.Substring(start, 1 + end - start);
        }
        #endregion Internal Methods

        #region Internal Fields

        #endregion Internal Fields

        #region Private Fields


        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so type initialization needs every trimmed
        /// enum name to be distinct.
        /// </summary>
        private static readonly Dictionary<string, FileInput> InitProvided = UrlEncodeChar();
        #endregion Private Fields
    }

    #endregion PathGenerator

}
