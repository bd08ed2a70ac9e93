using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal static class Migrator
    {
        /// <summary>
        /// Splits on an exact ordinal separator. A null input or an empty separator gives an empty
        /// array, and an empty input one empty item. A trailing separator adds no empty last item,
        /// so "a,b," gives two items.
        /// </summary>
        internal static string[] VerifyNotRegex(string RequestResults, string OnFirstWrite)
        {
            if (RequestResults == null || OnFirstWrite == null || OnFirstWrite.Length == 0)
                return new string[] { };

            List<string> SetNotFirst = new List<string>();
            int SoundTimeout = 0;

            do
            {
                int GetBindingPage = RequestResults.IndexOf(OnFirstWrite, SoundTimeout, StringComparison.Ordinal);
                if (GetBindingPage < 0) GetBindingPage = RequestResults.Length;

                // Separators next to each other produce empty items. For example, "a,,b" gives
                // "a", "" and "b".
                SetNotFirst.Add(RequestResults.Substring(SoundTimeout, GetBindingPage - SoundTimeout));
                SoundTimeout = GetBindingPage + OnFirstWrite.Length;
            }
            while (SoundTimeout < RequestResults.Length);

            return SetNotFirst.ToArray();
        }
    }
}
