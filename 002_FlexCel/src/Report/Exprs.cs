/*
 * Defines the report-tag expression nodes and the record they write their results into.
 * ConfirmOrder is a formula parser. When it meets a report tag inside formula text, it parses the
 * tag into a TOneCellValue and pushes it as a TFormatDictionaries token, which
 * NancyModule.AccessibleRule later looks for. Emitter is the mutable result record that each
 * CaseExpr's FileDelete fills in. Schedule stores a constant value, and GlowBlendOp and
 * AuthorityType merge a format into the Emitter's range or cell target when one is attached.
 * LaunchpadBase sets an image size and NanoContainer sets an image position.
 */
using System;

using System.Globalization;

using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    #region AdoConstants
    /// <summary>
    /// Formula parser that also accepts embedded report tags; the three borrowed references below
    /// are handed unchanged to ThrowUtil.BinaryRead for every tag found.
    /// </summary>
    internal class ConfirmOrder : AdoConstants
    {
        [Borrower]
        private readonly PreludeScript Epochs;
        [Borrower]
        private readonly FlexCelReport BuildInEvents;
        [Borrower]
        private readonly PersonList Fwdref;

        internal ConfirmOrder(ExcelFile ShowLogo, string IsDefault, PreludeScript EndLocation, FlexCelReport AppliesTo, PersonList IsResuming)
            : base(ShowLogo, ShowLogo.ActiveSheet, false, IsDefault, true)
        {
            ImageIdField = 0xFFFF;

            Epochs = EndLocation;
            BuildInEvents = AppliesTo;
            Fwdref = IsResuming;
        }

        /// <summary>
        /// The base parser gets the first chance at each character, and only when it declines is
        /// the remaining text (Extrainfo) checked for a report tag. The length test only guarantees
        /// room for both markers plus at least one more character in the remaining text.
        /// </summary>
        protected override bool GetClassLayout(char MeetingLink)
        {
            if (base.GetClassLayout(MeetingLink)) return true;


            //only open brackets.
            string Tkns = Extrainfo;
            int i = 0;

            if (Tkns.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && Tkns.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                // After SetBehaviors the code treats index i as the last character of the tag,
                // which is why the tag text is Substring(0, i + 1).
                ThrowUtil.SetBehaviors(Tkns, ref i, true);

                TOneCellValue cv = ThrowUtil.BinaryRead(Tkns.Substring(0, i + 1), RelyingParty, Fwdref, -1, Epochs, BuildInEvents);

                // ShouldBeNull runs once for each of the i + 1 characters already parsed as the
                // tag, for example 10 times when i is 9, so the parser steps over them.
                for(int j = 0; j < i + 1; j++)
                {
                    ShouldBeNull();
                }

                // The parsed tag enters the token stream wrapped in TFormatDictionaries;
                // NancyModule.AccessibleRule recognises tags by exactly this wrapper.
                ExecuteInLock(new TFormatDictionaries(cv));

                return true;
            }

            return false;
        }
    }
    #endregion

    #region Emitter
    /// <summary>
    /// Mutable result record filled by TOneCellValue.TestBitmap and by CaseExpr.FileDelete
    /// overrides; callers such as LaunchpadBase.FileDelete and ETagRequest.IsDuplicate create a
    /// fresh one per evaluation and read CopyAborted afterwards.
    /// </summary>
    [Alias("Object", "TReportValue")]
    internal class Emitter
	{

		#region Fields
		internal int LinqKeywords;
		internal CV_CFL_DATA TotalEvents;
		internal CV_CFL_DATA WeekdayDate;
		/// <summary>
		/// CopyAborted holds the computed value and SENTINEL its kind; Schedule.FileDelete sets
		/// both together.
		/// </summary>
		internal object CopyAborted;
		internal TValueType SENTINEL;
		internal int ClassNameRegex;
		internal int Analytics;
        /// <summary>
        /// Image size set by LaunchpadBase.FileDelete; null after UnpackPointer.
        /// </summary>
        [Borrower]
		internal XmlResponse ReferenceRegex;
        /// <summary>
        /// Image position set by NanoContainer.FileDelete; UnpackPointer does not clear it.
        /// </summary>
        [Borrower]
		internal CommonTypes ParamCount;
        [Borrower]
        internal XmlBamlText OAKLEY1536;
        internal bool Polygons;
		internal bool SparseKey;
		internal bool GenderLabel;
		internal ObjMethod MaskErrors;
        [Borrower]
		internal SampleDialog NamesBuilder;
        [Borrower]
		internal OAuthReporting ScrollMode;

		/// <summary>
		/// Set to -1 by UnpackPointer, as is LinqKeywords.
		/// </summary>
		internal int ArrayOfArrays;
		internal int Conditional;

        [Borrower]
		internal ExcelFile FileReader;
        [Borrower]
        internal XFixupData SimpleOperand;
        /// <summary>
        /// Format targets that GlowBlendOp and AuthorityType merge into; each is skipped while
        /// null, as it is after construction.
        /// </summary>
        [Borrower]
		internal SparkleUI SlashChar;
        [Borrower]
		internal SparkleUI NameColumn;
		#endregion

		#region Creating / Destroying
		/// <summary>
		/// Starts from the reset state, then also clears the borrowed file and format targets,
		/// which UnpackPointer leaves alone.
		/// </summary>
		internal Emitter()
		{
			UnpackPointer();

            SimpleOperand = null;
            SlashChar = null;
            NameColumn = null;
			FileReader = null;
		}

		internal Emitter(OAuthReporting AddNewLines): this()
		{
			ScrollMode = AddNewLines;
		}

		#endregion

		#region Methods
		/// <summary>
		/// Resets only the per-evaluation results. Fields it does not name keep their values, for
		/// example FileReader, SlashChar, NameColumn, ParamCount and ScrollMode, so an Emitter
		/// reset this way keeps its attached targets.
		/// </summary>
		internal void UnpackPointer()
		{
			ArrayOfArrays = -1;
			Conditional = -1;
			LinqKeywords = -1;

			TotalEvents = null;
			WeekdayDate = null;
			CopyAborted = null;
			SENTINEL = TValueType.Comment;
			ClassNameRegex = 0;
			Analytics = 0;
			ReferenceRegex = null;
			GenderLabel = false;
			MaskErrors = ObjMethod.Closes;
		}

		#endregion
	}
	#endregion

	#region Schedule
		/// <summary>
		/// Constant node: the value is fixed when the node is built and copied into the Emitter on
		/// every evaluation.
		/// </summary>
		internal class Schedule: CaseExpr
		{
			#region Fields
			[Alias("TCellValue")]
			internal object InstanceId;
			#endregion

			#region Creating / Destroying
			internal Schedule(TOneCellValue AutoDetect, object ExecutingJobs): base("Constant", TValueType.Const, -1)
			{
				InstanceId = ExecutingJobs;
			}
			#endregion

			#region Methods
			/// <summary>
			/// Ignores the position arguments and does not call the base method; it writes the
			/// stored value and this node's DoAddTask kind straight into the Emitter.
			/// </summary>
			protected override void FileDelete(int TravelTime, int ServiceCfg, int HeadRevision, int MapReduce, Emitter ResetPalette)
			{
				ResetPalette.CopyAborted = InstanceId;
				ResetPalette.SENTINEL = DoAddTask;
			}
			#endregion
		}

		#endregion

    #region GlowBlendOp
    /// <summary>
    /// Tag node of kind FormatRange that carries the format to merge into the Emitter's range
    /// target.
    /// </summary>
    internal class GlowBlendOp : CaseExpr
    {
        #region Fields
        internal DockingManager HalfUp;
        #endregion

        #region Creating / Destroying
        internal GlowBlendOp(string Partitions, TOneCellValue IsAbsoluteUrl, DockingManager Statements)
            : base(Partitions, TValueType.FormatRange, -1)
        {
            HalfUp = Statements;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The merge into SlashChar happens only when a range target is attached; the base
        /// evaluation then runs in either case.
        /// </summary>
        protected override void FileDelete(int ProviderTypes, int CommandResult, int Valufffff, int ProactiveState, Emitter Recoverable)
        {
            if (Recoverable.SlashChar != null) Recoverable.SlashChar.UpdateByMask(HalfUp);
            base.FileDelete(ProviderTypes, CommandResult, Valufffff, ProactiveState, Recoverable);
        }

        #endregion
    }
    #endregion

    #region AuthorityType
    /// <summary>
    /// Tag node of kind FormatCell that carries the format to merge into the Emitter's cell target.
    /// </summary>
    internal class AuthorityType : CaseExpr
    {
        #region Fields
        internal DockingManager ANSIBStr;
        #endregion

        #region Creating / Destroying
        internal AuthorityType(string IsShiftMasked, TOneCellValue OnFailure, DockingManager Friend)
            : base(IsShiftMasked, TValueType.FormatCell, -1)
        {
            ANSIBStr = Friend;
        }

        /// <summary>
        /// Static factory taking the same arguments as the constructor.
        /// </summary>
        internal static AuthorityType TestSetHint(string WrappedMap, TOneCellValue ProfileValues, DockingManager Yellow)
        {
            return new AuthorityType(WrappedMap, ProfileValues, Yellow);
        }
        #endregion

        #region Methods

        protected override void FileDelete(int FakeContainer, int StreetNumber, int InlineCssFiles, int SubClassMaps, Emitter HasInterfaces)
        {
            // The merge into NameColumn happens only when a cell target is attached; the base
            // evaluation then runs in either case.
            if (HasInterfaces.NameColumn != null) HasInterfaces.NameColumn.UpdateByMask(ANSIBStr);
            base.FileDelete(FakeContainer, StreetNumber, InlineCssFiles, SubClassMaps, HasInterfaces);
        }

        #endregion
    }
    #endregion

    #region LaunchpadBase
    /// <summary>
    /// Image-size tag node. IsPressed holds the sizes known at parse time, and NoSpecInt, when set,
    /// is an expression whose result replaces the first size at evaluation time.
    /// </summary>
    internal class LaunchpadBase : CaseExpr
    {
        #region Fields
        internal XmlResponse IsPressed;
        private readonly TOneCellValue NoSpecInt;
        #endregion

        #region Creating / Destroying
        private LaunchpadBase(string WasDisposed, TOneCellValue InnerRoot, double CloseOutput, double IndexSizes, bool WideSpaceWidth, TOneCellValue ExitToken)
            : base(WasDisposed, TValueType.ImgSize, -1)
        {
            IsPressed = new XmlResponse(CloseOutput, IndexSizes, WideSpaceWidth);
            NoSpecInt = ExitToken;
        }

        /// <summary>
        /// Builds the node from the tag parameters in PurgingStore. Null or blank parameters give
        /// AlwaysRight true with both sizes left at 0; otherwise PerformClone splits the parameters
        /// into two parts.
        /// </summary>
        internal static LaunchpadBase Finish(ExcelFile MaxSideLength, PersonList HeaderFontSize, PreludeScript LocalInstance, FlexCelReport Projects, TOneCellValue EndRegex, 
                    TRichString SiteBase, TRichString PurgingStore)
        {
            bool AlwaysRight = false;
            TOneCellValue cv = null;
            double XSize = 0;
            double YSize = 0;

            if (PurgingStore == null || PurgingStore.ToString().Trim().Length == 0)
            {
                AlwaysRight = true;
            }
            else
            {
                TRichString[] rs = new TRichString[2];
                ThrowUtil.PerformClone(SiteBase, PurgingStore, rs);

                int err;
                // If ExpandNodes succeeds, the int it outputs becomes XSize at once. Otherwise the
                // first part is parsed as an expression kept in cv for evaluation later, and XSize
                // stays 0.
                if (FlexCel.Core.PathIsEmpty.ExpandNodes(rs[0].ToString(), out err))
                {
                    XSize = err;
                }
                else
                {
                    int df = -1;
                    cv = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(MaxSideLength, rs[0], ref df), MaxSideLength, HeaderFontSize, df, LocalInstance, Projects);
                }
                YSize = Convert.ToDouble(rs[1].ToString(), CultureInfo.InvariantCulture);
            }

            return new LaunchpadBase(SiteBase.ToString(), EndRegex, XSize, YSize, AlwaysRight, cv);
        }

        #endregion

        #region Methods

        /// <summary>
        /// With a dynamic first size, NoSpecInt is evaluated into a scratch Emitter and a new
        /// XmlResponse is built from the result, so the shared IsPressed is never changed.
        /// Convert.ToInt32 turns a null result into 0 and rounds a double to the nearest integer,
        /// with halves going to even (2.5 gives 2).
        /// </summary>
        protected override void FileDelete(int HasReturnLabel, int HasAutoIncPK, int IsInMemory,
            int RealmUrl, Emitter Pathname)
        {
            if (NoSpecInt != null)
            {
                Emitter Vs = new Emitter();
                NoSpecInt.TestBitmap(HasReturnLabel, HasAutoIncPK, IsInMemory, RealmUrl, Vs);
                Pathname.ReferenceRegex = new XmlResponse(Convert.ToInt32(Vs.CopyAborted, CultureInfo.CurrentCulture), IsPressed.Normalize, IsPressed.ParsedOperator);
            }
            else
            {
                // Static sizes: the same IsPressed instance is handed to every evaluation.
                Pathname.ReferenceRegex = IsPressed;
            }
            base.FileDelete(HasReturnLabel, HasAutoIncPK, IsInMemory, RealmUrl, Pathname);
        }

        #endregion
    }
    #endregion

    #region NanoContainer
    /// <summary>
    /// Image-position tag node; WorkingSet64 packs both alignments and the two optional offset
    /// expressions, and is handed to the Emitter on each evaluation.
    /// </summary>
    internal class NanoContainer : CaseExpr
    {
        #region Fields
        internal CommonTypes WorkingSet64;
        #endregion

        #region Creating / Destroying
        private NanoContainer(string CurrentDomain, TOneCellValue Arguments,
            NancyHandler Definition, CommentBug DefaultModel, TOneCellValue AgeSpecified, TOneCellValue PaddingLeft)
            : base(CurrentDomain, TValueType.ImgPos, -1)
        {
            WorkingSet64 = new CommonTypes(Definition, DefaultModel, AgeSpecified, PaddingLeft);
        }

        /// <summary>
        /// Splits the tag parameters into up to four parts: vertical alignment, horizontal
        /// alignment, then two offset expressions. A missing part keeps its default, so input with
        /// only the first two parts leaves Xc and Yc null.
        /// </summary>
        internal static NanoContainer JobPaused(ExcelFile KeysPerIndex, PersonList OrderDetails, PreludeScript CommandMode, FlexCelReport IsNonVariant, 
                        TOneCellValue GrantType, TRichString AlphaBlending, TRichString IsMacro)
        {
            NancyHandler Align = NancyHandler.ReadDirection;
            CommentBug AlignV = CommentBug.SpecificName;
            TOneCellValue Xc = null;
            TOneCellValue Yc = null;

            TRichString[] rs = new TRichString[4];
            ThrowUtil.GetSafeModel(AlphaBlending, IsMacro, rs, true);

            if (rs[0] != null) Align = TryCreateJoin(rs[0].ToString());
            if (rs[1] != null) AlignV = Accessors(rs[1].ToString());
            // Each offset expression gets its own df counter, filled by reference through
            // TestQueryIn.
            int df = -1;
            int df2 = -1;
            if (rs[2] != null) Xc = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(KeysPerIndex, rs[2], ref df), KeysPerIndex, OrderDetails, df, CommandMode, IsNonVariant);
            if (rs[3] != null) Yc = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(KeysPerIndex, rs[3], ref df2), KeysPerIndex, OrderDetails, df2, CommandMode, IsNonVariant);

            return new NanoContainer(AlphaBlending.ToString(), GrantType, Align, AlignV, Xc, Yc);
        }

        /// <summary>
        /// Maps the vertical alignment word, ignoring case: blank gives ReadDirection, StrAlignTop
        /// gives MetadataSystem, StrAlignCenter gives MinValue and StrAlignBottom gives
        /// Utf8NoPreamble. Any other word raises ErrInvalidImgPosParameter, with that word and the
        /// three accepted ones as message arguments.
        /// </summary>
        private static NancyHandler TryCreateJoin(string SizeOfToken)
        {
            if (SizeOfToken == null || SizeOfToken.Trim().Length == 0) return NancyHandler.ReadDirection;
            if (string.Equals(SizeOfToken, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return NancyHandler.MetadataSystem;
            if (string.Equals(SizeOfToken, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return NancyHandler.MinValue;
            if (string.Equals(SizeOfToken, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return NancyHandler.Utf8NoPreamble;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter,
                SizeOfToken, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
            // Reached only if ThrowException returns, in which case the default is used.
            return NancyHandler.ReadDirection;
        }

        /// <summary>
        /// Horizontal counterpart of TryCreateJoin: blank gives SpecificName, StrAlignLeft gives
        /// MetaName, StrAlignCenter gives Vbaseoff and StrAlignRight gives LockedValue, ignoring
        /// case. Any other word raises ErrInvalidImgPosParameter.
        /// </summary>
        private static CommentBug Accessors(string GivenName)
        {
            if (GivenName == null || GivenName.Trim().Length == 0) return CommentBug.SpecificName;
            if (string.Equals(GivenName, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return CommentBug.MetaName;
            if (string.Equals(GivenName, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return CommentBug.Vbaseoff;
            if (string.Equals(GivenName, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return CommentBug.LockedValue;
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter,
                GivenName, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
            return CommentBug.SpecificName;

        }
        #endregion

        #region Methods

        /// <summary>
        /// The same WorkingSet64 instance goes to every evaluation, and it is set before the base
        /// evaluation runs.
        /// </summary>
        protected override void FileDelete(int Protocol, int LetKeyword, int Reduce, int NumberToLimit, Emitter MaxRedirects)
        {
            MaxRedirects.ParamCount = WorkingSet64;
            base.FileDelete(Protocol, LetKeyword, Reduce, NumberToLimit, MaxRedirects);
        }
        #endregion
    }
    #endregion
}
