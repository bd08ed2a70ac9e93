/*
 * Derives chart element formatting from a numbered chart style. Two lookups map an element kind
 * and a style to an IndexedColumn made of a formatting type, a theme color, a tint and an integer.
 * A third lookup picks a series fill color from the series index and count. In ColorA and ColorB,
 * style ids fall into bands of eight: the first two ids of a band give Dark1 and the next six step
 * through theme values 4 to 9. The class has no fields, so its methods share no state and may be
 * called in any order.
 */
using System.Collections.Concurrent;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal static class SimpleQuery
    {
        /// <summary>
        /// Sign convention for every tint below: a positive amount is returned unchanged, so
        /// Tint(0.25) is 0.25.
        /// </summary>
        private static double Tint(double amount) => amount;

        /// <summary>
        /// Negates its amount, so Shade(0.25) gives -0.25, the negative side of the same tint
        /// scale.
        /// </summary>
        private static double Shade(double amount) => -amount;

        /// <summary>
        /// Kinds in the listed groups get a fixed entry of formatting type -1, no theme color, tint
        /// 0 and 0. KeyValueRegex, MethodCache, IpAddress and AccountType instead read the style id
        /// through their own color and tint helpers and use 1 as the last value.
        /// </summary>
        internal static IndexedColumn IsInMemory(LeafCmplx32 elementType, ChartStyle style)
        {
            switch (elementType)
            {
                case LeafCmplx32.Extractor:
                case LeafCmplx32.RelockedData:
                case LeafCmplx32.EndLineKey:
                case LeafCmplx32.Definitions:
                case LeafCmplx32.UsernameRegex:
                case LeafCmplx32.LogEnabled:
                case LeafCmplx32.FJobDetail:
                    return new IndexedColumn((TFormattingType)(-1), TThemeColor.None, 0, 0);
                case LeafCmplx32.KeyValueRegex:
                    return new IndexedColumn(FormattingTypeFor(style.Id), ColorA(style.Id), TintA(style.Id), 1);
                case LeafCmplx32.MethodCache:
                    return new IndexedColumn(FormattingTypeFor(style.Id), ColorB(style.Id), TintB(style.Id), 1);
                case LeafCmplx32.IpAddress:
                    return new IndexedColumn(TFormattingType.Subtle, ColorC(style.Id), TintC(style.Id), 1);
                case LeafCmplx32.AccountType:
                    // AccountType is the only kind in this lookup whose tint also depends on
                    // IsExtended.
                    return new IndexedColumn(TFormattingType.Subtle, ColorD(style.Id), TintD(style.Id, style.IsExtended), 1);
                case LeafCmplx32.MODIFIER:
                case LeafCmplx32.Inited:
                case LeafCmplx32.TimeMinutes:
                case LeafCmplx32.TypeForwarders:
                case LeafCmplx32.CloseTypes:
                case LeafCmplx32.DayOfYear:
                    return new IndexedColumn((TFormattingType)(-1), TThemeColor.None, 0, 0);
                case LeafCmplx32.ToDoTask:
                case LeafCmplx32.PreDelivery:
                    return new IndexedColumn((TFormattingType)(-1), TThemeColor.None, 0, 0);
                default:
                    // Kinds not listed get the parameterless IndexedColumn rather than the
                    // explicit -1 entry used above.
                    return new IndexedColumn();
            }
        }

        /// <summary>
        /// Ids up to 16 are Subtle, 17 to 32 Intense, 33 to 40 Subtle and all above 40 Intense; ids
        /// of zero or below fall in the first branch.
        /// </summary>
        private static TFormattingType FormattingTypeFor(int styleId)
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
        /// Within each band of eight the first two ids give Dark1 and the next six step through
        /// theme values 4 to 9; for example id 13 gives 4 + (13 - 11) = 6. Ids 33 to 40 and 42 give
        /// Light1, while 41 and anything above 48 give Dark1.
        /// </summary>
        private static TThemeColor ColorA(int styleId)
        {
            if (styleId <= 2)
                return TThemeColor.Dark1;
            checked
            {
                if (styleId <= 8)
                    return (TThemeColor)(4 + (styleId - 3));
                if (styleId <= 10)
                    return TThemeColor.Dark1;
                if (styleId <= 16)
                    return (TThemeColor)(4 + (styleId - 11));
                if (styleId <= 18)
                    return TThemeColor.Dark1;
                if (styleId <= 24)
                    return (TThemeColor)(4 + (styleId - 19));
                if (styleId <= 26)
                    return TThemeColor.Dark1;
                if (styleId <= 32)
                    return (TThemeColor)(4 + (styleId - 27));
                if (styleId <= 40)
                    return TThemeColor.Light1;
                if (styleId <= 41)
                    return TThemeColor.Dark1;
                if (styleId <= 42)
                    return TThemeColor.Light1;
                if (styleId <= 48)
                    return (TThemeColor)(4 + (styleId - 43));
                return TThemeColor.Dark1;
            }
        }

        /// <summary>
        /// Follows ColorA's bands: the first id of each band gets 0.25, the second 0.50 and the six
        /// colored ids 0.25. Ids 33 to 40, 42 and above 48 get 1. For example id 10 passes the
        /// earlier checks and returns 0.50.
        /// </summary>
        private static double TintA(int styleId)
        {
            if (styleId <= 1)
                return Tint(0.25);
            if (styleId <= 2)
                return Tint(0.50);
            if (styleId <= 8)
                return Tint(0.25);
            if (styleId <= 9)
                return Tint(0.25);
            if (styleId <= 10)
                return Tint(0.50);
            if (styleId <= 16)
                return Tint(0.25);
            if (styleId <= 17)
                return Tint(0.25);
            if (styleId <= 18)
                return Tint(0.50);
            if (styleId <= 24)
                return Tint(0.25);
            if (styleId <= 25)
                return Tint(0.25);
            if (styleId <= 26)
                return Tint(0.50);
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
        /// Uses the same banding as ColorA for ids up to 32 and 43 to 48. Ids 33 to 40 also follow
        /// the two-Dark1-then-six pattern (id 37 gives 4 + 2 = 6), and 41 and 42 both give Dark1.
        /// </summary>
        private static TThemeColor ColorB(int styleId)
        {
            if (styleId <= 2)
                return TThemeColor.Dark1;
            checked
            {
                if (styleId <= 8)
                    return (TThemeColor)(4 + (styleId - 3));
                if (styleId <= 10)
                    return TThemeColor.Dark1;
                if (styleId <= 16)
                    return (TThemeColor)(4 + (styleId - 11));
                if (styleId <= 18)
                    return TThemeColor.Dark1;
                if (styleId <= 24)
                    return (TThemeColor)(4 + (styleId - 19));
                if (styleId <= 26)
                    return TThemeColor.Dark1;
                if (styleId <= 32)
                    return (TThemeColor)(4 + (styleId - 27));
                if (styleId <= 34)
                    return TThemeColor.Dark1;
                if (styleId <= 40)
                    return (TThemeColor)(4 + (styleId - 35));
                if (styleId <= 42)
                    return TThemeColor.Dark1;
                if (styleId <= 48)
                    return (TThemeColor)(4 + (styleId - 43));
                return TThemeColor.Dark1;
            }
        }

        /// <summary>
        /// Within each band the first id gets 0.85, the second 0.95 and the six colored ids a 0.25
        /// shade (-0.25). Id 42 breaks the pattern with 1 instead of 0.95, and ids above 48 also
        /// get 1.
        /// </summary>
        private static double TintB(int styleId)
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
            if (styleId <= 42)
                return Tint(1);
            if (styleId <= 48)
                return Shade(0.25);
            return Tint(1);
        }

        /// <summary>
        /// Ids up to 32 get Background1, 33 to 40 Light1 and the rest Dark1; TintC ignores the id
        /// and returns 1.
        /// </summary>
        private static TThemeColor ColorC(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Background1;
            if (styleId <= 34)
                return TThemeColor.Light1;
            if (styleId <= 40)
                return TThemeColor.Light1;
            return TThemeColor.Dark1;
        }

        private static double TintC(int styleId) => Tint(1.00);

        /// <summary>
        /// Matches ColorC below 33, then gives Dark1 for 33 and 34, theme values 4 to 9 for 35 to
        /// 40 and Dark1 above.
        /// </summary>
        private static TThemeColor ColorD(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Background1;
            if (styleId <= 34)
                return TThemeColor.Dark1;
            checked
            {
                if (styleId <= 40)
                    return (TThemeColor)(4 + (styleId - 35));
                return TThemeColor.Dark1;
            }
        }

        /// <summary>
        /// IsExtended only matters for ids 35 to 40, where it lowers the tint from 1.00 to 0.20,
        /// the same value ids 33 and 34 get.
        /// </summary>
        private static double TintD(int styleId, bool isExtended)
        {
            if (styleId <= 32)
                return Tint(1.00);
            if (styleId <= 34)
                return Tint(0.20);
            if (styleId <= 40)
            {
                if (!isExtended)
                    return Tint(1.00);
                return Tint(0.20);
            }
            return Tint(0.95);
        }

        internal static IndexedColumn ArglistAccess(LeafCmplx32 elementType, ChartStyle style)
        {
            switch (elementType)
            {
                case LeafCmplx32.Extractor:
                case LeafCmplx32.RelockedData:
                case LeafCmplx32.EndLineKey:
                case LeafCmplx32.Definitions:
                case LeafCmplx32.UsernameRegex:
                case LeafCmplx32.LogEnabled:
                    return new IndexedColumn(TFormattingType.Subtle, ColorE(style.Id), TintE(style.Id, style.IsExtended), 1);
                case LeafCmplx32.ToDoTask:
                    return new IndexedColumn(TFormattingType.Subtle, TThemeColor.None, 0, IndexF(style.Id));
                case LeafCmplx32.KeyValueRegex:
                case LeafCmplx32.MethodCache:
                    return new IndexedColumn(TFormattingType.Subtle, ColorG(style.Id), TintG(style.Id), IndexG(style.Id));
                case LeafCmplx32.IpAddress:
                    return new IndexedColumn(TFormattingType.Subtle, ColorH(style.Id), TintH(style.Id), IndexH(style.Id));
                case LeafCmplx32.MODIFIER:
                case LeafCmplx32.Inited:
                    return new IndexedColumn(TFormattingType.Subtle, ColorI(style.Id), TintI(style.Id, style.IsExtended), 1);
                case LeafCmplx32.TimeMinutes:
                    return new IndexedColumn(TFormattingType.Subtle, ColorJ(style.Id, style.IsExtended), TintJ(style.Id), 1);
                case LeafCmplx32.FJobDetail:
                case LeafCmplx32.AccountType:
                case LeafCmplx32.TypeForwarders:
                case LeafCmplx32.CloseTypes:
                case LeafCmplx32.DayOfYear:
                    return new IndexedColumn((TFormattingType)(-1), TThemeColor.None, 0, 0);
                case LeafCmplx32.PreDelivery:
                    // PreDelivery takes exactly the values of the first group of kinds.
                    return new IndexedColumn(TFormattingType.Subtle, ColorE(style.Id), TintE(style.Id, style.IsExtended), 1);
                default:
                    return new IndexedColumn();
            }
        }

        private static int IndexF(int styleId)
        {
            if (styleId <= 8) return 3;
            if (styleId <= 24) return 5;
            if (styleId <= 32) return 7;
            return 5;
        }

        /// <summary>
        /// Shades by 0.25 only for non-extended ids 35 to 40; every other id, extended or not, gets
        /// 1.
        /// </summary>
        private static double TintE(int styleId, bool isExtended)
        {
            if (styleId >= 35 && styleId <= 40 && !isExtended)
                return Shade(0.25);
            return Tint(1);
        }

        private static TThemeColor ColorE(int styleId)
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
        /// Returns None for ids 17 to 32 and above 40, the same ids for which IndexG returns 0. Ids
        /// 35 to 40 step through theme values 4 to 9.
        /// </summary>
        private static TThemeColor ColorG(int styleId)
        {
            if (styleId <= 16)
                return TThemeColor.Foreground1;
            if (styleId <= 32)
                return TThemeColor.None;
            if (styleId <= 34)
                return TThemeColor.Dark1;
            checked
            {
                if (styleId <= 40)
                    return (TThemeColor)(4 + (styleId - 35));
                return TThemeColor.None;
            }
        }

        /// <summary>
        /// Pairs with ColorG: the 0.25 shade goes only to the ids that got a theme value from 4 to
        /// 9.
        /// </summary>
        private static double TintG(int styleId)
        {
            if (styleId >= 35 && styleId <= 40)
                return Shade(0.25);
            return Tint(1);
        }

        private static int IndexG(int styleId)
        {
            if (styleId <= 16) return 1;
            if (styleId <= 32) return 0;
            if (styleId <= 40) return 1;
            return 0;
        }

        /// <summary>
        /// Returns the same color as ColorE for every id.
        /// </summary>
        private static TThemeColor ColorH(int styleId)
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
        /// Gives 0.75 up to id 40 and 0 above, the same split IndexH uses.
        /// </summary>
        private static double TintH(int styleId)
        {
            if (styleId <= 40)
                return Tint(0.75);
            return Tint(0);
        }

        private static int IndexH(int styleId)
        {
            if (styleId <= 40) return 1;
            return 0;
        }

        /// <summary>
        /// Foreground1 up to id 32, Dark1 above; TintI ignores the id and uses only IsExtended.
        /// </summary>
        private static TThemeColor ColorI(int styleId)
        {
            if (styleId <= 32)
                return TThemeColor.Foreground1;
            return TThemeColor.Dark1;
        }

        private static double TintI(int styleId, bool isExtended)
        {
            if (isExtended)
                return Tint(0.75);
            return Tint(0);
        }

        /// <summary>
        /// Dark1 needs both IsExtended and an id of 33 or more; otherwise the result is
        /// Foreground1.
        /// </summary>
        private static TThemeColor ColorJ(int styleId, bool isExtended)
        {
            if (isExtended && styleId >= 33)
                return TThemeColor.Dark1;
            return TThemeColor.Foreground1;
        }

        /// <summary>
        /// Gives 0.5 up to id 40 and 0.9 above.
        /// </summary>
        private static double TintJ(int styleId)
        {
            if (styleId <= 40)
                return Tint(0.5);
            return Tint(0.9);
        }

        /// <summary>
        /// Picks the fill color of series number index out of count. Id 41 uses its own gray table;
        /// otherwise id mod 8 picks gray for remainder 1 (ids 1, 9, 17 and so on) and the six-color
        /// cycle for 2. Any other remainder gives a single theme value from 4 to 9 varied only by
        /// tint: id 13 gives 13 % 8 = 5 and 4 + (10 % 8) = 6, and id 16 gives 4 + 5 = 9.
        /// </summary>
        internal static TExcelColor RecordedLog(int index, ChartStyle style, int count)
        {
            if (style.Id == 41)
                return GrayColorForStyle41(index);
            switch (style.Id % 8)
            {
                case 1:
                    return GrayColor(index);
                case 2:
                    return ColorfulColor(index, count);
                default:
                    return AccentColor((TThemeColor)checked(4 + ((style.Id - 3) % 8)), index, count);
            }
        }

        private static TExcelColor AccentColor(TThemeColor themeColor, int index, int count)
        {
            double val = AccentTint(index, count);
            return TExcelColor.FromTheme(themeColor, val);
        }

        /// <summary>
        /// Spreads tints around the middle series. With count 6, half is 3: index 0 gives 0.35 * -3
        /// / 3 = -0.35, index 2 about -0.117, index 3 gives 0 and index 5 gives 1.5 * 2 / 6 = 0.5.
        /// Counts of 0 or 1 make half 0, so the early return also keeps the divisions below from
        /// dividing by zero.
        /// </summary>
        private static double AccentTint(int index, int count)
        {
            int half = count / 2;
            if (half < 1)
                return 0;
            checked
            {
                if (index < half)
                    return (0.35 * (index - half)) / half;
                // Later series divide by count rather than half, so the lightening approaches but
                // stays below 0.75; with count 7 the last index gives 1.5 * 3 / 7, about 0.643.
                return (1.5 * (index - half)) / count;
            }
        }

        /// <summary>
        /// Takes a gray tint for the position within each group of six and adds 0.1 per completed
        /// group, so index 7 gives 0.70 + 0.1 * 1 = 0.80.
        /// </summary>
        private static TExcelColor GrayColor(int index)
        {
            checked
            {
                double val = 0.0;
                switch (index % 6)
                {
                    case 0: val = 0.38; break;
                    case 1: val = 0.70; break;
                    case 2: val = 0.51; break;
                    case 3: val = 0.31; break;
                    case 4: val = 0.58; break;
                    case 5: val = 0.855; break;
                }
                val += 0.1 * (index / 6);
                return TExcelColor.FromTheme(TThemeColor.Dark1, val);
            }
        }

        /// <summary>
        /// Cycles through theme values 4 to 9 by index % 6 and uses ColorfulTint to tell apart
        /// repeats of the same color.
        /// </summary>
        private static TExcelColor ColorfulColor(int index, int count)
        {
            double val = ColorfulTint(index, count);
            checked
            {
                return TExcelColor.FromTheme((TThemeColor)(4 + (index % 6)), val);
            }
        }

        /// <summary>
        /// A round is one pass through the six accents and rounds counts the passes needed for
        /// count series. Rounds before the middle darken, later ones lighten, and an odd
        /// number of rounds leaves the middle round at 0.
        /// </summary>
        private static double ColorfulTint(int index, int count)
        {
            checked
            {
                // For count 13, rounds is (13 + 5) / 6 = 3. Round 1 is the odd middle and returns
                // 0. Round 0 gets darkRange 0.1678 and returns -0.1678. Round 2 gets lightRange
                // 0.4239 and returns -0.4239 + 2 * 0.4239 * 2 / 2 = 0.4239.
                int round = index / 6;
                int rounds = (count + 5) / 6;
                if (rounds % 2 == 1 && round == rounds / 2)
                {
                    return 0;
                }
                // With fewer than two rounds there is nothing to spread, and returning here also
                // keeps rounds - 1 from being zero below.
                if (rounds < 2)
                {
                    return 0;
                }
                if (round < rounds / 2)
                {
                    // The dark range widens with the round count and reaches its 0.35 cap from 12
                    // rounds on (11 rounds give 0.3486).
                    double darkRange = 0.0226 * rounds + 0.1;
                    if (darkRange > 0.35)
                    {
                        darkRange = 0.35;
                    }
                    return (0 - darkRange) + 2.0 * darkRange * ((double)round / (double)(rounds - 1));
                }
                // Later rounds use a wider range on the same linear scale, capped at 0.75 from 12
                // rounds on (11 rounds give 0.7199).
                double lightRange = 0.037 * rounds + 0.3129;
                if (lightRange > 0.75)
                {
                    lightRange = 0.75;
                }
                return (0 - lightRange) + 2.0 * lightRange * ((double)round / (double)(rounds - 1));
            }
        }

        /// <summary>
        /// Uses the same scheme as GrayColor with a lighter table, so style 41 series start at 0.95
        /// and index 7 gets 0.70 + 0.1 = 0.80.
        /// </summary>
        private static TExcelColor GrayColorForStyle41(int index)
        {
            double val = 0.0;
            switch (index % 6)
            {
                case 0:
                    val = 0.95;
                    break;
                case 1:
                    val = 0.70;
                    break;
                case 2:
                    val = 0.51;
                    break;
                case 3:
                    val = 0.93;
                    break;
                case 4:
                    val = 0.58;
                    break;
                case 5:
                    val = 0.75;
                    break;
            }
            checked
            {
                val += 0.1 * (index / 6);
                return TExcelColor.FromTheme(TThemeColor.Dark1, val);
            }
        }
    }
}
