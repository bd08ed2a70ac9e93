/*
 * Builds the value nodes that report tags become; each derives from WeirdEndPoint, except
 * MatchName, which derives from Convertible. Each passes a name and a TValueType to its base
 * constructor and overrides CoreCharList1 to write its share of the result into the SimpleBehavior
 * it receives; most then call the base version. Static factories split the tag's parameter text
 * with MachineKeyUtil and keep either a parsed constant or a nested TOneCellValue. CoreCharList1
 * later evaluates that nested value into a fresh SimpleBehavior and reads it back through
 * IsChecked. Many nodes act only when the matching target member of the SimpleBehavior is
 * non-null.
 */
using System;
using System.Drawing;
using System.Globalization;
using FlexCel.Core;
using System.Collections.Generic;
using System.Data;
using Color=System.Drawing.Color;



#pragma warning disable 1591 // Xml comment not present

namespace FlexCel.Report
{
    /// <summary>
    /// A value that is the same all the time.
    /// </summary>
	internal class Thoroughfare: WeirdEndPoint
	{
        /// <summary>
        /// The fixed value this node yields on every evaluation.
        /// </summary>
        [HostStartMode("TCellValue")]
		internal object ParameterName;
		internal Thoroughfare(TOneCellValue AtTime, object OnMono): base("Constant", TValueType.Const, -1)
		{
			ParameterName = OnMono;
		}

        /// <summary>
        /// Uses none of the four position arguments and does not call the base version. The result
        /// is the stored object, with Priority set to SeqNoComparer, the value type this node gave
        /// its base constructor.
        /// </summary>
        protected override void CoreCharList1(int CompileUnits, int StaticName, int RemoveDevices, int Political, SimpleBehavior MatchLength)
        {
            MatchLength.IsChecked = ParameterName;
            MatchLength.Priority = SeqNoComparer;
        }
	}

    /// <summary>
    /// Node for a range format tag: it hands its stored handler to the result's UNSUCCESSFUL
    /// collection, when that exists, on each evaluation.
    /// </summary>
    internal class FileType: WeirdEndPoint
    {
        internal DisposeHandler IsKeywordRole;

        internal FileType(string UseExplict, TOneCellValue Concierge, DisposeHandler ShouldIgnore):  base(UseExplict, TValueType.FormatRange, -1)
        {
            IsKeywordRole = ShouldIgnore;
        }

        /// <summary>
        /// The handler is added before the base evaluation runs. With a null UNSUCCESSFUL the call
        /// is skipped and only the base work happens.
        /// </summary>
        protected override void CoreCharList1(int UseV1MD5, int IsLoaded, int Creates, int MapPathsToWeb, SimpleBehavior ValueTwo)
        {
            if (ValueTwo.UNSUCCESSFUL != null) ValueTwo.UNSUCCESSFUL.AddQueryInput(IsKeywordRole);
            base.CoreCharList1(UseV1MD5, IsLoaded, Creates, MapPathsToWeb, ValueTwo);
        }
    }

    /// <summary>
    /// Same pattern as FileType, but for a single-cell format with TValueType.FormatCell, and it
    /// feeds the ArgList collection instead.
    /// </summary>
    internal class WhereClass: WeirdEndPoint
    {
        internal DisposeHandler IsEnabled;

        internal WhereClass(string CallbackPath, TOneCellValue Latitude, DisposeHandler ExportedTypes) : base(CallbackPath, TValueType.FormatCell, -1)
        {
            IsEnabled = ExportedTypes;
        }

        /// <summary>
        /// Creates the node exactly as the constructor would, with the same three arguments.
        /// </summary>
        internal static WhereClass Backpatch(string EnumBraceStyle, TOneCellValue RootVisual, DisposeHandler TokenResponse)
        {
            return new WhereClass(EnumBraceStyle, RootVisual, TokenResponse);
        }

        /// <summary>
        /// Registers IsEnabled in ArgList only when ArgList is non-null, then continues with the
        /// base evaluation.
        /// </summary>
        protected override void CoreCharList1(int RoomId, int EscChar, int Overrides, int IsDouble, SimpleBehavior Posted)
        {
            if (Posted.ArgList != null)
                Posted.ArgList.AddQueryInput(IsEnabled);
            base.CoreCharList1(RoomId, EscChar, Overrides, IsDouble, Posted);
        }
    }

    /// <summary>
    /// An image value from the framework.
    /// </summary>
    internal class StubAsset: WeirdEndPoint
    {
        /// <summary>
        /// Image size settings taken from the tag's constant parts; the first value is replaced at
        /// evaluation time when Endpoint is set.
        /// </summary>
        internal FileUtils CreatedTime;
        /// <summary>
        /// Expression for the first size part; null when that part was an integer literal or the
        /// parameters were blank.
        /// </summary>
        private readonly TOneCellValue Endpoint;

        private StubAsset(string RememberMe, TOneCellValue IntProperty1, double MinimumValue, double PrimaryKey, bool MessageLength, TOneCellValue MemberMaps): base(RememberMe, TValueType.ImgSize, -1)
        {
            CreatedTime = new FileUtils(MinimumValue, PrimaryKey, MessageLength);

            Endpoint = MemberMaps;
        }

        /// <summary>
        /// Splits the parameter text into two parts with GenLetFnInits. If the first part is an
        /// integer, it becomes the constant in Surrogate; otherwise it becomes an expression in
        /// CacheAccordingTo and Surrogate stays 0. The second part is always read as a double. For
        /// example, parts "50" and "1.5" give Surrogate 50, second value 1.5 and the flag false.
        /// </summary>
        internal static StubAsset AskTaskIndex(ExcelFile CreatedOnUtc, LeafAlias MessageId, MyResources HasBeenFlushed, FlexCelReport NumPages, TOneCellValue IsNegative, TRichString Encyclopedia, TRichString PropertyKeys)
        {
            var ManyArguments = false;
            TOneCellValue CacheAccordingTo = null;
            var Surrogate = 0d;
            var ShouldPropagateConstraints = 0d;
            // Null or whitespace-only parameters skip all parsing. Both numbers stay 0 and the
            // third FileUtils argument becomes true.
            if (PropertyKeys == null || PropertyKeys.ToString().Trim().Length == 0) ManyArguments = true;
            else
            {
                var Grammars = new TRichString[2];
                MachineKeyUtil.GenLetFnInits(Encyclopedia, PropertyKeys, Grammars);

                int iValue;
                if (ULongLiteral.TraceTest(Grammars[0].ToString(), out iValue))
                    Surrogate = iValue;
                else
                {
                    // ParseType receives this -1 by reference; whatever it leaves there is the
                    // index passed on to ReadCallback.
                    var LenghtIndex0 = -1;
                        CacheAccordingTo = MachineKeyUtil.ReadCallback(
                    MachineKeyUtil.ParseType(CreatedOnUtc, Grammars[0], ref LenghtIndex0),
                        CreatedOnUtc, MessageId, LenghtIndex0, HasBeenFlushed, NumPages);
                }

                // The second part is parsed with the invariant culture, so the template uses a dot
                // as decimal separator whatever the machine's culture; other text throws.
                ShouldPropagateConstraints = Convert.ToDouble(Grammars[1].ToString(), CultureInfo.InvariantCulture);
            }

            // The full tag text becomes the node's name.
            return new StubAsset(Encyclopedia.ToString(), IsNegative, Surrogate, ShouldPropagateConstraints, ManyArguments, CacheAccordingTo);
        }

        /// <summary>
        /// With an expression, it is evaluated at the same four positions into a scratch
        /// SimpleBehavior. The value is converted to int, and FileUtils is rebuilt with it plus
        /// CreatedTime's Synthesized and ServicePath. Convert.ToInt32 rounds a double to the
        /// nearest even integer on ties (120.5 gives 120, 121.5 gives 122) and throws on text that
        /// isn't numeric.
        /// </summary>
        protected override void CoreCharList1(int BotServices, int Threshold, int Callstack, int UniversalTime, SimpleBehavior Conversation)
        {
            if (Endpoint != null)
            {
                var Cache = new SimpleBehavior();
                Endpoint.TestBAsA(BotServices, Threshold, Callstack, UniversalTime, Cache);

                Conversation.FHasAlloca = new FileUtils(System.Convert.ToInt32(Cache.IsChecked, CultureInfo.CurrentCulture), CreatedTime.Synthesized, CreatedTime.ServicePath);

            }
            else Conversation.FHasAlloca = CreatedTime;

            base.CoreCharList1(BotServices, Threshold, Callstack, UniversalTime, Conversation);
        }
    }

    /// <summary>
    /// An image value from the framework.
    /// </summary>
    internal class ViewProcessor: WeirdEndPoint
    {
        /// <summary>
        /// Image position settings: the vertical alignment, the horizontal alignment and optional
        /// expressions for the third and fourth parameter parts.
        /// </summary>
        internal FlexCel.Core.AssignExpr EventTypeIndex;

        private ViewProcessor(string Deletetrigger, TOneCellValue SomeMethod, PdbWriter UpdatedTime,
            AttrSlotSym NestedSource, TOneCellValue ImageId, TOneCellValue Geolocation)
            : base(Deletetrigger, TValueType.ImgPos, -1)
        {
            EventTypeIndex = new FlexCel.Core.AssignExpr(UpdatedTime,
            NestedSource, ImageId, Geolocation);
        }

        /// <summary>
        /// Splits the parameters into up to four parts with GetQueryByName. Each missing part is
        /// left null and keeps its default: IsImplicit, Pending, or no expression. For example, a
        /// first part matching StrAlignTop and a second matching StrAlignRight give CommandVersion
        /// and Feature with no offset expressions.
        /// </summary>
        internal static ViewProcessor AddToBookmarks(ExcelFile IsImported, LeafAlias PreRequest, MyResources DaysExcluded, FlexCelReport Expanded,
            TOneCellValue DisplayFlags,
            TRichString DomainWildcard, TRichString NativeType)
        {
            // Defaults used when a part is absent.
            var equalPosTest = PdbWriter.IsImplicit;
            var eqPOs = AttrSlotSym.Pending;
            TOneCellValue Xdis = null;
            TOneCellValue Ydis = null;

            var Grammars = new TRichString[4];
            MachineKeyUtil.GetQueryByName(DomainWildcard, NativeType, Grammars, true);

            //We don't have to validate params here, as they will be always constants.
            if (Grammars[0] != null)
                equalPosTest = FromRgb(Grammars[0].ToString());

            if (Grammars[1] != null)
                eqPOs = TestOneSymbol(Grammars[1].ToString());

            // Start values handed by reference to ParseType for the third and fourth parts; each
            // part gets its own variable.
            var X = -1;
            var Y = -1;
            if (Grammars[2] != null)
                Xdis = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(IsImported, Grammars[2], ref X),
                    IsImported, PreRequest, X, DaysExcluded, Expanded);
            if (Grammars[3] != null)
                Ydis = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(IsImported, Grammars[3], ref Y),
                    IsImported, PreRequest, Y, DaysExcluded, Expanded);

            return new ViewProcessor(DomainWildcard.ToString(), DisplayFlags,
                equalPosTest, eqPOs, Xdis, Ydis);
        }

        /// <summary>
        /// Maps the vertical keyword, compared case-insensitively, to a PdbWriter value: blank
        /// gives IsImplicit, top gives CommandVersion, center gives SaltSize and bottom gives
        /// ChunksCount. Any other text reports ErrInvalidImgPosParameter listing the three valid
        /// words. Only the blank check trims, so " top" with a leading space matches nothing and is
        /// reported.
        /// </summary>
        private static PdbWriter FromRgb(string ServiceCfg)
        {
            if (ServiceCfg == null || ServiceCfg.Trim().Length == 0)
                return PdbWriter.IsImplicit;

            if (string.Equals(ServiceCfg, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase))
                return PdbWriter.CommandVersion;
            if (string.Equals(ServiceCfg, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
                return PdbWriter.SaltSize;

            if (string.Equals(ServiceCfg, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase))
                return PdbWriter.ChunksCount;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, ServiceCfg, ReportTag.StrAlignTop, ReportTag.StrAlignCenter,
                ReportTag.StrAlignBottom);

            return PdbWriter.IsImplicit;
        }

        /// <summary>
        /// Horizontal counterpart of FromRgb: left gives ReadAsDateTime, center gives ClassSize and
        /// right gives Feature, while blank gives Pending. StrAlignCenter is accepted by both
        /// methods and maps to a different enum in each.
        /// </summary>
        private static AttrSlotSym TestOneSymbol(string OhlohProject)
        {
            if (OhlohProject == null || OhlohProject.Trim().Length == 0)
                return AttrSlotSym.Pending;

            if (string.Equals(OhlohProject, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase))
                return AttrSlotSym.ReadAsDateTime;
            if (string.Equals(OhlohProject, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
                return AttrSlotSym.ClassSize;

            if (string.Equals(OhlohProject, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase))
                return AttrSlotSym.Feature;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, OhlohProject, ReportTag.StrAlignLeft,
                ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
            return AttrSlotSym.Pending;
        }

        /// <summary>
        /// Publishes the position settings through GoogleTab, then runs the base evaluation.
        /// </summary>
        protected override void CoreCharList1(int Pooled, int EmitCount, int DateTimeLocal, int HasCoordinates, SimpleBehavior Conneg)
        {
            Conneg.GoogleTab = EventTypeIndex;
            base.CoreCharList1(Pooled, EmitCount, DateTimeLocal, HasCoordinates, Conneg);
        }
    }

    /// <summary>
    /// An image value from the framework.
    /// </summary>
    internal class SymbolProvider: WeirdEndPoint
    {
        /// <summary>
        /// Image fit settings: two ParamModel modes plus the optional third and fourth part
        /// expressions.
        /// </summary>
        internal EqualityUtil ContentMode;

        private SymbolProvider(string LivePreview, TOneCellValue PassedModules, ParamModel IndexFilePath, ParamModel SegmentCount, TOneCellValue EventHour, TOneCellValue StorageSize)
            : base(LivePreview, TValueType.ImgFit, -1)
        {
            ContentMode = new EqualityUtil(IndexFilePath, SegmentCount, EventHour, StorageSize);
        }

        /// <summary>
        /// Same parsing scheme as AddToBookmarks. Part 0 is read by Substitute9, the row form, and
        /// part 1 by PerformSearch, the column form; parts 2 and 3 become expressions.
        /// </summary>
        internal static SymbolProvider DetachDragDrop(ExcelFile IsArray, LeafAlias LastChild, MyResources Projector, FlexCelReport RouteIterator,
            TOneCellValue CaseLabels,
            TRichString SecondsRunning, TRichString ListenPort)
        {
            var widthTest = ParamModel.LogsJson;
            var hTest = ParamModel.LogsJson;
            TOneCellValue Xdis = null;
            TOneCellValue Ydis = null;

            var Grammars = new TRichString[4];
            MachineKeyUtil.GetQueryByName(SecondsRunning, ListenPort, Grammars, true);

            //We don't have to validate params here, as they will be always constants.
            if (Grammars[0] != null)
                widthTest = Substitute9(Grammars[0].ToString());

            if (Grammars[1] != null)
                hTest = PerformSearch(Grammars[1].ToString());

            var X = -1;
            var Y = -1;
            if (Grammars[2] != null)
                Xdis = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(IsArray, Grammars[2], ref X),
                    IsArray, LastChild, X, Projector, RouteIterator);
            if (Grammars[3] != null)
                Ydis = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(IsArray, Grammars[3], ref Y),
                    IsArray, LastChild, Y, Projector, RouteIterator);

            return new SymbolProvider(SecondsRunning.ToString(), CaseLabels, widthTest, hTest, Xdis, Ydis);
        }

        /// <summary>
        /// Row-direction fit keyword, compared case-insensitively: blank gives LogsJson, StrInRow
        /// gives Attempt2, StrDontGrow gives ReaderType and StrDontShrink gives IsEditing. Any
        /// other text reports ErrInvalidImgFitParameter, naming StrInRow.
        /// </summary>
        private static ParamModel Substitute9(string FullLength)
        {
            if (FullLength == null || FullLength.Trim().Length == 0)
                return ParamModel.LogsJson;

            if (string.Equals(FullLength, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase))
                return ParamModel.Attempt2;
            if (string.Equals(FullLength, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return ParamModel.ReaderType;

            if (string.Equals(FullLength, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                return ParamModel.IsEditing;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, FullLength, ReportTag.StrInRow);
            return ParamModel.LogsJson;
        }

        /// <summary>
        /// Identical to Substitute9 except that the first keyword is StrInCol, so a row keyword in
        /// the column slot is reported as an error.
        /// </summary>
        private static ParamModel PerformSearch(string IsStarted)
        {
            if (IsStarted == null || IsStarted.Trim().Length == 0)
                return ParamModel.LogsJson;

            if (string.Equals(IsStarted, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase))
                return ParamModel.Attempt2;
            if (string.Equals(IsStarted, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return ParamModel.ReaderType;

            if (string.Equals(IsStarted, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                return ParamModel.IsEditing;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, IsStarted, ReportTag.StrInCol);
            return ParamModel.LogsJson;
        }

        /// <summary>
        /// Publishes the fit settings through StressTest, then runs the base evaluation.
        /// </summary>
        protected override void CoreCharList1(int CanToggle, int HtmlAttributes, int IsPublic, int Supported, SimpleBehavior EffectiveName)
        {
            EffectiveName.StressTest = ContentMode;
            base.CoreCharList1(CanToggle, HtmlAttributes, IsPublic, Supported, EffectiveName);
        }
    }

    /// <summary>
    /// Row deletion node: at each evaluation it sends a range, shifted to the current position, to
    /// the result's GridFile.
    /// </summary>
    internal class HmacSha: WeirdEndPoint
    {
        /// <summary>
        /// Template range; only its NoEncryption and LBrace values are reused, while the other two
        /// come from the position.
        /// </summary>
        private readonly ElementAccess Conversions;

        internal HmacSha(string DefaultValue, TOneCellValue Storey, ElementAccess RepeatInterval)
            : base(DefaultValue, TValueType.DeleteRow, -1)
        {
            Conversions = RepeatInterval;
        }

        /// <summary>
        /// The first and last ElementAccess values come from the current position plus one, the
        /// same +1 that MatchName applies before calling the sheet. For example, Telescope 4 and
        /// LineTrackers 2 give ElementAccess(5, NoEncryption, LBrace, 3). Nothing is sent when
        /// GridFile is null.
        /// </summary>
        protected override void CoreCharList1(int Telescope, int LineTrackers, int ErrorReporting, int WriteSymbols, SimpleBehavior CommitStamp)
        {

            if (CommitStamp.GridFile != null)
            {
                var OutputSettings = new ElementAccess(Telescope + 1, Conversions.NoEncryption, Conversions.LBrace, LineTrackers + 1);
                CommitStamp.GridFile.TestUtf8(OutputSettings);
            }
            base.CoreCharList1(Telescope, LineTrackers, ErrorReporting, WriteSymbols, CommitStamp);
        }
    }

    #region "Yes/No"
    /// <summary>
    /// Sends its stored AtomicBoolean, unchanged, to the same GridFile sink that HmacSha uses.
    /// </summary>
    internal class FakeBehavior: WeirdEndPoint
    {
        internal AtomicBoolean AuthProvider;

        internal FakeBehavior(string SubProperty1, TOneCellValue UserAgent, AtomicBoolean Nullreal)
            : base(SubProperty1, TValueType.DeleteRange, -1)
        {
            AuthProvider = Nullreal;
        }

        protected override void CoreCharList1(int IgnoreProxy, int ItemBox, int SpaFacial, int IsLifted, SimpleBehavior IsInValidState)
        {
            if (IsInValidState.GridFile != null) IsInValidState.GridFile.TestUtf8(AuthProvider);
            base.CoreCharList1(IgnoreProxy, ItemBox, SpaFacial, IsLifted, IsInValidState);
        }
    }
    #endregion

    #region Scope
    /// <summary>
    /// Column width node; the tag parameter parts, file, scope and report all go to the Convertible
    /// base.
    /// </summary>
    internal class MatchName: Convertible
	{
        internal MatchName(string HandlesClause, TOneCellValue Extrainfo, TRichString[] OnOverflow, ExcelFile CanTimeout, LeafAlias Hierarchical, MyResources InSendBytes,
            FlexCelReport SpaRoom5)
            : base(HandlesClause, Extrainfo, TValueType.ColumnWidth, OnOverflow, CanTimeout, Hierarchical, InSendBytes, SpaRoom5)
		{
		}


        /// <summary>
        /// Acts only when DefaultX is non-null, on column PingWindow + 1 + Value2fff, according to
        /// AddDeleteRoute. SpecialChars shows the column, Order hides it, and Primes marks it for
        /// autofit; any other result sets a fixed width. Widths are scaled by 256 and rounded, so
        /// 12.5 becomes 3200.
        /// </summary>
        protected override void CoreCharList1(int FullNameCache, int PingWindow, int TenantType, int Value2fff, SimpleBehavior EndDateTime)
        {
            if (EndDateTime.DefaultX != null)
            {
                switch (AddDeleteRoute(FullNameCache, PingWindow, TenantType, Value2fff))
                {
                    case DisplayHelper.SpecialChars: EndDateTime.DefaultX.SetColHidden(PingWindow + 1 + Value2fff, false); break;
                    case DisplayHelper.Order: EndDateTime.DefaultX.SetColHidden(PingWindow + 1 + Value2fff, true); break;
                    case DisplayHelper.Primes:
                        // The merged bounds at (FullNameCache + 1, PingWindow + 1) are looked up
                        // on the first autofit evaluation and then cached in Authentication. Later
                        // evaluations at other positions reuse them.
                        if (Authentication == null) Authentication = EndDateTime.DefaultX.CellMergedBounds(FullNameCache + 1, PingWindow + 1);
                        // True when the merged area spans more than one column; it is passed as
                        // the last MarkColForAutofit argument.
                        var Rtl = (Authentication.ColCount > 1);

                        double MinWidth, MaxWidth;
                        // Fills the minimum and maximum widths, which are scaled by 256 and
                        // rounded like the fixed width below.
                        RunTestIn(FullNameCache, PingWindow, TenantType, Value2fff, out MinWidth, out MaxWidth);

                        EndDateTime.DefaultX.MarkColForAutofit(PingWindow + 1 + Value2fff, true, GetEngine(FullNameCache, PingWindow, TenantType, Value2fff),
                            EnsureDateTime(FullNameCache, PingWindow, TenantType, Value2fff),
                            (int)Math.Round(MinWidth * 256), (int)Math.Round(MaxWidth * 256), Rtl);
                        // Autofitting moves an existing AwareEvents state on BodyRole to
                        // PendingEvents; other states are left alone.
                        if (EndDateTime.BodyRole != null && EndDateTime.BodyRole.FIsParam == DateTimeConv.AwareEvents)
                            EndDateTime.BodyRole.FIsParam = DateTimeConv.PendingEvents;
                        break;
                    default:
                        EndDateTime.DefaultX.SetColWidth(PingWindow + 1 + Value2fff, (int)Math.Round(DelayNRequests(FullNameCache, PingWindow, TenantType, Value2fff) * 256));
                        break;
                }
            }
            base.CoreCharList1(FullNameCache, PingWindow, TenantType, Value2fff, EndDateTime);
        }
    }

    /// <summary>
    /// Cell merge node. The range comes from a named range or from an expression that evaluates to
    /// a reference. It is offset by the current position when merged.
    /// </summary>
    internal class QuartzThread: WeirdEndPoint
    {
        /// <summary>
        /// Corners of the range to merge, in top, left, bottom, right order, before the position
        /// offset is added.
        /// </summary>
        private int MarkerColor, NoCheckpoints, ContentControl, PngContentType;


#region Private
        /// <summary>
        /// Expression giving the range text. It stays null when the constructor's text already
        /// resolved to a named range.
        /// </summary>
        private readonly TOneCellValue CenterOffset;

        /// <summary>
        /// First treats the text as a range name. If that fails, it compiles the text as an
        /// expression and evaluates it on every call.
        /// </summary>
        internal QuartzThread(ExcelFile TaggerFactory, LeafAlias PropertyB, MyResources FastMod, FlexCelReport RenderContext, string WebRootUrl,
            TOneCellValue NetworkWrites, string MockTaskItems)
            : base(WebRootUrl, TValueType.MergeRange, -1)
        {

            if (TestOutMerge(TaggerFactory, MockTaskItems))
                return;

            var LengthIndex0 = -1;
            CenterOffset = MachineKeyUtil.ReadCallback(
                MachineKeyUtil.ParseType(TaggerFactory, new TRichString(MockTaskItems), ref LengthIndex0),
                    TaggerFactory, PropertyB, LengthIndex0, FastMod, RenderContext);
        }

        /// <summary>
        /// Looks the name up on the active sheet first, then as a global name with sheet 0. If
        /// found, it copies the four edges into the corner fields as a side effect and returns
        /// true.
        /// </summary>
        private bool TestOutMerge(ExcelFile TestName, string PossiblyEmpty)
        {
            var IsSimple = TestName.GetNamedRange(PossiblyEmpty, -1, TestName.ActiveSheet);
            if (IsSimple == null) IsSimple = TestName.GetNamedRange(PossiblyEmpty, -1, 0);

            if (IsSimple != null)
            {
                MarkerColor = IsSimple.Top;
                NoCheckpoints = IsSimple.Left;
                ContentControl = IsSimple.Bottom;
                PngContentType = IsSimple.Right;
                return true;
            }
            return false;
        }
#endregion

        /// <summary>
        /// A stored expression is evaluated with zero offsets. Its text is first tried as a name in
        /// the target file, then as a reference split on the range separator into one or two cell
        /// addresses. For example, "B2:D4" takes the first corner from B2 and the second from D4,
        /// while "B2" alone uses B2 for both. Three or more parts report ErrInvalidRef.
        /// </summary>
        protected override void CoreCharList1(int IsDefType, int DisplayName, int SeatName, int OkCommand, SimpleBehavior ErrorReason)
        {
            if (CenterOffset != null)
            {
                var Conversion = new SimpleBehavior();
                CenterOffset.TestBAsA(IsDefType, DisplayName, 0, 0, Conversion);

                var CadenceV4 = FileTable.FindVariable(Conversion.IsChecked);

                // The expression is still evaluated when DefaultX is null, but the corners are
                // only updated and merged when a target exists.
                if (ErrorReason.DefaultX != null && !TestOutMerge(ErrorReason.DefaultX, CadenceV4))
                {
                    var ParamByIndex = CadenceV4.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    if (ParamByIndex == null || ParamByIndex.Length != 2 && ParamByIndex.Length != 1)
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRef, CadenceV4);

                    var Ref = new TCellAddress(ParamByIndex[0]);

                    MarkerColor = Ref.Row;
                    NoCheckpoints = Ref.Col;

                    if (ParamByIndex.Length > 1) Ref = new TCellAddress(ParamByIndex[1]);
                    ContentControl = Ref.Row;
                    PngContentType = Ref.Col;
                }
            }

            // SeatName shifts rows and OkCommand shifts columns; for example, a top row of 2 with
            // SeatName 10 merges from row 12. Corners read from an expression remain in the fields
            // after this call.
            if (ErrorReason.DefaultX != null)
                ErrorReason.DefaultX.MergeCells(MarkerColor + SeatName, NoCheckpoints + OkCommand, ContentControl + SeatName, PngContentType + OkCommand);

            base.CoreCharList1(IsDefType, DisplayName, SeatName, OkCommand, ErrorReason);
        }
    }


	/// <summary>
	/// Data field node: reads a value from a data scope's current record, or computes a record
	/// count or position, as TryInvoke chose.
	/// </summary>
	internal class TableType: WeirdEndPoint
	{
        /// <summary>
        /// The data scope whose VisitorPlugins supplies every value read in CoreCharList1.
        /// </summary>
        [Borrower]
        private readonly MyResources LayoutTurkishF;
        /// <summary>
        /// What to read: a column index, -1 for the row-count form, -2 for row position, or 0 for
        /// the full-dataset form.
        /// </summary>
        private readonly int NextMarker;
        /// <summary>
        /// Extra argument for the full-dataset form, computed by EvaluateTest; every other form
        /// passes 0.
        /// </summary>
        private readonly int EditorOptions;

		private TableType(string CanDragDrop, TOneCellValue CalendarBase, MyResources ReplaceMode, int ContextFactory, int IsAbstract,
            TValueType Disallow, int Encodings) :
			base(CanDragDrop, Disallow, IsAbstract)
		{
			LayoutTurkishF = ReplaceMode;
			NextMarker = ContextFactory;
			EditorOptions = Encodings;
		}

		/// <summary>
		/// Scans the scope's IsParameter list, whose count is SqlDbType, for an entry with data
		/// (non-null VisitorPlugins) and a case-insensitive NamespaceToken match. It returns null
		/// when there is no scope, no list or no match.
		/// </summary>
		internal static MyResources GetFoldingsAt(MyResources OpenWindows, string ControlPoints)
		{
			if (OpenWindows == null || OpenWindows.IsParameter == null) return null;
			for (int i = 0; i < OpenWindows.IsParameter.SqlDbType ; i++)
			{
			    var ds = OpenWindows.IsParameter[i];
                if (ds != null && ds.VisitorPlugins != null && string.Equals(ds.NamespaceToken, ControlPoints, StringComparison.OrdinalIgnoreCase)) return ds;
			}
			return null;
		}

        /// <summary>
        /// Splits tag text at the first DbSeparator into a dataset name and a remainder. The
        /// remainder splits at the first ParamDelim into a field name and parameters, and the
        /// parameters are cut from the original rich text so their formatting is kept. Without a
        /// separator, strict mode (VirtualPaths false) reports ErrMemberNotFound; otherwise the
        /// whole text becomes the dataset name and the other two outputs are null.
        /// </summary>
        internal static void BindConvert(TRichString RealmUrl, out string FirstChild, out string FieldOfView, out TRichString Culture, bool VirtualPaths)
        {
            var AllDataSets = RealmUrl.ToString();
            var LocalPos = 0;

            var DsPos = AllDataSets.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            // When a name is wrapped in StrDbStart and StrDbEnd, Authorize removes the wrapping
            // and moves the split position past it. LocalPos counts the removed characters, so the
            // final Substring on RealmUrl still lands after ParamDelim.
            Authorize(ReportTag.DbSeparator, ref AllDataSets, ref DsPos, ref LocalPos);

            if (DsPos < 0)
            {
                if (!VirtualPaths) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, AllDataSets);
                FirstChild = AllDataSets; FieldOfView = null; Culture = null;
                return;
            }

            FirstChild = AllDataSets.Substring(0, DsPos);
            var DsField = AllDataSets.Substring(DsPos + 1);
            var ParamPos = DsField.IndexOf(ReportTag.ParamDelim);
            Authorize(ReportTag.ParamDelim.ToString(), ref DsField, ref ParamPos, ref LocalPos);

            FieldOfView = ParamPos < 0 ? DsField : DsField.Substring(0, ParamPos);
            Culture = ParamPos < 0 ? null : RealmUrl.Substring(LocalPos + DsPos + 1 + ParamPos + 1);
        }

        /// <summary>
        /// If the text starts with StrDbStart and StrDbEnd is followed by the separator, both
        /// markers are removed. MenuOrder is then set to where the separator now sits, and the
        /// removed length is added to NewEndDate. For example, with one-character markers around a
        /// three-character name, EndPos is 4 and MenuOrder becomes 3. When the whole text is
        /// wrapped, MenuOrder becomes -1, meaning no separator.
        /// </summary>
        private static void Authorize(string CuisinesIndian, ref string ConversationId, ref int MenuOrder, ref int NewEndDate)
        {
            if (ConversationId.StartsWith(ReportTag.StrDbStart))
            {
                var EndPos = ConversationId.IndexOf(ReportTag.StrDbEnd + CuisinesIndian, StringComparison.Ordinal);
                if (EndPos > 0)
                {
                    ConversationId = ConversationId.Remove(EndPos, ReportTag.StrDbEnd.Length);
                    ConversationId = ConversationId.Substring(ReportTag.StrDbStart.Length);

                    MenuOrder = EndPos - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
                    NewEndDate += (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);
                }
                else if (ConversationId.EndsWith(ReportTag.StrDbEnd)) //In case of an expression at the end of the string
                {
                    ConversationId = ConversationId.Substring(ReportTag.StrDbStart.Length, ConversationId.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);

                    MenuOrder = -1;
                    NewEndDate += (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);
                }
            }
        }

        /// <summary>
        /// Main factory for a data field tag. It splits the text, answers a captions request with
        /// RestHelper, and otherwise finds the named scope. It can create a placeholder scope, then
        /// returns a TableType for a column, row count, row position or full dataset. A
        /// MapEnumerator is returned when no usable column exists but parameters were given.
        /// </summary>
        internal static WeirdEndPoint TryInvoke(ExcelFile ServiceBus, LeafAlias IsPreserveSig, int WriteCount2,
            TOneCellValue HasTypes, TRichString Extent,
            MyResources ReplicaSetName, int IsNested, FlexCelReport IsInt32, bool CurrentHeader)
        {
            var QuotedS = RestFnImpl.FormatMessage(Extent, ReportTag.StrQuote);

            var AllTable = QuotedS.ToString();
            string LiveView;
            string CommitTimeout;
            TRichString ImportantPath;

            // Strict split: text without a dataset separator is reported instead of being read as
            // a bare name.
            BindConvert(QuotedS, out LiveView, out CommitTimeout, out ImportantPath, false);

               // A field equal to StrFullDsCaptions, or ending in "." plus it, goes to RestHelper
               // before any scope lookup.
               if (string.Equals(CommitTimeout, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) ||
			   CommitTimeout.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
			   {
                   return new RestHelper(AllTable, HasTypes, LiveView, IsNested, IsInt32, CommitTimeout);
			   }

            //Lets see if there is a dataset for this field.
            var Requested = GetPoints2(ReplicaSetName, LiveView);
            // For the row-count field, a scope with no data falls back to a sibling entry in the
            // list, then to a new placeholder. The placeholder covers the single cell range
            // 1,1,1,1 and is registered only when a parent scope exists.
            if (string.Equals(CommitTimeout, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
                //Then lets see if there is a group with the passed value.
                if (Requested == null || Requested.VisitorPlugins == null)
                {
                    Requested = GetFoldingsAt(ReplicaSetName, LiveView);
                }

                if (Requested == null || Requested.VisitorPlugins == null)
                {
                    var CountOptions = IsInt32.Unsubscribed(LiveView, AllTable);
                    Requested = new MyResources(HtmlClipboard.LastSearch1(IsInt32), CountOptions.WithinPolygon(ReplicaSetName, IsInt32.Html4Colors, IsInt32.CSharp),
                        ReplicaSetName, new TXlsCellRange(1, 1, 1, 1), LiveView, SortHelpers.IndexDir, false, LiveView, false);
                    if (ReplicaSetName != null) ReplicaSetName.IsParameter.SetModel(Requested);
                }

			    return new TableType(AllTable, HasTypes, Requested, -1, IsNested, TValueType.DataSet, 0);
			}

            if (Requested == null || Requested.VisitorPlugins == null)
            {
                if (CurrentHeader)
                {
                    // Same placeholder creation as the row-count branch, but only when
                    // CurrentHeader is set. As in that branch, the placeholder is registered
                    // only when a parent scope exists.
                    var CountOptions = IsInt32.Unsubscribed(LiveView, AllTable);
                    Requested = new MyResources(HtmlClipboard.LastSearch1(IsInt32), CountOptions.WithinPolygon(ReplicaSetName, IsInt32.Html4Colors, IsInt32.CSharp),
                        ReplicaSetName, new TXlsCellRange(1, 1, 1, 1), LiveView, SortHelpers.IndexDir, false, LiveView, false);
                    if (ReplicaSetName != null) ReplicaSetName.IsParameter.SetModel(Requested);
                }
            }

			// Row position and full-dataset requests need no matching column, so they bypass the
			// column check below.
			var RowPos = string.Equals(CommitTimeout, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			var AllRec = string.Equals(CommitTimeout, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || 
               CommitTimeout.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
            
            var Col = -1;
			// Column lookup happens only when the scope has data; otherwise Col stays -1.
			if (Requested != null && Requested.VisitorPlugins != null) Col = Requested.VisitorPlugins.GetNullType(CommitTimeout);
            // Without parameters, the most specific error is reported: dataset not found, then
            // dataset not in range, then column not found. With parameters, the parameter
            // expression is compiled against the found scope and wrapped in a MapEnumerator
            // instead.
            if (Requested == null || Requested.VisitorPlugins == null || (Col < 0 && !RowPos && !AllRec))
			{
                if (ImportantPath == null)
                {
                    if (Requested == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, LiveView, AllTable);
                    if (Requested.VisitorPlugins == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, AllTable);
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, CommitTimeout, Requested.VisitorPlugins.Department);
                }

                return new MapEnumerator(AllTable, HasTypes, MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(ServiceBus, ImportantPath, ref WriteCount2),
                        ServiceBus, IsPreserveSig, WriteCount2, Requested, IsInt32), IsNested);
			}

		    // Row position uses -2, and the full dataset uses index 0 with TValueType.FullDataSet
		    // and the EvaluateTest result. Any other field uses its column index with
		    // TValueType.DataSet.
		    return RowPos
                       ? new TableType(AllTable, HasTypes, Requested, -2, IsNested, TValueType.DataSet, 0)
                       : (AllRec ? new TableType(AllTable, HasTypes, Requested, 0, IsNested, TValueType.FullDataSet, Requested.VisitorPlugins.EvaluateTest(CommitTimeout)) : new TableType(AllTable, HasTypes, Requested, Col, IsNested, TValueType.DataSet, 0));
		}
		
		/// <summary>
		/// Checks the given scope first, then follows TriggerFlags outward until a NamespaceToken
		/// matches case-insensitively. It returns null when the chain ends without a match.
		/// </summary>
		private static MyResources GetPoints2(MyResources EncodeMessage, string EmailLink)
		{
			var Return = EncodeMessage;
			while (Return != null && !string.Equals(Return.NamespaceToken, EmailLink, StringComparison.OrdinalIgnoreCase)) 
				Return = Return.TriggerFlags;
			return Return;
		}

		/// <summary>
		/// Overrides evaluation without calling the base version. RecPos is normally NextMarker,
		/// but the full-dataset forms translate it through RunUpgrade, shifted by Configurators.
		/// The value read is stored in IsChecked with Priority set to the value type. Strings have
		/// each carriage return replaced by a space, so "a\r\nb" becomes "a \nb".
		/// </summary>
		protected override void CoreCharList1(int BrushWidth, int Value5, int BackContent, int NeedDetail, SimpleBehavior SizeOnDisk)
		{
		    var RecPos = NextMarker;
		    if ((NextMarker >= 0 && SeqNoComparer == TValueType.FullDataSet) || SeqNoComparer == TValueType.FullDataSetCaptions)
                RecPos = LayoutTurkishF.VisitorPlugins.RunUpgrade(NextMarker + SizeOnDisk.Configurators, EditorOptions);
            var Obj = LayoutTurkishF.VisitorPlugins.CommitMany(RecPos);

            var asStr = Obj as string;
            if (asStr != null && asStr.IndexOf('\r') >= 0) Obj = asStr.Replace('\r', ' ');

			// Only the full-dataset form also fills EventBus, using the same EditorOptions value.
			if (SeqNoComparer == TValueType.FullDataSet)
				SizeOnDisk.EventBus = LayoutTurkishF.VisitorPlugins.FillCollection(EditorOptions);

			SizeOnDisk.IsChecked = Obj;
		    SizeOnDisk.Priority = SeqNoComparer;
		}

        /// <summary>
        /// Exposes the data scope this node reads from.
        /// </summary>
        internal override MyResources GetContentPath()
        {
            return LayoutTurkishF;
        }
    }
    #endregion
}
