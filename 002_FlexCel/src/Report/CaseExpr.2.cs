/*
 * Defines four report expressions derived from CaseExpr, and each writes its result into an
 * Emitter when FileDelete evaluates it. PaymentDao builds cell references, either as row and
 * column offsets from the current cell or from a named range. It resolves constant arguments once
 * in the constructor and keeps arguments that contain tags for evaluation time. SectionAuto sets
 * MaskErrors for HTML output, and MvxApplicable decides at construction whether a name, column or
 * dataset is defined. CategoryDto asks an ETagRequest whether an evaluated format name exists.
 * Nested values are evaluated into scratch Emitters, so the caller's Emitter receives only the
 * final result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// An expression that returns a cell reference, either relative to the current cell or to a named range.
	/// </summary>
	internal class PaymentDao: CaseExpr
	{
		/// <summary>
		/// Row offset, set only when exactly two constant arguments are given, and zero otherwise.
		/// </summary>
		readonly int Separator;
		/// <summary>
		/// Column offset, set only when exactly two constant arguments are given, and zero
		/// otherwise.
		/// </summary>
		readonly int FnDo1;
		/// <summary>
		/// Parsed arguments, set only when some argument contains a tag opening; when it is
		/// non-null, evaluation ignores every other field.
		/// </summary>
		readonly TOneCellValue[] ExplicitRole;
		/// <summary>
		/// Top-left cells of the named ranges, indexed by the name's sheet index, with slot 0 used
		/// as the fallback; null unless one or three constant arguments were given.
		/// </summary>
		readonly TCellAddress[] WhenToKill;
		readonly string FnDo0;
		/// <summary>
		/// When set, the row (CreatorMaps) or column (MemTable) of the named-range reference stays
		/// fixed instead of being shifted by the current offset; only a third constant argument
		/// sets them.
		/// </summary>
		readonly bool CreatorMaps, MemTable;

		internal PaymentDao(ExcelFile OfType, PersonList Symmetry, PreludeScript UnexpectedType, FlexCelReport HasMethods, TOneCellValue Reviews, string EntireSurface, List<TRichString> LargeImage): base(EntireSurface, TValueType.Ref, -1)
		{
			// One to three arguments are accepted: a named range, a named range plus row and
			// column absolute flags, or a row offset and a column offset.
			if (LargeImage.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, EntireSurface);
			if (LargeImage.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, EntireSurface);

			Separator = 0;
			FnDo1 = 0;
			WhenToKill = null;
			FnDo0 = String.Empty;


			// If any argument holds a tag, every argument is parsed as an expression, and the
			// argument count picks the form at evaluation time.
			if (PostFile(LargeImage))
			{
				ExplicitRole = SignIn(OfType, Symmetry, UnexpectedType, HasMethods, LargeImage);
			}
			else
			{
				if (LargeImage.Count == 1 || LargeImage.Count == 3)
				{
					FnDo0 = PartitionKind.FileHandler(LargeImage[0]);
					// The array is sized SheetCount + 1, so sheet indices 0 to SheetCount each
					// have a slot.
					WhenToKill = new TCellAddress[OfType.SheetCount + 1];
					bool HasAnyNamedRange = false;
					for (int i = 1; i <= OfType.NamedRangeCount; i++)
					{
						TXlsNamedRange NamedRange = OfType.GetNamedRange(i);
						// Names compare case-insensitively, and a later match with the same sheet
						// index overwrites an earlier one.
						if (String.Equals(FnDo0, NamedRange.Name, StringComparison.OrdinalIgnoreCase))
						{
							WhenToKill[NamedRange.NameSheetIndex] = new TCellAddress(OfType.GetSheetName(NamedRange.SheetIndex), NamedRange.Top, NamedRange.Left, false, false);
							HasAnyNamedRange = true;
						}
					}
					// A name that matches no defined range fails here, when the expression is
					// built, instead of at evaluation.
					if (!HasAnyNamedRange) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, FnDo0);

					if (LargeImage.Count == 3)
					{
						string sRows = PartitionKind.FileHandler(LargeImage[1]);
						// Each flag must match the formula true or false token; any other text
						// throws.
						CreatorMaps = TestOrWithAll(sRows);

						string sCols = PartitionKind.FileHandler(LargeImage[2]);
						MemTable = TestOrWithAll(sCols);
					}
				}

				if (LargeImage.Count == 2)
				{
					double dVSep = 0.0;
					// Offsets are parsed with the invariant culture and then floored, so "2.9"
					// becomes 2 and "-0.5" becomes -1.
					if (!FlexCel.Core.PathIsEmpty.ExtraMetaData(PartitionKind.FileHandler(LargeImage[0]).Trim(), CultureInfo.InvariantCulture, out dVSep)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, PartitionKind.FileHandler(LargeImage[0]));
					Separator = (int)Math.Floor(dVSep);
				
					double dHSep = 0.0;
					if (!FlexCel.Core.PathIsEmpty.ExtraMetaData(PartitionKind.FileHandler(LargeImage[1]).Trim(), CultureInfo.InvariantCulture, out dHSep)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, PartitionKind.FileHandler(LargeImage[1]) );
					FnDo1 = (int)Math.Floor(dHSep);
				}

			}
		}

		/// <summary>
		/// Parses each argument into a cell value through ThrowUtil, resetting the sheet to -1 for
		/// each one; the result has one entry per argument.
		/// </summary>
		private TOneCellValue[] SignIn(ExcelFile Editor, PersonList Denominator, PreludeScript SelectionEnd, FlexCelReport IsOnce, List<TRichString> VisualLine)
		{
			TOneCellValue[] Result = new TOneCellValue[VisualLine.Count];

			for (int i = 0; i < VisualLine.Count; i++)
			{
				int sheet = -1;
				TCellAddress address = ThrowUtil.TestQueryIn(Editor, VisualLine[i], ref sheet);
				Result[i] = ThrowUtil.BinaryRead(address, Editor, Denominator, sheet, SelectionEnd, IsOnce);
			}

			return Result;
		}

		/// <summary>
		/// Returns true as soon as any argument's text contains ReportTag.StrOpen; an empty list
		/// returns false.
		/// </summary>
		private static bool PostFile(List<TRichString> CharacterSet)
		{
			for (int i = 0; i < CharacterSet.Count; i++)
			{
				if (CharacterSet[i].Value.Contains(ReportTag.StrOpen)) 
					return true;
			}
			return false;
		}

		/// <summary>
		/// Passes straight through to FileDelete with the same arguments.
		/// </summary>
		protected override void LoadDialogRoot(int ApprovedScope, int ScrollViewer, int MetaReadRole, int ShowLines, Emitter UriFormatText)
		{
			FileDelete(ApprovedScope, ScrollViewer, MetaReadRole, ShowLines, UriFormatText);
		}

		/// <summary>
		/// Writes a TCellAddress into the Emitter's CopyAborted. References with parsed arguments
		/// are evaluated now; otherwise the constructor's offsets or named ranges are used.
		/// </summary>
		protected override void FileDelete(int Favorited, int IfToken, int DesiredHeight, int TimeDelta, Emitter Encyclopedia)
		{
			Encyclopedia.SENTINEL = DoAddTask;

			if (ExplicitRole != null)
			{
				GetIdMemberMap(Favorited, IfToken, DesiredHeight, TimeDelta, Encyclopedia);
				return;
			}

			TCellAddress cellA1;

			// Offset form: with row values 4 and 2 and Separator 1, the row is 4 + 2 + 1 + 1 = 8;
			// with all column parts 0, the column is 1.
			if (WhenToKill == null)
				cellA1 = new TCellAddress(Favorited + DesiredHeight + Separator + 1, IfToken + TimeDelta + FnDo1 + 1);
			else
			{
				// A range whose sheet index equals the active sheet is used first, slot 0 is the
				// fallback, and if neither exists an exception is thrown.
				TCellAddress refAddress = WhenToKill[Encyclopedia.FileReader.ActiveSheet];
				if (refAddress == null) refAddress = WhenToKill[0];
				if (refAddress == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, FnDo0);

				string sheetName = String.Empty;
				// The sheet name stays empty when the range is on the sheet being written, so the
				// reference is not qualified.
				if (!String.Equals(refAddress.Sheet, Encyclopedia.FileReader.SheetName, StringComparison.OrdinalIgnoreCase)) sheetName = refAddress.Sheet;
				
				// Absolute parts ignore the offset: for a range whose top row is 5 and a row
				// offset of 3, the row is 8 when relative but 5 when CreatorMaps is set.
				int deltaRow = CreatorMaps ? 0 : DesiredHeight;
				int deltaCol = MemTable ? 0 : TimeDelta;

				cellA1 = new TCellAddress(sheetName, deltaRow + refAddress.Row, deltaCol + refAddress.Col, CreatorMaps, MemTable);
			}
			
			Encyclopedia.CopyAborted = cellA1;
		}

		/// <summary>
		/// The argument count picks the form: one or three arguments mean a named range, and two
		/// mean row and column offsets.
		/// </summary>
		private void GetIdMemberMap(int IsProcessing, int ForeachToken, int TimeToLive, int IssueDate, Emitter OnErrorHook)
		{
			if (ExplicitRole.Length == 1 || ExplicitRole.Length == 3)
				GetHasValue(ExplicitRole, IsProcessing, ForeachToken, TimeToLive, IssueDate, OnErrorHook);
			else
				GetPrimaryKey(IsProcessing, ForeachToken, TimeToLive, IssueDate, OnErrorHook);
		}

		private void GetPrimaryKey(int ElseBlock, int MyProperty, int NeedDuration, int OAuthConsumer, Emitter JsonSerializer)
		{
			// Both offsets are evaluated at the current position and then added in the same way as
			// the constant two-argument form.
			int Vsep = TestQuery(ExplicitRole[0], ElseBlock, MyProperty, NeedDuration, OAuthConsumer, JsonSerializer) ;
			int Hsep = TestQuery(ExplicitRole[1], ElseBlock, MyProperty, NeedDuration, OAuthConsumer, JsonSerializer);

			JsonSerializer.CopyAborted = new TCellAddress(ElseBlock + NeedDuration + Vsep + 1, MyProperty + OAuthConsumer + Hsep + 1);		
		}

		/// <summary>
		/// Evaluates a value into a scratch Emitter that shares the caller's ScrollMode. A numeric
		/// result is used directly; otherwise its text is parsed with the invariant culture. The
		/// number is floored, and text that is not numeric throws.
		/// </summary>
		private static int TestQuery(TOneCellValue NotNullOne, int WindowTitle, int TargetPort, int SelectedItem, int MeetingInfo, Emitter ResponseUri)
		{
			Emitter Helper = new Emitter(ResponseUri.ScrollMode);
			NotNullOne.TestBitmap(WindowTitle, TargetPort, SelectedItem, MeetingInfo, Helper);

			double d;
			if (!FlxUtils.IsValType(Helper.CopyAborted, out d))
				if (!FlexCel.Core.PathIsEmpty.ExtraMetaData(PartitionKind.FileHandler(Helper.CopyAborted).Trim(), CultureInfo.InvariantCulture, out d))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, PartitionKind.FileHandler(PartitionKind.FileHandler(Helper.CopyAborted).Trim()) );
			return (int)Math.Floor(d);
		}

		
		/// <summary>
		/// Named-range form evaluated at run time: the name is looked up first on the active sheet
		/// and then with sheet index 0, and an exception is thrown if neither finds it.
		/// </summary>
		private static void GetHasValue(TOneCellValue[] EraseSelection, int OhlohProject, int ActualUri, int MatchIndex, int WasSuccessful, Emitter TraceEventType)
		{
			Emitter Helper = new Emitter(TraceEventType.ScrollMode);
			EraseSelection[0].TestBitmap(OhlohProject, ActualUri, MatchIndex, WasSuccessful, Helper);
			TXlsNamedRange NamedRange = TraceEventType.FileReader.GetNamedRange(PartitionKind.FileHandler(Helper.CopyAborted), -1, TraceEventType.FileReader.ActiveSheet);
			if (NamedRange == null) NamedRange = TraceEventType.FileReader.GetNamedRange(PartitionKind.FileHandler(Helper.CopyAborted), -1, 0);
			if (NamedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, PartitionKind.FileHandler(Helper.CopyAborted));

			bool CreatorMaps = false;
			bool MemTable = false;

			// Only the three-argument form reads the absolute flags; otherwise both stay false and
			// the reference shifts with the offsets.
			if (EraseSelection.Length == 3)
			{
				CreatorMaps = AddType(EraseSelection[1], OhlohProject, ActualUri, MatchIndex, WasSuccessful, TraceEventType);
				MemTable = AddType(EraseSelection[2], OhlohProject, ActualUri, MatchIndex, WasSuccessful, TraceEventType);
			}

			TCellAddress refAddress = new TCellAddress(TraceEventType.FileReader.GetSheetName(NamedRange.SheetIndex), NamedRange.Top, NamedRange.Left, false, false);
			string sheetName = String.Empty;
			if (!String.Equals(refAddress.Sheet, TraceEventType.FileReader.SheetName, StringComparison.OrdinalIgnoreCase)) sheetName = refAddress.Sheet;
			
			int deltaRow = CreatorMaps ? 0 : MatchIndex;
			int deltaCol = MemTable ? 0 : WasSuccessful;

			TraceEventType.CopyAborted = new TCellAddress(sheetName, deltaRow + refAddress.Row, deltaCol + refAddress.Col, CreatorMaps, MemTable);
		}

		/// <summary>
		/// Evaluates one flag argument at the current position and converts its text with
		/// TestOrWithAll.
		/// </summary>
		private static bool AddType(TOneCellValue LocationImage, int InterfaceName, int Conversation, int ChunkNumber, int FormattedPhone, Emitter SecretColumn)
		{
			Emitter Helper = new Emitter(SecretColumn.ScrollMode);
			LocationImage.TestBitmap(InterfaceName, Conversation, ChunkNumber, FormattedPhone, Helper);
			return TestOrWithAll(PartitionKind.FileHandler(Helper.CopyAborted));
		}

		/// <summary>
		/// Trims the text and matches it case-insensitively against the formula true and false
		/// tokens; any other text, including empty text, throws ErrInvalidRefTag3.
		/// </summary>
		private static bool TestOrWithAll(string RawDocument)
		{
			if (String.Equals(RawDocument.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
				return true;
			else
			{
				if (!String.Equals(RawDocument.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, RawDocument, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
				return false;
			}
		}


		/// <summary>
		/// Disposes each non-null parsed argument; the finally block makes sure the base class is
		/// disposed even if one of them throws.
		/// </summary>
		protected override void Dispose(bool IsHoisted)
		{
			try
			{
				if (IsHoisted)
				{
					if (ExplicitRole != null)
					{
						for (int i = 0; i < ExplicitRole.Length; i++)
						{
							if (ExplicitRole[i] != null) ExplicitRole[i].Dispose();
						}

					}
				}
			}
			finally
			{
				base.Dispose(IsHoisted);
			}
		}
	}

	/// <summary>
	/// An expression that is evaluated as HTML.
	/// </summary>
	internal class SectionAuto : CaseExpr
	{
		/// <summary>
		/// Chosen once in the constructor and copied into the Emitter's MaskErrors on each
		/// evaluation.
		/// </summary>
		readonly ObjMethod LineInput;

		internal SectionAuto(string CacheManager, TOneCellValue OhlohUser, bool MyCollection)
			: base(CacheManager, TValueType.Html, -1)
		{
			if (MyCollection)
				LineInput = ObjMethod.GacEntries;
			else
				LineInput = ObjMethod.Applied;
		}

		protected override void FileDelete(int AnythingElse, int IsComment, int PreviewLink, int MagicDate, Emitter Unchecked)
		{
			// Set before the base evaluation runs, so the base sees the value already in place.
			Unchecked.MaskErrors = LineInput;
			base.FileDelete(AnythingElse, IsComment, PreviewLink, MagicDate, Unchecked);
		}
	}

	/// <summary>
	/// A parameter that returns true if a certain value is defined in the report.
	/// </summary>
	internal class MvxApplicable : CaseExpr
	{
		/// <summary>
		/// Computed once in the constructor, so every evaluation returns the same value whatever
		/// the position.
		/// </summary>
		readonly bool Idxtype;

		internal MvxApplicable(TOneCellValue ServerInstance, TRichString MethodFlags, TRichString IsNonUserCode, PersonList ResponseText, FlexCelReport CanTransform, PreludeScript WatermarkColor)
			: base(MethodFlags.ToString(), TValueType.Defined, -1)
		{
			List<TRichString> Parameters = new List<TRichString>();

			string SavedCriteria = MethodFlags.ToString();
			// Splits the tag text into arguments, of which one or two are allowed.
			ThrowUtil.MakeSafeValue(MethodFlags, IsNonUserCode, Parameters);
			if (Parameters.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SavedCriteria);
			if (Parameters.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SavedCriteria);

			// Without a second argument the lookup is global; a second argument must match
			// StrDefinedGlobal or StrDefinedLocal, case-insensitively.
			bool IsDefinedArgGlobal = true;
			if (Parameters.Count >= 2)
			{
				string DefinedGlobal = PartitionKind.FileHandler(Parameters[1]);

				if (String.Equals(DefinedGlobal, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
					IsDefinedArgGlobal = true;
				else if (String.Equals(DefinedGlobal, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
					IsDefinedArgGlobal = false;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, DefinedGlobal, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			Idxtype = SetSetting(PartitionKind.FileHandler(Parameters[0]), IsDefinedArgGlobal, ResponseText, CanTransform, WatermarkColor);
		}

		protected override void FileDelete(int MainBus, int IsEmptyTag, int IsOther, int Iterators, Emitter LastExtent)
		{
			LastExtent.SENTINEL = DoAddTask;
			LastExtent.CopyAborted = Idxtype;
		}

		/// <summary>
		/// Returns true if the property exists.
		/// </summary>
		private static bool SetSetting(string Int32Property, bool RoomId, PersonList ContentMD5, FlexCelReport Servers, PreludeScript Attendee)
		{
			// A name without DbSeparator is checked as a plain value; a name that contains it is
			// treated as a table and a column.
			int PropertyLen = Int32Property.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (PropertyLen < 0)
			{
				string rtag = Int32Property;
				int pos = rtag.IndexOf(ReportTag.ParamDelim);
				// Text from ParamDelim onward is dropped, so only the name before it is looked up.
				string ParamName = pos < 0 ? rtag : rtag.Substring(0, pos);

				ModuleLoader userTransform = null;
				if (Servers != null) userTransform = Servers.Brtrue;

				DotChildA colObj = null;
				if (Servers != null) colObj = Servers.AttrRe;

				ViewModel3 coreTable = null;
				if (Servers != null) coreTable = Servers.IsIdentity;


				// Checks the PersonList's Oldval first, then three collections from the report;
				// the report collections are skipped when no report is given.
				if (ContentMD5.Oldval != null && ContentMD5.Oldval.ContainsKey(ParamName)) return true;
				if (colObj != null && colObj.ContainsKey(ParamName)) return true;
				if (userTransform != null && userTransform.ContainsKey(ParamName)) return true;
				if (coreTable != null && coreTable.ContainsKey(ParamName)) return true;

				return false;
			}

			return EndOfWord4(Int32Property, RoomId, Attendee, Servers);
		}

		private static bool EndOfWord4(string AppConfig, bool OpeningBracket, PreludeScript EnumBraceStyle, FlexCelReport OverloadedData)
		{
			PreludeScript sitem = EnumBraceStyle;

			// Splits at the last separator, so in a name with several separators every part except
			// the final one becomes the table name.
			int TableLen = AppConfig.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (TableLen < 0) return false;
			string TableName = AppConfig.Substring(0, TableLen);
			
			string ColumnString = AppConfig.Substring(TableLen + 1);

			//Remove parameters. $DS.Col&C with c = 1 will be $DS.Col.
			int pos = ColumnString.IndexOf(ReportTag.ParamDelim);
			string ParamName = pos < 0 ? ColumnString : ColumnString.Substring(0, pos);

			int colFound = -1;
			// The global lookup asks the report for the dataset. The local lookup walks the
			// PreludeScript chain through DownloadedPath until DefaultClosed matches the table
			// name, case-insensitively.
			if (OpeningBracket)
			{
				EventQuery ds = TestMax(TableName, OverloadedData);
				if (ds == null) return false;

				colFound = ds.CurrentIndent.GetColumn(ParamName);
			}
			else
			{
				while (sitem != null && !String.Equals(sitem.DefaultClosed, TableName, StringComparison.OrdinalIgnoreCase))
					sitem = sitem.DownloadedPath;

				// A missing chain entry, or one with no CopiedFiles, counts as undefined.
				if (sitem == null || sitem.CopiedFiles == null) return false;
				colFound = sitem.CopiedFiles.ReplyError(ParamName);
			}

			//Report all columns for $DS.Caption*. Instead of having to enumerate $DS.Caption100 we assume that if 
			//$DS.Caption* is defined, then all columns are.
			if (String.Equals(ParamName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) ||
				ParamName.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return true;

			//Same logic, but instead of columns, we return all values in the dataset.
			if (String.Equals(ParamName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||
				ParamName.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
				return true;

			// The row-count and row-position pseudo-columns count as defined whenever the table
			// was found; like the caption and full-dataset names above, they are reached only
			// after the table lookup succeeds.
			if (String.Equals(ParamName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
				return true;

			if (String.Equals(ParamName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase))
				return true;

			// Otherwise the name is defined only when the column lookup returned a non-negative
			// index.
			return colFound >= 0;
		}

		/// <summary>
		/// Returns null when there is no report, and EndOfWord4 then treats the name as undefined.
		/// </summary>
		private static EventQuery TestMax(string HoldItemPrompt, FlexCelReport Anchor)
		{
			if (Anchor == null) return null;
			return Anchor.CanSprite(HoldItemPrompt);
		}
	}


	/// <summary>
	/// An expression that returns true if a format is defined.
	/// </summary>
	internal class CategoryDto : CaseExpr
	{
		readonly TOneCellValue HeaderAlign;
		/// <summary>
		/// Receives the evaluated format name during evaluation.
		/// </summary>
		ETagRequest PricingService;

		private CategoryDto(string IntoVariable, TOneCellValue AbsolutePath, TOneCellValue Invoked, ETagRequest DocType)
			: base(IntoVariable, TValueType.DefinedFormat, -1)
		{
			this.HeaderAlign = Invoked;
			this.PricingService = DocType;
		}

		/// <summary>
		/// Factory method for the private constructor.
		/// </summary>
		internal static CategoryDto AssertContents(string SmtpServer, TOneCellValue CalendarBase, TOneCellValue ExternAliases, ETagRequest TenantName)
		{
			return new CategoryDto(SmtpServer, CalendarBase, ExternAliases, TenantName);
		}

		protected override void FileDelete(int CanAccept, int IsGenericType, int String3, int SignUpCommand, Emitter AccelGroup)
		{
			// Unlike the other helpers, this scratch Emitter is built with the default constructor
			// and does not take the caller's ScrollMode.
			Emitter Helper = new Emitter();
			HeaderAlign.TestBitmap(CanAccept, IsGenericType, String3, SignUpCommand, Helper);
			bool NoWrap = PricingService.SoftWait(PartitionKind.FileHandler(Helper.CopyAborted));
			AccelGroup.SENTINEL = DoAddTask;
			AccelGroup.CopyAborted = NoWrap;
		}

	}

}
