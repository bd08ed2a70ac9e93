/*
 * Chooses chart formatting by style and computes per-series colors as theme colors plus tints,
 * with no state, so call order does not matter. IdsAre and GetTheType switch on a FakeTimer value
 * and fill a TriggerType from a formatting type, a theme color, a double and an int. Most of those
 * values come from private helpers that look only at the style's Id, and sometimes its IsExtended
 * flag. Ids mostly fall into bands of eight up to 48, with separate rules for 33 to 40 and for
 * anything above 48. TestNotNull picks one of three color generators from the style Id, then
 * derives each tint from the series index and the series count.
 */
using System;
using System.Linq;
using FlexCel.Core;
namespace FlexCel.Render
{
    /// <summary>
    /// Decides the initial data to be used in the series based on the style.
    /// </summary>
    internal static class LeafTypeServer
    {
        #region Private methods
        /// <summary>
        /// Identity wrapper: it returns its argument unchanged. Helpers use it for positive values
        /// so that they read alongside TestEndObject.
        /// </summary>
        static double TransformBytes(double MediaPath) { return MediaPath; }
        /// <summary>
        /// Returns the negated value, so TestEndObject(0.25) gives -0.25, the negative value used
        /// in several bands below.
        /// </summary>
        static double TestEndObject(double FinalValue) { return -FinalValue; }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Gets a trigger type that is similar to the original style (it may be negative).
        /// </summary>
        internal static TriggerType IdsAre(FakeTimer MinifyOutput, ChartStyle ActiveRoute)
        {
            // Each group of FakeTimer values gets a fixed rule. A value with no case falls through
            // to the parameterless TriggerType at the end.
            switch (MinifyOutput)
            {
                case FakeTimer.CacheMRUList:
                case FakeTimer.IsLoop:
                case FakeTimer.TypesEmitted:
                case FakeTimer.STACKALLOC:
                case FakeTimer.InvoicePayment:
                case FakeTimer.RecurSym:
                    // These six values get -1 as the formatting type, with TThemeColor.None, a
                    // double of 0 and an int of 0. The same tuple is returned for the groups
                    // further down.
                    return new TriggerType((TFormattingType)(-1), TThemeColor.None, 0, 0);

                case FakeTimer.BreakTargets:
                    {
                        // Formatting type, color and double all come from the style Id. For
                        // example, Id 5 gives Subtle, theme color 4+(5-3)=6 and 0.25, and the int
                        // is 1.
                        return new TriggerType(GetResultData(ActiveRoute.Id), AddTerminal(ActiveRoute.Id), AdjustForScale(ActiveRoute.Id), 1);
                    }

                case FakeTimer.MinConstraint:
                    {
                        // Uses the same formatting rule as the case above, but takes its color
                        // from Rename and its double from Test1Handler, which can be negative. For
                        // example, Id 5 gives color 6 and -0.25.
                        return new TriggerType(GetResultData(ActiveRoute.Id), Rename(ActiveRoute.Id), Test1Handler(ActiveRoute.Id), 1);
                    }

                case FakeTimer.ClsCompliant:
                    {
                        return new TriggerType(TFormattingType.Subtle, InternalCancel(ActiveRoute.Id), GetCsrfToken(ActiveRoute.Id), 1);
                    }

                case FakeTimer.ResetSubCount:
                    {
                        // This is the only case here that also reads IsExtended, which
                        // PrintInteger uses for Ids 35 to 40.
                        return new TriggerType(TFormattingType.Subtle, AddRange(ActiveRoute.Id), PrintInteger(ActiveRoute.Id, ActiveRoute.IsExtended), 1);
                    }

                case FakeTimer.TableClient:
                case FakeTimer.CurrentValue:
                case FakeTimer.Three:
                case FakeTimer.BlankBuffer:
                case FakeTimer.Writes:
                case FakeTimer.Methods:
                    {
                        return new TriggerType((TFormattingType)(-1), TThemeColor.None, 0, 0);
                    }

                case FakeTimer.CommandBus:
                case FakeTimer.IntOff:
                    return new TriggerType((TFormattingType)(-1), TThemeColor.None, 0, 0);

                default:
                    break;
            }
            return new TriggerType();
        }

        /// <summary>
        /// Subtle for Ids up to 16 and for 33 to 40; Intense for 17 to 32 and above 40. Zero and
        /// negative Ids count as up to 16.
        /// </summary>
        private static TFormattingType GetResultData(int Predecessor)
        {
            if (Predecessor <= 16) return TFormattingType.Subtle;
            if (Predecessor <= 32) return TFormattingType.Intense;
            if (Predecessor <= 40) return TFormattingType.Subtle;
            return TFormattingType.Intense;
        }

        /// <summary>
        /// In each band of eight up to 32, the first two Ids map to Dark1 and the next six to theme
        /// values 4 to 9. For example, Id 13 gives 4+(13-11)=6. Ids 33 to 40 and 42 map to Light1,
        /// and 43 to 48 again map to 4 to 9.
        /// </summary>
        private static TThemeColor AddTerminal(int IgnoreFailures)
        {
            if (IgnoreFailures <= 2) return TThemeColor.Dark1;
            if (IgnoreFailures <= 8) return (TThemeColor)(4 + (IgnoreFailures - 3));
            if (IgnoreFailures <= 10) return TThemeColor.Dark1;
            if (IgnoreFailures <= 16) return (TThemeColor)(4 + (IgnoreFailures - 11));
            if (IgnoreFailures <= 18) return TThemeColor.Dark1;
            if (IgnoreFailures <= 24) return (TThemeColor)(4 + (IgnoreFailures - 19));
            if (IgnoreFailures <= 26) return TThemeColor.Dark1;
            if (IgnoreFailures <= 32) return (TThemeColor)(4 + (IgnoreFailures - 27));
            if (IgnoreFailures <= 40) return TThemeColor.Light1;
            if (IgnoreFailures <= 41) return TThemeColor.Dark1;
            if (IgnoreFailures <= 42) return TThemeColor.Light1;
            if (IgnoreFailures <= 48) return (TThemeColor)(4 + (IgnoreFailures - 43));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Gives 0.5 at Ids 2, 10, 18 and 26; 1 for 33 to 40, for 42 and above 48; and 0.25
        /// everywhere else. The separate checks for 9, 17 and 25 return the same 0.25 as their
        /// neighbours.
        /// </summary>
        private static double AdjustForScale(int ColorOutHigh)
        {
            if (ColorOutHigh <= 1) return TransformBytes(0.25);
            if (ColorOutHigh <= 2) return TransformBytes(0.5);
            if (ColorOutHigh <= 8) return TransformBytes(0.25);
            if (ColorOutHigh <= 9) return TransformBytes(0.25);
            if (ColorOutHigh <= 10) return TransformBytes(0.5);
            if (ColorOutHigh <= 16) return TransformBytes(0.25);
            if (ColorOutHigh <= 17) return TransformBytes(0.25);
            if (ColorOutHigh <= 18) return TransformBytes(0.5);
            if (ColorOutHigh <= 24) return TransformBytes(0.25);
            if (ColorOutHigh <= 25) return TransformBytes(0.25);
            if (ColorOutHigh <= 26) return TransformBytes(0.5);
            if (ColorOutHigh <= 32) return TransformBytes(0.25);
            if (ColorOutHigh <= 40) return TransformBytes(1);
            if (ColorOutHigh <= 41) return TransformBytes(0.25);
            if (ColorOutHigh <= 42) return TransformBytes(1);
            if (ColorOutHigh <= 48) return TransformBytes(0.25);
            return TransformBytes(1);
        }

        /// <summary>
        /// Follows the same band pattern as AddTerminal but carries it through 33 to 40, where
        /// AddTerminal returns Light1. For example, Id 37 gives 4+(37-35)=6.
        /// </summary>
        private static TThemeColor Rename(int InputDateTime)
        {
            if (InputDateTime <= 2) return TThemeColor.Dark1;
            if (InputDateTime <= 8) return (TThemeColor)(4 + (InputDateTime - 3));
            if (InputDateTime <= 10) return TThemeColor.Dark1;
            if (InputDateTime <= 16) return (TThemeColor)(4 + (InputDateTime - 11));
            if (InputDateTime <= 18) return TThemeColor.Dark1;
            if (InputDateTime <= 24) return (TThemeColor)(4 + (InputDateTime - 19));
            if (InputDateTime <= 26) return TThemeColor.Dark1;
            if (InputDateTime <= 32) return (TThemeColor)(4 + (InputDateTime - 27));
            if (InputDateTime <= 34) return TThemeColor.Dark1;
            if (InputDateTime <= 40) return (TThemeColor)(4 + (InputDateTime - 35));
            if (InputDateTime <= 42) return TThemeColor.Dark1;
            if (InputDateTime <= 48) return (TThemeColor)(4 + (InputDateTime - 43));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// In each band of eight, the first Id gives 0.85, the second 0.95 and the other six -0.25.
        /// Id 42 and anything above 48 give 1.
        /// </summary>
        private static double Test1Handler(int Caching)
        {
            if (Caching <= 1) return TransformBytes(0.85);
            if (Caching <= 2) return TransformBytes(0.95);
            if (Caching <= 8) return TestEndObject(0.25);
            if (Caching <= 9) return TransformBytes(0.85);
            if (Caching <= 10) return TransformBytes(0.95);
            if (Caching <= 16) return TestEndObject(0.25);
            if (Caching <= 17) return TransformBytes(0.85);
            if (Caching <= 18) return TransformBytes(0.95);
            if (Caching <= 24) return TestEndObject(0.25);
            if (Caching <= 25) return TransformBytes(0.85);
            if (Caching <= 26) return TransformBytes(0.95);
            if (Caching <= 32) return TestEndObject(0.25);
            if (Caching <= 33) return TransformBytes(0.85);
            if (Caching <= 34) return TransformBytes(0.95);
            if (Caching <= 40) return TestEndObject(0.25);
            if (Caching <= 41) return TransformBytes(0.85);
            if (Caching <= 42) return TransformBytes(1);
            if (Caching <= 48) return TestEndObject(0.25);
            return TransformBytes(1);
        }

        /// <summary>
        /// Background1 up to 32, Light1 for 33 to 40, and Dark1 above. The two separate checks for
        /// 34 and 40 give the same result.
        /// </summary>
        private static TThemeColor InternalCancel(int SelectionPath)
        {
            if (SelectionPath <= 32) return TThemeColor.Background1;
            if (SelectionPath <= 34) return TThemeColor.Light1;
            if (SelectionPath <= 40) return TThemeColor.Light1;
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Ignores the Id and always returns 1.
        /// </summary>
        private static double GetCsrfToken(int TagCacheData)
        {
            return TransformBytes(1);
        }

        /// <summary>
        /// Background1 up to 32, Dark1 for 33 and 34, theme values 4 to 9 for 35 to 40, and Dark1
        /// above.
        /// </summary>
        private static TThemeColor AddRange(int StartCalled)
        {
            if (StartCalled <= 32) return TThemeColor.Background1;
            if (StartCalled <= 34) return TThemeColor.Dark1;
            if (StartCalled <= 40) return (TThemeColor)(4 + (StartCalled - 35));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Only Ids 35 to 40 depend on the flag: true gives 0.2, false gives 1. Ids 33 and 34 give
        /// 0.2, and Ids above 40 give 0.95.
        /// </summary>
        private static double PrintInteger(int TextViewState, bool Object1)
        {
            if (TextViewState <= 32) return TransformBytes(1);
            if (TextViewState <= 34) return TransformBytes(0.2);
            if (TextViewState <= 40) return TransformBytes(Object1 ? 0.2 : 1);
            return TransformBytes(0.95);
        }

        /// <summary>
        /// Gets a trigger type that is different than the original style.
        /// </summary>
        internal static TriggerType GetTheType(FakeTimer IsElevated, ChartStyle AddressExample)
        {
            // Maps each group to a TriggerType that differs from the one IdsAre gives for the same
            // inputs.
            switch (IsElevated)
            {
                case FakeTimer.CacheMRUList:
                case FakeTimer.IsLoop:
                case FakeTimer.TypesEmitted:
                case FakeTimer.STACKALLOC:
                case FakeTimer.InvoicePayment:
                    // IntOff, further down, builds exactly the same TriggerType as this group.
                    return new TriggerType(TFormattingType.Subtle, CreateConsumer(AddressExample.Id), Example2(AddressExample.Id, AddressExample.IsExtended), 1);

                case FakeTimer.CommandBus:
                    // Leaves the color as None and the double as 0. Only the int varies, from
                    // TestImageNull.
                    return new TriggerType(TFormattingType.Subtle, TThemeColor.None, 0, TestImageNull(AddressExample.Id));

                case FakeTimer.BreakTargets:
                case FakeTimer.MinConstraint:
                    // The int from WrappingSearch is 0 for exactly the Ids where Repeat2 returns
                    // None (17 to 32 and above 40), and 1 elsewhere.
                    return new TriggerType(TFormattingType.Subtle, Repeat2(AddressExample.Id), TestStringCtor(AddressExample.Id), WrappingSearch(AddressExample.Id));

                case FakeTimer.ClsCompliant:
                    // Above 40 this gives Light1, a double of 0 and an int of 0. At 40 and below
                    // it gives an int of 1 and 0.75.
                    return new TriggerType(TFormattingType.Subtle, RootDirectory(AddressExample.Id), WriteItems(AddressExample.Id), HasKeys(AddressExample.Id));

                case FakeTimer.TableClient:
                case FakeTimer.CurrentValue:
                    return new TriggerType(TFormattingType.Subtle, TestFind(AddressExample.Id), GetScheduler(AddressExample.Id, AddressExample.IsExtended), 1);

                case FakeTimer.Three:
                    return new TriggerType(TFormattingType.Subtle, LogInfo(AddressExample.Id, AddressExample.IsExtended), TestInstances(AddressExample.Id), 1);

                case FakeTimer.RecurSym:
                case FakeTimer.ResetSubCount:
                case FakeTimer.BlankBuffer:
                case FakeTimer.Writes:
                case FakeTimer.Methods:
                    {
                        return new TriggerType((TFormattingType)(-1), TThemeColor.None, 0, 0);
                    }
                case FakeTimer.IntOff:
                    return new TriggerType(TFormattingType.Subtle, CreateConsumer(AddressExample.Id), Example2(AddressExample.Id, AddressExample.IsExtended), 1);

                default:
                    break;
            }
            return new TriggerType();
        }

        /// <summary>
        /// 3 for Ids up to 8, 5 for 9 to 24, 7 for 25 to 32, and 5 again above 32.
        /// </summary>
        private static int TestImageNull(int TestDatabase)
        {
            if (TestDatabase <= 8) return 3;
            if (TestDatabase <= 24) return 5;
            if (TestDatabase <= 32) return 7;
            return 5;
        }

        /// <summary>
        /// Negative only for a non-extended style with Id 35 to 40; every other input gives 1.
        /// </summary>
        private static double Example2(int IsEmpty, bool AsOfUtc)
        {
            if (IsEmpty >= 35 && IsEmpty <= 40 && !AsOfUtc)
                return TestEndObject(0.25);
            return TransformBytes(1.0);
        }

        /// <summary>
        /// Foreground1 up to 32, Dark1 for 33 to 40, and Light1 above.
        /// </summary>
        private static TThemeColor CreateConsumer(int SkipDbVerify)
        {
            if (SkipDbVerify <= 32) return TThemeColor.Foreground1;
            if (SkipDbVerify <= 34) return TThemeColor.Dark1;
            if (SkipDbVerify <= 40) return TThemeColor.Dark1;
            return TThemeColor.Light1;
        }

        /// <summary>
        /// Foreground1 up to 16, None for 17 to 32 and above 40, Dark1 for 33 and 34, and 4+(Id-35)
        /// for 35 to 40.
        /// </summary>
        private static TThemeColor Repeat2(int SubType)
        {
            if (SubType <= 16) return TThemeColor.Foreground1;
            if (SubType <= 32) return TThemeColor.None;
            if (SubType <= 34) return TThemeColor.Dark1;
            if (SubType <= 40) return (TThemeColor)(4 + (SubType - 35));
            return TThemeColor.None;
        }

        private static double TestStringCtor(int DelayStatus)
        {
            // The same range test as Example2, but without the IsExtended condition.
            if (DelayStatus >= 35 && DelayStatus <= 40) return TestEndObject(0.25);
            return TransformBytes(1.0);
        }

        private static int WrappingSearch(int BrushWidth)
        {
            if ((BrushWidth) <= 16) return 1;
            if ((BrushWidth) <= 32) return 0;
            if ((BrushWidth) <= 40) return 1;
            return 0;
        }

        private static TThemeColor RootDirectory(int IncludeNdc)
        {
            if (IncludeNdc <= 32) return TThemeColor.Foreground1;
            if (IncludeNdc <= 34) return TThemeColor.Dark1;
            if (IncludeNdc <= 40) return TThemeColor.Dark1;
            return TThemeColor.Light1;
        }

        /// <summary>
        /// The 0.75 pairs with HasKeys returning 1 for the same Ids (40 and below); above 40 both
        /// give 0.
        /// </summary>
        private static double WriteItems(int HasProperties)
        {
            if (HasProperties <= 40) return TransformBytes(0.75);
            return TransformBytes(0);
        }

        private static int HasKeys(int Value4)
        {
            if (Value4 <= 40) return 1;
            return 0;
        }

        private static TThemeColor TestFind(int Coefficient)
        {
            if (Coefficient <= 32) return TThemeColor.Foreground1;
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Ignores the Id: the result depends only on the flag.
        /// </summary>
        private static double GetScheduler(int IsEmptyElement, bool SmtpPort)
        {
            if (SmtpPort) return TransformBytes(0.75);
            return TransformBytes(0);
        }

        private static TThemeColor LogInfo(int CallbackUri, bool WrappedTarget)
        {
            // Dark1 only when both conditions hold, for example an extended style with Id 35; all
            // other inputs give Foreground1.
            if (WrappedTarget && CallbackUri >= 33) return TThemeColor.Dark1;
            return TThemeColor.Foreground1;
        }

        private static double TestInstances(int RChevronToken)
        {
            if (RChevronToken <= 40) return TransformBytes(0.5);
            return TransformBytes(0.9);
        }

        /// <summary>
        /// Gets a (possibly) random color, calculated from finite steps.
        /// This simulates the behavior of most chart programs when several series use the same style
        /// but different series index.
        /// </summary>
        internal static TExcelColor TestNotNull(int FoldersPath, ChartStyle CONFUSED, int ClientUsername)
        {
            // Id 41 has to be tested before the modulo, because 41 % 8 is 1 and would otherwise go
            // to XmlEncodeTest1.
            if (CONFUSED.Id == 41) return EnumFields(FoldersPath);
            // Ids 1, 9, 17, 25 and 33 take the fixed-tint cycle, and Ids 2, 10, 18, 26 and 34 take
            // SetTextEffects. All other Ids use the theme value 4+(Id-3)%8; for example, Id 11
            // gives 4+0=4. C# keeps the sign of %, so Id 0 gives 4-3=1.
            switch (CONFUSED.Id % 8)
            {
                case 1: return XmlEncodeTest1(FoldersPath);
                case 2: return SetTextEffects(FoldersPath, ClientUsername);
                default: return Passivate((TThemeColor)(4 + (CONFUSED.Id - 3) % 8), FoldersPath, ClientUsername);
            }
        }

        private static TExcelColor Passivate(TThemeColor IntValues, int Sparkplugs, int MessageCount)
        {
            // The tint depends only on where the series index sits within the series count. The
            // theme color stays the same for every series.
            double Tint = TryReadPrev(Sparkplugs, MessageCount);
            return TExcelColor.FromTheme(IntValues, Tint);
        }

        private static double TryReadPrev(int RuntimeValue, int Clients)
        {
            // Series below half the count get a tint rising from -0.35 towards 0; the rest get a
            // tint rising from 0. A count of 0 or 1 gives half of 0, so the tint is 0 and no
            // division happens.
            int MaxGroup = Clients / 2;
            if (MaxGroup < 1) return 0;

            if (RuntimeValue < MaxGroup)
            {
                // With count 10, half is 5: index 0 gives 0.35*(-5)/5 = -0.35, and index 4 gives
                // -0.07.
                return 0.35 * (RuntimeValue - MaxGroup) / MaxGroup;
            }
            else
            {
                // Divides by the full count rather than by half, so with count 10, index 9 gives
                // 1.5*4/10 = 0.6.
                return 1.5 * (RuntimeValue - MaxGroup) / Clients;
            }
        }

        private static TExcelColor XmlEncodeTest1(int MergeLayerDown)
        {
            double tint = 0;
            // The base tint repeats every six series indices. A negative index leaves the tint at
            // 0 before the step is added.
            switch (MergeLayerDown % 6)
            {
                case 0: tint = 0.38; break;
                case 1: tint = 0.7; break;
                case 2: tint = 0.51; break;
                case 3: tint = 0.31; break;
                case 4: tint = 0.58; break;
                case 5: tint = 0.855; break;
            }

            // Integer division adds 0.1 for each complete cycle of six, with no upper cap. For
            // example, index 7 gives 0.7+0.1=0.8.
            tint += 0.1 * (MergeLayerDown / 6);
            return TExcelColor.FromTheme(TThemeColor.Dark1, tint);
        }

        private static TExcelColor SetTextEffects(int RemovedText, int Timezone)
        {
            double tint = CanSubstitute(RemovedText, Timezone);

            // The theme value cycles 4 to 9 within each block of six series. CanSubstitute, fed
            // the same index, gives the tint for the whole block.
            return TExcelColor.FromTheme((TThemeColor)(4 + RemovedText % 6), tint);
        }

        private static double CanSubstitute(int PreField, int KindName)
        {
            // Series are taken in blocks of six. The colour cycles within a block (see
            // SetTextEffects), and the block index picks the tint. Count is the number of blocks:
            // 13 series give Count 3.
            int Index = PreField / 6;
            // The count is rounded up to whole blocks, so 1 to 6 series give Count 1 and 0 series
            // gives Count 0.
            int Count = (KindName + 5) / 6;
            // An odd block count puts one block exactly in the middle. Count 1 always returns
            // here.
            if (Count % 2 == 1 && Index == Count / 2) return 0; //Middle series has tint = 0.

            // Reached only with an even count, so this catches Count 0 and stops the division by
            // Count-1 below from dividing by zero.
            if (Count < 2) return 0;

            if (Index < Count / 2)
            {
                // With Count 3, index 0 gets Max=0.0226*3+0.1=0.1678 and a tint of -0.1678. The
                // cap of 0.35 takes effect from Count 12.
                double Max = 0.0226 * Count + 0.1;
                if (Max > 0.35) Max = 0.35;
                return -Max + 2 * Max * ((double)Index / (double)(Count - 1));
            }
            else
            {
                // Blocks past the middle use a larger Max. With Count 3, index 2 gets Max=0.4239
                // and a tint of -0.4239+2*0.4239*(2/2)=0.4239. The cap of 0.75 also takes effect
                // from Count 12.
                double Max = 0.037 * Count + 0.3129;
                if (Max > 0.75) Max = 0.75;

                return -Max + 2 * Max * ((double)Index / (double)(Count - 1));
            }
        }

        /// <summary>
        /// Reached only for style Id 41. It works like XmlEncodeTest1 but uses its own six base
        /// tints, adding 0.1 for each complete cycle of six.
        /// </summary>
        private static TExcelColor EnumFields(int ExpiresIn)
        {
            double tint = 0;
            switch (ExpiresIn % 6)
            {
                case 0: tint = 0.95; break;
                case 1: tint = 0.7; break;
                case 2: tint = 0.51; break;
                case 3: tint = 0.93; break;
                case 4: tint = 0.58; break;
                case 5: tint = 0.75; break;
            }

            tint += 0.1 * (ExpiresIn / 6);
            return TExcelColor.FromTheme(TThemeColor.Dark1, tint);
        }
        #endregion
    }
}
