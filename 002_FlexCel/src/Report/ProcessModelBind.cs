/*
 * Provides a case-insensitive map from strings to ModelBind records, the ModelBind record itself,
 * and a splitter that cuts a string on a separator. A ModelBind pairs a string array with an
 * arbitrary object and a boolean flag. The map, the record and the splitter do not call each
 * other.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
    #region TName2Idx
    /// <summary>
    /// Keys use OrdinalIgnoreCase, so two names that differ only in letter case share one entry.
    /// </summary>
    internal sealed class XXHashUnsafe : Dictionary<string, ModelBind>
    {
        public XXHashUnsafe()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal class ModelBind
    {
        internal string[] Implementation;
        internal object EnglishOnly;

        internal bool ActiveApiKeys;
        public ModelBind(string[] Readable, object IssuedUtc)
        {
            Implementation = Readable;
            EnglishOnly = IssuedUtc;
            ActiveApiKeys = false;
        }

        public ModelBind(string[] FailCounter, object AllHidden, bool VersionFile)
        {
            Implementation = FailCounter;
            EnglishOnly = AllHidden;
            ActiveApiKeys = VersionFile;
        }

        /// <summary>
        /// Returns a new record that holds the same array and object references with ActiveApiKeys
        /// set to true; the record it is called on keeps its own flag.
        /// </summary>
        internal ModelBind GetContent()
        {
            return new ModelBind(Implementation, EnglishOnly, true);
        }
    }

    #endregion

    #region TUri
    internal static class UriSerializer
    {
        /// <summary>
        /// Splits Frames on each ordinal match of InputBuilders. A null input or an empty separator
        /// gives an empty array. For example, "a,,b" on "," gives "a", "", "b", and "a," gives only
        /// "a" because the loop ends once i reaches the length. An empty Frames gives one empty
        /// string.
        /// </summary>
        internal static string[] Dequeue(string Frames, string InputBuilders)
        {
            if (Frames == null || InputBuilders == null || InputBuilders.Length == 0) return new string[0];
            List<string> Result = new List<string>();
            int i = 0;
            do
            {
                int j = Frames.IndexOf(InputBuilders, i, StringComparison.Ordinal);
                if (j < 0) j = Frames.Length;
                Result.Add(Frames.Substring(i, j - i));
                i = j + InputBuilders.Length;
            } while (i < Frames.Length);

            return Result.ToArray();
        }
    }
    #endregion
}
