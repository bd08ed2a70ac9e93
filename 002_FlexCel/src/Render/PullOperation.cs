/*
 * Maps a chart style id and an Ordering element to TenantType values, each built from a formatting
 * type, a theme color, a signed tint and an integer, and also picks per-series theme colors for
 * the same style ids. ColumnBytes and IsValueClass each switch on the element and, for elements
 * with style-dependent values, call private lookup helpers. Each helper walks the style id through
 * ascending thresholds, many of them in bands of eight ids up to 48. Tint and Shade set the sign
 * rule: Tint keeps a value as given, and Shade negates it. CreateBuffer chooses one of four
 * luminance schemes from the style id and then uses the series index and count. The class holds no
 * state, so its methods can be called in any order.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Every lookup compares with "&lt;=" in rising order, so the first threshold an id reaches
    /// wins, and ids at or below 0 fall into the first branch.
    /// </summary>
    internal static class PullOperation
    {
        /// <summary>
        /// Returns its argument unchanged, so a tint is stored as the positive value written at the
        /// call site.
        /// </summary>
        private static double Tint(double value)
		{
			return value;
		}

		/// <summary>
		/// Negates its argument, so Shade(0.25) stores -0.25; a negative tint is what separates a
		/// shade from a tint in the results here.
		/// </summary>
		private static double Shade(double value)
		{
			return -value;
		}

        /// <summary>
        /// Elements that take no style value return the (TFormattingType)(-1) marker with
        /// TThemeColor.None, tint 0 and fourth argument 0. The four style-driven cases return
        /// fourth argument 1.
        /// </summary>
        internal static TenantType ColumnBytes(Ordering element, ChartStyle style)
        {
            switch (element)
            {
                case Ordering.TypeOf:
                case Ordering.TweetConduit:
                case Ordering.LeftJustify:
                case Ordering.WButton:
                case Ordering.ChunkRecs:
                case Ordering.ReceivingLock:
                case Ordering.Argument:
                    return new TenantType((TFormattingType)(-1), TThemeColor.None, 0, 0);

                case Ordering.Attached:
                    // Attached and FileBlobType share the formatting-type rule, but each has its
                    // own color and tint tables.
                    return new TenantType(GetFormattingType(style.Id), GetAttachedColor(style.Id), GetAttachedTint(style.Id), 1);

                case Ordering.FileBlobType:
                    return new TenantType(GetFormattingType(style.Id), GetFileBlobColor(style.Id), GetFileBlobTint(style.Id), 1);

                case Ordering.FieldOffset:
                    return new TenantType(TFormattingType.Subtle, GetFieldOffsetColor(style.Id), GetFieldOffsetTint(style.Id), 1);

                case Ordering.TemplateFiles:
                    // The only case in this method that passes IsExtended, and only the tint
                    // depends on it.
                    return new TenantType(TFormattingType.Subtle, GetTemplateFilesColor(style.Id), GetTemplateFilesTint(style.Id, style.IsExtended), 1);


                case Ordering.QueryLastText:
                case Ordering.Resource:
                case Ordering.Factor:
                case Ordering.HeaderLength:
                case Ordering.Compgenx:
                case Ordering.NgProperty:
                    return new TenantType((TFormattingType)(-1), TThemeColor.None, 0, 0);

                case Ordering.NameContainer:
                case Ordering.ChunkSize:
                    return new TenantType((TFormattingType)(-1), TThemeColor.None, 0, 0);

                default:
                    // Elements named in no case get the parameterless TenantType rather than the
                    // explicit -1 marker the listed groups return.
                    return new TenantType();
            }
        }

        /// <summary>
        /// Bands: ids up to 16 and 33 to 40 are Subtle; 17 to 32 and anything above 40 are Intense.
        /// </summary>
        private static TFormattingType GetFormattingType(int styleId)
        {
            if (styleId <= 16)
                return TFormattingType.Subtle;
            if (styleId <= 32)
                return TFormattingType.Intense;

            if (styleId <= 40)
                return TFormattingType.Subtle;

            return TFormattingType.Intense;
        }

        /// <summary>
        /// Each band of eight from 1 to 32 gives Dark1 to its first two ids and Accent1 onward to
        /// the next six. Example: id 13 returns Accent1 + 2.
        /// </summary>
        private static TThemeColor GetAttachedColor(int styleId)
        {
            if (styleId <= 2)
                return TThemeColor.Dark1;
            if (styleId <= 8)
                return TThemeColor.Accent1 + (styleId - 3);

            if (styleId <= 10)
                return TThemeColor.Dark1;
            if (styleId <= 16)
                return TThemeColor.Accent1 + (styleId - 11);

            if (styleId <= 18)
                return TThemeColor.Dark1;
            if (styleId <= 24)
                return TThemeColor.Accent1 + (styleId - 19);

            if (styleId <= 26)
                return TThemeColor.Dark1;
            if (styleId <= 32)
                return TThemeColor.Accent1 + (styleId - 27);

            // Ids 33 to 40 all share Light1. After that, 41 is Dark1, 42 is Light1, 43 to 48 step
            // through the accents, and anything higher is Dark1.
            if (styleId <= 40)
                return TThemeColor.Light1;

            if (styleId <= 41)
                return TThemeColor.Dark1;
            if (styleId <= 42)
                return TThemeColor.Light1;
            if (styleId <= 48)
                return TThemeColor.Accent1 + (styleId - 43);

            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Follows the same banding as GetAttachedColor: 0.5 for the second id of each band from 1
        /// to 32, 1 for 33 to 40, 42 and above 48, and 0.25 elsewhere.
        /// </summary>
        private static double GetAttachedTint(int styleId)
        {
            if (styleId <= 1)
                return Tint(0.25);
            if (styleId <= 2)
                return Tint(0.5);
            if (styleId <= 8)
                return Tint(0.25);

            if (styleId <= 9)
                return Tint(0.25);
            if (styleId <= 10)
                return Tint(0.5);
            if (styleId <= 16)
                return Tint(0.25);

            if (styleId <= 17)
                return Tint(0.25);
            if (styleId <= 18)
                return Tint(0.5);
            if (styleId <= 24)
                return Tint(0.25);

            if (styleId <= 25)
                return Tint(0.25);
            if (styleId <= 26)
                return Tint(0.5);
            if (styleId <= 32)
                return Tint(0.25);

            if (styleId <= 40)
                return Tint(1);

            if (styleId <= 41)
                return Tint(0.25);
            if (styleId <= 42)
                return Tint(1);
            if (styleId <= 48)
                return Tint(0.25);

            return Tint(1);
        }

        /// <summary>
        /// Unlike GetAttachedColor, ids 33 to 40 also follow the two-Dark1-then-six-accents
        /// pattern. Example: id 37 returns Accent1 + 2.
        /// </summary>
        private static TThemeColor GetFileBlobColor(int styleId)
        {
            if (styleId <= 2)
                return TThemeColor.Dark1;
            if (styleId <= 8)
                return TThemeColor.Accent1 + (styleId - 3);

            if (styleId <= 10)
                return TThemeColor.Dark1;
            if (styleId <= 16)
                return TThemeColor.Accent1 + (styleId - 11);

            if (styleId <= 18)
                return TThemeColor.Dark1;
            if (styleId <= 24)
                return TThemeColor.Accent1 + (styleId - 19);

            if (styleId <= 26)
                return TThemeColor.Dark1;
            if (styleId <= 32)
                return TThemeColor.Accent1 + (styleId - 27);

            if (styleId <= 34)
                return TThemeColor.Dark1;
            if (styleId <= 40)
                return TThemeColor.Accent1 + (styleId - 35);

            if (styleId <= 42)
                return TThemeColor.Dark1;
            if (styleId <= 48)
                return TThemeColor.Accent1 + (styleId - 43);

            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Within each band of eight, the first id gets 0.85, the second 0.95, and the six accent
        /// ids a shade of -0.25.
        /// </summary>
        private static double GetFileBlobTint(int styleId)
        {
            if (styleId <= 1)
                return Tint(0.85);
            if (styleId <= 2)
                return Tint(0.95);
            if (styleId <= 8)
                return Shade(0.25);

            if (styleId <= 9)
                return Tint(0.85);
            if (styleId <= 10)
                return Tint(0.95);
            if (styleId <= 16)
                return Shade(0.25);

            if (styleId <= 17)
                return Tint(0.85);
            if (styleId <= 18)
                return Tint(0.95);
            if (styleId <= 24)
                return Shade(0.25);

            if (styleId <= 25)
                return Tint(0.85);
            if (styleId <= 26)
                return Tint(0.95);
            if (styleId <= 32)
                return Shade(0.25);

            if (styleId <= 33)
                return Tint(0.85);
            if (styleId <= 34)
                return Tint(0.95);
            if (styleId <= 40)
                return Shade(0.25);

            if (styleId <= 41)
                return Tint(0.85);
            // Id 42 breaks the band pattern with 1 instead of 0.95.
            if (styleId <= 42)
                return Tint(1);
            if (styleId <= 48)
                return Shade(0.25);

            return Tint(1);
        }

        /// <summary>
        /// Ids 33 to 34 and 35 to 40 take separate branches but return the same Light1.
        /// </summary>
        private static TThemeColor GetFieldOffsetColor(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Background1;
            if (styleId <= 34)
                return TThemeColor.Light1;
            if (styleId <= 40)
                return TThemeColor.Light1;

            return TThemeColor.Dark1;
        }

        /// <summary>
        /// The style id is ignored; every style gets tint 1.0.
        /// </summary>
        private static double GetFieldOffsetTint(int styleId)
        {
            return Tint(1.0);
        }

        /// <summary>
        /// Ids 35 to 40 cycle through the accents. Example: id 38 returns Accent1 + 3.
        /// </summary>
        private static TThemeColor GetTemplateFilesColor(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Background1;
            if (styleId <= 34)
                return TThemeColor.Dark1;
            if (styleId <= 40)
                return TThemeColor.Accent1 + (styleId - 35);

            return TThemeColor.Dark1;
        }

        /// <summary>
        /// For ids 35 to 40, IsExtended picks 0.2 or 1. Ids above 40 get 0.95.
        /// </summary>
        private static double GetTemplateFilesTint(int styleId, bool isExtended)
        {
            if (styleId <= 32)
                return Tint(1.0);
            if (styleId <= 34)
                return Tint(0.2);
            // The extended flag matters only in this band.
            if (styleId <= 40)
            {
                if (isExtended)
                    return Tint(0.2);
                else
                    return Tint(1);
            }

            return Tint(0.95);
        }

        /// <summary>
        /// A second element-to-TenantType mapping. Most cases use Subtle, and the fourth argument
        /// is 1 except where a count helper supplies it.
        /// </summary>
        internal static TenantType IsValueClass(Ordering element, ChartStyle style)
        {
            switch (element)
            {
                case Ordering.TypeOf:
                case Ordering.TweetConduit:
                case Ordering.LeftJustify:
                case Ordering.WButton:
                case Ordering.ChunkRecs:
                case Ordering.ReceivingLock:
                    // ChunkSize below returns the same value as this group.
                    return new TenantType(TFormattingType.Subtle, GetElementColor(style.Id), GetElementTint(style.Id, style.IsExtended), 1);

                case Ordering.NameContainer:
                    // No color or tint. The fourth argument comes from a count that depends on the
                    // id band.
                    return new TenantType(TFormattingType.Subtle, TThemeColor.None, 0, GetNameContainerCount(style.Id));

                case Ordering.Attached:
                case Ordering.FileBlobType:
                    // GetAttachedValueCount gives 0 exactly where GetAttachedValueColor gives None
                    // (ids 17 to 32 and above 40).
                    return new TenantType(TFormattingType.Subtle, GetAttachedValueColor(style.Id), GetAttachedValueTint(style.Id), GetAttachedValueCount(style.Id));

                case Ordering.FieldOffset:
                    return new TenantType(TFormattingType.Subtle, GetFieldOffsetValueColor(style.Id), GetFieldOffsetValueTint(style.Id), GetFieldOffsetValueCount(style.Id));


                case Ordering.QueryLastText:
                case Ordering.Resource:
                    return new TenantType(TFormattingType.Subtle, GetResourceColor(style.Id), GetResourceTint(style.Id, style.IsExtended), 1);

                case Ordering.Factor:
                    return new TenantType(TFormattingType.Subtle, GetFactorColor(style.Id, style.IsExtended), GetFactorTint(style.Id), 1);

                case Ordering.Argument:
                case Ordering.TemplateFiles:
                case Ordering.HeaderLength:
                case Ordering.Compgenx:
                case Ordering.NgProperty:
                    // Argument and TemplateFiles get the -1 marker here, though ColumnBytes gives
                    // TemplateFiles style values.
                    return new TenantType((TFormattingType)(-1), TThemeColor.None, 0, 0);

                case Ordering.ChunkSize:
                    return new TenantType(TFormattingType.Subtle, GetElementColor(style.Id), GetElementTint(style.Id, style.IsExtended), 1);

                default:
                    return new TenantType();
            }
        }

        /// <summary>
        /// Bands: 3 up to id 8, 5 for 9 to 24, 7 for 25 to 32, and 5 again for higher ids.
        /// </summary>
        private static int GetNameContainerCount(int styleId)
        {
            if (styleId <= 8)
                return 3;
            if (styleId <= 24)
                return 5;
            if (styleId <= 32)
                return 7;

            return 5;
        }

        /// <summary>
        /// Only non-extended ids 35 to 40 are shaded to -0.25. Every other combination gets 1.
        /// </summary>
        private static double GetElementTint(int styleId, bool isExtended)
        {
            if (styleId >= 35 && styleId <= 40 && !isExtended)
                return Shade(0.25);

            return Tint(1);
        }

        private static TThemeColor GetElementColor(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Foreground1;
            if (styleId <= 34)
                return TThemeColor.Dark1;
            if (styleId <= 40)
                return TThemeColor.Dark1;

            return TThemeColor.Light1;
        }

        /// <summary>
        /// Ids 35 to 40 step through the accents. Example: id 36 returns Accent1 + 1.
        /// </summary>
        private static TThemeColor GetAttachedValueColor(int styleId)
        {
            if (styleId <= 16)
                return TThemeColor.Foreground1;
            // None for ids 17 to 32 pairs with a count of 0 from GetAttachedValueCount.
            if (styleId <= 32)
                return TThemeColor.None;
            if (styleId <= 34)
                return TThemeColor.Dark1;
            if (styleId <= 40)
                return TThemeColor.Accent1 + (styleId - 35);

            return TThemeColor.None;
        }

        private static double GetAttachedValueTint(int styleId)
        {
            if (styleId >= 35 && styleId <= 40)
                return Shade(0.25);

            return Tint(1);
        }

        /// <summary>
        /// Nonzero only for ids up to 16 and 35 to 40, together with a real color in
        /// GetAttachedValueColor.
        /// </summary>
        private static int GetAttachedValueCount(int styleId)
        {
            if (styleId <= 16)
                return 1;
            if (styleId <= 32)
                return 0;
            if (styleId <= 40)
                return 1;

            return 0;
        }

        private static TThemeColor GetFieldOffsetValueColor(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Foreground1;
            if (styleId <= 34)
                return TThemeColor.Dark1;
            if (styleId <= 40)
                return TThemeColor.Dark1;

            return TThemeColor.Light1;
        }

        /// <summary>
        /// Ids above 40 get tint 0 together with a count of 0 from GetFieldOffsetValueCount.
        /// </summary>
        private static double GetFieldOffsetValueTint(int styleId)
        {
            if (styleId <= 40)
                return Tint(0.75);

            return Tint(0.0);
        }

        private static int GetFieldOffsetValueCount(int styleId)
        {
            if (styleId <= 40)
                return 1;

            return 0;
        }

        private static TThemeColor GetResourceColor(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Foreground1;

            return TThemeColor.Dark1;
        }

        /// <summary>
        /// The style id is ignored; only IsExtended chooses between 0.75 and 0.
        /// </summary>
        private static double GetResourceTint(int styleId, bool isExtended)
        {
            if (isExtended)
                return Tint(0.75);

            return Tint(0.0);
        }

        /// <summary>
        /// Dark1 requires both the extended flag and an id of 33 or more.
        /// </summary>
        private static TThemeColor GetFactorColor(int styleId, bool isExtended)
        {
            if (isExtended && styleId >= 33)
                return TThemeColor.Dark1;

            return TThemeColor.Foreground1;
        }

        private static double GetFactorTint(int styleId)
        {
            if (styleId <= 40)
                return Tint(0.5);

            return Tint(0.9);
        }

        /// <summary>
        /// Returns the color for series position index among count series. Id 41 is checked before
        /// the modulo, because 41 % 8 is 1 and would otherwise take the gray path.
        /// </summary>
        internal static TExcelColor CreateBuffer(int index, ChartStyle style, int count)
        {
            if (style.Id == 41)
                return GetHighlightColor(index);

            // Ids 1, 9, 17 and so on are gray; 2, 10, 18 and so on rotate accents; the rest use
            // one accent varied by luminance.
            switch (style.Id % 8)
            {
                case 1:
                    return GetGrayColor(index);

                case 2:
                    return GetAccentColor(index, count);

                default:
                    // (style.Id - 3) % 8 gives the accent's offset within its band. Example: id 43
                    // gives 40 % 8 = 0, so Accent1, and id 8 gives Accent1 + 5.
                    return GetThemeColor(TThemeColor.Accent1 + (style.Id - 3) % 8, index, count);
            }
        }

        private static TExcelColor GetThemeColor(TThemeColor themeColor, int index, int count)
        {
            double lum = GetThemeLuminance(index, count);
            return TExcelColor.FromTheme(themeColor, lum);
        }

        /// <summary>
        /// Returns a negative luminance below the middle index and a non-negative one from it
        /// onward.
        /// </summary>
        private static double GetThemeLuminance(int index, int count)
        {
            int mid = count / 2;

            // count 0 or 1 gives mid 0, so this also avoids dividing by mid below.
            if (mid < 1)
                return 0;

            // Runs from -0.35 at index 0 up toward 0. Example: count 4 gives mid 2, so index 0
            // gets -0.35 and index 1 gets -0.175.
            if (index < mid)
                return 0.35 * (index - mid) / mid;

            // Dividing by count rather than mid makes this side rise more slowly per step.
            // Example: count 4, index 3 gives 1.5 * 1 / 4 = 0.375.
            return 1.5 * (index - mid) / count;
        }

        /// <summary>
        /// The table sets the base for each of six positions in a cycle. Each full cycle adds 0.1,
        /// so the first six indices use only the table values.
        /// </summary>
        private static TExcelColor GetGrayColor(int index)
        {
            double lum = 0;
            switch (index % 6)
            {
                case 0:
                    lum = 0.38;
                    break;

                case 1:
                    lum = 0.7;
                    break;

                case 2:
                    lum = 0.51;
                    break;

                case 3:
                    lum = 0.31;
                    break;

                case 4:
                    lum = 0.58;
                    break;

                case 5:
                    lum = 0.855;
                    break;
            }

            // Example: index 7 uses case 1 (0.7) and adds 0.1 for one completed cycle, giving 0.8.
            lum += 0.1 * (index / 6);
            return TExcelColor.FromTheme(TThemeColor.Dark1, lum);
        }

        /// <summary>
        /// Hue and lightness come from different parts of the index. index % 6 picks the accent,
        /// and index / 6 picks the column whose luminance is computed.
        /// </summary>
        private static TExcelColor GetAccentColor(int index, int count)
        {
            double factor = GetAccentLuminance(index, count);
            // Example: index 8 uses Accent1 + 2 with the luminance of column 1.
            return TExcelColor.FromTheme(TThemeColor.Accent1 + (index % 6), factor);
        }

        private static double GetAccentLuminance(int index, int count)
        {
            // col counts completed groups of six series, so indices 0 to 5 are column 0.
            int col = index / 6;
            // Rounded up, so a count that is an exact multiple of 6 gets no extra column.
            // Example: count 6 gives totCols 1, count 7 gives 2.
            int totCols = (count + 5) / 6;

            // With an odd column count, the exact middle column keeps luminance 0. Example: count
            // 13 gives totCols 3, so col 1 returns 0.
            if (totCols % 2 == 1 && col == totCols / 2)
                return 0;

            // Catches count 0, where totCols is 0 and the first check does not apply. It also
            // keeps the (totCols - 1) divisions below from dividing by zero.
            if (totCols < 2)
                return 0;

            // totCols / 2 rounds down, so with 3 columns only column 0 is in the first half.
            if (col < totCols / 2)
            {
                double maxLigthing = 0.0226 * totCols + 0.1;
                if (maxLigthing > 0.35)
                    maxLigthing = 0.35;
                // Columns in the first half run linearly from -maxLigthing toward +maxLigthing by
                // their position. Example: count 13 gives totCols 3 and maxLigthing 0.1678, so col
                // 0 gets -0.1678.
                return -maxLigthing + (2.0 * maxLigthing) * (col / (double)(totCols - 1));
            }

            // Example: count 12 gives totCols 2, so maxDarkening is 0.3869 and col 1 returns
            // 0.3869. At 12 or more columns both maxima reach their caps.
            double maxDarkening = 0.037 * totCols + 0.3129;
            if (maxDarkening > 0.75)
                maxDarkening = 0.75;
            // Later columns use a wider range capped at 0.75. Example: count 13 gives totCols 3
            // and maxDarkening 0.4239, so col 2 gets -0.4239 + 0.8478 = 0.4239.
            return -maxDarkening + (2.0 * maxDarkening) * (col / (double)(totCols - 1));
        }

        /// <summary>
        /// Same structure as GetGrayColor, with a different base table for the six positions.
        /// </summary>
        private static TExcelColor GetHighlightColor(int index)
        {
            double lum = 0;
            switch (index % 6)
            {
                case 0:
                    lum = 0.95;
                    break;

                case 1:
                    lum = 0.7;
                    break;

                case 2:
                    lum = 0.51;
                    break;

                case 3:
                    lum = 0.93;
                    break;

                case 4:
                    lum = 0.58;
                    break;

                case 5:
                    lum = 0.75;
                    break;
            }

            // Example: index 6 uses case 0 (0.95) plus 0.1 for one completed cycle, giving 1.05.
            lum += 0.1 * (index / 6);
            return TExcelColor.FromTheme(TThemeColor.Dark1, lum);
        }
    }
}
