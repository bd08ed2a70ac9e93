/*
 * Builds report tag values that change the output workbook or supply a cell value when a tag is
 * evaluated. The workbook-changing ones set sheet visibility, merge cells, insert horizontal page
 * breaks, or set autofit and automatic page break settings. The others return data set fields, row
 * counts and positions, captions, fixed properties and lookups. Each class derives from
 * ReadIndexStats, most check their tag arguments once in the constructor and keep the results in
 * fields, and each overrides ReadXmlString to apply them. ReadXmlString gets four position
 * integers and an UpdateHelper; the value producers write FdReservedMask and NodeFactory, and the
 * others act on FileBlobType or Defines when set. OrderStatusDto.EatWhitespace parses a data set
 * field reference and decides which class to build.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using FlexCel.Core;

		
namespace FlexCel.Report
{
    #region StringPadder
    internal class StringPadder: ReadIndexStats
    {
        /// <summary>
        /// Visibility chosen once in the constructor and applied to the output sheet on every
        /// evaluation.
        /// </summary>
        private readonly TXlsSheetVisible NoData;

        internal StringPadder(string ReadWindow, TOneCellValue AutoLoggerName, TRichString[] CopyId, ExcelFile MsgTypeId, SetterBinder HasPublicKey, PullOperation SkipFrames, FlexCelReport DefaultSize) : base(ReadWindow, TValueType.SheetVisible, -1)
        {
            // Only the first tag argument is read; it is flattened to plain text and trimmed, so
            // surrounding spaces do not break the keyword match.
            string Text = FlexCel.Core.Logger.MakeResult(CopyId[0]).Trim();
            NoData = ImportString(Text);
        }

        private static TXlsSheetVisible ImportString(string IsFlaged)
        {
            // Matching is case-insensitive and accepts only the show, hide and very-hide keywords;
            // anything else goes to ErrInvalidSheetVisibleParameters with the three accepted
            // keywords listed.
            if (string.Equals(IsFlaged, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Visible;
            if (string.Equals(IsFlaged, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Hidden;
            if (string.Equals(IsFlaged, ReportTag.StrVeryHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.VeryHidden;

            FlxMessages.ThrowException(FlxErr.ErrInvalidSheetVisibleParameters, IsFlaged, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrVeryHide);
            // This return follows ThrowException so every code path of the method returns a value.
            return TXlsSheetVisible.Visible;
        }


        protected override void ReadXmlString(int IsNullable, int NextPage, int ReadCallCount, int ForwardEmails, UpdateHelper SearchPattern)
        {
            // Visibility is set only when there is an output file in FileBlobType; the base
            // evaluation runs either way.
            if (SearchPattern.FileBlobType != null)
            {
                SearchPattern.FileBlobType.SheetVisible = NoData;
            }
            base.ReadXmlString(IsNullable, NextPage, ReadCallCount, ForwardEmails, SearchPattern);
        }
    }
    #endregion

    #region BraceStyle
    internal class BraceStyle: ReadIndexStats
    {
        /// <summary>
        /// Stays at its default unless the first argument is the autofit-on keyword; the
        /// autofit-off keyword leaves it at that default.
        /// </summary>
        private readonly V2Loader Label3;
        private readonly bool AllocSize;
        /// <summary>
        /// Adjustment factor as a fraction: a blank argument gives 1.0, and "110" gives 110 / 100 =
        /// 1.1.
        /// </summary>
        private readonly double LuisAction;
        /// <summary>
        /// Fixed adjustment as a whole number; blank gives 0.
        /// </summary>
        private readonly int EventA;
        /// <summary>
        /// Not readonly because ToFloat64 writes it while the constructor runs.
        /// </summary>
        private TAutofitMerged BlockIndex;

        internal BraceStyle(string HasStackTrace, TOneCellValue MessageOrdinal, string PrimaryMail, string Transition, string TabsToSpaces, string IsLeaf, string PrivateBinPath) :
            base(HasStackTrace, TValueType.AutofitSettings, -1)
        {
            // Two keywords are accepted here, compared without case; the keep-autofit argument
            // after it has no default, so a blank value there is rejected too.
            if (string.Equals(PrimaryMail, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
                Label3 = V2Loader.DwSize;
            else if (!string.Equals(PrimaryMail, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, PrimaryMail, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);			
			
            if (string.Equals(Transition, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
                AllocSize = true;
            else if (string.Equals(Transition, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
                AllocSize = false;
            else
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Transition, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

            if (TabsToSpaces == null || TabsToSpaces.Length == 0)
                LuisAction = 1.0;
            else
            {
                double t;
                // Numbers are parsed with the invariant culture, so "92.5" is read the same under
                // any regional setting.
                if (FlexCel.Core.Address.AsNumberValue(TabsToSpaces, CultureInfo.InvariantCulture, out t))
                    LuisAction = t / 100;
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, TabsToSpaces);
            }

            if (IsLeaf == null || IsLeaf.Length == 0)
                EventA = 0;
            else
            {
                double i;
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // neighbour: "2.5" gives 2 and "3.5" gives 4.
                if (FlexCel.Core.Address.AsNumberValue(IsLeaf, CultureInfo.InvariantCulture, out i))
                    EventA = Convert.ToInt32(i);
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, IsLeaf);
            }
			
			// A blank merged-cell mode means OnLastCell; the "none" and "balanced" keywords return
			// early, and the first and last forms are tried next.
			if (PrivateBinPath == null || PrivateBinPath.Length == 0) BlockIndex = TAutofitMerged.OnLastCell;
			else
			{
				if (string.Equals(PrivateBinPath, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase)) {BlockIndex = TAutofitMerged.None; return;}
				if (string.Equals(PrivateBinPath, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase)) {BlockIndex = TAutofitMerged.Balanced; return;}
				// Five values are passed, so the allowed offsets after "+" are 0 to 4; for example
				// first keyword followed by "+2" selects OnThirdCell.
				if (ToFloat64(PrivateBinPath, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
                    return;
                // The last keyword uses "-" the same way: "-1" selects OnLastCellMinusOne and a
                // bare last keyword selects OnLastCell.
                if (ToFloat64(PrivateBinPath, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
					return;

                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, PrivateBinPath, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}
        }
		
		/// <summary>
		/// Returns false only when the text does not start with the given keyword, so the caller
		/// can try the next form; once the keyword matches, any malformed suffix is raised as
		/// ErrInvalidAutoFitMerged. A match stores the chosen value in BlockIndex and returns true.
		/// </summary>
		private bool ToFloat64(string PrevTokenKind, string SignUpLinkText, string JsonEncode, params TAutofitMerged[] ExampleUrl)
		{
			if (!PrevTokenKind.StartsWith(SignUpLinkText, StringComparison.OrdinalIgnoreCase)) return false;
			
			// What follows the keyword, trimmed; empty means the keyword was used alone and the
			// first candidate is taken.
			string AutofitModeNo = PrevTokenKind.Substring(SignUpLinkText.Length).Trim();
            if (AutofitModeNo.Length == 0)
			{
				BlockIndex = ExampleUrl[0];
				return true;
			}
			
			// The sign check is ordinal, so only the exact sign character passed in is accepted.
			if (!AutofitModeNo.StartsWith(JsonEncode, StringComparison.Ordinal)) 
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, PrevTokenKind, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            }
            // Drops the sign so only the number is parsed.
            AutofitModeNo = AutofitModeNo.Substring(1);

            double t;
            if (FlexCel.Core.Address.AsNumberValue(AutofitModeNo, CultureInfo.InvariantCulture, out t))
            {
                // The parsed number is rounded to an int and must index into the candidates; with
                // five candidates "+5" or "-7" is rejected.
                int val = Convert.ToInt32(t);
                if (val < 0 || val >= ExampleUrl.Length)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, PrevTokenKind, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                }

                BlockIndex = ExampleUrl[val];
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, PrevTokenKind, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            // This return follows ThrowException so every code path of the method returns a value.
            return false;
		}


        protected override void ReadXmlString(int AddressExample, int HasParams, int NewImageWidth, int ValueAsInt, UpdateHelper LockTime)
        {
            // The base evaluation runs first here; after it, all five autofit settings are copied
            // onto Defines when it exists.
            base.ReadXmlString(AddressExample, HasParams, NewImageWidth, ValueAsInt, LockTime);
            if (LockTime.Defines != null)
            {
                LockTime.Defines.ScoreThreshold = Label3;
                LockTime.Defines.AwaitCapable = LuisAction;
                LockTime.Defines.CmdLineArgsVar = EventA;
                LockTime.Defines.Unreachable502 = AllocSize;
                LockTime.Defines.TestSubject = BlockIndex;
            }
        }
    }
    #endregion

    #region DbReference

    internal class DbReference : ReadIndexStats
    {
        /// <summary>
        /// Corner rows and columns of the range to merge, top-left then bottom-right; they are set
        /// in the constructor for a named range or rewritten on each evaluation from the evaluated
        /// text.
        /// </summary>
        private int CntThreads, Second, StdOutWriter, Dropdown;
        /// <summary>
        /// Expression giving the range text; null when the constructor already found a matching
        /// named range.
        /// </summary>
        private readonly TOneCellValue FlashKey;
        internal DbReference(ExcelFile TheImage, SetterBinder NavigateUri, PullOperation HttpSession, FlexCelReport Author, string ArgumentCount, TOneCellValue LabelIndent, string GitRepoRoot)
            : base(ArgumentCount, TValueType.MergeRange, -1)
        {
            // A named range is taken as fixed and needs no expression; otherwise the argument is
            // compiled so it can be evaluated per cell.
            if (EnumFieldsTest(TheImage, GitRepoRoot)) return;

            int fieldCount = -1;
            FlashKey = RecType.GetInterceptor(GitRepoRoot, TheImage, NavigateUri, fieldCount, HttpSession, Author);
        }

        /// <summary>
        /// Looks up the name first on the active sheet and then with sheet index 0; on success
        /// copies its four bounds into the fields and returns true, else leaves them and returns
        /// false.
        /// </summary>
        private bool EnumFieldsTest(ExcelFile BindingCreator, string LibraryVersion)
        {
            TXlsNamedRange NamedRange = BindingCreator.GetNamedRange(LibraryVersion, -1, BindingCreator.ActiveSheet);
            if (NamedRange == null) NamedRange = BindingCreator.GetNamedRange(LibraryVersion, -1, 0);

            if (NamedRange != null)
            {
                CntThreads = NamedRange.Top;
                Second = NamedRange.Left;
                StdOutWriter = NamedRange.Bottom;
                Dropdown = NamedRange.Right;
                return true;
            }
            return false;
        }

        protected override void ReadXmlString(int IsFixed, int Lastname, int ReflectionName, int DialogState, UpdateHelper OptionalValue)
        {

            if (FlashKey != null)
            {
                // It is faster to eval the entire string and then split it.
                UpdateHelper vi = new UpdateHelper();
                // The first two position arguments are passed on and the two offsets are given as
                // zero, since offsets are added when merging below.
                FlashKey.AndTest(IsFixed, Lastname, 0, 0, vi);
                string NamedRange = FlexCel.Core.Logger.MakeResult(vi.FdReservedMask);
                // The evaluated text is first tried as a named range in the output file; only when
                // that fails is it parsed as a cell reference.
                if (OptionalValue.FileBlobType != null && !EnumFieldsTest(OptionalValue.FileBlobType, NamedRange))
                {
                    // Splits on the formula range separator; one part is a single cell and two
                    // parts are a range, any other count raises ErrInvalidRef.
                    string[] Reference = NamedRange.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    if (Reference == null || (Reference.Length != 2 && Reference.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, NamedRange);
                    TCellAddress ret = new TCellAddress(Reference[0]); //This supports 'A1:C10' and also 'B9'
                    CntThreads = ret.Row; Second = ret.Col;

                    // For a single cell such as "B9", ret is not replaced, so the bottom-right
                    // corner equals the top-left and the merge covers one cell.
                    if (Reference.Length > 1)
                        ret = new TCellAddress(Reference[1]);

                    StdOutWriter = ret.Row;
                    Dropdown = ret.Col;
                }
            }

            if (OptionalValue.FileBlobType != null)
            {
                // Rows get the third argument and columns the fourth; checked arithmetic makes an
                // int overflow throw instead of wrapping to a negative coordinate.
                checked
                {
                    OptionalValue.FileBlobType.MergeCells(CntThreads + ReflectionName, Second + DialogState, StdOutWriter + ReflectionName, Dropdown + DialogState);
                }
            }

            base.ReadXmlString(IsFixed, Lastname, ReflectionName, DialogState, OptionalValue);
        }
    }
    #endregion

    #region SeatAssignment

    /// <summary>
    /// Takes no settings; the tag only marks where a horizontal page break goes.
    /// </summary>
    internal class SeatAssignment : ReadIndexStats
    {
        internal SeatAssignment(string ChildPopup, TOneCellValue Parameters)
            : base(ChildPopup, TValueType.HPageBreak, -1)
        {
        }

        protected override void ReadXmlString(int Friction, int EventParsing, int Durable, int FlowDirection, UpdateHelper LastIndexSize)
        {
            if (LastIndexSize.FileBlobType != null)
            {
                // Break row is first plus one plus third argument, so 4 and 2 give row 7; checked
                // arithmetic throws on overflow.
                LastIndexSize.FileBlobType.InsertHPageBreak(checked(Friction + 1 + Durable), true);
            }
            base.ReadXmlString(Friction, EventParsing, Durable, FlowDirection, LastIndexSize);
        }
    }
    #endregion

    #region SubItemDto
    internal class SubItemDto : ReadIndexStats
    {
        /// <summary>
        /// Percentages from 0 to 100; the defaults are 20 for the first argument and 95 for the
        /// second.
        /// </summary>
        private readonly int Serializable, ShowVersionCmd;
        internal SubItemDto(string Profile, TOneCellValue IsInt64, string ToFormat, string ImageLoader)
            : base(Profile, TValueType.AutoPageBreaks, -1)
        {
            ShowVersionCmd = ProjectFields(ToFormat, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
            Serializable = ProjectFields(ImageLoader, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
        }

        /// <summary>
        /// Returns the default when the text is null or empty; otherwise parses it with the
        /// invariant culture. Casting to int drops the fraction, so "50.9" gives 50, and the
        /// checked cast throws on values outside the int range. Results below 0 or above 100 go to
        /// the error passed in.
        /// </summary>
        private static int ProjectFields(string TagSets, int VolumeInfo, FlxErr VisualLines)
        {
            int fval = -1;
            if (TagSets == null || TagSets.Length == 0)
            {
                fval = VolumeInfo;
            }
            else
            {
                double t;
                if (FlexCel.Core.Address.AsNumberValue(TagSets, CultureInfo.InvariantCulture, out t))
                {
                    fval = checked((int)t);
                }
                else
                    FlxMessages.ThrowException(VisualLines, TagSets);
            }

            if (fval < 0 || fval > 100) FlxMessages.ThrowException(VisualLines, TagSets);
            return fval;
        }

        /// <summary>
        /// Splits the tag into at most two arguments; a missing one becomes an empty string, which
        /// ProjectFields turns into its default.
        /// </summary>
        internal static SubItemDto GetContentNode(TRichString MaxValueCount, TOneCellValue OtherValue, TRichString TrackingCommit)
        {
            List<TRichString> parameters = new List<TRichString>();
            RecType.AddPutRoute(MaxValueCount, TrackingCommit, parameters);

            // More than two arguments is rejected rather than ignored.
            if (parameters.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, MaxValueCount);

            string s1;
            if (parameters.Count < 1) s1 = "";
            else s1 = FlexCel.Core.Logger.MakeResult(parameters[0]);

            string s2;
            if (parameters.Count < 2) s2 = "";
            else s2 = FlexCel.Core.Logger.MakeResult(parameters[1]);


            return new SubItemDto(MaxValueCount.ToString(), OtherValue, s1, s2);
        }

        protected override void ReadXmlString(int RenderResult, int ExceptionInfo, int LockType, int Component1, UpdateHelper DeleteEmails)
        {
            // Runs the base evaluation and then copies both percentages onto the helper each time.
            base.ReadXmlString(RenderResult, ExceptionInfo, LockType, Component1, DeleteEmails);
            DeleteEmails.Media = ShowVersionCmd;
            DeleteEmails.RepoHookWrite = Serializable;
        }
    }
    #endregion

        #region OrderStatusDto
    internal class OrderStatusDto : ReadIndexStats
    {
        /// <summary>
        /// Data source node passed in by the factory; it is read here and returned from
        /// ThreadCulture.
        /// </summary>
        [Borrower]
        private readonly PullOperation InputPolicy;
        /// <summary>
        /// Column index, or -1 for the row count and -2 for the row position; the second field is
        /// the caption index for a full data set, else 0.
        /// </summary>
        private readonly int ExactArity, MaxEvents;

        private OrderStatusDto(string PostProperty, TOneCellValue InKeyword, PullOperation LogEvent, int RemovePrefix, int CurrentDomain, TValueType SendEmails, int Megaphone)
            : base(PostProperty, SendEmails, CurrentDomain)
        {
            InputPolicy = LogEvent;
            ExactArity = RemovePrefix;
            MaxEvents = Megaphone;
        }

        /// <summary>
        /// Searches only the direct children of the given node, not its parents, and takes the
        /// first one with a non-null ModeKind whose name matches without case.
        /// </summary>
        internal static PullOperation WriteBody(PullOperation DisposeCalled, string SkillIds)
        {
            if (DisposeCalled == null || DisposeCalled.HourlyWage == null) return null;

            for (int i = 0; i < DisposeCalled.HourlyWage.ArrayProperty; i = checked(i + 1))
            {
                PullOperation node = DisposeCalled.HourlyWage[i];
                if (node != null && node.ModeKind != null && string.Equals(node.FubuRequest, SkillIds, StringComparison.OrdinalIgnoreCase))
                    return node;
            }

            return null;
        }
        /// <summary>
        /// Splits a tag into data source name, field name and the rich parameter text after
        /// ParamDelim. When there is no separator and OutputProp is false, ErrMemberNotFound is
        /// raised. When there is no separator and OutputProp is true, the whole text comes back as
        /// the name with null field and parameter.
        /// </summary>
        internal static void HandleTake(TRichString RawBytes, out string HasChildNodes, out string ObjectsLoaded, out TRichString CheckSum, bool OutputProp)
        {

            string s = RawBytes.ToString();
            // Counts marker characters stripped from the start of the text, so the offset into the
            // unstripped RawBytes can be computed at the end.
            int dbnameLen = 0;
            int p = s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            // A name enclosed in the start and end markers may itself contain the separator;
            // InitializeTest strips the markers and moves p to the separator that follows them.
            InitializeTest(ReportTag.DbSeparator, ref s, ref p, ref dbnameLen);

            if (p < 0)
            {
                if (!OutputProp) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, s);
                HasChildNodes = s; //if !ThrowExceptionIfNotFound, we return the full string as DataSourceName.
                ObjectsLoaded = null; CheckSum = null;
                return;
            }

            HasChildNodes = s.Substring(0, p);
            string fs = s.Substring(checked(p + 1));

            int param = fs.IndexOf(ReportTag.ParamDelim);
            // The field part may be enclosed in markers too; its removed length is added to the
            // same running count.
            InitializeTest(ReportTag.ParamDelim.ToString(), ref fs, ref param, ref dbnameLen);
            ObjectsLoaded = param < 0 ? fs : fs.Substring(0, param);
            // Taken from RawBytes rather than the plain string, so rich text formatting in the
            // parameter part is kept.
            CheckSum = param < 0 ? null : RawBytes.Substring(checked(dbnameLen + p + 1 + param + 1));
        }

        /// <summary>
        /// Changes nothing unless the text starts with the start marker. When the end marker is
        /// directly followed by the delimiter, both markers are removed and the delimiter index is
        /// adjusted. When the text instead ends with the end marker, both markers are trimmed and
        /// the index becomes -1, meaning no delimiter. In both cases the removed marker length is
        /// added to the running count.
        /// </summary>
        private static void InitializeTest(string AvatarUrl, ref string TokenGenerator, ref int IsBsonSymbol, ref int SmtpUserName)
        {
            if (TokenGenerator.StartsWith(ReportTag.StrDbStart))
            {
                int WriteUrl = TokenGenerator.IndexOf(ReportTag.StrDbEnd + AvatarUrl, StringComparison.Ordinal);

                if (WriteUrl > 0)
                {
                    TokenGenerator = TokenGenerator.Remove(WriteUrl, ReportTag.StrDbEnd.Length);
                    TokenGenerator = TokenGenerator.Substring(ReportTag.StrDbStart.Length);
                    IsBsonSymbol = checked(WriteUrl - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1);
                    SmtpUserName = checked(SmtpUserName + (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length));
                    return;
                }

                if (TokenGenerator.EndsWith(ReportTag.StrDbEnd))
                {
                    TokenGenerator = TokenGenerator.Substring(ReportTag.StrDbStart.Length, checked(TokenGenerator.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length));
                    IsBsonSymbol = -1;
                    SmtpUserName = checked(SmtpUserName + (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length));
                }
            }
        }

        /// <summary>
        /// Builds the value for one data set field reference. Captions go to DtoType and the row
        /// count, row position and full data set names get their own OrderStatusDto modes. An
        /// unknown field that has parameter text becomes an expression. When OutputCache is true, a
        /// missing data source is created as an empty one instead of raising an error.
        /// </summary>
        internal static ReadIndexStats EatWhitespace(ExcelFile SequencePoint, SetterBinder WriteWindow, int IdMemberMap, TOneCellValue CacheDecorator, TRichString WrappedNode,
            PullOperation ResourceId, int FrameIndex, FlexCelReport Employer, bool OutputCache)
        {
            TRichString trstrip = FlxUtils.UnQuoteRich(WrappedNode, ReportTag.StrQuote);
            string strip = trstrip.ToString();

            string dbName, fieldName;
            TRichString checksum;

            HandleTake(trstrip, out dbName, out fieldName, out checksum, false);

            // The captions name is recognised alone or after a dot, and is handled before any data
            // source lookup.
            if (string.Equals(fieldName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || fieldName.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
                return new DtoType(strip, CacheDecorator, dbName, FrameIndex, Employer, fieldName);


            // Looks through the given node and its Converted chain for a node with this name.
            PullOperation mydb = MiDarkGreen(ResourceId, dbName);

            // A row count is also searched among the children; if none has data, an empty data
            // source is made over the single cell range 1,1,1,1 and passed to the node's
            // HourlyWage.IsUnicode, so there is always a node to count.
            if (string.Equals(fieldName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
            {
                if (mydb == null || mydb.ModeKind == null) mydb = WriteBody(ResourceId, dbName);
                if (mydb == null || mydb.ModeKind == null)
                {
                    // Creates an anonymous object
                    TypeCast ds = Employer.CreateText(dbName, strip);
                    mydb = new PullOperation(RouterDialog.GetFile(Employer), ds.CreateServer(ResourceId, Employer.Packaging, Employer.ChunkUpper), ResourceId, 
                        new TXlsCellRange(1,1,1,1), dbName, CorDebugClass.MHWNDSource, false, dbName, false);

                    if (ResourceId != null) ResourceId.HourlyWage.IsUnicode(mydb);
                }

                return new OrderStatusDto(strip, CacheDecorator , mydb, -1, FrameIndex, TValueType.DataSet, 0);
            }

            //Creates an anonymous object too.
            if (mydb == null || mydb.ModeKind == null)
            {
                if (OutputCache)
                {
                    TypeCast ds = Employer.CreateText(dbName, strip);
                    mydb = new PullOperation(RouterDialog.GetFile(Employer), ds.CreateServer(ResourceId, Employer.Packaging, Employer.ChunkUpper), ResourceId, new TXlsCellRange(1, 1, 1, 1), dbName, CorDebugClass.MHWNDSource, false, dbName, false);
                    if (ResourceId != null) ResourceId.HourlyWage.IsUnicode(mydb);
                }

            }

            bool IsRowPos = string.Equals(fieldName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
            bool IsFullDs = string.Equals(fieldName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || fieldName.EndsWith("."+ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

            int col = -1;
            if (mydb != null && mydb.ModeKind != null) col = mydb.ModeKind.UsingJobData(fieldName);
            // Reached when there is no data or the name is not a column and not one of the special
            // names.
            if (mydb == null || mydb.ModeKind == null || (col < 0 && !IsRowPos && !IsFullDs))
            {
                // Without parameter text the error depends on what failed: no node, a node with no
                // data, or a missing column.
                if (checksum == null)
                {
                    if (mydb == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dbName, strip);
                    if (mydb.ModeKind == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, strip);
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldName, mydb.ModeKind.CheckpointData);
                }

                // With parameter text, the parameter part is compiled through RecType and wrapped
                // in a ToolBoxPad instead of reading a column.
                return new ToolBoxPad(strip, CacheDecorator, RecType.GetInterceptor(RecType.LengthIs60(SequencePoint, checksum, ref IdMemberMap), SequencePoint, WriteWindow, IdMemberMap, ResourceId, Employer), FrameIndex);
            }
            
            if (IsRowPos)
                return new OrderStatusDto(strip, CacheDecorator , mydb, -2, FrameIndex, TValueType.DataSet, 0);
			
			if (IsFullDs)
				return new OrderStatusDto(strip, CacheDecorator , mydb, 0, FrameIndex, TValueType.FullDataSet, mydb.ModeKind.OnViewCreate(fieldName));

            return new OrderStatusDto(strip, CacheDecorator , mydb, col, FrameIndex, TValueType.DataSet, 0);
        }

        /// <summary>
        /// Follows Converted links from the start node and returns the first whose name matches
        /// without case, or null when the chain ends.
        /// </summary>
        private static PullOperation MiDarkGreen(PullOperation OpenRecent, string FolderSize)
        {
            PullOperation my = OpenRecent;

            while (my != null && !string.Equals(my.FubuRequest, FolderSize, StringComparison.OrdinalIgnoreCase))
            {
                my = my.Converted;
            }

            return my;
        }

        /// <summary>
        /// Writes the value itself and does not call the base method.
        /// </summary>
        protected override void ReadXmlString(int UtcInstance, int KeepFileOpen, int UseModalUi, int MultiMedia, UpdateHelper MappedId)
        {
            int fieldCol = ExactArity;
            // For a full data set the column is not fixed; it is worked out on each call from the
            // stored index plus the helper's ExtraMembers and the caption index.
            if ((ExactArity >= 0 && LockSlim == TValueType.FullDataSet) || LockSlim == TValueType.FullDataSetCaptions)
                fieldCol = InputPolicy.ModeKind.GetChangeSets(checked(ExactArity + MappedId.ExtraMembers), MaxEvents);

            object result = InputPolicy.ModeKind.ArrayFields(fieldCol);

            string s = result as string;
            // Carriage returns in text values become spaces; line feeds are left.
            if (s != null && s.IndexOf('\r') >= 0)
                result = s.Replace('\r', ' ');

            // In full data set mode Correct also receives the count that ParseQuery gives for the
            // stored caption index.
            if (LockSlim == TValueType.FullDataSet) MappedId.Correct = InputPolicy.ModeKind.ParseQuery(MaxEvents);

            MappedId.FdReservedMask = result;
            MappedId.NodeFactory = LockSlim;
        }

        /// <summary>
        /// Exposes the data source node to callers that need it.
        /// </summary>
        internal override PullOperation ThreadCulture()
        {
            return InputPolicy;
        }
    }
    #endregion

    #region DtoType
    internal class DtoType : ReadIndexStats
    {
        /// <summary>
        /// Owned here and disposed in Dispose.
        /// </summary>
        private readonly EventModel NextInLML;
        private readonly int ConnectionId;
        /// <summary>
        /// Fails with ErrDataSetNotFoundInExpression when the name is unknown or its table is null;
        /// otherwise wraps the table and keeps the index OnViewCreate gives for the field text.
        /// </summary>
        internal DtoType(string IntProperty1, TOneCellValue Operands, string KeysPerIndex, int SendCalls, FlexCelReport ArchiveEvery, string GotDefault): base(IntProperty1, TValueType.FullDataSetCaptions, SendCalls)
        {
            TypeCast Node = ArchiveEvery.SameValue(KeysPerIndex);
            if (Node == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, KeysPerIndex, string.Empty);
            VirtualDataTable dt = Node.OffLabel;
            if (dt == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, KeysPerIndex, string.Empty);
            NextInLML = new EventModel(KeysPerIndex, dt, ArchiveEvery.Packaging, ArchiveEvery.ChunkUpper, null, string.Empty, ArchiveEvery);
            ConnectionId = NextInLML.OnViewCreate(GotDefault);
        }

        protected override void ReadXmlString(int WholeWords, int InternalHttpIp, int IsSuccess, int BlobType, UpdateHelper Negotiate)
        {
            base.ReadXmlString(WholeWords, InternalHttpIp, IsSuccess, BlobType, Negotiate);
            // Correct gets the count ParseQuery returns; when it is zero or less, the value is
            // cleared to null.
            Negotiate.Correct = NextInLML.ParseQuery(ConnectionId);

            // When positive, the value is the text read at the column GetChangeSets picks from
            // ExtraMembers and the stored index.
            if (Negotiate.Correct > 0) Negotiate.FdReservedMask = NextInLML.ReadCString(NextInLML.GetChangeSets(Negotiate.ExtraMembers, ConnectionId));
            else Negotiate.FdReservedMask = null;
        }


        protected override void Dispose(bool Underscores)
        {
            // The finally block makes sure the base dispose runs even if disposing the inner
            // object throws.
            try
            {
                if (Underscores && NextInLML != null)
                {
                    NextInLML.Dispose();
                }
            }
            finally
            {
                base.Dispose(Underscores);
            }
        }
    }
    #endregion

    #region RoleTransfer
    internal class RoleTransfer : ReadIndexStats
    {
        internal object AcceptValue;

        /// <summary>
        /// A fixed value: carriage returns in a string are changed to spaces once here, so each
        /// evaluation only copies the stored object.
        /// </summary>
        internal RoleTransfer(string Bodychassis, TOneCellValue HasSymbols, object ABoolean, int ResizePalette)
            : base(Bodychassis, TValueType.Property, ResizePalette)
        {
            object r = ABoolean;

            string s = r as string;
            if (s != null && s.IndexOf('\r') >= 0)
                r = s.Replace('\r', ' ');

            AcceptValue = r;
        }

        /// <summary>
        /// Ignores positions and does not call the base method; every cell gets the same value.
        /// </summary>
        protected override void ReadXmlString(int OptionValues, int InStream, int HasRows, int TopIntentScore, UpdateHelper MaxSideLength)
        {
            MaxSideLength.FdReservedMask = AcceptValue;
            MaxSideLength.NodeFactory = LockSlim;
        }
    }
    #endregion

    #region AjaxExtensions
    internal class AjaxExtensions: ReadIndexStats
    {
        /// <summary>
        /// Expression for the lookup key; disposed here, while the data source in GitExeName is
        /// not.
        /// </summary>
        private readonly TOneCellValue ArgNamesCache;
        [Borrower]
        private readonly TypeCast GitExeName;
        private readonly TLookupFieldDefinition IsHidden;

        /// <summary>
        /// Resolves the data source and result column by name, raising
        /// ErrDataSetNotFoundInExpression or ErrColumNotFound, and builds the key column list
        /// before any evaluation.
        /// </summary>
        private AjaxExtensions(string LifetimeEvent, TOneCellValue CurrentTokens,
            string MessageList, string AreaName, TOneCellValue Favicon, string ProfileFields, int Declaration, FlexCelReport OsVersion, string Street1)
        : base(LifetimeEvent, TValueType.Lookup, Declaration)
        {
            ArgNamesCache = Favicon;
            GitExeName = OsVersion.SameValue(MessageList);
            if (GitExeName == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, MessageList, Street1);

            int ValidationType = GitExeName.OffLabel.GetColumn(ProfileFields);
            if (ValidationType < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ProfileFields, MessageList);

            IsHidden = new TLookupFieldDefinition(BalanceRight(GitExeName.OffLabel, AreaName, MessageList), ValidationType, AreaName);
        }

        /// <summary>
        /// Splits the key names on commas and trims each; "Id, Code" gives two column indexes in
        /// that order. Any unknown name raises ErrColumNotFound with the data source name.
        /// </summary>
        private int[] BalanceRight(VirtualDataTable CopiedFiles, string UnexpectedType, string Object1)
        {
            if (UnexpectedType == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
            string[] Keys = UnexpectedType.Split(',');
            if (Keys.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
            int[] Indexes = new int[Keys.Length];
            for (int i = 0; i < Indexes.Length; i = checked(i + 1))
            {
                string s = Keys[i].Trim();
                int Index = CopiedFiles.GetColumn(s);
                if (Index < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, s, Object1);
                Indexes[i] = Index;
            }

            return Indexes;
        }

        /// <summary>
        /// The finally block makes sure the base dispose runs even if disposing the key expression
        /// throws.
        /// </summary>
        protected override void Dispose(bool ModulesFolder)
        {
            try
            {
                if (ModulesFolder && ArgNamesCache != null)
                {
                    ArgNamesCache.Dispose();
                }
            }
            finally
            {
                base.Dispose(ModulesFolder);
            }
        }

        /// <summary>
        /// Reads four arguments: data source name, key column names, key expression and result
        /// column name. The key expression is compiled through RecType with I3 passed by reference.
        /// </summary>
        internal static AjaxExtensions TestPopFirst(ExcelFile IsFreeOfCharge, SetterBinder UniqueID, PullOperation ThreadCount, FlexCelReport ModulePath, TOneCellValue ResultString,
            TRichString IsExplicit, TRichString DelaySign)
        {
            TRichString[] param = new TRichString[4];
            int I3 = -1;
            RecType.GetModule(IsExplicit, DelaySign, param);

            int FontType = -1;
            // A font index is kept only when the first formatting run starts at the first
            // character; otherwise -1 is passed to the base.
            if (IsExplicit.RTFRunCount > 0 && IsExplicit.RTFRun(0).FirstChar == 0) FontType = IsExplicit.RTFRun(0).FontIndex;

            return new AjaxExtensions(IsExplicit.ToString(), 
                ResultString, 
                param[0].ToString(), 
                param[1].ToString(), 
                RecType.GetInterceptor(RecType.LengthIs60(IsFreeOfCharge, param[2].Trim(), ref I3), IsFreeOfCharge, UniqueID, I3, ThreadCount, ModulePath), 
                param[3].ToString(), FontType, ModulePath, IsExplicit.ToString());
        }

        protected override void ReadXmlString(int MessageBuilder, int SpriteImage, int UserMapper, int MySyntaxErrors, UpdateHelper ParentTreeView)
        {
            ParentTreeView.NodeFactory = LockSlim;

            // Key is evaluated into a new helper built from the caller's WriterSource, so the
            // caller's result is not overwritten before the lookup.
            UpdateHelper vi = new UpdateHelper(ParentTreeView.WriterSource);
            ArgNamesCache.AndTest(MessageBuilder, SpriteImage, UserMapper, MySyntaxErrors, vi);

            object userDefined = null;
            // An object array means several key columns are matched at once; any other result is
            // wrapped as a single key.
            if (vi.FdReservedMask is object[] keyValues)
                userDefined = GitExeName.OffLabel.Lookup(IsHidden, keyValues, GitExeName.Bundles);
            else userDefined = GitExeName.OffLabel.Lookup(IsHidden, new object[]{vi.FdReservedMask}, GitExeName.Bundles);

            // No match gives a null value.
            if (userDefined == null)
            {
                ParentTreeView.FdReservedMask = null;
                return;
            }

            object result = userDefined;

            // Carriage returns in a text result become spaces, the same as other field values.
            if (result is string s && s.IndexOf('\r') >= 0)
                result = s.Replace('\r', ' ');

            ParentTreeView.FdReservedMask = result;
        }
    }
    #endregion

}
