/*
 * Implements report nodes that each produce one value per output cell: a cell reference built from
 * a named range or from numeric offsets, a flag telling whether a variable or data column is
 * defined, a flag from a format-defined check, and two nodes that set a flag on the result and
 * defer to the base class. Each node does its parsing once in a constructor or factory.
 * MarkAsChanged later receives the current row and column positions and writes the result into the
 * IndexedNode it is given. Arguments that contain a nested tag are kept as TOneCellValue
 * expressions and evaluated again for every cell, then disposed along with the node.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Builds a cell reference from one to three arguments. One or three arguments give a named
	/// range plus optional absolute-row and absolute-column flags; two give numeric row and column
	/// offsets from the current cell.
	/// </summary>
	internal class OwinConstants: NodeList
	{
		/// <summary>
		/// Row offset from the two-argument numeric form, floored to an integer; stays 0 in every
		/// other form.
		/// </summary>
		private readonly int TypeSystem;
		private readonly int PageIds;
		/// <summary>
		/// Anchor address of the named range for each sheet scope, indexed by NameSheetIndex; stays
		/// null in the numeric form, which MarkAsChanged uses to tell the forms apart.
		/// </summary>
		private readonly TCellAddress[] Algorithm = null;
		private readonly string AllDone = string.Empty;
		/// <summary>
		/// When true, the named-range row is used as is instead of being shifted by the current
		/// row; InitObj does the same for rows and Covariant for columns.
		/// </summary>
		private readonly bool InitObj = false;
		private readonly bool Covariant = false;
		/// <summary>
		/// Argument expressions kept only when some argument contains a nested tag, so they can be
		/// evaluated per cell; when set, all the other fields keep their defaults.
		/// </summary>
		private readonly TOneCellValue[] NullHandle = null;
		internal OwinConstants(ExcelFile NavPage3, RegExNode BuilderStack, CorpubPublish ExitFlag, FlexCelReport VisualColumn, TOneCellValue Rulers, string Counter4, List<TRichString> Property3):
			base(Counter4, TValueType.Ref, -1)
		{
			if (Property3.Count <= 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Counter4);
			if (Property3.Count > 3)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Counter4);

			TypeSystem = 0;
			PageIds = 0;
			// If any argument contains a nested tag, nothing can be resolved yet, so the
			// expressions are stored and every other check is skipped.
			if (GuidToString(Property3))
			{
				NullHandle = MakeMethod(NavPage3, BuilderStack, ExitFlag, VisualColumn, Property3);
				return;
			}

			if (Property3.Count == 1 || Property3.Count == 3)
			{
				AllDone = Anchor.LoadLayout(Property3[0]);

				// Sized SheetCount + 1 so that every NameSheetIndex from 0 up to SheetCount has a
				// slot; a name defined at several scopes fills several slots, and a later
				// duplicate in the same scope overwrites the earlier one.
				Algorithm = new TCellAddress[NavPage3.SheetCount + 1];
				bool found = false;
				for (int i = 1; i <= NavPage3.NamedRangeCount; i++)
				{
					TXlsNamedRange ne = NavPage3.GetNamedRange(i);
					if (string.Equals(AllDone, ne.Name, StringComparison.OrdinalIgnoreCase))
					{
						Algorithm[ne.NameSheetIndex] =
							new TCellAddress(NavPage3.GetSheetName(ne.SheetIndex), ne.Top, ne.Left, false, false);
						found = true;
					}
				}

				// Raised only when no scope at all defines the name, so a name missing from some
				// sheets is still accepted here.
				if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, AllDone);

				if (Property3.Count == 3)
				{
					string newrow = Anchor.LoadLayout(Property3[1]);
					// The flag text must be TRUE or FALSE as TestBlobSAS defines them; anything
					// else throws.
					InitObj = TestBlobSAS(newrow);
					string seenlist = Anchor.LoadLayout(Property3[2]);
					Covariant = TestBlobSAS(seenlist);
				}

			}

			if (Property3.Count == 2)
			{
				double StartTime = 0;
				// Parsed with the invariant culture, so "1.5" works whatever the machine locale
				// is; Math.Floor then turns "3.9" into 3 and "-0.5" into -1.
				if (!TypeIcon.SimpleField(Anchor.LoadLayout(Property3[0]).Trim(), CultureInfo.InvariantCulture, out StartTime))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, Anchor.LoadLayout(Property3[0]));
				TypeSystem = (int)Math.Floor(StartTime);

				double EndTime = 0;
				if (!TypeIcon.SimpleField(Anchor.LoadLayout(Property3[1]).Trim(), CultureInfo.InvariantCulture, out EndTime))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, Anchor.LoadLayout(Property3[1]));
				PageIds = (int)Math.Floor(EndTime);
			}

		}

		private TOneCellValue[] MakeMethod(ExcelFile CurrentLayout, RegExNode EmptyMember, CorpubPublish BaseUrl, FlexCelReport HasSymbols, List<TRichString> HasResources)
		{
			var result = new TOneCellValue[HasResources.Count];
			for (int i = 0; i < HasResources.Count; i++)
			{
				int dataOffset = -1;
				result[i] = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(CurrentLayout, HasResources[i], ref dataOffset), CurrentLayout, EmptyMember, dataOffset, BaseUrl, HasSymbols);
			}

			return result;
		}

		private static bool GuidToString(List<TRichString> IndexCounters)
		{
			for (int i = 0; i < IndexCounters.Count; i++)
				if (IndexCounters[i].Value.Contains(ReportTag.StrOpen)) return true;

			return false;
		}

		protected override void GetImagePath(int Calendarname, int WebMethod, int SASToken, int PageBytes, IndexedNode LeftMargins)
		{
			MarkAsChanged(Calendarname, WebMethod, SASToken, PageBytes, LeftMargins);
		}

		protected override void MarkAsChanged(int IdCodeKey, int ViewFactory, int TabStrip, int Amount, IndexedNode TimeAcquiring)
		{
			TimeAcquiring.FindDuration = MultiPolygon;

			if (NullHandle != null)
			{					
				ChildQuery(IdCodeKey, ViewFactory, TabStrip, Amount, TimeAcquiring);
				return;
			}

			TCellAddress FindPos;
			if (Algorithm == null)
			{
				// Numeric form: for example, with IdCodeKey 4, TabStrip 1 and TypeSystem 2, the
				// row is 4 + 1 + 2 + 1 = 8, and the column is built the same way from ViewFactory,
				// Amount and PageIds.
				FindPos = new TCellAddress(IdCodeKey + TabStrip + TypeSystem + 1, ViewFactory + Amount + PageIds + 1);
			}
			else
			{
				// Uses the name scoped to the active sheet first and falls back to slot 0; if
				// neither slot is filled, the name cannot be resolved for this sheet.
				TCellAddress ca = Algorithm[TimeAcquiring.AllUpper.ActiveSheet];
				if (ca == null) ca = Algorithm[0];
				if (ca == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, AllDone);

				string newSheet = string.Empty;
				// The sheet is named only when it differs from the current sheet,
				// case-insensitively, so references on the same sheet stay unqualified.
				if (!string.Equals(ca.Sheet, TimeAcquiring.AllUpper.SheetName, StringComparison.OrdinalIgnoreCase))
					newSheet = ca.Sheet;

				// An absolute row keeps the range's own row; otherwise the current row position
				// TabStrip is added, so the reference moves with the output. Columns follow the
				// same rule with Amount.
				int movRow = InitObj? 0: TabStrip;
				int movCol = Covariant? 0: Amount;

				FindPos = new TCellAddress(newSheet, movRow + ca.Row, movCol + ca.Col, InitObj, Covariant);
			}

			TimeAcquiring.HTTOPRIGHT = FindPos;
		}

		private void ChildQuery(int JobInstance, int ViewModelType, int AutoCreate, int HasStrongName, IndexedNode CommentUri)
		{
			// Three argument expressions mean a name with two flags, and one means a name alone;
			// the constructor limits the count to three, so the only other case is two offsets.
			if (NullHandle.Length == 1 || NullHandle.Length == 3)
			{
				RequiresHttps(NullHandle, JobInstance, ViewModelType, AutoCreate, HasStrongName, CommentUri);
				return;
			}

			Compute(JobInstance, ViewModelType, AutoCreate, HasStrongName, CommentUri);
		}
		
		private void Compute(int MonthlyToken, int MainModule, int ResponseFlag, int FlushTimeout, IndexedNode WhenEmpty)
		{
			// Each offset is evaluated for the current cell. With MonthlyToken 2, ResponseFlag 0
			// and a row argument giving 5, the row becomes 2 + 0 + 5 + 1 = 8.
			int relRow = CloseOutput(NullHandle[0], MonthlyToken, MainModule, ResponseFlag, FlushTimeout, WhenEmpty);
			int relCol = CloseOutput(NullHandle[1], MonthlyToken, MainModule, ResponseFlag, FlushTimeout, WhenEmpty);

			WhenEmpty.HTTOPRIGHT = new TCellAddress(MonthlyToken + ResponseFlag + relRow+ 1, MainModule + FlushTimeout + relCol + 1);
		}

		private static int CloseOutput(TOneCellValue ProfileName, int NewAction, int StringB, int InvalidSlug, int DoubleNull, IndexedNode ReceivedEvents)
		{
			// Evaluates into a separate node that shares the caller's SchemeField, so the caller's
			// own result is not overwritten.
			IndexedNode ac = new IndexedNode(ReceivedEvents.SchemeField);
			ProfileName.ToProper(NewAction, StringB, InvalidSlug, DoubleNull, ac);
			double value;

			// A value that is already numeric is used directly; any other value is trimmed and
			// parsed as invariant-culture text, and parse failure raises ErrInvalidRefTag2.
			if (!FlxUtils.IsValType(ac.HTTOPRIGHT, out value))
			{
				if (!TypeIcon.SimpleField(Anchor.LoadLayout(ac.HTTOPRIGHT).Trim(), CultureInfo.InvariantCulture, out value))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, Anchor.LoadLayout(Anchor.LoadLayout(ac.HTTOPRIGHT).Trim()));
			}

			// Floored, so fractional offsets round toward negative infinity, not toward zero.
			return (int)Math.Floor(value);
			
		}

		private static  void RequiresHttps(TOneCellValue[] ListItemText, int Street1, int OpenIdChannel, int LabeledLatLngs, int ControlName, IndexedNode TimeExecution)
		{
			IndexedNode ac = new IndexedNode(TimeExecution.SchemeField);
			ListItemText[0].ToProper(Street1, OpenIdChannel, LabeledLatLngs, ControlName, ac);
			
			// The name is looked up first in the active sheet's scope and then again with sheet 0,
			// so a sheet-level name wins over one with the same text at sheet 0.
			TXlsNamedRange ne = TimeExecution.AllUpper.GetNamedRange(Anchor.LoadLayout(ac.HTTOPRIGHT), -1, TimeExecution.AllUpper.ActiveSheet);

			if (ne == null)
				ne = TimeExecution.AllUpper.GetNamedRange(Anchor.LoadLayout(ac.HTTOPRIGHT), -1, 0);

			if (ne == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Anchor.LoadLayout(ac.HTTOPRIGHT));


			bool PrintDesc = false;
			bool PrintInfo = false;

			// Flags are evaluated only in the three-argument form; with one argument both stay
			// false, so row and column both shift with the current cell.
			if (ListItemText.Length == 3)
			{
				PrintDesc = TestWhereAAny(ListItemText[1], Street1, OpenIdChannel, LabeledLatLngs, ControlName, TimeExecution);
				PrintInfo = TestWhereAAny(ListItemText[2], Street1, OpenIdChannel, LabeledLatLngs, ControlName, TimeExecution);
			}

			TCellAddress ca = new TCellAddress(TimeExecution.AllUpper.GetSheetName(ne.SheetIndex), ne.Top, ne.Left, false, false);

			string newSheet = string.Empty;
			if (!string.Equals(ca.Sheet, TimeExecution.AllUpper.SheetName, StringComparison.OrdinalIgnoreCase))
				newSheet = ca.Sheet;

			int movRow = PrintDesc? 0: LabeledLatLngs;
			int movCol = PrintInfo? 0: ControlName;

			TimeExecution.HTTOPRIGHT = new TCellAddress(newSheet, movRow + ca.Row, movCol + ca.Col, PrintDesc, PrintInfo);
		}

		private static bool TestWhereAAny(TOneCellValue IsOneInteger, int Quality, int ThreadCount, int ReadSymbols, int SomeBoolean, IndexedNode ContainerPort)
		{
			IndexedNode ac = new IndexedNode(ContainerPort.SchemeField);
			IsOneInteger.ToProper(Quality, ThreadCount, ReadSymbols, SomeBoolean, ac);
			// The evaluated value is converted to text and must read as TRUE or FALSE.
			return TestBlobSAS(Anchor.LoadLayout(ac.HTTOPRIGHT));
		}

		/// <summary>
		/// Matches the trimmed text, ignoring case, against the formula-language TRUE and FALSE
		/// tokens; any other text, including empty text, raises ErrInvalidRefTag3.
		/// </summary>
		private static bool TestBlobSAS(string DBDatabase)
		{
			if (string.Equals(DBDatabase.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(DBDatabase.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) return false;
			FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, DBDatabase, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
			return false;
		}

		protected override void Dispose(bool RefNum)
		{
			try
			{
				// Child expressions are disposed only on an explicit dispose, skipping null slots;
				// base.Dispose sits in finally so it still runs if a child's Dispose throws.
				if (RefNum && NullHandle != null)
					for (int i = 0; i < NullHandle.Length; i++)
						if (NullHandle[i] != null) NullHandle[i].Dispose();
			}
			finally
			{
				base.Dispose(RefNum);
			}
		}


	}

	/// <summary>
	/// Html-typed node whose only change to base behavior is to set CommandAction on each result
	/// before the base class fills in the rest.
	/// </summary>
	internal class ResponseStatus: NodeList
	{
		private readonly HostBuilder QueueNotEmpty;
		internal ResponseStatus(string InvalidScheme, TOneCellValue IsBsonDateTime, bool ToolWindow):
			base(InvalidScheme, TValueType.Html, -1)
		{
			// The choice between the two HostBuilder values is fixed at construction by
			// ToolWindow.
			if (ToolWindow) QueueNotEmpty = HostBuilder.CheckStates;
			else QueueNotEmpty = HostBuilder.SectionName;
		}

		protected override void MarkAsChanged(int DataSize, int NotAvailable, int RegisterValue, int InternalHttpIp, IndexedNode RecordCount)
		{
			RecordCount.CommandAction = QueueNotEmpty;
			base.MarkAsChanged(DataSize, NotAvailable, RegisterValue, InternalHttpIp, RecordCount);
		}
	}

	/// <summary>
	/// Produces a boolean telling whether a variable or a data column is defined, worked out once
	/// at construction and returned unchanged for every cell.
	/// </summary>
	internal class FormattingMode: NodeList
	{
		private readonly bool ResourceXslt;
		internal FormattingMode(TOneCellValue MapPath, TRichString OriginalItems, TRichString TargetPath, RegExNode SegmentCount, FlexCelReport ParentControl, CorpubPublish LuisServiceIds):
			base(OriginalItems.ToString(), TValueType.Defined, -1)
		{
			List<TRichString> ml = new List<TRichString>();
			string opData = OriginalItems.ToString();
			// Splits the tag's argument text into ml; one or two arguments are accepted.
			MvxAppStart.MakeLevelsAuto(OriginalItems, TargetPath, ml);

			if (ml.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, opData);
			if (ml.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, opData);

			// Without a second argument the check is global; the second argument must match the
			// global or local keyword, ignoring case.
			bool IsDefinedGlobal = true;
			if (ml.Count >= 2)
			{
				string dg = Anchor.LoadLayout(ml[1]);
				if (string.Equals(dg, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
					IsDefinedGlobal = true;
				else if (string.Equals(dg, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
					IsDefinedGlobal = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, dg, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			// Evaluated only once here, so later changes to variables or data sources do not
			// affect the value this node reports.
			ResourceXslt = LoadVimRc2(Anchor.LoadLayout(ml[0]), IsDefinedGlobal, SegmentCount, ParentControl, LuisServiceIds);
		}

		protected override void MarkAsChanged(int Acknowledged, int PreviousTool, int SelectLambda, int LineContent, IndexedNode FunctionToken)
		{
			FunctionToken.FindDuration = MultiPolygon;
			FunctionToken.HTTOPRIGHT = ResourceXslt;
		}

		private static bool LoadVimRc2(string IsConnecting, bool AsDouble, RegExNode RootClass, FlexCelReport AddDupTask, CorpubPublish CurrentTokens)
		{
			// Text without the database separator is treated as a plain variable name.
			if (IsConnecting.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
			{
				//Variable only. 
				string node = IsConnecting;
				int PosPar = node.IndexOf(ReportTag.ParamDelim);
				// Parameters after ParamDelim are cut off, so only the bare name is looked up.
				string varName = PosPar < 0? node: node.Substring(0, PosPar);
				TagController PageNumberSize = null;
				if (AddDupTask != null) PageNumberSize = AddDupTask.Tokens;
				SegmentMatch IsPrivate = null;
				if (AddDupTask != null) IsPrivate = AddDupTask.IconProperty;
				MutexProtector TAttrName = null;
				if (AddDupTask != null) TAttrName = AddDupTask.GenericMi;

				// Four dictionaries are checked and any hit returns true; when the report is null,
				// only WrittenBytes can match.
				if (RootClass.WrittenBytes != null)
				{
					if (RootClass.WrittenBytes.ContainsKey(varName)) return true;
				}
				if (IsPrivate != null)
				{
					if (IsPrivate.ContainsKey(varName)) return true;
				}
				if (PageNumberSize != null)
				{
					if (PageNumberSize.ContainsKey(varName)) return true;
				}
				if (TAttrName != null)
				{
					if (TAttrName.ContainsKey(varName)) return true;
				}

				return false;
			}

			return HasNullCheck(IsConnecting, AsDouble, CurrentTokens, AddDupTask);
		}

		private static bool HasNullCheck(string ShowLines, bool Translator, CorpubPublish IsCovariant, FlexCelReport AccessorFirst)
		{
			CorpubPublish cont = IsCovariant;

			// Splits at the last separator, so everything before it is the table name and the rest
			// is the column expression.
			int dotPos = ShowLines.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (dotPos < 0) return false;
			string tableName = ShowLines.Substring(0, dotPos);
			string colExpression = ShowLines.Substring(dotPos + 1);
			int PosPar = colExpression.IndexOf(ReportTag.ParamDelim);
			string colName = PosPar < 0? colExpression: colExpression.Substring(0, PosPar);

			int index = -1;
			
			// The global form asks the report for the table; the local form walks outward through
			// the IsRejected chain until a container's name matches, ignoring case.
			if (Translator)
			{
				var pr = TestMax(tableName, AccessorFirst);
				if (pr == null) return false;
				index = pr.LastSendTime.GetColumn(colName);	
			}
			else
			{
				while (cont != null && !string.Equals(cont.Containers, tableName, StringComparison.OrdinalIgnoreCase)) cont = cont.IsRejected;
				// An unmatched table returns false before the special column names below are
				// checked, so even the row-count column of an unknown table counts as undefined.
				if (cont == null || cont.Descriptor == null) return false;
				index = cont.Descriptor.OnInsert(colName);
			}

			//We need to check for database property or functions
			if (string.Equals(colName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || colName.EndsWith("."+ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(colName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || colName.EndsWith("."+ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(colName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(colName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;

			//We'll assume that we'll find it if we needed to get the data arrays.
			return index >= 0;
		}

		private static RuntimeOS TestMax(string Border, FlexCelReport TileHeight)
		{
			// With no report there is no global table to find, so the caller reports the name as
			// undefined.
			if (TileHeight == null) return null;
			return TileHeight.EmitCode(Border);
		}
	}

	/// <summary>
	/// Node that returns the boolean from TypeParameters.BuildResults, applied to the text that
	/// Start evaluates to for the current cell.
	/// </summary>
	internal class Int32Enum: NodeList
	{
		private readonly TOneCellValue Start;
		private MixFixture TypeParameters;


		private Int32Enum(string AStringArray, TOneCellValue Hierarchical, TOneCellValue ServerVersion, MixFixture Expando):
			base(AStringArray, TValueType.DefinedFormat, -1)
		{
			Start = ServerVersion;
			TypeParameters = Expando;
		}

		/// <summary>
		/// Factory for the private constructor; only the third and fourth arguments are kept.
		/// </summary>
		internal static Int32Enum MakePost(string IsRunningDebug, TOneCellValue ModifierTokens, TOneCellValue Changing, MixFixture IsInDesignTime)
		{
			return new Int32Enum(IsRunningDebug, ModifierTokens, Changing, IsInDesignTime);
		}

		protected override void MarkAsChanged(int IsLocked, int ElementNames, int OriginalName, int StepExpression, IndexedNode Referer)
		{
			// Evaluates into a new IndexedNode built without a SchemeField, unlike the evaluation
			// nodes in OwinConstants.
			IndexedNode ac = new IndexedNode();
			Start.ToProper(IsLocked, ElementNames, OriginalName, StepExpression, ac);

			bool retValue = TypeParameters.BuildResults(Anchor.LoadLayout(ac.HTTOPRIGHT));
			Referer.FindDuration = MultiPolygon;
			Referer.HTTOPRIGHT = retValue;
		}

	}

	/// <summary>
	/// Node that sets UniqueColors on each result and otherwise defers to the base class; its name
	/// comes from the Editing text.
	/// </summary>
	internal class PersistedState: NodeList
	{
		private PersistedState(string Slider):
			base(Slider, TValueType.SwapChartSeries, -1)
		{
		}

		internal static NodeList IsResumeNext(ExcelFile BindableWidth, RegExNode FileID, int TheInt2, TOneCellValue LocationsBag, TRichString Editing, TRichString HasError, CorpubPublish GeneratedCss, FlexCelReport FieldCount)
		{
			// All arguments except Editing are ignored; the text of Editing becomes the node's
			// name.
			return new PersistedState(Convert.ToString((string)Editing, CultureInfo.CurrentCulture));
		}

		protected override void MarkAsChanged(int IsVerbatim, int InputItems, int InheritsType, int TravelTime, IndexedNode IsParams)
		{
			IsParams.UniqueColors = true;
			base.MarkAsChanged(IsVerbatim, InputItems, InheritsType, TravelTime, IsParams);
		}

	}

    /// <summary>
    /// Holds two arrays of cell-value expressions and a count; disposing releases every non-null
    /// expression in both arrays.
    /// </summary>
    internal class Update : IDisposable
    {
        internal TOneCellValue[] DefaultLines;
        internal int Longitude;
        internal TOneCellValue[] TadaFace;

        public void Dispose()
        {
            if (DefaultLines != null) foreach (TOneCellValue inf in DefaultLines) if (inf != null) inf.Dispose();

            if (TadaFace != null) foreach (TOneCellValue ter in TadaFace) if (ter != null) ter.Dispose();

            // Suppresses finalization after the expressions are released, since all cleanup
            // happens in Dispose.
            GC.SuppressFinalize(this);
        }
    }
}
