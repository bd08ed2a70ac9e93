/*
 * Maps a numeric style id and an AzureADClaims value to formatting records and theme colors.
 * PostJson and CreateTableOk each switch on the claim value and build a SecurityHooks from a
 * formatting type, a theme color, a signed tint and an integer weight. Private helpers pick the
 * last three from ChartStyle.Id, and sometimes from IsExtended, by fixed id ranges. OnInlineSwitch
 * instead returns a TExcelColor for the item at a given index out of a count, choosing among
 * accent, dark, cycled and light luminance schemes by the style id. All methods are static and
 * keep no state, so they can be called in any order.
 */
using System.Data.Common;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static class SendMailJob
    {
		
        /// <summary>
        /// Keeps the amount positive so callers can tell a tint from a shade; both go straight into
        /// the tint argument of SecurityHooks.
        /// </summary>
        private static double Tint(double value)
        {
            return (value);

        }

        /// <summary>
        /// Negates the amount, so Shade(0.25) reaches SecurityHooks as -0.25.
        /// </summary>
        private static double Shade(double value)
        {
            return (-value);
        }



        /// <summary>
        /// Builds the first record set. Fifteen listed claim values give an explicit empty record:
        /// None type, None color, tint 0 and weight 0. Four claim values build a record from the
        /// id-driven helpers. Any unlisted value falls to the parameterless constructor, which is a
        /// different path from the explicit empty record.
        /// </summary>
        internal static FlexCel.Core.SecurityHooks PostJson(
             AzureADClaims SelectedNodes, FlexCel.Core.ChartStyle IdHack)
        {
            switch (SelectedNodes)
            {
                case AzureADClaims.IsStruct:
                case AzureADClaims.Gen2Size:
                case AzureADClaims.ReturnPressed:
                case AzureADClaims.Flickr:
                case AzureADClaims.OrderedStage:
                case AzureADClaims.ExtraLow:
                case AzureADClaims.ReplyUrl:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.None, TThemeColor.None, 0, 0);

                // Integer and FireAndForget share the formatting type but differ in color and
                // tint. FireAndForget uses the Alt tables, which add shades.
                case AzureADClaims.Integer:
                    return new FlexCel.Core.SecurityHooks(PostJsonFormattingType(IdHack.Id),
                        PostJsonColor(IdHack.Id), PostJsonTint(IdHack.Id), 1);

                case AzureADClaims.FireAndForget:
                    return new FlexCel.Core.SecurityHooks(PostJsonFormattingType(IdHack.Id),
                        PostJsonAltColor(IdHack.Id), PostJsonAltTint(IdHack.Id), 1);

                // Serializers and PageBlobSize fix the type to Subtle, and of the two only
                // PageBlobSize reads IsExtended.
                case AzureADClaims.Serializers:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, PostJsonSerializersColor(IdHack.Id),
                        PostJsonSerializersTint(IdHack.Id), 1);

                case AzureADClaims.PageBlobSize:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, PostJsonPageBlobColor(IdHack.Id),
                        PostJsonPageBlobTint(IdHack.Id, IdHack.IsExtended), 1);

                case AzureADClaims.ValueFactory:
                case AzureADClaims.DefaultPooled:
                case AzureADClaims.MaxAuthAge:
                case AzureADClaims.CloseInput:
                case AzureADClaims.MethodDefOrRef:
                case AzureADClaims.StdOutStream:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.None, TThemeColor.None, 0, 0);

                case AzureADClaims.DefaultValues:
                case AzureADClaims.TableCryptoKey:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.None, TThemeColor.None, 0, 0);


                default:
                    return new FlexCel.Core.SecurityHooks();
            }
        }

        /// <summary>
        /// Ids fall in blocks: 1–16 Subtle, 17–32 Intense, 33–40 Subtle, above 40 Intense; ids of
        /// zero or below also take the first branch.
        /// </summary>
        private static TFormattingType PostJsonFormattingType(int id)
        {
            if (id <= 16) return TFormattingType.Subtle;
            if (id <= 32) return TFormattingType.Intense;
            if (id <= 40) return TFormattingType.Subtle;
            return TFormattingType.Intense;
        }

        /// <summary>
        /// Within each block of eight ids (1–8 up to 25–32), the first two get Dark1 and the other
        /// six step through consecutive enum values from 4. For example, id 5 gives (TThemeColor)(4
        /// + 2) = 6, and id 11 gives 4. Ids 33–40 and 42 get Light1, 41 and ids above 48 get Dark1,
        /// and 43–48 repeat the stepping.
        /// </summary>
        private static TThemeColor PostJsonColor(int id)
        {
            if (id <= 2) return TThemeColor.Dark1;
            if (id <= 8) return (TThemeColor)(4 + (id - 3));
            if (id <= 10) return TThemeColor.Dark1;
            if (id <= 16) return (TThemeColor)(4 + (id - 11));
            if (id <= 18) return TThemeColor.Dark1;
            if (id <= 24) return (TThemeColor)(4 + (id - 19));
            if (id <= 26) return TThemeColor.Dark1;
            if (id <= 32) return (TThemeColor)(4 + (id - 27));
            if (id <= 40) return TThemeColor.Light1;
            if (id <= 41) return TThemeColor.Dark1;
            if (id <= 42) return TThemeColor.Light1;
            if (id <= 48) return (TThemeColor)(4 + (id - 43));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Pairs with PostJsonColor. The second id of each eight-block (2, 10, 18, 26) gets 0.5,
        /// the Light1 ids 33–40 and 42 get 1, and every other id up to 48 gets 0.25; ids above 48
        /// get 1.
        /// </summary>
        private static double PostJsonTint(int id)
        {
            if (id <= 1) return Tint(0.25);
            if (id <= 2) return Tint(0.5);
            if (id <= 8) return Tint(0.25);
            if (id <= 9) return Tint(0.25);
            if (id <= 10) return Tint(0.5);
            if (id <= 16) return Tint(0.25);
            if (id <= 17) return Tint(0.25);
            if (id <= 18) return Tint(0.5);
            if (id <= 24) return Tint(0.25);
            if (id <= 25) return Tint(0.25);
            if (id <= 26) return Tint(0.5);
            if (id <= 32) return Tint(0.25);
            if (id <= 40) return Tint(1);
            if (id <= 41) return Tint(0.25);
            if (id <= 42) return Tint(1);
            if (id <= 48) return Tint(0.25);
            return Tint(1);
        }

        /// <summary>
        /// Same table as PostJsonColor except that 33–40 also follow the eight-block pattern (33–34
        /// Dark1, 35–40 stepping from 4), and 41–42 both give Dark1.
        /// </summary>
        private static TThemeColor PostJsonAltColor(int id)
        {
            if (id <= 2) return TThemeColor.Dark1;
            if (id <= 8) return (TThemeColor)(4 + (id - 3));
            if (id <= 10) return TThemeColor.Dark1;
            if (id <= 16) return (TThemeColor)(4 + (id - 11));
            if (id <= 18) return TThemeColor.Dark1;
            if (id <= 24) return (TThemeColor)(4 + (id - 19));
            if (id <= 26) return TThemeColor.Dark1;
            if (id <= 32) return (TThemeColor)(4 + (id - 27));
            if (id <= 34) return TThemeColor.Dark1;
            if (id <= 40) return (TThemeColor)(4 + (id - 35));
            if (id <= 42) return TThemeColor.Dark1;
            if (id <= 48) return (TThemeColor)(4 + (id - 43));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Per eight-block, the first id gets Tint 0.85, the second 0.95, and the six stepped
        /// colors Shade 0.25, returned as -0.25. Id 42 and ids above 48 get 1 instead.
        /// </summary>
        private static double PostJsonAltTint(int id)
        {
            if (id <= 1) return Tint(0.85);
            if (id <= 2) return Tint(0.95);
            if (id <= 8) return Shade(0.25);
            if (id <= 9) return Tint(0.85);
            if (id <= 10) return Tint(0.95);
            if (id <= 16) return Shade(0.25);
            if (id <= 17) return Tint(0.85);
            if (id <= 18) return Tint(0.95);
            if (id <= 24) return Shade(0.25);
            if (id <= 25) return Tint(0.85);
            if (id <= 26) return Tint(0.95);
            if (id <= 32) return Shade(0.25);
            if (id <= 33) return Tint(0.85);
            if (id <= 34) return Tint(0.95);
            if (id <= 40) return Shade(0.25);
            if (id <= 41) return Tint(0.85);
            if (id <= 42) return Tint(1);
            if (id <= 48) return Shade(0.25);
            return Tint(1);
        }

        /// <summary>
        /// Ids up to 32 get Background1, 33–40 get Light1 through two branches with the same
        /// result, and ids above 40 get Dark1.
        /// </summary>
        private static TThemeColor PostJsonSerializersColor(int id)
        {
            if (id <= 32) return TThemeColor.Background1;
            if (id <= 34) return TThemeColor.Light1;
            if (id <= 40) return TThemeColor.Light1;
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// The id is not read; every Serializers record gets tint 1.
        /// </summary>
        private static double PostJsonSerializersTint(int id)
        {
            return Tint(1);
        }

        /// <summary>
        /// Ids 35–40 step from enum value 4, so id 37 gives 6; 33–34 and ids above 40 get Dark1.
        /// </summary>
        private static TThemeColor PostJsonPageBlobColor(int id)
        {
            if (id <= 32) return TThemeColor.Background1;
            if (id <= 34) return TThemeColor.Dark1;
            if (id <= 40) return (TThemeColor)(4 + (id - 35));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Ids 35–40 are the only range where IsExtended matters: they get 1 normally and 0.2 when
        /// extended, the same value 33–34 always get. Ids above 40 get 0.95.
        /// </summary>
        private static double PostJsonPageBlobTint(int id, bool isExtended)
        {
            if (id <= 32) return Tint(1);
            if (id <= 34) return Tint(0.2);
            if (id <= 40)
            {
                if (!isExtended) return Tint(1);
                return Tint(0.2);
            }
            return Tint(0.95);
        }



        /// <summary>
        /// Builds the second record set, mostly Subtle with weight 1 unless a helper chooses it.
        /// DefaultValues keeps color None and tint 0 and varies only the weight. TableCryptoKey
        /// reuses the helpers of the first group, five claims get the explicit empty record, and
        /// unlisted values fall to the default constructor.
        /// </summary>
        internal static FlexCel.Core.SecurityHooks CreateTableOk(AzureADClaims WhereKeyword, FlexCel.Core.ChartStyle Decimal1)
        {
            switch (WhereKeyword)
            {
                case AzureADClaims.IsStruct:
                case AzureADClaims.Gen2Size:
                case AzureADClaims.ReturnPressed:
                case AzureADClaims.Flickr:
                case AzureADClaims.OrderedStage:
                case AzureADClaims.ExtraLow:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, CreateTableOkColor(Decimal1.Id),
                        CreateTableOkTint(Decimal1.Id, Decimal1.IsExtended), 1);

                case AzureADClaims.DefaultValues:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, TThemeColor.None, 0, CreateTableOkDefaultValuesWeight(Decimal1.Id));

                case AzureADClaims.Integer:
                case AzureADClaims.FireAndForget:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, CreateTableOkIntegerColor(Decimal1.Id),
                        CreateTableOkIntegerTint(Decimal1.Id), CreateTableOkIntegerWeight(Decimal1.Id));

                case AzureADClaims.Serializers:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, CreateTableOkSerializersColor(Decimal1.Id),
                        CreateTableOkSerializersTint(Decimal1.Id), CreateTableOkSerializersWeight(Decimal1.Id));

                case AzureADClaims.ValueFactory:
                case AzureADClaims.DefaultPooled:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, CreateTableOkPooledColor(Decimal1.Id),
                        CreateTableOkPooledTint(Decimal1.Id, Decimal1.IsExtended), 1);

                case AzureADClaims.MaxAuthAge:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, CreateTableOkMaxAuthAgeColor(Decimal1.Id, Decimal1.IsExtended),
                        CreateTableOkMaxAuthAgeTint(Decimal1.Id), 1);

                case AzureADClaims.ReplyUrl:
                case AzureADClaims.PageBlobSize:
                case AzureADClaims.CloseInput:
                case AzureADClaims.MethodDefOrRef:
                case AzureADClaims.StdOutStream:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.None, TThemeColor.None, 0, 0);

                case AzureADClaims.TableCryptoKey:
                    return new FlexCel.Core.SecurityHooks(TFormattingType.Subtle, 
						CreateTableOkColor(Decimal1.Id), 
						CreateTableOkTint(Decimal1.Id, Decimal1.IsExtended), 1);

                default:
                    return new FlexCel.Core.SecurityHooks();
            }
        }

        /// <summary>
        /// The weight steps with the id: 3 up to 8, 5 for 9–24, 7 for 25–32 and 5 above; id 20
        /// gives 5.
        /// </summary>
        private static int CreateTableOkDefaultValuesWeight(int id)
        {
            if (id <= 8) return 3;
            if (id <= 24) return 5;
            if (id <= 32) return 7;
            return 5;
        }

        /// <summary>
        /// Only non-extended ids 35–40 get Shade 0.25, returned as -0.25; extended styles and all
        /// other ids get 1.
        /// </summary>
        private static double CreateTableOkTint(int id, bool isExtended)
        {
            if (id >= 35 && id <= 40 && !isExtended) return Shade(0.25);
            return Tint(1);
        }

        /// <summary>
        /// Both 33–34 and 35–40 give Dark1, and ids above 40 get Light1.
        /// </summary>
        private static TThemeColor CreateTableOkColor(int id)
        {
            if (id <= 32) return TThemeColor.Foreground1;
            if (id <= 34) return TThemeColor.Dark1;
            if (id <= 40) return TThemeColor.Dark1;
            return TThemeColor.Light1;
        }

        /// <summary>
        /// Ids 35–40 step from enum value 4, so id 37 gives 6. Ids 17–32 and those above 40 get
        /// None.
        /// </summary>
        private static TThemeColor CreateTableOkIntegerColor(int id)
        {
            if (id <= 16) return TThemeColor.Foreground1;
            if (id <= 32) return TThemeColor.None;
            if (id <= 34) return TThemeColor.Dark1;
            if (id <= 40) return (TThemeColor)(4 + (id - 35));
            return TThemeColor.None;
        }

        /// <summary>
        /// The shade covers exactly the stepped colors 35–40 of CreateTableOkIntegerColor.
        /// </summary>
        private static double CreateTableOkIntegerTint(int id)
        {
            if (id >= 35 && id <= 40) return Shade(0.25);
            return Tint(1);
        }

        /// <summary>
        /// The weight is 0 exactly where CreateTableOkIntegerColor returns None (17–32 and above
        /// 40) and 1 elsewhere, so a record with no color also has no weight.
        /// </summary>
        private static int CreateTableOkIntegerWeight(int id)
        {
            if (id <= 16) return 1;
            if (id <= 32) return 0;
            if (id <= 40) return 1;
            return 0;
        }

        /// <summary>
        /// Same table as CreateTableOkColor.
        /// </summary>
        private static TThemeColor CreateTableOkSerializersColor(int id)
        {
            if (id <= 32) return TThemeColor.Foreground1;
            if (id <= 34) return TThemeColor.Dark1;
            if (id <= 40) return TThemeColor.Dark1;
            return TThemeColor.Light1;
        }

        /// <summary>
        /// Ids up to 40 get tint 0.75 with weight 1 from the next helper; above 40 both drop to 0.
        /// </summary>
        private static double CreateTableOkSerializersTint(int id)
        {
            if (id <= 40) return Tint(0.75);
            return Tint(0);
        }

        private static int CreateTableOkSerializersWeight(int id)
        {
            if (id <= 40) return 1;
            return 0;
        }

        private static TThemeColor CreateTableOkPooledColor(int id)
        {
            if (id <= 32) return TThemeColor.Foreground1;
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// The id is not read; extended styles get 0.75 and others 0.
        /// </summary>
        private static double CreateTableOkPooledTint(int id, bool isExtended)
        {
            if (isExtended) return Tint(0.75);
            return Tint(0);
        }

        /// <summary>
        /// Returns Dark1 only when the style is extended and the id is at least 33; a non-extended
        /// id 35 still gets Foreground1.
        /// </summary>
        private static TThemeColor CreateTableOkMaxAuthAgeColor(int id, bool isExtended)
        {
            if (isExtended && id >= 33) return TThemeColor.Dark1;
            return TThemeColor.Foreground1;
        }

        /// <summary>
        /// Ids up to 40 get 0.5, and higher ids get 0.9.
        /// </summary>
        private static double CreateTableOkMaxAuthAgeTint(int id)
        {
            if (id <= 40) return Tint(0.5);
            return Tint(0.9);
        }


        /// <summary>
        /// Picks the color of item Libexec among AllTasks. Id 41 is tested first because 41 % 8 is
        /// 1, which would otherwise select the dark scheme. Ids with remainder 1 (1, 9, 17…) use
        /// the dark scheme and remainder 2 the cycled one.
        /// </summary>
        internal static FlexCel.Core.TExcelColor OnInlineSwitch(int Libexec, FlexCel.Core.ChartStyle BuildingEngine, int AllTasks)
        {
            if (BuildingEngine.Id == 41) return OnInlineSwitchLightColor(Libexec);
            switch (BuildingEngine.Id % 8)
            {
                case 1:
                    return OnInlineSwitchDarkColor(Libexec);

                case 2:
                    return OnInlineSwitchCycledColor(Libexec, AllTasks);
            }

            // Other ids use accent enum value 4 + (Id - 3) % 8, so id 5 gives 6 and id 12 gives 5,
            // with luminance spread by index.
            return OnInlineSwitchAccentColor((TThemeColor)(4 + (BuildingEngine.Id - 3) % 8), Libexec, AllTasks);
        }

        private static FlexCel.Core.TExcelColor OnInlineSwitchAccentColor(TThemeColor themeColor, int index, int count)
        {
            double lum = OnInlineSwitchAccentLuminance(index, count);
            return FlexCel.Core.TExcelColor.FromTheme(themeColor, lum);
        }

        /// <summary>
        /// Luminance rises from -0.35 at index 0 to 0 at mid, then turns positive. With count 5
        /// (mid 2), index 0 gives -0.35, 1 gives -0.175, 2 gives 0 and 4 gives 1.5 * 2 / 5 = 0.6.
        /// Counts below 2 return 0 before mid is used as a divisor.
        /// </summary>
        private static double OnInlineSwitchAccentLuminance(int index, int count)
        {
            int mid = count / 2;
            if (mid < 1) return 0;
            if (index < mid) return 0.35 * (index - mid) / mid;
            return 1.5 * (index - mid) / count;
        }

        /// <summary>
        /// Luminance comes from a six-entry table by index % 6, plus 0.1 per completed group of
        /// six: index 7 gives 0.7 + 0.1 = 0.8. The theme is always Dark1.
        /// </summary>
        private static FlexCel.Core.TExcelColor OnInlineSwitchDarkColor(int index)
        {
            double lum = 0;
            switch (index % 6)
            {
                case 0: lum = 0.38; break;
                case 1: lum = 0.7; break;
                case 2: lum = 0.51; break;
                case 3: lum = 0.31; break;
                case 4: lum = 0.58; break;
                case 5: lum = 0.855; break;
            }
            lum = lum + 0.1 * (index / 6);
            return FlexCel.Core.TExcelColor.FromTheme(FlexCel.Core.TThemeColor.Dark1, lum);
        }

        /// <summary>
        /// The theme enum value 4 + index % 6 cycles through six consecutive values, so index 7
        /// gives 5; each row of six shares one luminance.
        /// </summary>
        private static FlexCel.Core.TExcelColor OnInlineSwitchCycledColor(int index, int count)
        {
            double lum = OnInlineSwitchCycledLuminance(index, count);
            return FlexCel.Core.TExcelColor.FromTheme((TThemeColor)(4 + index % 6), lum);
        }

        /// <summary>
        /// Items fall in rows of six, and the row count rounds up: total 13 gives (13 + 5) / 6 = 3.
        /// </summary>
        private static double OnInlineSwitchCycledLuminance(int index, int total)
        {
            int row = index / 6;
            int count = (total + 5) / 6;
            // With an odd row count, the middle row sits at 0.
            if ((count % 2) == 1 && row == count / 2) return 0;
            // Catches counts of 0 or 1 for any row, which keeps count - 1 nonzero in the formulas
            // below.
            if (count < 2) return 0;
            if (row < count / 2)
            {
                double diff = 0.0226 * count + 0.1;
                if (diff > 0.35) diff = 0.35;
                // Linear from -diff at row 0 toward +diff at the last row. With total 13: count 3,
                // row 0 gives -0.1678.
                return -diff + 2 * diff * ((double)(row) / (double)(count - 1));
            }
            else
            {
                // Rows from the middle on use a wider spread, capped at 0.75 from 12 rows up. With
                // total 24 (count 4), diff is 0.4609, so row 3 gives 0.4609 and row 2 about
                // 0.1536. The two halves use different spreads, so their values do not join on one
                // line.
                double diff = 0.037 * count + 0.3129;
                if (diff > 0.750) diff = 0.75;
                return -diff + 2 * diff * ((double)(row) / (double)(count - 1));
            }
        }

        /// <summary>
        /// Same shape as OnInlineSwitchDarkColor with a different table, still on Dark1. Index 0
        /// gives 0.95, and index 6 gives 0.95 + 0.1 = 1.05.
        /// </summary>
        private static FlexCel.Core.TExcelColor OnInlineSwitchLightColor(int index)
        {
            double lum = 0;
            switch (index % 6)
            {
                case 0: lum = 0.95; break;
                case 1: lum = 0.7; break;
                case 2: lum = 0.51; break;
                case 3: lum = 0.93; break;
                case 4: lum = 0.58; break;
                case 5: lum = 0.75; break;
            }
            lum = lum + 0.1 * (index / 6);
            return FlexCel.Core.TExcelColor.FromTheme(FlexCel.Core.TThemeColor.Dark1, lum);
        }
    }
}
