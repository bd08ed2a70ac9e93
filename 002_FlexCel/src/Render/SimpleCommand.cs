/*
 * Maps an element kind from StringExpr plus a chart style's Id and IsExtended flag to Hasher
 * values holding a formatting type, a theme color, a signed number and an integer, and builds
 * theme-based TExcelColor values for an index within a count. SetTagCache and GetUserAsync each
 * switch on the element kind and call small range functions that mostly split Ids into blocks of
 * eight: 1–8, 9–16, 17–24, 25–32, 33–40 and 41–48. AnimateHide picks a color scheme from Id modulo
 * eight and derives a tint from the index and the count. The class holds no state, so calls can
 * come in any order.
 */
using System;

using FlexCel.Core;
using TSimpleColor = System.Int32;

namespace FlexCel.Render
{
    internal static class SimpleCommand
    {
        #region HasherTable
        /// <summary>
        /// Returns its argument unchanged; together with IsWhitespace, which negates, the sign of
        /// each table entry shows in which helper wraps it.
        /// </summary>
        private static double ToInts(double IsSharedKey)
        {
            return IsSharedKey;
        }

        /// <summary>
        /// IsWhitespace(0.25) yields -0.25, the value the tables give most later styles of a block.
        /// </summary>
        private static double IsWhitespace(double RecentData)
        {
            return -RecentData;
        }
        
        /// <summary>
        /// Builds the Hasher for one element kind from Siblings.Id and Siblings.IsExtended. Kinds
        /// missing from the switch fall to default(Hasher), while the listed but unstyled kinds get
        /// Hidden, None, 0 and 0.
        /// </summary>
        internal static Hasher SetTagCache(StringExpr LineTotal, ChartStyle Siblings)
        {
            switch (LineTotal)
            {
                case StringExpr.SectThunk:
                case StringExpr.StackBefore:
                case StringExpr.AssyGen:
                case StringExpr.DomainExtended:
                case StringExpr.Maximum:
                case StringExpr.TypeUsageCount:
                    return new Hasher(TFormattingType.Hidden, TThemeColor.None, 0, 0);
                case StringExpr.SWITCH:
                    // Intensity, color and number all come from the same Id; Id 5 gives Subtle,
                    // theme value 6 and 0.25.
                    return new Hasher(ToHashSet(Siblings.Id), MethodCallTest(Siblings.Id), ValidateObject(Siblings.Id), 1);
                case StringExpr.Briefcase:
                    // Shares ToHashSet with the SWITCH case but uses AddRoute and InnerRun, so the
                    // six later styles of each block get a negative number; Id 11 gives Subtle,
                    // theme value 4 and -0.25.
                    return new Hasher(ToHashSet(Siblings.Id), AddRoute(Siblings.Id), InnerRun(Siblings.Id), 1);
                case StringExpr.Database:
                    // UpdateIndices returns 1 for every Id, so only the color follows the Id here.
                    return new Hasher(TFormattingType.Subtle, IsAssetFile(Siblings.Id), UpdateIndices(Siblings.Id), 1);
                case StringExpr.VisibilityMask:
                    // The only case in this table that reads IsExtended, passed on to GetService.
                    return new Hasher(TFormattingType.Subtle, BuildArc(Siblings.Id), GetService(Siblings.Id, Siblings.IsExtended), 1);
                case StringExpr.Tracker:
                case StringExpr.VsixNamespace:
                case StringExpr.SkillModeAuth:
                case StringExpr.ProjectImports:
                case StringExpr.Denominator:
                case StringExpr.SubStructInfo:
                    return new Hasher(TFormattingType.Hidden, TThemeColor.None, 0, 0);
                case StringExpr.Retval:
                case StringExpr.Reader1:
                    return new Hasher(TFormattingType.Hidden, TThemeColor.None, 0, 0);
                default:
                    return default(Hasher);
            }

        }

        /// <summary>
        /// Ids up to 16 and 33–40 give Subtle, 17–32 and above 40 give Intense; zero and negative
        /// Ids take the first branch.
        /// </summary>
        private static TFormattingType ToHashSet(int FloatValue)
        {
            if (FloatValue <= 16) return TFormattingType.Subtle;
            if (FloatValue <= 32) return TFormattingType.Intense;
            if (FloatValue <= 40) return TFormattingType.Subtle;
            return TFormattingType.Intense;
        }


        
        /// <summary>
        /// In each block of eight the first two Ids give Dark1 and the next six walk through theme
        /// values 4 to 9, e.g. Id 27 maps to 4 and Id 32 to 9. The 33–40 block is Light1
        /// throughout, Id 41 is Dark1, 42 is Light1, and Ids above 48 give Dark1.
        /// </summary>
        private static TThemeColor MethodCallTest(int NextActionTime)
        {
            if (NextActionTime <= 2) return TThemeColor.Dark1;
            if (NextActionTime <= 8) return (TThemeColor)(4 + (NextActionTime - 3));
            if (NextActionTime <= 10) return TThemeColor.Dark1;
            if (NextActionTime <= 16) return (TThemeColor)(4 + (NextActionTime - 11));
            if (NextActionTime <= 18) return TThemeColor.Dark1;
            if (NextActionTime <= 24) return (TThemeColor)(4 + (NextActionTime - 19));
            if (NextActionTime <= 26) return TThemeColor.Dark1;
            if (NextActionTime <= 32) return (TThemeColor)(4 + (NextActionTime - 27));
            if (NextActionTime <= 40) return TThemeColor.Light1;
            if (NextActionTime <= 41) return TThemeColor.Dark1;
            if (NextActionTime <= 42) return TThemeColor.Light1;
            if (NextActionTime <= 48) return (TThemeColor)(4 + (NextActionTime - 43));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Follows the same eight-style blocks as MethodCallTest.
        /// </summary>
        private static double ValidateObject(int ControlWorkQ)
        {
            // The first Id and the last six Ids of a block give 0.25, the second gives 0.5; the
            // whole 33–40 block, Id 42 and Ids above 48 give 1.
            if (ControlWorkQ <= 1) return ToInts(0.25);
            if (ControlWorkQ <= 2) return ToInts(0.5);
            if (ControlWorkQ <= 8) return ToInts(0.25);
            if (ControlWorkQ <= 9) return ToInts(0.25);
            if (ControlWorkQ <= 10) return ToInts(0.5);
            if (ControlWorkQ <= 16) return ToInts(0.25);
            if (ControlWorkQ <= 17) return ToInts(0.25);
            if (ControlWorkQ <= 18) return ToInts(0.5);
            if (ControlWorkQ <= 24) return ToInts(0.25);
            if (ControlWorkQ <= 25) return ToInts(0.25);
            if (ControlWorkQ <= 26) return ToInts(0.5);
            if (ControlWorkQ <= 32) return ToInts(0.25);
            if (ControlWorkQ <= 40) return ToInts(1);
            if (ControlWorkQ <= 41) return ToInts(0.25);
            if (ControlWorkQ <= 42) return ToInts(1);
            if (ControlWorkQ <= 48) return ToInts(0.25);
            return ToInts(1);
        }

        /// <summary>
        /// Unlike MethodCallTest, the 33–40 block keeps the same pattern as the others: Dark1 for
        /// 33 and 34, then values 4 to 9 for 35 to 40.
        /// </summary>
        private static TThemeColor AddRoute(int WeeklyToken)
        {
            if (WeeklyToken <= 2) return TThemeColor.Dark1;
            if (WeeklyToken <= 8) return (TThemeColor)(4 + (WeeklyToken - 3));
            if (WeeklyToken <= 10) return TThemeColor.Dark1;
            if (WeeklyToken <= 16) return (TThemeColor)(4 + (WeeklyToken - 11));
            if (WeeklyToken <= 18) return TThemeColor.Dark1;
            if (WeeklyToken <= 24) return (TThemeColor)(4 + (WeeklyToken - 19));
            if (WeeklyToken <= 26) return TThemeColor.Dark1;
            if (WeeklyToken <= 32) return (TThemeColor)(4 + (WeeklyToken - 27));
            if (WeeklyToken <= 34) return TThemeColor.Dark1;
            if (WeeklyToken <= 40) return (TThemeColor)(4 + (WeeklyToken - 35));
            if (WeeklyToken <= 42) return TThemeColor.Dark1;
            if (WeeklyToken <= 48) return (TThemeColor)(4 + (WeeklyToken - 43));
            return TThemeColor.Dark1;
        }
        /// <summary>
        /// The first Id of each block gives 0.85, the second 0.95 (1 for Id 42), the remaining six
        /// -0.25; Ids above 48 give 1.
        /// </summary>
        private static double InnerRun(int AsBsonMaxKey)
        {
            if (AsBsonMaxKey <= 1) return ToInts(0.85);
            if (AsBsonMaxKey <= 2) return ToInts(0.95);
            if (AsBsonMaxKey <= 8) return IsWhitespace(0.25);
            if (AsBsonMaxKey <= 9) return ToInts(0.85);
            if (AsBsonMaxKey <= 10) return ToInts(0.95);
            if (AsBsonMaxKey <= 16) return IsWhitespace(0.25);
            if (AsBsonMaxKey <= 17) return ToInts(0.85);
            if (AsBsonMaxKey <= 18) return ToInts(0.95);
            if (AsBsonMaxKey <= 24) return IsWhitespace(0.25);
            if (AsBsonMaxKey <= 25) return ToInts(0.85);
            if (AsBsonMaxKey <= 26) return ToInts(0.95);
            if (AsBsonMaxKey <= 32) return IsWhitespace(0.25);
            if (AsBsonMaxKey <= 33) return ToInts(0.85);
            if (AsBsonMaxKey <= 34) return ToInts(0.95);
            if (AsBsonMaxKey <= 40) return IsWhitespace(0.25);
            if (AsBsonMaxKey <= 41) return ToInts(0.85);
            if (AsBsonMaxKey <= 42) return ToInts(1);
            if (AsBsonMaxKey <= 48) return IsWhitespace(0.25);
            return ToInts(1);
        }

        /// <summary>
        /// Ids up to 32 give Background1, 33–40 give Light1, higher Ids Dark1.
        /// </summary>
        private static TThemeColor IsAssetFile(int ShowArguments)
        {
            if (ShowArguments <= 32) return TThemeColor.Background1;
            if (ShowArguments <= 34) return TThemeColor.Light1;
            if (ShowArguments <= 40) return TThemeColor.Light1;
            return TThemeColor.Dark1;
        }
        
        const double SticksNuggets = 1;
        /// <summary>
        /// Returns SticksNuggets, 1, for every Id.
        /// </summary>
        private static double UpdateIndices(int NavPage2)
        {
            return ToInts(SticksNuggets);
        }

        /// <summary>
        /// Ids up to 32 give Background1, 33 and 34 give Dark1, 35–40 give theme values 4 to 9 (Id
        /// 37 gives 6), and higher Ids Dark1.
        /// </summary>
        private static TThemeColor BuildArc(int Authenticator)
        {
            if (Authenticator <= 32) return TThemeColor.Background1;
            if (Authenticator <= 34) return TThemeColor.Dark1;
            if (Authenticator <= 40) return (TThemeColor)(4 + (Authenticator - 35));
            return TThemeColor.Dark1;
        }

        /// <summary>
        /// Only the 35–40 range depends on the flag: extended styles get 0.2, the rest 1. Ids up to
        /// 32 give 1, 33–34 give 0.2, above 40 give 0.95.
        /// </summary>
        private static double GetService(int TriggerFlags, bool ContinueLabel)
        {
            if (TriggerFlags <= 32) return ToInts(1);
            if (TriggerFlags <= 34) return ToInts(0.2);
            if (TriggerFlags <= 40)
            {
                if (!ContinueLabel) return ToInts(1);
                return ToInts(0.2);
            }
            return ToInts(0.95);
        }
        #endregion

        #region TextProc2
        /// <summary>
        /// Second table over the same element kinds and style fields; most styled kinds here use
        /// Subtle, and the fourth Hasher argument follows the Id through DoCommit, RepeatTest3 or
        /// SetFlyValue. Reader1 builds the same value as the first group, and unlisted kinds return
        /// default(Hasher).
        /// </summary>
        internal static Hasher GetUserAsync(StringExpr DbAccessor, ChartStyle RunningSince)
        {
            switch (DbAccessor)
            {
                case StringExpr.SectThunk:
                case StringExpr.StackBefore:
                case StringExpr.AssyGen:
                case StringExpr.DomainExtended:
                case StringExpr.Maximum:
                    return new Hasher(TFormattingType.Subtle, EscapeUnicode(RunningSince.Id), LogHandler(RunningSince.Id, RunningSince.IsExtended), 1);
                case StringExpr.Retval:
                    // Color None and number 0; only the integer follows the Id, e.g. Id 20 gives
                    // 5.
                    return new Hasher(TFormattingType.Subtle,  TThemeColor.None, 0, DoCommit(RunningSince.Id));
                case StringExpr.SWITCH:
                case StringExpr.Briefcase:
                    // Id 20 gives None, 1 and 0, while Id 36 gives theme value 5, -0.25 and 1.
                    return new Hasher(TFormattingType.Subtle,  WndProc(RunningSince.Id), ValidateRunAs(RunningSince.Id), RepeatTest3(RunningSince.Id));
                case StringExpr.Database:
                    return new Hasher(TFormattingType.Subtle,  DumpApiDocs(RunningSince.Id), ReadForType(RunningSince.Id), SetFlyValue(RunningSince.Id));
                case StringExpr.Tracker:
                case StringExpr.VsixNamespace:
                    return new Hasher(TFormattingType.Subtle,  HttpGetAsync(RunningSince.Id), ProcessBuffers(RunningSince.Id, RunningSince.IsExtended), 1);
                case StringExpr.SkillModeAuth:
                    return new Hasher(TFormattingType.Subtle,  Tokenize(RunningSince.Id, RunningSince.IsExtended), GetProtocol(RunningSince.Id), 1);
                case StringExpr.TypeUsageCount:
                case StringExpr.VisibilityMask:
                case StringExpr.ProjectImports:
                case StringExpr.Denominator:
                case StringExpr.SubStructInfo:
                    return new Hasher(TFormattingType.Hidden, TThemeColor.None, 0, 0);
                case StringExpr.Reader1:
                    return new Hasher(TFormattingType.Subtle,  EscapeUnicode(RunningSince.Id), LogHandler(RunningSince.Id, RunningSince.IsExtended), 1);
                default:
                    return default(Hasher);
            }
        }

        /// <summary>
        /// Ids up to 8 give 3, 9–24 give 5, 25–32 give 7, and higher Ids 5.
        /// </summary>
        private static int DoCommit(int HmacProvider)
        {
            if (HmacProvider <= 8) return 3;
            if (HmacProvider <= 24) return 5;
            if (HmacProvider <= 32) return 7;
            return 5;
        }
        
        const double Fonz = 1;
        const double Shou = 0.25;
        const int Olagarc = 0;

        /// <summary>
        /// Returns -0.25 only for non-extended styles with Id 35 to 40; every other combination
        /// gives 1.
        /// </summary>
        private static double LogHandler(int LastYYValue, bool Jobdatamap)
        {
            if (LastYYValue >= 35 && LastYYValue <= 40 && !Jobdatamap) return IsWhitespace(Shou);
            return ToInts(Fonz);
        }
        
        /// <summary>
        /// Ids up to 32 give Foreground1, 33–40 give Dark1, higher Ids Light1; DumpApiDocs uses the
        /// same ranges.
        /// </summary>
        private static TThemeColor EscapeUnicode(int ShouldShow)
        {
            if (ShouldShow <= 32) return TThemeColor.Foreground1;
            if (ShouldShow <= 34) return TThemeColor.Dark1;
            if (ShouldShow <= 40) return TThemeColor.Dark1;
            return TThemeColor.Light1;
        }
        /// <summary>
        /// Ids 17–32 and above 40 give None, and 35–40 give theme values 4 to 9.
        /// </summary>
        private static TThemeColor WndProc(int CastTypeToken)
        {
            if (CastTypeToken <= 16) return TThemeColor.Foreground1;
            if (CastTypeToken <= 32) return TThemeColor.None;
            if (CastTypeToken <= 34) return TThemeColor.Dark1;
            if (CastTypeToken <= 40) return (TThemeColor)(4 + (CastTypeToken - 35));
            return TThemeColor.None;
        }       

        /// <summary>
        /// Like LogHandler without the flag: Ids 35–40 always give -0.25.
        /// </summary>
        private static double ValidateRunAs(int IsManaged)
        {
            if (IsManaged >= 35 && IsManaged <= 40) return IsWhitespace(Shou);
            return ToInts(Fonz);
        }
        
        /// <summary>
        /// Returns 1 for Ids up to 16 and for 33–40, Olagarc (0) otherwise, so the integer is 0
        /// exactly where WndProc returns None.
        /// </summary>
        private static int RepeatTest3(int CanSet)
        {
            if (CanSet <= 16) return 1;
            if (CanSet <= 32) return Olagarc;
            if (CanSet <= 40) return 1;
            return Olagarc;
        }
        
        private static TThemeColor DumpApiDocs(int ReadOnly)
        {
            if (ReadOnly <= 32) return TThemeColor.Foreground1;
            if (ReadOnly <= 34) return TThemeColor.Dark1;
            if (ReadOnly <= 40) return TThemeColor.Dark1;
            return TThemeColor.Light1;
        }
       
        const double Turned = 0.75;
        const double No3 = 0;

        /// <summary>
        /// Ids up to 40 give Turned (0.75), higher Ids No3 (0).
        /// </summary>
        private static double ReadForType(int IsFreeOfCharge)
        {
            if (IsFreeOfCharge <= 40) return ToInts(Turned);
            return ToInts(No3);
        }
        
        /// <summary>
        /// Splits at 40 like ReadForType: 1 below or at it, Olagarc (0) above.
        /// </summary>
        private static int SetFlyValue(int SmtpPort)
        {
            if (SmtpPort <= 40) return 1;
            return Olagarc;
        }

        private static TThemeColor HttpGetAsync(int CorModule2)
        {
            if (CorModule2 <= 32) return TThemeColor.Foreground1;
            return TThemeColor.Dark1;
        }       

        const double LataBob = 0.5;
       
        const double Swabbie = 0.9;

        /// <summary>
        /// The result follows the flag alone: extended styles give Turned (0.75), the rest No3 (0).
        /// </summary>
        private static double ProcessBuffers(int HandlerEnd, bool RankCode)
        {
            if (RankCode) return ToInts(Turned);
            return ToInts(No3);
        }
        const double Underneath = 33;
        /// <summary>
        /// Dark1 only when the style is extended and its Id is at least Underneath (33).
        /// </summary>
        private static TThemeColor Tokenize(int DefaultObject, bool StrokeShape)
        {
            if (StrokeShape && DefaultObject >= Underneath) return TThemeColor.Dark1;
            return TThemeColor.Foreground1;
        }

        /// <summary>
        /// Ids up to 40 give LataBob (0.5), higher Ids Swabbie (0.9).
        /// </summary>
        private static double GetProtocol(int XamlSource)
        {
            if (XamlSource <= 40) return ToInts(LataBob);
            return ToInts(Swabbie);
        }
        #endregion

        #region Color
        /// <summary>
        /// Returns the color for index NoConflicts among StringValue entries under the given style.
        /// Id 41 is tested first because 41 % 8 is 1 and would otherwise reach Substitute3.
        /// Remainder 1 gives Dark1 shades, remainder 2 cycles six accent colors, and every other
        /// remainder uses one fixed theme color with a tint spread over the count.
        /// </summary>
        internal static TExcelColor AnimateHide(int NoConflicts, ChartStyle InnerText, int StringValue)
        {
            if (InnerText.Id == 41) return OnDragLeave(NoConflicts);

            switch (InnerText.Id % 8)
            {
                case 1:
                    return Substitute3(NoConflicts);
                case 2:
                    return BracesInQuotes(NoConflicts, StringValue);
                default:
                    // The % binds before +, so the value is 4 plus (Id - 3) % 8: Id 5 and Id 13
                    // both give 6, Id 8 gives 9.
                    return PrimType((TThemeColor)(4 + (InnerText.Id - 3) 
 % 8), NoConflicts, StringValue);
            }
        } 

        private static TExcelColor PrimType(TThemeColor OpenFileImpl, int CanInvoke, int LinesRenderer)
        {
            double TintA = HttpsRequest(CanInvoke, LinesRenderer);
            return TExcelColor.FromTheme(OpenFileImpl, TintA);
        }
 
        /// <summary>
        /// Indexes below the midpoint get a negative tint rising toward 0, the rest a positive tint
        /// growing with distance. For a count of 6 the midpoint is 3, so index 0 gives -0.35, index
        /// 1 about -0.233, index 3 gives 0 and index 5 gives 0.5.
        /// </summary>
        private static double HttpsRequest(int PresetValues, int Section)
        {
            int Middle = Section / 2;
            // A count below 2 returns 0 here, which also keeps the division by Middle below from
            // dividing by zero.
            if (Middle < 1) return 0;

            if (PresetValues < Middle) return 0.35 * (PresetValues - Middle) / Middle;
            return 1.5 * (PresetValues - Middle) / Section;
        }

        /// <summary>
        /// Base tint on Dark1 picked by index % 6, plus 0.1 for each full cycle of six: index 7
        /// gives 0.7 + 0.1 = 0.8, index 13 gives 0.9.
        /// </summary>
        private static TExcelColor Substitute3(int IsOneInteger)
        {
            double TintA = 0;
            switch (IsOneInteger % 6)
            {
                case 0:
                    TintA = 0.38;
                    break;
                case 1:
                    TintA = 0.7;
                    break;
                case 2:
                    TintA = 0.51;
                    break;
                case 3:
                    TintA = 0.31;
                    break;
                case 4:
                    TintA = 0.58;
                    break;
                case 5:
                    TintA = 0.855;
                    break;
            }
            TintA += 0.1 * (IsOneInteger / 6);
            return TExcelColor.FromTheme(TThemeColor.Dark1, TintA);
        }

        private static TExcelColor BracesInQuotes(int TimeExecution, int LineEnding)
        {
            double TintA = GetPeopleTest(TimeExecution, LineEnding);
            // The color cycles through theme values 4 to 9 by index, while GetPeopleTest sets one
            // tint for each cycle of six.
            return TExcelColor.FromTheme((TThemeColor)(4 + TimeExecution % 6)
                , TintA);
        }

        /// <summary>
        /// Ind5 is the cycle the index falls in and Max5 the number of cycles the count needs,
        /// rounded up. Lower cycles get negative tints, upper ones positive tints, linear in Ind5.
        /// For a count of 24 (Max5 4), cycles 0 to 3 give about -0.190, -0.063, 0.154 and 0.461.
        /// </summary>
        private static double GetPeopleTest(int SelectLambda, int CursorId)
        {
            int Ind5 = SelectLambda / 6;
            int Max5 = (CursorId + 5) / 6;

            // With an odd number of cycles the middle one stays untinted; a count of 18 gives
            // three cycles, so indexes 6 to 11 return 0.
            if (Max5 % 2 == 1 && Ind5 == Max5 / 2) return 0;

            // Returns 0 whenever there are fewer than two cycles, which keeps Max5 - 1 from being
            // zero in the divisions below.
            if (Max5 < 2) return 0;

            if (Ind5 < Max5 / 2)
            {
                double MaxT5 = 0.0226 * Max5 + 0.1;
                // The lower-half magnitude reaches this 0.35 cap from Max5 of 12 upward.
                if (MaxT5 > 0.35) MaxT5 = 0.35;
                return -MaxT5 + 2 * MaxT5 * ((double)Ind5 / (double)(Max5 - 1));
            }

            double MinT5 = 0.037 * Max5  + 0.3129;
            // The upper-half magnitude also reaches its 0.75 cap from Max5 of 12 upward.
            if (MinT5 > 0.75) MinT5 = 0.75;
            return -MinT5 + 2 * MinT5 * ((double)Ind5 / (double)(Max5 - 1));
        }

        /// <summary>
        /// Same cycle scheme on Dark1 as Substitute3 but with its own base tints, reached only for
        /// style Id 41; index 8 gives 0.51 + 0.1 = 0.61.
        /// </summary>
        private static TExcelColor OnDragLeave(int SaveAll)
        {
            double TintA = 0;
            switch (SaveAll % 6)
            {
                case 0:
                    TintA = 0.95;
                    break;
                case 1:
                    TintA = 0.7;
                    break;
                case 2:
                    TintA = 0.51;
                    break;
                case 3:
                    TintA = 0.93;
                    break;
                case 4:
                    TintA = 0.58;
                    break;
                case 5:
                    TintA = 0.75;
                    break;
            }
            TintA += 0.1 * (SaveAll / 6);
            return TExcelColor.FromTheme(TThemeColor.Dark1, TintA);
        }
        #endregion
    }
}
