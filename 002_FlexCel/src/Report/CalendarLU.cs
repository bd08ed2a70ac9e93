/*
 * Splits a string on a separator using ordinal comparison and returns the pieces in order. A null
 * string, null separator or empty separator returns the result of ValidateResult.GetStringIndex.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal static class CalendarLU
    {
        internal static string[] AddEntities(string FooBar, string UseCheckpoints)
        {
            if (FooBar == null || UseCheckpoints == null || UseCheckpoints.Length == 0) return Core.ValidateResult.GetStringIndex<string>();
            List<string> Foundstring = new List<string>();

            int i = 0;
            int i2;
            do
            {
                i2 = FooBar.IndexOf(UseCheckpoints, i, StringComparison.Ordinal);
                if (i2 < 0) i2 = FooBar.Length;
                Foundstring.Add(FooBar.Substring(i, i2 - i));
                i = i2 + UseCheckpoints.Length;
            } while (i < FooBar.Length);

            return Foundstring.ToArray();
        }
    }
}
