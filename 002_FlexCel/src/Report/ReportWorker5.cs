/*
 * Implements report tags as expression objects: joining a dataset column, reading one dataset
 * cell, choosing between two branches, following a cell reference, including another template,
 * regex match or replace, and marking a formula. Five of the static factories split the tag's
 * argument text into slots with ThrowUtil, reject missing or extra arguments through FlxMessages,
 * and compile sub-expressions with NancyModule or ThrowUtil.BinaryRead. Evaluation happens later
 * in the overridden FileDelete, which gets four integer coordinates and an Emitter to fill.
 * Classes that own sub-values release them in Dispose before base.Dispose runs.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{

	#region Localization

	/// <summary>
	/// Joins every kept value of a dataset into one string, with ProxyTypes placed between
	/// neighbouring values.
	/// </summary>
	internal class Localization: PoolFiber
	{
        /// <summary>
        /// Separator text. ClearPages passes a single space when the second argument is absent.
        /// </summary>
        readonly string ProxyTypes;
        private Localization(string Optimisation, TOneCellValue LongValue, PreludeScript SelectedThread, int NonceStrength, NancyModule ExcludedDates, NancyModule PageRanges, string Truncated, string Nonces, TValueType WithException)
        : base(Optimisation, LongValue, SelectedThread, NonceStrength, ExcludedDates, PageRanges, Truncated, WithException)
        {
            ProxyTypes = Nonces;
        }

        /// <summary>
        /// Reads up to four argument slots. The first is split by DiskIo.GetOrDefault into a
        /// dataset part and a column part. The second is the separator. The third and fourth are
        /// optional expressions that are compiled only when not blank.
        /// </summary>
        internal static CaseExpr ClearPages(ExcelFile IsDebugging, PersonList ImageUrl, int ApplicationName, TOneCellValue FinalBlock, TRichString StringValue, TRichString Town, PreludeScript Neighbours, FlexCelReport Constructed_OnCreate)
        {
            TRichString[] Bail = new TRichString[4];
            ThrowUtil.GetSafeModel(StringValue, Town, Bail, true);
            string Dynamic, KnownBy;
            TRichString ByValue;
            DiskIo.GetOrDefault(Bail[0], out Dynamic, out KnownBy, out ByValue, Bail[2] != null);
            // Defaults the separator to one space, so two values joined without a second argument
            // come out as "a b".
            string TabNames = Bail[1] == null ? " " : Convert.ToString(ThrowUtil.IsDelegate(Bail[1]), CultureInfo.InvariantCulture);

            // Resolves the dataset part against the current chain of sources (Neighbours). The
            // third and fourth expressions are compiled against the result.
            PreludeScript Derived = Constructed_OnCreate.TestCapacity(Neighbours, Dynamic, StringValue);

            NancyModule WithNewline = null;
            if (Bail[2] != null && Bail[2].ToString().Trim().Length > 0)
            {
                WithNewline = new NancyModule(Bail[2].ToString(), IsDebugging, Derived, Constructed_OnCreate, ImageUrl);
            }

            NancyModule BitLength = null;
            if (Bail[3] != null && Bail[3].ToString().Trim().Length > 0)
            {
                BitLength = new NancyModule(Bail[3].ToString(), IsDebugging, Derived, Constructed_OnCreate, ImageUrl);
            }

            int FormatString = -1;
            // The column index is only looked up when there is no third expression; otherwise it
            // stays -1 and that expression supplies each value instead.
            if (WithNewline == null) FormatString = Derived.CopiedFiles.GetHistory(KnownBy);
            
            // The raw third argument text is kept as well as its compiled form, and the separator
            // is what ends up in ProxyTypes.
            return new Localization(Convert.ToString(StringValue, CultureInfo.CurrentCulture), FinalBlock, Derived, FormatString, WithNewline, BitLength, PartitionKind.FileHandler(Bail[2]), TabNames, TValueType.Aggregate);            

        }

        protected override void FileDelete(int mecm, int fbcm, int skccm, int skncm, Emitter Accessor) 
        {
            // Tags the result with DoAddTask before any value is gathered.
            Accessor.SENTINEL = DoAddTask;

            VersionClass v = PPTermType.CopiedFiles;
            v.ReadNamedArg();
            v.DeferPaging();
            StringBuilder FlexCelImgID = new StringBuilder();
            bool First = true;
            // Loops until IsResumeNext turns true. ReadNamedArg and DeferPaging are called first
            // on the same VersionClass.
            while (!v.IsResumeNext())
            {			
                try
                {
                    // Passes for which ApproxEquals is true add nothing to the result.
                    if (ApproxEquals(v, mecm, fbcm, skccm, skncm, Accessor)) continue;
                    object o = AtLeastOne(v, mecm, fbcm, skccm, skncm, Accessor);
                    // Empty and null values are dropped entirely, so they never cause a doubled
                    // separator.
                    if (FlexCel.Core.PathIsEmpty.Measure(o) || o == null) continue;
                    // The separator is written before every kept value except the first, so values
                    // a, b and c give "a" + sep + "b" + sep + "c" with no trailing separator.
                    if (!First && ProxyTypes != null) FlexCelImgID.Append(ProxyTypes);
                    FlexCelImgID.Append(o);
                    First = false;
                }
                finally
                {
                    // Being in finally, WriteReport runs on every pass, including those ended by
                    // continue or by an exception.
                    v.WriteReport();
                }
            }
            // With no kept values the result is the empty string, not null.
            Accessor.CopyAborted = FlexCelImgID.ToString();

        }

    }
	#endregion

	#region AXmlContainer
	/// <summary>
	/// Reads one cell of a dataset by row and column, with an optional fallback value when the
	/// indices are out of range.
	/// </summary>
	internal class AXmlContainer: CaseExpr
	{
		[Borrower]
		protected PreludeScript IntKey;
		protected NancyModule InvalidFlags;
		protected NancyModule  ProcessId;
        private readonly TRichString Unwrappers;

        protected AXmlContainer(string VenuePage, TOneCellValue Emptyweight,  PreludeScript BaseURI, NancyModule IndentLengths, NancyModule PagePos, TRichString PublicBlobName, TValueType SequenceNumber):
			base(VenuePage, SequenceNumber, -1)
		{
			IntKey = BaseURI;
 			InvalidFlags = PagePos;
 			ProcessId = IndentLengths;
			Unwrappers = PublicBlobName;
		}


		#region static
		/// <summary>
		/// Needs the first three argument slots. The first (dataset name) and third (column) must
		/// also be non-blank, while a blank second slot (row) means "use the dataset's own row".
		/// </summary>
		internal static CaseExpr IsFromAssembly(ExcelFile ImageName, PersonList DebugStat, int MimeBoundary, TOneCellValue CdataOpenTag, TRichString OpenPage, TRichString ArgumentMap, PreludeScript UploadService, FlexCelReport DataType_ToSqlDbType)
		{
			TRichString[] args = new TRichString[4];
			ThrowUtil.GetSafeModel(OpenPage, ArgumentMap, args, true);
			if (args[0] == null || args[1] == null || args[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, OpenPage.ToString());
			string FirstFile = args[0].ToString().Trim();
			string Writer = args[1].ToString().Trim();
			string deepness = args[2].ToString().Trim();
			if (FirstFile.Length == 0 || deepness.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, OpenPage.ToString());

			PreludeScript Prototype = UploadService;
			// Walks the DownloadedPath chain from UploadService, matching DefaultClosed against
			// the name without regard to case.
			while(Prototype != null && !string.Equals(Prototype.DefaultClosed, FirstFile, StringComparison.OrdinalIgnoreCase))
				Prototype = Prototype.DownloadedPath;

			// When no source in the chain matches, or the match has no CopiedFiles, the name is
			// resolved through TestCapacity instead.
			if (Prototype == null || Prototype.CopiedFiles == null)	Prototype = DataType_ToSqlDbType.TestCapacity(UploadService, FirstFile, OpenPage);

			// Both the row and column expressions are compiled against UploadService, not against
			// the dataset that was found.
			NancyModule ImageMag = Writer.Length == 0? null : new NancyModule(Writer, ImageName, UploadService, DataType_ToSqlDbType, DebugStat);
			NancyModule ImageId =  new NancyModule(deepness, ImageName, UploadService, DataType_ToSqlDbType, DebugStat);

			return new AXmlContainer(Convert.ToString(OpenPage, CultureInfo.CurrentCulture), CdataOpenTag, Prototype, ImageMag, ImageId, args[3], TValueType.Aggregate);
		}

		#endregion
		protected override void FileDelete(int xnocm, int exnycm, int Int64Value, int Int64Min, Emitter view)
		{
			view.SENTINEL = DoAddTask;

			VersionClass c = IntKey.CopiedFiles;
			// Without a row expression the row comes from Durable on the dataset. Otherwise the
			// row expression is evaluated, and it must yield a double.
			object o = ProcessId == null ? (object)(double) IntKey.CopiedFiles.Durable :  ProcessId.IsTask(xnocm, exnycm, Int64Value, Int64Min, view.ScrollMode, view.ClassNameRegex);
			if (!(o is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, PartitionKind.FileHandler(o));
			// A boxed double is rounded to the nearest integer with ties to even, so 2.5 becomes
			// row 2 and 3.7 becomes row 4.
			int i = Convert.ToInt32(o, CultureInfo.CurrentCulture);
			int j = -1;
			o = InvalidFlags.IsTask(xnocm, exnycm, Int64Value, Int64Min, view.ScrollMode, view.ClassNameRegex);
			// A numeric column result is used as an index. Any other result is turned to text and
			// looked up by name through GetHistory.
			if (o is double)
			{
				j = Convert.ToInt32(o, CultureInfo.CurrentCulture);
			}
			else
			{
				j = c.GetHistory(PartitionKind.FileHandler(o));
			}

			// The row must be in 0 to RouteResolver-1 and the column in 0 to Version1-1. Outside
			// that range, the optional fourth argument is returned instead of reading the dataset.
			// Without a fourth argument, the read goes ahead with the out-of-range indices.
			if (i < 0 || i >= c.RouteResolver || j < 0 || j >= c.Version1)
			{
				if (Unwrappers != null)
				{
					view.CopyAborted = Unwrappers;
					return;
				}
			}

			view.CopyAborted = c.CanPaste(i, j);
		}



	}
	#endregion

	#region JsonProperty
	/// <summary>
	/// Evaluates a condition and then writes out one of two branch values.
	/// </summary>
	internal class JsonProperty: CaseExpr
	{
		/// <summary>
		/// Holds the raw condition text, which is passed to ScrollMode.ConvertInvoke along with the
		/// branch outcome.
		/// </summary>
		readonly string Whitespace;
		private readonly NancyModule VariableBytes;
		private readonly TOneCellValue ExitFlag;
		private readonly TOneCellValue Constrained;

		internal JsonProperty(string HandleSize, TOneCellValue ThrowToken, string Levels, NancyModule Subtotal, TOneCellValue ExitFlag, TOneCellValue Sensitive):
			base(HandleSize, TValueType.IF, -1)
		{
			VariableBytes = Subtotal;
			this.ExitFlag = ExitFlag;
			Constrained = Sensitive;
			Whitespace = Levels;
		}

		#region static
		/// <summary>
		/// The first slot (the condition) must be non-blank. The second and third slots become the
		/// true and false branches.
		/// </summary>
		internal static JsonProperty TestAddNull(ExcelFile ExpandTo, PersonList AddressList, int Length, PreludeScript Objects, FlexCelReport NetTimeout, TOneCellValue TimeValue, TRichString Compare, TRichString BlockArray)
		{
			TRichString[] Overhead = new TRichString[3];
			ThrowUtil.GetSafeModel(Compare, BlockArray, Overhead, true);
			if (Overhead[0] == null || Overhead[0].ToString().Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Compare.ToString());

			// Each branch gets its own copy of Length to pass by ref, so the value TestQueryIn
			// writes for one branch does not leak into the other.
			int ServicePoint = Length;
			int KeyAlias = Length;

			return new JsonProperty(Compare.ToString(), TimeValue, Overhead[0].ToString(), new NancyModule(Overhead[0].ToString(), ExpandTo, Objects, NetTimeout, AddressList),
				ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(ExpandTo, Overhead[1], ref ServicePoint), ExpandTo, AddressList, ServicePoint, Objects, NetTimeout),
				ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(ExpandTo, Overhead[2], ref KeyAlias), ExpandTo, AddressList, KeyAlias, Objects, NetTimeout));
		}

		#endregion

		/// <summary>
		/// Disposes both branches. The finally makes sure base disposal still runs if a branch's
		/// Dispose throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (ExitFlag != null) ExitFlag.Dispose();
					if (Constrained != null) Constrained.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void FileDelete(int wbcm, int pbcm, int wxcm, int pxcm, Emitter cell)
		{
			base.FileDelete(wbcm, pbcm, wxcm, pxcm, cell);

			TOneCellValue res = ResolveMeta(wbcm, pbcm, wxcm, pxcm, cell.ScrollMode, cell.ClassNameRegex);
			// The casts to object force a reference comparison, so it reports whether the true
			// branch was the one picked.
			if (cell.ScrollMode != null) cell.ScrollMode.ConvertInvoke(Whitespace, (object)res == (object)ExitFlag);
            res.TestBitmap(wbcm, pbcm, wxcm, pxcm, cell);
		}

		/// <summary>
		/// Returns ExitFlag when the condition holds and Constrained otherwise.
		/// </summary>
		internal override TOneCellValue ResolveMeta(int cbcm, int pvcm, int wpcm, int ppcm, OAuthReporting CurrentPage,int CurrentTokens)
		{
			if (VariableBytes.GetModuleKind(cbcm, pvcm, wpcm, ppcm, CurrentPage, CurrentTokens)) return ExitFlag;
			return Constrained;
		}
	}

	#endregion

	#region MongoGridFS

	/// <summary>
	/// Holds the compiled contents of another cell and writes that value out wherever it is
	/// evaluated.
	/// </summary>
	internal class MongoGridFS: CaseExpr
	{
		private readonly TOneCellValue ConstantsID;

		internal MongoGridFS(string Footer, TOneCellValue SomeField2, TOneCellValue IsArbiter, int TokenResponse):
			base(Footer, TValueType.Equal, TokenResponse)
		{
			ConstantsID = IsArbiter;
		}

		#region static
		/// <summary>
		/// Takes a cell address that may carry a sheet name before the external-reference separator
		/// token. It compiles that cell's current contents as an expression.
		/// </summary>
		internal static MongoGridFS ToVBNetString(ExcelFile ImageHeight, PersonList StackTrace, int NotAString, PreludeScript ImageSize, FlexCelReport SpanColor,  string BackTitle, TOneCellValue Capabilities, TRichString NullableEnum, int SubtypeId)
		{
			string s = NullableEnum.ToString();
			int oldSheet = ImageHeight.ActiveSheet;
			try
			{
				string SegmentEnd = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				// Text before the separator names the sheet to switch to. The remainder, starting
				// one character after the separator's position, is parsed as the cell address.
				int SheetEnd = s.IndexOf(SegmentEnd, StringComparison.Ordinal);
				if (SheetEnd >= 0)
				{
					ImageHeight.ActiveSheetByName = s.Substring(0, SheetEnd);
					s = s.Substring(SheetEnd + 1);
				}

                TCellAddress ImageWidth = new TCellAddress(s);

                // MutableS counts nested cell-reference reads. Going past ExpressionRecursionLimit
                // raises a circular-reference error that names the sheet and cell.
                StackTrace.MutableS++;
                if (StackTrace.MutableS > SpanColor.ExpressionRecursionLimit)
                {
                    string ClientSide = ImageHeight.SheetName.ToUpperInvariant() + SegmentEnd + ImageWidth.CellRef;
                    FlxMessages.ThrowException(FlxErr.ErrCircularReference, ClientSide);
                }

				// GetCellValue and BinaryRead run while the switched sheet is active, and the
				// cell's contents are compiled with the same recursion counter.
				MongoGridFS Result = new MongoGridFS(BackTitle, Capabilities, ThrowUtil.BinaryRead(ImageHeight.GetCellValue(ImageWidth.Row, ImageWidth.Col), ImageHeight, StackTrace, NotAString, ImageSize, SpanColor), SubtypeId);
                StackTrace.MutableS--;
                return Result;

			}
			finally
			{
				// Restores the caller's active sheet on both success and failure, since
				// ActiveSheetByName changed workbook state.
				ImageHeight.ActiveSheet = oldSheet;
			}
		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (ConstantsID != null) ConstantsID.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void FileDelete(int dccm, int vccm, int dncm, int tncm, Emitter ViewWeight) 
		{		
			ViewWeight.SENTINEL = DoAddTask;
			ConstantsID.TestBitmap(dccm, vccm, dncm, tncm, ViewWeight);
		}


		internal override TOneCellValue ResolveMeta(int comcm, int povcm, int wocm, int topcm, OAuthReporting CurrentPage,int CurrentTokens)
		{
			return ConstantsID;
		}
	}

	#endregion

	#region InputBehavior
	/// <summary>
	/// Includes another template. It stores the prepared SeatDifference plus two flags for copying
	/// rows and columns.
	/// </summary>
	internal class InputBehavior: CaseExpr
	{
		internal SeatDifference IsProduction;
        private readonly bool ForwardTimeout;
		private readonly bool MainTryCatch;

		internal InputBehavior(string SeatInfoId, TOneCellValue ReturnLabel, SeatDifference ScanAndOrder, bool CssResponse, bool IntoIdentifier):
			base(SeatInfoId, TValueType.Include, -1)
		{
			IsProduction = ScanAndOrder;
            ForwardTimeout = CssResponse;
			MainTryCatch = IntoIdentifier;
		}

		#region static

		/// <summary>
		/// Reads up to five argument slots, and the first three are required. Each of those three
		/// is evaluated once here with all-zero coordinates and replaced by the text of its result.
		/// </summary>
		internal static InputBehavior UnloadAssembly(ExcelFile ProcessClientId, PersonList PortableCommand, PreludeScript IsDisplayClass, FlexCelReport ThumbSize,  TOneCellValue Rulers, TRichString ResponseFlags, TRichString IsSized)
		{
			TRichString[] args = new TRichString[5];
			ThrowUtil.GetSafeModel(ResponseFlags, IsSized, args, true);

			for (int i = 0; i < 3; i++)
			{
				if (args[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
				
				TOneCellValue v = ThrowUtil.BinaryRead(args[i].ToString(), ProcessClientId, PortableCommand, -1, IsDisplayClass, ThumbSize);
				if (v != null)
				{
					Emitter c = new Emitter();
					v.TestBitmap(0, 0, 0, 0, c);
					if (c != null) args[i] = new TRichString(Convert.ToString(c.CopyAborted, CultureInfo.CurrentCulture));
				}
			}

			GetIncludeEventArgs ica = new GetIncludeEventArgs(ProcessClientId, args[0].ToString(), null);
			// Lets OnGetInclude handlers supply the data first. When none did,
			// SeatDifference.OutlineEvent produces it from the event arguments.
			ThumbSize.OnGetInclude(ica);
			if (ica.IncludeData == null)
			{
				ica.IncludeData = SeatDifference.OutlineEvent(ica, ProcessClientId);
			} 
			else 
			{
				// When a handler supplied the data, the file name is cleared before it is passed
				// to SeatDifference.
				ica.FileName = string.Empty;
			}

			string Static = args[3] == null ? string.Empty : args[3].ToString( CultureInfo.InvariantCulture);
			bool DoStatic = string.Equals(Static, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty fourth slot counts as dynamic. Any value other than the static or dynamic
			// keywords (compared without regard to case) is rejected.
			bool DoDynamic = Static.Length == 0 || string.Equals(Static, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!DoStatic && !DoDynamic) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, Static, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			string rowCol = args[4] == null? string.Empty : args[4].ToString(CultureInfo.InvariantCulture);
			bool CopyRows = string.Equals(rowCol, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool CopyCols = string.Equals(rowCol, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool CopyRowsAndCols = string.Equals(rowCol, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase); 
			if (rowCol.Length > 0 && !CopyRows && !CopyCols && !CopyRowsAndCols)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, rowCol, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
			}
			// The rows-and-cols keyword sets both flags. The rows or cols keyword sets only its
			// own flag, and an empty fifth slot sets neither.
			return new InputBehavior(ResponseFlags.ToString(), Rulers, new SeatDifference(ica.IncludeData, args[1].ToString(), ThrowUtil.TestCanLimit(args[2].ToString(), ResponseFlags.ToString()), IsDisplayClass, IsSized.ToString(), ThumbSize.AllHidden + 1, ThumbSize.OnStop(), ica.FileName, DoStatic, ThumbSize), CopyRows || CopyRowsAndCols, CopyCols || CopyRowsAndCols);
		}


		#endregion

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (IsProduction != null) IsProduction.Dispose();
					// Clearing the field after disposal keeps a second Dispose call from reaching
					// the SeatDifference again.
					IsProduction = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}


		protected override void FileDelete(int ewcm, int owcm, int ewxcm, int IBclm, Emitter KeySize)
		{
			base.FileDelete(ewcm, owcm, ewxcm, IBclm, KeySize);

            // Only acts when SimpleOperand is set. The first two coordinates are passed on shifted
            // up by one, together with the copy flags.
            if (KeySize.SimpleOperand != null) KeySize.SimpleOperand.EnterCallback(new DebugFieldInfo(IsProduction, ewcm + 1, owcm + 1, ForwardTimeout, MainTryCatch));
		}
	}
	#endregion

	#region ProviderTypes
	/// <summary>
	/// Applies a regular expression to an evaluated value, returning either the first match or the
	/// text with every match replaced.
	/// </summary>
	internal class ProviderTypes : CaseExpr
	{
		private readonly System.Text.RegularExpressions.Regex OpenCurlyBrace;
        private readonly TOneCellValue Undefined;
		private readonly TOneCellValue EmitEnabled;

        internal ProviderTypes(string Resident, TOneCellValue RecoveryResult, string InferredType,System.Text.RegularExpressions.RegexOptions AsOfUtc, TOneCellValue EndDateTime, TOneCellValue Param1):
            base(Resident, TValueType.Regex, -1)
		{
			// The pattern is compiled once, when the tag is built. An invalid pattern therefore
			// throws here rather than during evaluation.
			OpenCurlyBrace = new System.Text.RegularExpressions.Regex(InferredType, AsOfUtc);
			Undefined = EndDateTime;
			EmitEnabled = Param1;
		}

        #region static
        /// <summary>
        /// Accepts three or four slots: ignore-case flag, pattern, input expression, and an
        /// optional replacement expression.
        /// </summary>
        internal static ProviderTypes VisitText(ExcelFile HasMarshalInfo, PersonList ProperName, int ViewportHeight, PreludeScript IsDefaultPort, FlexCelReport Jobgroup, TOneCellValue IsPreserveSig, TRichString Relevant, TRichString AStringArray)
		{
			List<TRichString> args = new List<TRichString>();
			ThrowUtil.MakeSafeValue(Relevant, AStringArray, args);
			if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Relevant.ToString());
			if (args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Relevant.ToString());

			// The pattern slot is evaluated now and turned to text, so it cannot vary from row to
			// row.
			string TypeDefObj = PartitionKind.FileHandler(ThrowUtil.TestQueryIn(HasMarshalInfo, args[1], ref ViewportHeight));
			System.Text.RegularExpressions.RegexOptions Path = 0;
			int EmitFlag = -1;
			TOneCellValue TypeExpression = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(HasMarshalInfo, args[2], ref EmitFlag), HasMarshalInfo, ProperName, EmitFlag, IsDefaultPort, Jobgroup);
			TOneCellValue PropertyValue = null;
			// EmitFlag is reset to -1 so the replacement slot does not inherit the value written
			// while reading the input slot.
			EmitFlag = -1;
			if (args.Count > 3)	PropertyValue = ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(HasMarshalInfo, args[3], ref EmitFlag), HasMarshalInfo, ProperName, EmitFlag, IsDefaultPort, Jobgroup);

			string ic = args[0].ToString(CultureInfo.CurrentCulture).Trim();
			// Only "1" and "0" are accepted after trimming. "1" adds IgnoreCase and "0" leaves the
			// options empty.
			if (ic == "1") Path |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			else if (ic != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ic, 0, 1);

			return new ProviderTypes(Relevant.ToString(), IsPreserveSig, TypeDefObj, Path, TypeExpression, PropertyValue);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (Undefined != null) Undefined.Dispose();
					if (EmitEnabled != null) EmitEnabled.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}


		/// <summary>
		/// Evaluates the input into a separate Emitter that shares val.ScrollMode, then writes the
		/// regex result into val.
		/// </summary>
		protected override void FileDelete(int acm, int ancm, int adcm, int andcm, Emitter val) 
		{
			string replaced =null;
			Emitter Stride = new Emitter(val.ScrollMode);
			Undefined.TestBitmap(acm, ancm, adcm, andcm, Stride);
			if (EmitEnabled != null)
			{
				Emitter mi = new Emitter(val.ScrollMode);
				EmitEnabled.TestBitmap(acm, ancm, adcm, andcm, mi);
				// Replaces every match: with pattern \d+, input "ab12cd34" and replacement "#",
				// the result is "ab#cd#".
				replaced = OpenCurlyBrace.Replace(PartitionKind.FileHandler(Stride.CopyAborted), PartitionKind.FileHandler(mi.CopyAborted));
			}
			else
			{
				// Without a replacement, only the first match's text is kept ("12" in the same
				// example). When nothing matches, the result is an empty string.
				replaced = OpenCurlyBrace.Match(PartitionKind.FileHandler(Stride.CopyAborted)).ToString();
			}

			val.CopyAborted = replaced;
			val.SENTINEL = DoAddTask;
		}
	}
	#endregion

	#region SOUser
	/// <summary>
	/// Marks its output as a formula. The second constructor argument is not stored.
	/// </summary>
	internal class SOUser : CaseExpr
	{
		internal SOUser(string MaxBatchSize, TOneCellValue IsEndTag):
			base(MaxBatchSize, TValueType.Formula, -1)
		{
		}

		protected override void FileDelete(int uncm, int encm, int etbcm, int gy, Emitter vcs)
		{
			// The flag is set before the base evaluation so that evaluation already sees it.
			vcs.GenderLabel = true;
			base.FileDelete(uncm, encm, etbcm, gy, vcs);
		}
	}

	#endregion

}
