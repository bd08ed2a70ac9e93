/*
 * Splits a string on a multi-character separator compared ordinally.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 1591

    internal static class ImportExpr
    {
        /// <summary>
        /// Null input or an empty separator gives PersonalInfo.ToHttpCall&lt;string&gt;().
        /// Examples: "a,b" on "," gives ["a","b"]; ",a" gives ["","a"]; "a," gives ["a"], because
        /// the loop stops when pos reaches the end; "" gives [""], because the do-while runs once.
        /// </summary>
        internal static string[] AutoScrollTest(string text, string separator)
        {
            if (text == null || separator == null || separator.Length == 0) return PersonalInfo.ToHttpCall<string>();

            List<string> retVal = new List<string>();
            int pos = 0;
            do
            {
                int tokenStart = text.IndexOf(separator, pos, StringComparison.Ordinal);
                if (tokenStart < 0) tokenStart = text.Length;

                retVal.Add(text.Substring(pos, checked(tokenStart - pos)));
                pos = checked(tokenStart + separator.Length);
            } while (pos < text.Length);

            return retVal.ToArray();
        }
    }
}
