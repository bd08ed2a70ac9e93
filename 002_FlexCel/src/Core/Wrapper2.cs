/*
 * Looks up preset shape guides by name. A table keyed by each TShapePresetGuideType name without
 * its first three characters is built once. MovePointRight splits a name into a leading number,
 * the table name and a trailing number, and returns the table entry. When either number differs
 * from 1, it instead returns a new TFChunkManager under the full name, carrying those numbers.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal static class Wrapper2
    {
        static readonly Dictionary<string, TFChunkManager> PresetGuides = CreatePresetGuides();

        private static Dictionary<string, TFChunkManager> CreatePresetGuides()
        {
            Dictionary<string, TFChunkManager> Result = new Dictionary<string, TFChunkManager>();
            foreach (TShapePresetGuideType ShapeGuideType in BaseType.EnumGetValues<TShapePresetGuideType>())
            {
                string key = GetGuideName(ShapeGuideType);
                Result.Add(key, new TFChunkManager(key, new ChildSource(ShapeGuideType, 1.0, 1.0)));
            }

            return Result;
        }
        private static string GetGuideName(TShapePresetGuideType ShapeGuideType)
        {
            return BaseType.EnumGetName(ShapeGuideType).Substring(3);
        }

        internal static bool MovePointRight(string guideName, out TFChunkManager FlxGuide)
        {
            double ax;
            double bx;
            string s;
            SplitGuideName(guideName, out s, out bx, out ax);

            if (!PresetGuides.TryGetValue(s, out FlxGuide)) return false;

            // Either number other than 1 builds a new entry with the preset's HasQuery value. The
            // leading number goes in as the second ChildSource argument and the trailing one as
            // the third.
            if (ax != 1 || bx != 1) FlxGuide = new TFChunkManager(guideName, new ChildSource(((ChildSource)FlxGuide.HashLock).HasQuery, bx, ax));
            return true;
        }

        /// <summary>
        /// Example: "-2abc10" gives aa = -2, bb = 10 and type "abc". A name of only a sign and
        /// digits returns early, with type left empty and both numbers at 1.
        /// </summary>
        private static void SplitGuideName(string s, out string type, out double aa, out double bb)
        {
            aa = 1;
            bb = 1;
            type = string.Empty;
            int i = 0;
            if (s.Length > 0 && (s[0] == '-' || s[0] == '+')) i++;
            while (i < s.Length && char.IsDigit(s[i])) i++;
            if (i >= s.Length) return;

            int j = s.Length - 1;
            for (; j >= 0; j--)
            {
                if (!char.IsDigit(s[j])) break;
            }

            if (j < i) return;

            if (i > 0) aa = Convert.ToInt32(s.Substring(0, i), System.Globalization.CultureInfo.InvariantCulture);
            if (j < s.Length - 1) bb = Convert.ToInt32(s.Substring(j + 1), System.Globalization.CultureInfo.InvariantCulture);

            type = s.Substring(i, 1 + j - i);
        }
    }
}
