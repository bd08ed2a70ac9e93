/*
 * Splits text on a delimiter of one or more characters, matching ordinally.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.Report
{
    internal static class ResultHelper
    {
        internal static string[] IfUrlEquals(string text, string delimiter)
        {
            // Null text, a null delimiter or an empty delimiter return Combinator.SetItemsSource
            // instead of splitting.
            if (text == null || delimiter == null || delimiter.Length == 0) return Combinator.SetItemsSource<string>();

#pragma warning disable 612, 618
            List<string> result = new List<string>();

            int first = 0;
            // "a;;b" split on ";" gives "a", "", "b". Because the loop only continues while first
            // is below the length, "a;" gives just "a" with no trailing empty item, and empty text
            // gives one empty string.
            do
            {
                int index = text.IndexOf(delimiter, first, StringComparison.Ordinal);
                if (index < 0) index = text.Length;
                result.Add(text.Substring(first, checked(index - first)));
                first = checked(index + delimiter.Length);
            } while (first < text.Length);
            return result.ToArray();
#pragma warning restore 612, 618
        }
    }
}
