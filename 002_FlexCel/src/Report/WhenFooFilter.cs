/*
 * Abstract base for tags that show, hide, autofit or size a row or column. The constructor reads
 * the first argument as a mode. In autofit mode, arguments 1 and 2 are a percentage and a fixed
 * adjustment, and arguments 3 and 4 are numbers or the dont-shrink and dont-grow keywords. Any
 * argument that is not a literal is compiled into an expression and stored in Pascal at the same
 * index. Subclasses call the protected helpers during ToLineRange. Each helper evaluates its
 * Pascal slot with the current offsets when one is set, and otherwise returns the constant parsed
 * here.
 */
using System;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591 // this is internal

namespace FlexCel.Report
{
    internal abstract class WhenFooFilter : ProcSym32
    {
        /// <summary>
        /// Literal number given as the first argument. EnableTracing returns it when slot 0 holds
        /// no expression.
        /// </summary>
        private readonly double HtmlFallback;
        /// <summary>
        /// Percentage from argument 1, already divided by 100. It is 0 when the argument is empty
        /// or is an expression.
        /// </summary>
        private readonly double ColumnJobName;
        /// <summary>
        /// Whole number from argument 2, rounded. It is 0 when the argument is empty or is an
        /// expression.
        /// </summary>
        private readonly int SignedExpiry;
        /// <summary>
        /// Values for arguments 3 and 4. A number sets them, and -1 marks the dont-shrink or
        /// dont-grow keyword.
        /// </summary>
        private readonly double OutputBus;
        private readonly double IsVirtual;
        /// <summary>
        /// Mode taken from the literal first argument. DeleteTeam returns it when slot 0 has no
        /// expression.
        /// </summary>
        private readonly TextEditor BlockSize;
        /// <summary>
        /// Left for subclasses to fill and cache. InsertedBlock stores merged-cell bounds here.
        /// </summary>
        protected TXlsCellRange OptionSet;

        /// <summary>
        /// Five expression slots, indexed like the arguments. A null slot means the matching
        /// constant field is used.
        /// </summary>
        private readonly TOneCellValue[] Pascal = new TOneCellValue[5];

        internal WhenFooFilter(string ModuleName, TOneCellValue MenuBar, TValueType IsAbsoluteUrl, TRichString[] TomorrowLower, ExcelFile SettingName, UIRequestTools InnerContent, UpdateResult ScopeCompleted, FlexCelReport EvalContext):
#pragma warning disable 612
            base(ModuleName, IsAbsoluteUrl, -1)
#pragma warning restore 612
        {

            // In autofit mode, arguments 1 to 4 are also read, so the array must hold at least
            // five entries.
            string Tomorrow = FlexCel.Core.ExplainPlan.ResolveForIL(TomorrowLower[0]).Trim();
            BlockSize = OptimizeBranch(Tomorrow);

            switch (BlockSize)
            {
                case TextEditor.ChunkPool:
                    {
                        string TimedOut = FlexCel.Core.ExplainPlan.ResolveForIL(TomorrowLower[1]).Trim();
                        if (TimedOut != null && TimedOut.Length > 0)
                        {
                            double Log3 = 0;
                            // A number is stored as a fraction, so "120" gives 1.2. Other text
                            // becomes an expression in slot 1, evaluated later by CreateClassMap.
                            if (FlexCel.Core.ActionCallBase.ConvertToArray(TimedOut, CultureInfo.InvariantCulture, out Log3))
                            {
                                ColumnJobName = Log3 / 100d;
                            }
                            else
                            {
                                ColumnJobName = 0;
                                int SpNameBehavior = -1;
                                Pascal[1] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(SettingName, TimedOut, ref SpNameBehavior), SettingName, InnerContent, SpNameBehavior, ScopeCompleted, EvalContext);
                            }
                        }
                        else
                        {
                            ColumnJobName = 0;
                        }

                        string RightToLeft = FlexCel.Core.ExplainPlan.ResolveForIL(TomorrowLower[2]).Trim();
                        if (RightToLeft != null && RightToLeft.Length > 0)
                        {
                            double PacketType = 0;
                            if (FlexCel.Core.ActionCallBase.ConvertToArray(RightToLeft, CultureInfo.InvariantCulture, out PacketType))
                            {
                                // Rounds to the nearest even number. Text that is not numeric
                                // becomes an expression in slot 2, used by ComputeHash.
                                SignedExpiry = Convert.ToInt32(PacketType);
                            }
                            else
                            {
                                int RetainUsage = -1;
                                SignedExpiry = 0;
                                Pascal[2] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(SettingName, RightToLeft, ref RetainUsage), SettingName, InnerContent, RetainUsage, ScopeCompleted, EvalContext);
                            }
                        }
                        else
                        {
                            SignedExpiry = 0;
                        }

                        CheckSwitch(TomorrowLower, out OutputBus, out IsVirtual, Pascal, SettingName, InnerContent, ScopeCompleted, EvalContext);
                    }
                    break;
                case TextEditor.LineMiddle:
                    {
                        double Trailing = 0;
                        // This mode covers any first argument other than show, hide or autofit. A
                        // number such as "12" is kept as a literal width.
                        if (FlexCel.Core.ActionCallBase.ConvertToArray(Tomorrow, CultureInfo.InvariantCulture, out Trailing))
                        {
                            HtmlFallback = Trailing; //Compatibility reasons.
                        }
                        else
                        {
                            // Only a missing first argument throws here. Other non-numeric text is
                            // deferred to evaluation time.
                            if (TomorrowLower[0] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
                            // Every non-null argument is compiled, slot 0 included. DeleteTeam
                            // then decides the mode again on each call from the evaluated text.
                            for (int I = 0; I < Pascal.Length; I++)
                            {
                                int J = -1;
                                if (TomorrowLower[I] != null)
                                    Pascal[I] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(SettingName, TomorrowLower[I].ToString().Trim(), ref J), SettingName,
                                        InnerContent, J, ScopeCompleted, EvalContext);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles arguments 3 and 4. A keyword, empty text or a number updates the out values
        /// through Compile, using index i - 3. Any other text is compiled into Pascal[i]. Empty
        /// text reaches Compile with 0, which leaves the value at 0.
        /// </summary>
        private static void CheckSwitch(TRichString[] SmtpUserName, out double Resource, out double InExpression, TOneCellValue[] FindBy, ExcelFile LastSegment, UIRequestTools AccessorRemove, UpdateResult CommandName, FlexCelReport DownloadPath)
        {
            Resource = 0;
            InExpression = 0;
            for (int i = 3; i < 5; i++)
            {
                double IsDateTime;
                SocketProxy Preserve;

                if (!GoHome(FlexCel.Core.ExplainPlan.ResolveForIL(SmtpUserName[i]).Trim(), out IsDateTime, out Preserve))
                {
                    int Context = -1;
                    FindBy[i] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(LastSegment, SmtpUserName[i], ref Context), LastSegment, AccessorRemove, Context, CommandName, DownloadPath);
                }
                else
                {
                    Compile(ref Resource, ref InExpression, i - 3, IsDateTime, Preserve);
                }
            }
        }

        /// <summary>
        /// Returns false only for text that is neither a keyword, empty, nor a number. Numbers and
        /// empty text report QueueDisabled, and only numbers set UseV1MD5.
        /// </summary>
        private static bool GoHome(string IsXrds, out double UseV1MD5, out SocketProxy DataForSpan)
        {
            UseV1MD5 = 0;
            DataForSpan = SocketProxy.QueueDisabled;
            if (string.Equals(IsXrds, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
            {
                DataForSpan = SocketProxy.BsonType;
            }
            else if (string.Equals(IsXrds, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
            {
                DataForSpan = SocketProxy.XmlMetadata2;
            }
            else if (IsXrds != null && IsXrds.Length > 0)
            {
                double DummyJmp = 0;
                if (FlexCel.Core.ActionCallBase.ConvertToArray(IsXrds, CultureInfo.InvariantCulture, out DummyJmp))
                {
                    UseV1MD5 = DummyJmp;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When slot 0 is set, it is evaluated at the given position and the resulting text is
        /// mapped like a literal. A numeric result therefore gives LineMiddle, and EnableTracing
        /// then evaluates the same slot for the width.
        /// </summary>
        protected TextEditor DeleteTeam(int NumberToLimit, int OperatorToken, int TitlebarHeight, int InvalidEmail)
        {
            if (Pascal[0] != null)
            {
                RootModule Temp = new RootModule();
                Pascal[0].LessOrEqual(NumberToLimit, OperatorToken, TitlebarHeight, InvalidEmail, Temp);
                return OptimizeBranch(FlexCel.Core.ExplainPlan.ResolveForIL(Temp.ObjectDef));
            }
            else
            {
                return BlockSize;
            }
        }

        /// <summary>
        /// The comparison ignores case. Every other text, null included, gives LineMiddle.
        /// </summary>
        private static TextEditor OptimizeBranch(string Tomorrow)
        {
            if (string.Equals(Tomorrow, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
            {
                return TextEditor.Inspector;
            }
            else if (string.Equals(Tomorrow, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
            {
                return TextEditor.INTERNAL;
            }
            else if (string.Equals(Tomorrow, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
            {
                return TextEditor.ChunkPool;
            }
            return TextEditor.LineMiddle;
        }

        /// <summary>
        /// Starts from the constants parsed for arguments 3 and 4, then lets each slot that holds
        /// an expression override them. A null result sets that value to 0. Any other result must
        /// be a keyword, empty text or a number, or it throws.
        /// </summary>
        protected void IsNullOrZero(int FilterString, int TopIntentScore, int OwnerType, int MaxBatchSize, out double LeaseStatus, out double IsSecure)
        {
            LeaseStatus = OutputBus;
            IsSecure = IsVirtual;

            for (int i = 0; i < 2; i++)
            {
                if (Pascal[3 + i] != null)
                {
                    RootModule Temp = new RootModule();
                    Pascal[3 + i].LessOrEqual(FilterString, TopIntentScore, OwnerType, MaxBatchSize, Temp);
                    if (Temp.ObjectDef == null)
                    {
                        ParseSingle(0, i, ref LeaseStatus, ref IsSecure);
                    }
                    else
                    {
                        double ReleaseDummy;
                        SocketProxy ReleaseValue;
                        if (!GoHome(Temp.ObjectDef.ToString().Trim(), out ReleaseDummy, out ReleaseValue))
                        {
                            FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, Temp.ObjectDef, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                        }
                        Compile(ref LeaseStatus,
                            ref IsSecure, i,
                            ReleaseDummy, ReleaseValue);
                    }
                }
            }
        }

        /// <summary>
        /// The dont-shrink keyword always sets the first value to -1, and dont-grow always sets the
        /// second, whichever argument held them. A number goes to the value chosen by EmptyGuid.
        /// Zero leaves the current value unchanged.
        /// </summary>
        private static void Compile(ref double RenderThreads, ref double WebsiteUrl, int EmptyGuid, double TotalBytesSent, SocketProxy UserID)
        {
            switch (UserID)
            {
                case SocketProxy.BsonType:
                    RenderThreads = -1;
                    break;

                case SocketProxy.XmlMetadata2:
                    WebsiteUrl = -1;
                    break;

                default:
                    if (TotalBytesSent != 0) ParseSingle(TotalBytesSent, EmptyGuid, ref RenderThreads, ref WebsiteUrl);
                    break;
            }
        }

        /// <summary>
        /// Index 0 writes the first value and index 1 the second. Any other index throws an
        /// internal error.
        /// </summary>
        private static void ParseSingle(double TabSize, int ArrowVisible, ref double Schedules, ref double Manifest)
        {
            switch (ArrowVisible)
            {
                case 0:
                    Schedules = TabSize;
                    break;

                case 1:
                    Manifest = TabSize;
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// A null evaluated result gives 0. A numeric result is returned as it is. Text such as a
        /// mode keyword throws, so it is meant for the case where DeleteTeam gave LineMiddle.
        /// </summary>
        protected double EnableTracing(int IsNullable, int Questions, int LineId, int StaticName)
        {

            if (Pascal[0] != null)
            {
                RootModule Temp = new RootModule();
                Pascal[0].LessOrEqual(IsNullable, Questions, LineId, StaticName, Temp);
                if (Temp.ObjectDef == null) return 0;
                double TabSize;
                if (FlexCel.Core.ActionCallBase.ConvertToArray(Temp.ObjectDef.ToString(), CultureInfo.InvariantCulture, out TabSize))
                {
                    return TabSize;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, Temp.ObjectDef.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
                }
            }

            return HtmlFallback; //Compatibility reasons.
        }

        /// <summary>
        /// Evaluated results are percentages divided by 100, so "150" gives 1.5. A null or blank
        /// result gives 0, and non-numeric text throws.
        /// </summary>
        protected double CreateClassMap(int UriToNameData, int TypeCount, int IsSharedKey, int SiteUrl)
        {
            if (Pascal[1] != null)
            {
                RootModule Temp = new RootModule();
                Pascal[1].LessOrEqual(UriToNameData, TypeCount, IsSharedKey, SiteUrl, Temp);
                if (Temp.ObjectDef == null) return 0;

                string LimitReached = Temp.ObjectDef.ToString().Trim();
                if (LimitReached != null && LimitReached.Length > 0)
                {
                    double TabSize;
                    if (FlexCel.Core.ActionCallBase.ConvertToArray(LimitReached, CultureInfo.InvariantCulture, out TabSize))
                    {
                        return TabSize / 100d;
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, LimitReached);
                    }
                }
                else return 0;
            }

            return ColumnJobName; //Compatibility reasons.
        }

        /// <summary>
        /// Evaluated results are rounded to the nearest even number. A null or blank result gives
        /// 0, and non-numeric text throws.
        /// </summary>
        protected int ComputeHash(int CompareTo, int UserMapper, int Ascending, int TriggerKey)
        {
            if (Pascal[2] != null)
            {
                RootModule Temp = new RootModule();
                Pascal[2].LessOrEqual(CompareTo, UserMapper, Ascending, TriggerKey, Temp);

                if (Temp.ObjectDef == null) return 0;

                string LimitReached = Temp.ObjectDef.ToString().Trim();
                if (LimitReached != null && LimitReached.Length > 0)
                {
                    double TabSize;
                    if (FlexCel.Core.ActionCallBase.ConvertToArray(LimitReached, CultureInfo.InvariantCulture, out TabSize))
                    {
                        return Convert.ToInt32(TabSize);
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, LimitReached);
                    }
                }
                else return 0;
            }

            return SignedExpiry; //Compatibility reasons
        }

        /// <summary>
        /// The base class is disposed first. The expressions in Pascal are released only on an
        /// explicit dispose (Address2 true), and null slots are skipped.
        /// </summary>
        protected override void Dispose(bool Address2)
        {
            base.Dispose(Address2);

            if (Address2)
            {
                foreach (TOneCellValue Temp in Pascal)
                {
                    if (Temp != null) Temp.Dispose();
                }
            }
        }
    }
}
