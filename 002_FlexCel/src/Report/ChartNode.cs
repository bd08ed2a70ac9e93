/*
 * Defines report tag handlers derived from EnumSerializer. Each handler passes its tag text, a
 * TValueType and -1 to the base constructor. Arguments are parsed once, in constructors or static
 * factories. Text that is neither an accepted word nor a number is compiled through
 * PanoramaGroup.TransformToCss and StringifyHtml into a TOneCellValue expression, which is
 * evaluated later with FlushTest on four integers into a fresh JsonScanner. Every concrete handler
 * overrides AppendLabel to act on the scanner before calling the base. BuildConfig is the abstract
 * base for tags whose first argument is the StrShow, StrHide or StrAutofit word or a number; it
 * keeps five expression slots with parsed fallbacks and disposes those slots with itself.
 */
using System;
using System.Globalization;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    /// <summary>
    /// FormatCell tag that carries one ThreadSym32 value, which it passes unchanged on every
    /// AppendLabel call.
    /// </summary>
    internal class DoubleClass: EnumSerializer
    {
        internal ThreadSym32 ContextEntries;

        internal DoubleClass(string Dependencies, TOneCellValue LineStrings, ThreadSym32 CssRule)
            : base(Dependencies, TValueType.FormatCell, -1)
        {
            ContextEntries = CssRule;
        }

        internal static DoubleClass GetEncodedPath(string SequentialId, TOneCellValue MaximumSize, ThreadSym32 HasRows)
        {
            return new DoubleClass(SequentialId, MaximumSize, HasRows);
        }


        /// <summary>
        /// When the scanner has no NestingLevel, nothing is passed on and only the base behaviour
        /// runs.
        /// </summary>
        protected override void AppendLabel(int IsLocked, int Values1, int Suspended, int Template, JsonScanner PrimaryColor)
        {
            if (PrimaryColor.NestingLevel != null)
                PrimaryColor.NestingLevel.OnMouseUp(ContextEntries);
            base.AppendLabel(IsLocked, Values1, Suspended, Template, PrimaryColor);
        }
    }

    /// <summary>
    /// ImgSize tag that holds either a fixed SavedAdorner or an expression for the first size
    /// value, to be evaluated on each call.
    /// </summary>
    internal class AdoOptions : EnumSerializer
    {
        /// <summary>
        /// Built once from the parsed arguments. It is used as is when there is no expression;
        /// otherwise only its ChildNodes and MethodInfos are kept.
        /// </summary>
        internal SavedAdorner UInteger;
        private readonly TOneCellValue CurrentLine;

        private AdoOptions(string HasFiles, TOneCellValue EncryptedKey, double IsPInvokeImpl,
            double StatusCode, bool CanonicalUrl, TOneCellValue TimeExecution)
        : base(HasFiles, TValueType.ImgSize, -1)
        {
            UInteger = new SavedAdorner(IsPInvokeImpl, StatusCode, CanonicalUrl);
            CurrentLine = TimeExecution;
        }

        /// <summary>
        /// Null or blank argument text gives a SavedAdorner of 0, 0 and true. Otherwise DoResolve
        /// fills two tokens. A first token that ArrayOfString accepts as an integer is stored
        /// directly, and any other first token is compiled into an expression. For example, tokens
        /// "2" and "1.5" store 2 and 1.5 and leave no expression.
        /// </summary>
        internal static AdoOptions WordFromBlank(ExcelFile SubName, MetroImage AllowedMethods, Charge Following, FlexCelReport PreProperty,
            TOneCellValue DBUserName, TRichString IsExplicit, TRichString IsRuntime)
        {
            bool TrimAuto = false;
            TOneCellValue GridLines = null;
            double DBEndpointIdentifier = 0;
            double DBUsername = 0;
            if (IsRuntime == null || IsRuntime.ToString().Trim().Length == 0)
            {
                TrimAuto = true;
            }
            else
            {
                TRichString[] Tokens = new TRichString[2];

                PanoramaGroup.DoResolve(IsExplicit, IsRuntime, Tokens);

                if (QSimReset.ArrayOfString(Tokens[0].ToString(), out int Index))
                {
                    DBEndpointIdentifier = Index;
                }
                else
                {
                    int LastIndex = -1;
                    GridLines = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(SubName, Tokens[0], ref LastIndex), SubName, AllowedMethods, LastIndex, Following, PreProperty);
                }
                DBUsername = Convert.ToDouble(Tokens[1].ToString(), CultureInfo.InvariantCulture);
            }
            return new AdoOptions(IsExplicit.ToString(), DBUserName, DBEndpointIdentifier, DBUsername, TrimAuto, GridLines);
        }
        /// <summary>
        /// A fresh SavedAdorner is built on each call, so the stored one never changes. The
        /// expression result is converted to an integer with the current culture and replaces only
        /// the first value.
        /// </summary>
        protected override void AppendLabel(int CurrentObject, int BucketColumn, int MobilePhone, int MainWindow, JsonScanner FullJobName)
        {
            if (CurrentLine != null)
            {
                JsonScanner _SizeToFit = new JsonScanner();
                CurrentLine.FlushTest(CurrentObject, BucketColumn, MobilePhone, MainWindow, _SizeToFit);
                FullJobName.RxObject = new SavedAdorner(Convert.ToInt32(_SizeToFit.TestLogger, CultureInfo.CurrentCulture), UInteger.ChildNodes, UInteger.MethodInfos);
            }
            else FullJobName.RxObject = UInteger;

            base.AppendLabel(CurrentObject, BucketColumn, MobilePhone, MainWindow, FullJobName);
        }
    }

    /// <summary>
    /// Manages the code contained in the ImgPos tags.
    /// </summary>
    internal class PdbScope : EnumSerializer
    {
        /// <summary>
        /// Built once in the constructor; the same instance is handed to every AppendLabel call.
        /// </summary>
        internal MedianEffect TypeArgsSym;

        private PdbScope(string TraceEventType, TOneCellValue OutStream, GeneralAdorner Md5HashRef, LabelSym32 TargetName, TOneCellValue ImageSize, TOneCellValue AllSchedulers)
        : base(TraceEventType, TValueType.ImgPos, -1)
        {
            TypeArgsSym = new MedianEffect(Md5HashRef, TargetName, ImageSize, AllSchedulers);
        }

        /// <summary>
        /// CancelAsync splits the argument text into up to four parts: vertical alignment,
        /// horizontal alignment, and two values compiled as expressions. A null part keeps its
        /// default, or null for the expressions. Lasti and Lastj are separate because each
        /// TransformToCss call writes its own ref index before StringifyHtml reads it.
        /// </summary>
        internal static PdbScope GetLineNumber(ExcelFile HasInput, MetroImage AddingSnapshot, Charge CursorIds, FlexCelReport MetaWriteRole,
            TOneCellValue ObjectCount, TRichString AggregateType, TRichString FollowUpDays)
        {
            GeneralAdorner _Crop = GeneralAdorner.VanityUriSsl;
            LabelSym32 imgLocation = LabelSym32.MembersByName;
            TOneCellValue imgLeft = null;
            TOneCellValue imgTop = null;

            TRichString[] Args = new TRichString[4];
            PanoramaGroup.CancelAsync(AggregateType, FollowUpDays, Args, true);
            if (Args[0] != null) _Crop = IgnoreOutput(Args[0].ToString());
            if (Args[1] != null) imgLocation = ReadFileRecord(Args[1].ToString());
            int Lasti = -1;
            int Lastj = -1;
            if (Args[2] != null) imgLeft = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(HasInput, Args[2], ref Lasti), HasInput, AddingSnapshot, Lasti, CursorIds, MetaWriteRole);
            if (Args[3] != null) imgTop = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(HasInput, Args[3], ref Lastj), HasInput, AddingSnapshot, Lastj, CursorIds, MetaWriteRole);
            return new PdbScope(AggregateType.ToString(), ObjectCount, _Crop, imgLocation, imgLeft, imgTop);
        }
        /// <summary>
        /// Blank text keeps the default. StrAlignTop, StrAlignCenter and StrAlignBottom match
        /// ignoring case. Any other text raises ErrInvalidImgPosParameter, with the three accepted
        /// words in the message. The closing return keeps every path returning a value.
        /// </summary>
        private static GeneralAdorner IgnoreOutput(string Expanded)
        {
            if (Expanded == null || Expanded.Trim().Length == 0) return GeneralAdorner.VanityUriSsl;
            if (string.Equals(Expanded, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return GeneralAdorner.InsertOrMerge;
            if (string.Equals(Expanded, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return GeneralAdorner.NotSpecified;
            if (string.Equals(Expanded, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return GeneralAdorner.ZoomIn;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, new object[] { Expanded, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom });
            return GeneralAdorner.VanityUriSsl;
        }

        /// <summary>
        /// Uses the same pattern for StrAlignLeft, StrAlignCenter and StrAlignRight. StrAlignCenter
        /// is shared with the vertical parser but maps to a LabelSym32 here.
        /// </summary>
        private static LabelSym32 ReadFileRecord(string ArrowToken)
        {
            if (ArrowToken == null || ArrowToken.Trim().Length == 0) return LabelSym32.MembersByName;
            if (string.Equals(ArrowToken, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return LabelSym32.StringType;
            if (string.Equals(ArrowToken, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return LabelSym32.LinePosition;
            if (string.Equals(ArrowToken, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return LabelSym32.ShowModifiers;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, new object[] { ArrowToken, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight });
            return LabelSym32.MembersByName;
        }

        protected override void AppendLabel(int LocalType, int OhlohProject, int AnotherThing, int LastResult, JsonScanner ConnectFailure)
        {
            ConnectFailure.WrappedCommand = TypeArgsSym;
            base.AppendLabel(LocalType, OhlohProject, AnotherThing, LastResult, ConnectFailure);
        }
    }

    /// <summary>
    /// ImgDelete tag with no settings of its own; each AppendLabel call only sets Snapshots to true
    /// before the base runs.
    /// </summary>
    internal class InputKind: EnumSerializer
    {
        internal InputKind(string VisibleFlag, TOneCellValue IsOverridable)
            : base(VisibleFlag, TValueType.ImgDelete, -1)
        {
        }

        protected override void AppendLabel(int EnableSsl, int Scalar, int IsOriginalFile, int ReadOutEvents, JsonScanner Responses)
        {
            Responses.Snapshots = true;
            base.AppendLabel(EnableSsl, Scalar, IsOriginalFile, ReadOutEvents, Responses);
        }
    }

    /// <summary>
    /// DeleteRow tag that keeps a MongoServer template, from which a new value is built on each
    /// call.
    /// </summary>
    internal class Associative: EnumSerializer
    {
        private readonly MongoServer PropertiesFile;

        internal Associative(string BreakAfter, TOneCellValue MainRuleSet, MongoServer NewInfoPrompt): base(BreakAfter, TValueType.DeleteRow, -1)
        {
            PropertiesFile = NewInfoPrompt; 
        }

        /// <summary>
        /// Builds a new MongoServer from the stored one and raises both position arguments by one:
        /// with 4 and 2 it passes 5, RatingSignals, Composer and 3. Nothing is sent when
        /// Registration is null.
        /// </summary>
        protected override  void AppendLabel(int ImageLinks, int SpacePaths, int Phones, int QnAServices, JsonScanner ConcreteType)
        {
            if (ConcreteType.Registration != null)
            {
                MongoServer TableSettings = new MongoServer(ImageLinks + 1, PropertiesFile.RatingSignals, PropertiesFile.Composer,
                    SpacePaths + 1);

                ConcreteType.Registration.WillFireOn(TableSettings);
            }
            base.AppendLabel(ImageLinks, SpacePaths, Phones, QnAServices, ConcreteType);
        }
    }

    /// <summary>
    /// DeleteCol tag that keeps an ElementAuto template.
    /// </summary>
    internal class CompileAsset : EnumSerializer
    {
        private readonly ElementAuto Weights;

        internal CompileAsset(string DelaySign, TOneCellValue IsWriteable, ElementAuto AsBsonSymbol)
            : base(DelaySign, TValueType.DeleteCol, -1)
        {
            Weights = AsBsonSymbol;
        }

        /// <summary>
        /// Unlike the DeleteRow handler, the new ElementAuto takes the second position argument
        /// first: with 4 and 2 it receives 3, AddToDo, Replies and 5.
        /// </summary>
        protected override void AppendLabel(int SpaMassage, int FileReader, int Flags64, int SuperClassMap, JsonScanner IsBase)
        {
            if (IsBase.Registration != null)
            { 
                ElementAuto TableLegend = new ElementAuto(FileReader + 1, Weights.AddToDo, Weights.Replies, SpaMassage + 1);

                IsBase.Registration.WillFireOn(TableLegend);
            }
            base.AppendLabel(SpaMassage, FileReader, Flags64, SuperClassMap, IsBase);
        }
    }

    /// <summary>
    /// DeleteRange tag that keeps one UpsertCommand.
    /// </summary>
    internal class TypeOfPattern: EnumSerializer
    {
        internal UpsertCommand TakeWhile;

        internal TypeOfPattern(string IsArbiter, TOneCellValue DisplayTime, UpsertCommand SearchTexts)
            : base(IsArbiter, TValueType.DeleteRange, -1)
        {
            TakeWhile = SearchTexts;
        }

        /// <summary>
        /// Passes the stored UpsertCommand itself with no offsets, so every call sends the same
        /// instance.
        /// </summary>
        protected override void AppendLabel(int KILOMETERS, int SelectedNodes, int CurrentIndex, int ExecutablePath, JsonScanner UrlPath)
        {
            if (UrlPath.Registration != null)
            {
                UrlPath.Registration.WillFireOn(TakeWhile);
            }
            base.AppendLabel(KILOMETERS, SelectedNodes, CurrentIndex, ExecutablePath, UrlPath);
        }
    }

    internal abstract class BuildConfig: EnumSerializer
    {
        /// <summary>
        /// Holds the first argument when it is a number. DuplicateToken returns this value when
        /// slot 0 is empty; it stays 0 when the first argument was a keyword.
        /// </summary>
        private readonly double QuerySource;
        /// <summary>
        /// Second argument of the StrAutofit form divided by 100, so "80" is stored as 0.8. It is 0
        /// when that argument is blank or compiled as an expression.
        /// </summary>
        private readonly double IsFistNonWs;
        /// <summary>
        /// Third argument of the StrAutofit form rounded to an integer. It is 0 when blank or
        /// compiled as an expression.
        /// </summary>
        private readonly int Ellipsis;
        /// <summary>
        /// Together with SYSCOMMAND, holds the outputs of the fourth and fifth arguments as SetSave
        /// leaves them: 0, a number, or -1 for StrDontShrink and StrDontGrow.
        /// </summary>
        private readonly double UpdateAddress;
        private readonly double SYSCOMMAND;
        /// <summary>
        /// Mode chosen from the first argument at construction; LoadVimRc2 returns it when slot 0
        /// is empty.
        /// </summary>
        private readonly FloodTool Inner;
        protected TXlsCellRange TypeArguments;
        /// <summary>
        /// One slot per argument position, 0 to 4. A slot is non-null only when its argument was
        /// compiled as an expression; each getter checks its slot before falling back to the parsed
        /// field.
        /// </summary>
        private readonly TOneCellValue[] ActiveActive = new TOneCellValue[5];

        /// <summary>
        /// SubSub needs at least five entries on the StrAutofit path and the fallback path, because
        /// those read indexes up to 4. Only the first entry is read for StrShow and StrHide.
        /// </summary>
        internal BuildConfig(string PurgeStorage, TOneCellValue BoolPrimitiveN, TValueType ILOffset, TRichString[] SubSub,
            ExcelFile HotelTypes, MetroImage EnableRunAs, Charge Protected, FlexCelReport NoDefaultValue)
            : base(PurgeStorage, ILOffset, -1)
        {
            string Limit = FlexCel.Core.RavenSnapshot.AssertHelper(SubSub[0]).Trim();
            Inner = FindEventNode(Limit);

            // StrShow and StrHide take no further arguments, so only the StrAutofit mode and the
            // fallback mode need a case.
            switch (Inner)
            {
                case FloodTool.DumpRequest:
                    string OverlapFixed = FlexCel.Core.RavenSnapshot.AssertHelper(SubSub[1]).Trim();
                    if (OverlapFixed != null && OverlapFixed.Length > 0)
                    {
                        double DoubleVal = 0;
                        // The value is read as a percentage: "80" becomes 0.8.
                        if (QSimReset.PointToPalette(OverlapFixed, CultureInfo.InvariantCulture, out DoubleVal))
                            IsFistNonWs = DoubleVal / 100.0;
                        else
                        {
                            IsFistNonWs = 0;
                            int Last = -1;
                            ActiveActive[1] = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(HotelTypes, (TRichString)OverlapFixed, ref Last), HotelTypes, EnableRunAs, Last, Protected, NoDefaultValue);
                        }
                    }
                    else IsFistNonWs = 0;

                    string GapFixed = FlexCel.Core.RavenSnapshot.AssertHelper(SubSub[2]).Trim();
                    if (GapFixed != null && GapFixed.Length > 0)
                    {
                        double DoubleVal = 0;
                        // Convert.ToInt32 rounds to the nearest integer, with ties going to the
                        // even one: "3.6" becomes 4 and "2.5" becomes 2.
                        if (QSimReset.PointToPalette(GapFixed, CultureInfo.InvariantCulture, out DoubleVal))
                            Ellipsis = Convert.ToInt32(DoubleVal);
                        else
                        {
                            int Last = -1;
                            Ellipsis = 0;
                            ActiveActive[2] = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(HotelTypes, (TRichString)GapFixed, ref Last), HotelTypes, EnableRunAs, Last, Protected, NoDefaultValue);
                        }
                    }
                    else Ellipsis = 0;

                    SetSave(SubSub, out UpdateAddress, out SYSCOMMAND, ActiveActive, HotelTypes, EnableRunAs, Protected,
                        NoDefaultValue);

                    break;
                case FloodTool.TestSender:
                    double Val = 0;

                    // A numeric first argument is kept as is. Otherwise the first argument and
                    // every other non-null argument are compiled into their slots, so LoadVimRc2
                    // chooses the mode per call from slot 0.
                    if (QSimReset.PointToPalette(Limit, CultureInfo.InvariantCulture, out Val))
                        QuerySource = Val;
                    else
                    {
                        // A null first argument raises ErrInvalidRowColParameters, with empty text
                        // in place of the value.
                        if (SubSub[0] == null)
                            FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, new object[] { "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit });

                        for (int i = 0; i < ActiveActive.Length; i++)
                        {
                            int Last = -1;
                            if (SubSub[i] != null) ActiveActive[i] = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(HotelTypes, (TRichString)SubSub[i].ToString().Trim(), ref Last), HotelTypes, EnableRunAs, Last, Protected, NoDefaultValue);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the fourth and fifth arguments. Each one is parsed by AddOptions and applied by
        /// ReadObjectId. When an argument is neither a keyword nor a number, it is compiled into
        /// slot 3 or 4 and its output stays 0.
        /// </summary>
        private static void SetSave(TRichString[] IsNLogPresent, out double RootVisual, out double ParentNode, TOneCellValue[] DoToken,
            ExcelFile UtcIssued, MetroImage AuthorCountry, Charge ExceptionCode, FlexCelReport Description)
        {
            RootVisual = 0;
            ParentNode = 0;
            for (int i = 0; i < 2; i++)
            {
                if (!AddOptions(FlexCel.Core.RavenSnapshot.AssertHelper(IsNLogPresent[3 + i]).Trim(), out double Val, out PencilTool Option))
                {
                    int Last = -1;
                    DoToken[i + 3] =
                        PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(UtcIssued, IsNLogPresent[3 + i], ref Last), UtcIssued, AuthorCountry, Last, ExceptionCode, Description);
                    continue;
                }
                ReadObjectId(ref RootVisual, ref ParentNode, i, Val, Option);
            }

        }

        /// <summary>
        /// Returns true for StrDontShrink, for StrDontGrow, for null or empty text (value 0) and
        /// for a number. It returns false only for other text. Both keywords leave the value at 0.
        /// </summary>
        private static bool AddOptions(string TokenIssuer, out double ControlWorkQ, out PencilTool NullableEnum)
        {
            ControlWorkQ = 0;
            NullableEnum = PencilTool.ValueDocument;
            if (string.Equals(TokenIssuer, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) NullableEnum = PencilTool.Heads;
            else if (string.Equals(TokenIssuer, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) NullableEnum = PencilTool.ConditionTrue;
            else if (TokenIssuer != null && TokenIssuer.Length > 0)
            {
                double Val = 0;
                if (QSimReset.PointToPalette(TokenIssuer, CultureInfo.InvariantCulture, out Val))
                    ControlWorkQ = Val;
                else
                    return false;
            }
            return true;
        }
        /// <summary>
        /// When slot 0 holds an expression, its result text is mapped through FindEventNode, so the
        /// mode can differ per call. Text other than the three words maps to TestSender.
        /// </summary>
        protected FloodTool LoadVimRc2(int Quoting, int COMPLETED, int Religion, int SelectLambda)
        {
            if (ActiveActive[0] != null)
            {
                JsonScanner Val = new JsonScanner();
                ActiveActive[0].FlushTest(Quoting, COMPLETED, Religion, SelectLambda, Val);
                return FindEventNode(FlexCel.Core.RavenSnapshot.AssertHelper(Val.TestLogger));
            }
            return Inner;
        }

        /// <summary>
        /// Matching ignores case. Anything other than StrShow, StrHide or StrAutofit yields
        /// TestSender, and that includes a number.
        /// </summary>
        private static FloodTool FindEventNode(string AuthorSummary)
        {
            if (string.Equals(AuthorSummary, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return FloodTool.MagicHeader;
            if (string.Equals(AuthorSummary, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return FloodTool.Match;
            return string.Equals(AuthorSummary, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase) ? FloodTool.DumpRequest : FloodTool.TestSender;
        }
        /// <summary>
        /// Starts from the values parsed at construction, and slots 3 and 4 override them when
        /// present. A null result sets that slot's output to 0. A result AddOptions rejects raises
        /// ErrInvalidRowColParameters4.
        /// </summary>
        protected void ListQueuesImpl(int WorkerThreads, int NullOne, int PasswordHash, int Listeners, out double Behaviors, out double ForwardEmails)
        {
            Behaviors = UpdateAddress;
            ForwardEmails = SYSCOMMAND;

            for (int i = 0; i < 2; i++)
            {
                if (ActiveActive[i + 3] == null) continue;

                JsonScanner Val = new JsonScanner();
                ActiveActive[i + 3].FlushTest(WorkerThreads, NullOne, PasswordHash, Listeners, Val);
                if (Val.TestLogger == null)
                {
                    GoAfter(0, i, ref Behaviors, ref ForwardEmails);
                    continue;
                }
                if (!AddOptions(Val.TestLogger.ToString().Trim(), out double NumVal, out PencilTool Option))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, new object[] { Val.TestLogger, ReportTag.StrDontShrink, ReportTag.StrDontGrow });

                ReadObjectId(ref Behaviors, ref ForwardEmails, i, NumVal, Option);
            }
        }

        /// <summary>
        /// StrDontShrink always sets the first output to -1, and StrDontGrow always sets the
        /// second, whichever argument holds them. A number goes to the output of its own index, and
        /// 0 leaves that output unchanged. For example, "5" with StrDontGrow gives 5 and -1.
        /// </summary>
        private static void ReadObjectId(ref double Optimization, ref double InnerText, int TypeInstance, double IsSentinel, PencilTool Abbreviated)
        {
            switch (Abbreviated)
            {
                case PencilTool.Heads:
                    Optimization = -1;
                    return;
                case PencilTool.ConditionTrue:
                    InnerText = -1;
                    return;
                default:
                    if (IsSentinel != 0) GoAfter(IsSentinel, TypeInstance, ref Optimization, ref InnerText);
                    break;
            }
        }
        /// <summary>
        /// Index 0 writes the first output and index 1 the second; any other index raises
        /// ErrInternal.
        /// </summary>
        private static void GoAfter(double HttpWebRequest, int LocalIndex, ref double Repositories, ref double TcpSecEndPoint)
        {
            switch (LocalIndex)
            {
                case 0: Repositories = HttpWebRequest; break;
                case 1: TcpSecEndPoint = HttpWebRequest; break;
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); break;
            }
        }
        /// <summary>
        /// When slot 0 holds an expression, its result must be numeric: null gives 0 and other text
        /// raises ErrInvalidRowColParameters.
        /// </summary>
        protected double DuplicateToken(int Pathname, int ServicePoint, int OriginalBar, int FullUrl)
        {
            if (ActiveActive[0] != null)
            {
                JsonScanner Val2 = new JsonScanner();
                ActiveActive[0].FlushTest(Pathname, ServicePoint, OriginalBar, FullUrl, Val2);
                if (Val2.TestLogger == null) return 0;
                if (QSimReset.PointToPalette(Val2.TestLogger.ToString(), CultureInfo.InvariantCulture, out double Val1))
                    return Val1;
                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, new object[] { Val2.TestLogger.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit });
            }
            return QuerySource;
        }
        /// <summary>
        /// Applies the same fallback to slot 1. An evaluated "150" returns 1.5, and null or blank
        /// returns 0. The stored fallback was already divided by 100 in the constructor.
        /// </summary>
        protected double ComRelease(int Tasklist, int ScheduledAt, int Hasher, int IsEndElement)
        {
            if (ActiveActive[1] != null)
            {
                JsonScanner GapSized = new JsonScanner();
                ActiveActive[1].FlushTest(Tasklist, ScheduledAt, Hasher, IsEndElement, GapSized);
                if (GapSized.TestLogger == null) return 0;
                string GapSizedRaw = GapSized.TestLogger.ToString().Trim();
                if (GapSizedRaw != null && GapSizedRaw.Length > 0)
                {
                    double Val = 0;
                    if (QSimReset.PointToPalette(GapSizedRaw, CultureInfo.InvariantCulture, out Val))
                        return Val / 100.0;

                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, new object[] { GapSizedRaw });
                }
                else return 0;
            }
            return IsFistNonWs;
        }
        /// <summary>
        /// The slot 2 result is rounded with Convert.ToInt32; null or blank returns 0, and
        /// non-numeric text raises ErrInvalidRowColParameters3.
        /// </summary>
        protected int ParseThreeGate(int Occupied, int IDoWork, int MimeType, int Deployments)
        {
            if (ActiveActive[2] != null)
            {
                JsonScanner IsGapSizedFixed = new JsonScanner();
                ActiveActive[2].FlushTest(Occupied, IDoWork, MimeType, Deployments, IsGapSizedFixed);
                if (IsGapSizedFixed.TestLogger == null) return 0;
                string GapSizedFixedRaw = IsGapSizedFixed.TestLogger.ToString().Trim();
                if (GapSizedFixedRaw != null && GapSizedFixedRaw.Length > 0)
                {
                    double Val = 0;
                    if (QSimReset.PointToPalette(GapSizedFixedRaw, CultureInfo.InvariantCulture, out Val))
                        return Convert.ToInt32(Val);

                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, new object[] { GapSizedFixedRaw });
                }
                else return 0;
            }
            return Ellipsis;
        }

        /// <summary>
        /// When disposing, each compiled expression is disposed after the base; empty slots are
        /// skipped.
        /// </summary>
        protected override void Dispose(bool SwitchToken)
        {
            base.Dispose(SwitchToken);
            if (SwitchToken)
            {
                foreach (var newChartEntry in ActiveActive)
                {
                    newChartEntry?.Dispose();
                }
            }
        }
    }
}
