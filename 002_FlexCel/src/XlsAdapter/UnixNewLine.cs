/*
 * Keeps two linked tables for building formula reference text and resolving it back. `matrix`
 * holds `FixedStatement` entries, each with an `Orbital` list of `TextUtilities` items.
 * `commandBinder` holds `ComposedCast` triples of (`DrawFrame` entry index, `PftNegative`,
 * `Reserved4`). Lookups such as `TryReadBoolean`, `LineUp2`, `StateFormatter` and `AppendIndexer`
 * first search for an equal triple and add one only when none exists, so equal references share an
 * index. `EventEntry` and `ForLoop` copy entries and triples from another `FooLayout`'s tables
 * into this one. `StartsWith`, `ReadyForText`, `NeedsId` and `AddScriptlet` turn stored indexes
 * back into quoted text.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal class UnixNewLine
	{
		/// <summary>
		/// Entries are addressed by position: a triple's `DrawFrame` indexes this list, and
		/// `Numerator` is its count, so entries are only added and never reordered here.
		/// </summary>
		readonly DataBag matrix = new DataBag();
		/// <summary>
		/// Triples are addressed by position, and `NewImageHeight` is their count; callers hold
		/// these positions, so adding always goes at the end after a `ReadX86Image` search finds no
		/// equal triple.
		/// </summary>
		readonly CommandBinder commandBinder = new CommandBinder();

		/// <summary>
		/// Position in `matrix` of the latest entry added through `TestUsername` whose
		/// `IsInValidState` was true, or -1 while there is none; `StateFormatter`, `NeedsId` and
		/// `AddScriptlet` use it as the default entry.
		/// </summary>
		int lastIndex = -1;

		internal UnixNewLine()
		{
		}

		internal int CreatedType
		{
			get { return commandBinder.NewImageHeight; }
		}

		/// <summary>
		/// Starts from `matrix.DefaultAnswer` and adds the triples' `PostCommit` value only when
		/// `matrix` has entries; the checked sum throws `OverflowException` instead of wrapping.
		/// </summary>
		internal long GetETag()
		{
			long result = matrix.DefaultAnswer;
			if (matrix.Numerator > 0)
			{
				result = checked(result + commandBinder.PostCommit());
			}
			return result;
		}

		internal DataBag IsLinkMetaData
		{
			get { return matrix; }
		}

		/// <summary>
		/// `matrix` is updated first, and the triples only when entries exist, matching the same
		/// `Numerator &gt; 0` guard used in `GetETag`.
		/// </summary>
		internal void Advance(ExistsCommand insertRange, FubuRuntime sheetInfo)
		{
			matrix.UpdateLevels(insertRange, sheetInfo, 0);
			if (matrix.Numerator > 0)
			{
				commandBinder.TrimStart(insertRange, sheetInfo);
			}
		}

		/// <summary>
		/// The entry is added before `lastIndex` is read, so `Numerator - 1` is the slot the code
		/// treats as the new entry; when several valid entries are added, the last one wins.
		/// </summary>
		internal void TestUsername(FixedStatement st)
		{
			matrix.DeleteEmail(st);
			if(st.IsInValidState) lastIndex = checked(matrix.Numerator - 1);
		}

		internal void EnsureDBSetup(NullSimpleType maxLvlNum)
		{
			commandBinder.StripNamespace(maxLvlNum);
		}

		/// <summary>
		/// Throws `ErrExcelInvalid` when no entry exists; otherwise forwards to the last entry in
		/// `matrix`.
		/// </summary>
		internal void GetIdMemberMap(TextUtilities externName)
		{
			if (matrix.Numerator <= 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			matrix[matrix.Numerator - 1].GetSystemMenu(externName);
		}

		/// <summary>
		/// Uses the first entry with `PublicBlobName` set (creating one if absent), finds or adds
		/// `pageAlias` in its `Orbital` list, then finds or adds the triple (entry, 65534, 65534);
		/// `index` is whatever `DeleteLayout` returns when a triple is added.
		/// </summary>
		internal void AppendIndexer(string pageAlias, out int index, out int pageIndex)
		{
			int msgIdx = AssertMapping();
			pageIndex = LoadFullName(msgIdx, pageAlias);
			index = ReadX86Image(msgIdx, ushort.MaxValue - 1, ushort.MaxValue - 1);

			if (index < 0) index = commandBinder.DeleteLayout(new ComposedCast(msgIdx, ushort.MaxValue - 1, ushort.MaxValue - 1));
		}

		internal void ValidateMinute(int aMsgTypeId, int linkPageIndex)
		{
			commandBinder.GetRawPosition(aMsgTypeId, linkPageIndex, matrix);
			if(lastIndex >= 0) matrix[lastIndex].TestPing(linkPageIndex);
		}

		/// <summary>
		/// Negative indexes count as true, indexes past the end as false, and anything else uses
		/// the entry's `IsInValidState`; so a triple whose `DrawFrame` is -1 behaves like one
		/// pointing at a valid entry.
		/// </summary>
		private bool SelectProcess(int msgIdx)
		{
			if (msgIdx < 0) return true;
			if (msgIdx >= matrix.Numerator) return false;
			return matrix[msgIdx].IsInValidState;
		}

		private string ExpandPath(int msgIdx)
		{
			if (msgIdx < 0) return null;
			if (msgIdx >= matrix.Numerator) return null;
			return matrix[msgIdx].BeginingOfLine();
		}

		/// <summary>
		/// Only the upper bound is checked; a negative `attIndex` goes straight to the indexer.
		/// </summary>
		internal bool Returns(int attIndex)
		{
            if (attIndex >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, attIndex, "Sheet Reference", 0, commandBinder.NewImageHeight - 1);
			return SelectProcess(commandBinder[attIndex].DrawFrame);
		}

		/// <summary>
		/// Out-of-range indexes on either side give false, unlike `SelectProcess`, which returns
		/// true for negatives.
		/// </summary>
		bool AddToLog(int msgIdx)
		{
			if (msgIdx < 0) return false;
            if (msgIdx >= matrix.Numerator) return false;
			return matrix[msgIdx].PublicBlobName;
		}

		internal bool ConvertTime(int attIndex)
		{
            if (attIndex >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, attIndex, "Sheet Reference", 0, commandBinder.NewImageHeight - 1);
			return AddToLog(commandBinder[attIndex].DrawFrame);
		}
        
		/// <summary>
		/// 65535 and -1 both mean no triple and give -1. A triple (b, 3, 3) returns 3, while (b, 3,
		/// 5) returns -1, because both positions must be equal and the entry must pass
		/// `SelectProcess`.
		/// </summary>
		internal int TestInt32(int dynIdx)
		{
			if (dynIdx == ushort.MaxValue || dynIdx == -1) return -1;
            if (dynIdx >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, dynIdx, "Sheet Reference", 0, commandBinder.NewImageHeight - 1);
			if (SelectProcess(commandBinder[dynIdx].DrawFrame) && commandBinder[dynIdx].PftNegative == commandBinder[dynIdx].Reserved4)
			{
				return commandBinder[dynIdx].PftNegative;
			}
			return -1;
		}

		/// <summary>
		/// Yields the triple's two positions when its entry passes `SelectProcess`, and the pair
		/// (0, -1) otherwise.
		/// </summary>
		internal ConnectionEx RemoveTest1(int attIndex)
		{
            if (attIndex >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, attIndex, "Sheet Reference", 0, commandBinder.NewImageHeight - 1);
			if (SelectProcess(commandBinder[attIndex].DrawFrame))
			{
				return new ConnectionEx(commandBinder[attIndex].PftNegative, commandBinder[attIndex].Reserved4);
			}
			return new ConnectionEx(0, -1);
		}

		/// <summary>
		/// Registers a new entry only while `lastIndex` is unset, so the first valid registration
		/// sticks.
		/// </summary>
		internal void CanInsert(int msgIdx)
		{
			if(lastIndex < 0) TestUsername(new FixedStatement(msgIdx));
		}

		/// <summary>
		/// Returns the first entry with `PublicBlobName` set; if none exists, a `ComputeSum` entry
		/// is added through `TestUsername`, which may also set `lastIndex`.
		/// </summary>
		int AssertMapping()
		{
			for (int i = 0; i < matrix.Numerator; i++)
			{
				if (AddToLog(i)) return i;
			}
			
			TestUsername(FixedStatement.ComputeSum());
			return matrix.Numerator - 1;
		}

		/// <summary>
		/// Skips entries with `PublicBlobName` set and matches `bookName` ignoring case. Both sheet
		/// names are resolved through `AddIncludeFile` on the matched or newly created entry, and a
		/// new entry is seeded with `bookName` and `firstSheet`.
		/// </summary>
		private int ExprsTypes(string bookName, string firstSheet, string lastSheet, out int firstSheetIndex, out int lastSheetIndex)
		{
			for (int i = 0; i < matrix.Numerator; i++)
			{
				FixedStatement resNode = matrix[i];
				if (!resNode.PublicBlobName && StringComparer.OrdinalIgnoreCase.Equals(resNode.BeginingOfLine(), bookName))
				{
					firstSheetIndex = resNode.AddIncludeFile(firstSheet);
					lastSheetIndex = resNode.AddIncludeFile(lastSheet);
					return i;
				}
			}
			
			FixedStatement st = FixedStatement.TestWhereB(bookName, firstSheet);
			TestUsername(st);
			firstSheetIndex = st.AddIncludeFile(firstSheet);
			lastSheetIndex = st.AddIncludeFile(lastSheet);
			return matrix.Numerator - 1;
		}

		/// <summary>
		/// Matches `MasterKey` ignoring case; on a miss it adds `CreateMetaInfo(someKey)` and
		/// returns the new last position.
		/// </summary>
		private int LoadFullName(int i, string someKey)
		{
			for (int j = 0; j < matrix[i].Orbital.Numerator; j++)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(matrix[i].Orbital[j].MasterKey, someKey)) return j;
			}

			matrix[i].Orbital.DeleteEmail(TextUtilities.CreateMetaInfo(someKey));
			return matrix[i].Orbital.Numerator - 1;
		}

		/// <summary>
		/// `remoteSheet` is `PftNegative` plus one, and 65534 wraps to 0; for example,
		/// `PftNegative` 2 gives 3. A hit needs both the same `CaretBlinkTime` and a
		/// case-insensitive name match, and a new item stores the name upper-cased.
		/// </summary>
		internal int GetOnWindows(int attIndex, string pageName)
		{
            int remoteSheet = commandBinder[attIndex].PftNegative + 1;
            if (remoteSheet == ushort.MaxValue) remoteSheet = 0;

            int bookIndex = commandBinder[attIndex].DrawFrame;
            for (int i = 0; i < matrix[bookIndex].Orbital.Numerator; i++)
            {
                TextUtilities tci = matrix[bookIndex].Orbital[i];
                if (tci.CaretBlinkTime == remoteSheet && StringComparer.OrdinalIgnoreCase.Equals(tci.MasterKey, pageName)) return i;
            }

            matrix[bookIndex].Orbital.DeleteEmail(TextUtilities.TestReplace(remoteSheet, pageName.ToUpperInvariant()));
            return matrix[bookIndex].Orbital.Numerator - 1;
		}

		/// <summary>
		/// Linear scan for an exact triple, returning -1 when absent; each add-if-missing call
		/// therefore costs time in proportion to the triple count.
		/// </summary>
		private int ReadX86Image(int bookIndex, int remoteSheet, int scopeSheet)
		{
			for (int i = 0; i < commandBinder.NewImageHeight; i++)
			{
				if (commandBinder[i].DrawFrame == bookIndex && commandBinder[i].PftNegative == remoteSheet && commandBinder[i].Reserved4 == scopeSheet)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Matches items by `StringPair.TestAddRange` on `Vbpoff` rather than by name; returns -1
		/// when none match.
		/// </summary>
		private int SaveToFile(int bookIndex, TextUtilities supbook)
		{
			POSTAttribute defNames = matrix[bookIndex].Orbital;
			for (int i = 0; i < defNames.Numerator; i++)
			{
				if (StringPair.TestAddRange(defNames[i].Vbpoff, supbook.Vbpoff)) return i;
			}
			return -1;
		}

		/// <summary>
		/// Passes `nextIndex` as both the second and third parts, giving a triple whose two
		/// positions are equal.
		/// </summary>
		internal int SaveNewValue(int prevIndex, int nextIndex)
		{
			return StateFormatter(prevIndex, nextIndex, nextIndex);
		}

		/// <summary>
		/// The search uses `lastIndex` as it stands, which is -1 if nothing is registered yet.
		/// `CanInsert` may then set it, so the added triple can carry a different first part than
		/// the one searched for.
		/// </summary>
		internal int StateFormatter(int sheetIdx, int bookIdx, int defNameIndex)
		{
			int noteIdx = ReadX86Image(lastIndex, bookIdx, defNameIndex);
			if (noteIdx >= 0) return noteIdx;

			CanInsert(sheetIdx);

			commandBinder.DeleteLayout(new ComposedCast(lastIndex, bookIdx, defNameIndex));
			return commandBinder.NewImageHeight - 1;
		}

		internal int TryReadBoolean(string newBookName, string firstSheet, string lastSheet)
		{
			int firstSheetIndex;
			int lastSheetIndex;
			int bookIdx = ExprsTypes(newBookName, firstSheet, lastSheet, out firstSheetIndex, out lastSheetIndex);
			int resIdx = ReadX86Image(bookIdx, firstSheetIndex, lastSheetIndex);
			if (resIdx >= 0) return resIdx;

			commandBinder.DeleteLayout(new ComposedCast(bookIdx, firstSheetIndex, lastSheetIndex));
			return commandBinder.NewImageHeight - 1;
		}

		/// <summary>
		/// An out-of-range `nameIndex` throws only when not in `RecoveryMode` and
		/// `ErrorOnXlsxInvalidName` is set; otherwise it returns -1.
		/// </summary>
		internal int LineUp2(ExcelFile xls, int nameIndex, string firstSheet, string lastSheet)
		{
			if (nameIndex < 0 || nameIndex >= matrix.Numerator)
			{
				if ((!xls.RecoveryMode) && (xls.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0 ) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				return -1;
			}

			int firstSheetIndex = matrix[nameIndex].AddIncludeFile(firstSheet);
			int lastSheetIndex = matrix[nameIndex].AddIncludeFile(lastSheet);

			int nIdx = ReadX86Image(nameIndex, firstSheetIndex, lastSheetIndex);
			if (nIdx >= 0) return nIdx;

			commandBinder.DeleteLayout(new ComposedCast(nameIndex, firstSheetIndex, lastSheetIndex));
			return commandBinder.NewImageHeight - 1;
		}

		/// <summary>
		/// Maps triple `col` of `otherWorkbook` into this instance's tables; values outside [0,
		/// 65535) pass through unchanged. When the source entry passes `SelectProcess`, the
		/// positions are translated by matching strings; otherwise the entry is found or copied
		/// through `GetAllTypes` and the triple is reused or added.
		/// </summary>
		internal int EventEntry(int col, FooLayout otherWorkbook)
		{
			if (col < 0 || col >= ushort.MaxValue) return col;

            ComposedCast dd = otherWorkbook.LogUserName.commandBinder[col];
			if (otherWorkbook.LogUserName.SelectProcess(dd.DrawFrame))
			{
				// When both positions equal `NtlmHeader`, the triple is rebuilt from
				// `PropertyValue.UseV1MD5` and `Presenter` instead of being translated by string.
				if (dd.PftNegative == otherWorkbook.NtlmHeader && dd.Reserved4 == otherWorkbook.NtlmHeader)
				{
					return SaveNewValue(otherWorkbook.PropertyValue.UseV1MD5, otherWorkbook.Presenter);
				}

				// Sorts the two positions so a reversed range such as (5, 2) is handled as 2..5.
				int subString = Math.Min(dd.PftNegative, dd.Reserved4);
				int substrEnd = Math.Max(dd.PftNegative, dd.Reserved4);
				if (substrEnd >= otherWorkbook.RestorePending.UseV1MD5) return -1;

				string firstSheetName = otherWorkbook.RestorePending.DeleteCodeWiki(subString);
				int i = -1;
				for (int j = 0; j < otherWorkbook.PropertyValue.UseV1MD5; j++)
				{
					if (otherWorkbook.PropertyValue.DeleteCodeWiki(j) == firstSheetName)
					{
						i = j;
						break;
					}
				}
				if (i < 0) return -1;

				// The whole run must line up. For the range 2..4 found at `i` = 7, strings 3 and 4
				// of `RestorePending` must equal strings 8 and 9 of `PropertyValue`, or the result
				// is -1.
				int j2 = i + 1;
				for (int k = subString + 1; k <= substrEnd; k++)
				{
					if (j2 >= otherWorkbook.PropertyValue.UseV1MD5 || k >= otherWorkbook.RestorePending.UseV1MD5 || otherWorkbook.PropertyValue.DeleteCodeWiki(j2) != otherWorkbook.RestorePending.DeleteCodeWiki(k)) return -1;
					j2++;
				}

				return StateFormatter(otherWorkbook.PropertyValue.UseV1MD5, i, i + substrEnd - subString);
			}

			int idx = GetAllTypes(otherWorkbook, dd);

			int supbookIndex = ReadX86Image(idx, dd.PftNegative, dd.Reserved4);
			if (supbookIndex >= 0) return supbookIndex;
			
			else return commandBinder.DeleteLayout(new ComposedCast(idx, dd.PftNegative, dd.Reserved4));
		}


		/// <summary>
		/// Finds an entry here whose `Vbpoff` matches the source entry. If none matches, it adds a
		/// copy made by `MvxSetupState.TestIndexOf` straight to `matrix`, bypassing `TestUsername`
		/// so `lastIndex` stays unchanged; the returned `i` is the count before the add.
		/// </summary>
		private int GetAllTypes(FooLayout myOtherWb, ComposedCast mcs)
		{
			int i = -1;
			FixedStatement supb = myOtherWb.LogUserName.matrix[mcs.DrawFrame];

			for (int j = 0; j < matrix.Numerator; j++)
			{
				if (StringPair.TestAddRange(matrix[j].Vbpoff, supb.Vbpoff))
				{
					i = j;
					break;
				}
			}


			if (i < 0)
			{
                FixedStatement st = (FixedStatement)MvxSetupState.TestIndexOf(supb, myOtherWb);
				i = matrix.Numerator;
				matrix.DeleteEmail(st);
			}

			return i;
		}

		internal int InSearch3(int attIndex)
		{
			return commandBinder[attIndex].DrawFrame;
		}

		internal int UniversalTime
		{
			get { return lastIndex; }
		}

		/// <summary>
		/// No bounds check is made here, and `notExternal` is the inverse of `SelectProcess` for
		/// the triple's entry.
		/// </summary>
		internal void ResolveValue(int attIndex, out int xti_refbook, out int firstsheet, out bool notExternal, out string bookName)
		{
			notExternal = !SelectProcess(commandBinder[attIndex].DrawFrame);
			bookName = ExpandPath(commandBinder[attIndex].DrawFrame);
			xti_refbook = commandBinder[attIndex].PftNegative;
			firstsheet = commandBinder[attIndex].Reserved4;
		}

		/// <summary>
		/// A negative `attIndex` falls back to `lastIndex`. Valid entries take the name from
		/// `namesOnly.RealObject`; others take it from the entry's `Orbital` list. Names rejected
		/// by `IsValidRangeName` are returned quoted.
		/// </summary>
		internal string NeedsId(int attIndex, int nameIndex, OwinHttpWriter namesOnly, bool quote)
		{
			int msgIdx = lastIndex;
			if (attIndex >= 0)
			{
                if (attIndex >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, attIndex, "Sheet Reference", 0, commandBinder.NewImageHeight - 1);
				msgIdx = commandBinder[attIndex].DrawFrame;
			}

			if (SelectProcess(msgIdx))
			{
                if (nameIndex < 0 || nameIndex >= namesOnly.RealObject.Numerator) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nameIndex, "NameIndex", 0, namesOnly.RealObject.Numerator - 1);
				string name = namesOnly.RealObject[nameIndex].ButtonToolTip;
				if (quote) name = TXlsNamedRange.GetForeignKeys(name);
				bool builtin;
				if (!TXlsNamedRange.IsValidRangeName(name, out builtin)) return TCellAddress.QuoteSheet(name);
				return name;
			}

			if (msgIdx < 0 || msgIdx >= matrix.Numerator) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, msgIdx, "idx", 0, matrix.Numerator - 1);
            if (nameIndex < 0 || nameIndex >= matrix[msgIdx].Orbital.Numerator) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nameIndex, "NameIndex", 0, matrix[msgIdx].Orbital.Numerator - 1);
			string ret = matrix[msgIdx].Orbital[nameIndex].MasterKey;
			bool builtin2;
			if (!TXlsNamedRange.IsValidRangeName(ret, out builtin2)) return TCellAddress.QuoteSheet(ret);
			return ret;
		}

		/// <summary>
		/// For valid entries, a `Squirrel` value that is negative or at least 65534 gives an empty
		/// string. Otherwise `CaretBlinkTime` is treated as one-based, so 0 becomes -1 and gives an
		/// empty string.
		/// </summary>
		internal string AddScriptlet(int attIndex, int extIndex, OwinHttpWriter namesOnly)
		{
			int msgIdx = lastIndex;
			if (attIndex >= 0)
			{
                if (attIndex >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, attIndex, "Sheet Reference", 0, commandBinder.NewImageHeight - 1);
				msgIdx = commandBinder[attIndex].DrawFrame;
			}

			if (SelectProcess(msgIdx))
			{
                if (extIndex < 0 || extIndex >= namesOnly.RealObject.Numerator) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, extIndex, "NameIndex", 0, namesOnly.RealObject.Numerator - 1);
				int fmlaIndex = namesOnly.RealObject[extIndex].Squirrel;
				if (fmlaIndex < 0 || fmlaIndex >= ushort.MaxValue - 1) return string.Empty;

				return namesOnly.DeleteCodeWiki(fmlaIndex);
			}

			if (msgIdx < 0 || msgIdx >= matrix.Numerator) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, msgIdx, "idx", 0, matrix.Numerator - 1);
            if (extIndex < 0 || extIndex >= matrix[msgIdx].Orbital.Numerator) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, extIndex, "NameIndex", 0, matrix[msgIdx].Orbital.Numerator - 1);
			
			int asheetIdx = matrix[msgIdx].Orbital[extIndex].CaretBlinkTime - 1;
			if (asheetIdx < 0) return string.Empty;

			return matrix[msgIdx].WriteBoolean(asheetIdx, namesOnly);
		}

		/// <summary>
		/// A sheet-scoped call with `deflateScript` on a triple whose positions are both 65534
		/// gives just "!". Otherwise the text for the first position, plus the range separator and
		/// the last position when they differ, is passed to `ReadyForText`.
		/// </summary>
		internal string StartsWith(int attIndex, OwinHttpWriter namesOnly, bool isSheetScoped, bool isFormula, bool deflateScript)
		{
			if (attIndex >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, attIndex, "Sheet Reference", 0, commandBinder.NewImageHeight);

			int bookIndex = commandBinder[attIndex].DrawFrame;

			if (isSheetScoped && deflateScript && commandBinder[attIndex].PftNegative == ushort.MaxValue - 1 && commandBinder[attIndex].Reserved4 == ushort.MaxValue - 1)
			{
				return "!";
			}

			StringBuilder sRef = new StringBuilder(matrix[bookIndex].WriteBoolean(commandBinder[attIndex].PftNegative, namesOnly));
			if (commandBinder[attIndex].PftNegative != commandBinder[attIndex].Reserved4)
			{
				sRef.Append(TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + matrix[bookIndex].WriteBoolean(commandBinder[attIndex].Reserved4, namesOnly));
			}

			return this.ReadyForText(bookIndex, sRef.ToString(), namesOnly, isSheetScoped && !isFormula);


		}

		/// <summary>
		/// For an entry failing `SelectProcess`, either writes a bracketed number (when
		/// `considerIndex` is set and `PublicBlobName` is clear) or writes the entry's text with
		/// brackets placed around its last path segment. For a passing entry, it writes "[0]"-style
		/// brackets only when `considerIndex` is set and `name` is empty. Non-empty results are
		/// quoted and end with the external-reference token.
		/// </summary>
		internal string ReadyForText(int attIndex, string name, OwinHttpWriter namesOnly, bool considerIndex)
		{
			StringBuilder wb = new StringBuilder();

			if (!SelectProcess(attIndex))
			{
				if (considerIndex)
				{
					if (!AddToLog(attIndex))
					{
						// The number skips earlier entries whose `DeleteIndices` is false; for
						// example, entry 3 with one such earlier entry prints 3 rather than 4.
						int d = attIndex + 1;
						for (int i = 0, end = Math.Min(attIndex, matrix.Numerator); i < end; i++)
						{
							if (!matrix[i].DeleteIndices()) d--;
						}
						wb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						wb.Append(d.ToString(CultureInfo.InvariantCulture));
						wb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
				else
				{
					wb.Append(matrix[attIndex].BeginingOfLine());
					if (name.Length   > 0) {
						// Puts the open token after the last backslash, so `C:\dir\a.xls` keeps
						// its folder outside the brackets; with no backslash, it goes at the
						// front.
						int slash =  wb.ToString().LastIndexOf('\\');

						if (slash >= 0) wb.Insert(slash + 1, TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						else wb.Insert(0, TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));

						wb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
			}
			else
			{
				if (considerIndex && string.IsNullOrEmpty(name))
				{
					wb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
					wb.Append((0).ToString(CultureInfo.InvariantCulture));
					wb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
				}
			}
			wb.Append(name);

			string res = wb.ToString();
			if (wb.Length > 0) return TCellAddress.QuoteSheet(res) + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);

			return string.Empty;
		}

		/// <summary>
		/// Resolves both positions of the triple through the owning entry's `WriteBoolean`; only
		/// the upper bound of `attIndex` is checked.
		/// </summary>
		internal void ReOpenDb(int attIndex, OwinHttpWriter globals, out string Name, out string firstSheetName)
        {
            if (attIndex >= commandBinder.NewImageHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, attIndex, "Sheet Reference", 0, commandBinder.NewImageHeight);

			int bookIndex = commandBinder[attIndex].DrawFrame;

			Name = matrix[bookIndex].WriteBoolean(commandBinder[attIndex].PftNegative, globals);
			firstSheetName = matrix[bookIndex].WriteBoolean(commandBinder[attIndex].Reserved4, globals);
		}

		/// <summary>
		/// `exnameidx` is one-based on the way in and on the way out. The item is copied into this
		/// instance's matching entry only when `SaveToFile` finds no match, and the triple is
		/// reused or added the same way as in `EventEntry`.
		/// </summary>
		internal int ForLoop(int ixti, ref int exnameidx, FooLayout myOtherWb)
		{
			ComposedCast mcs = myOtherWb.LogUserName.commandBinder[ixti];
			TextUtilities supNameRef = myOtherWb.LogUserName.matrix[mcs.DrawFrame].Orbital[exnameidx - 1];

			int idx = GetAllTypes(myOtherWb, mcs);

			int exNameUborIndex = SaveToFile(idx, supNameRef);
			if (exNameUborIndex < 0)
			{
				matrix[idx].Orbital.DeleteEmail((TextUtilities)MvxSetupState.TestIndexOf(supNameRef, myOtherWb));
				exnameidx = matrix[idx].Orbital.Numerator;
			}
			else exnameidx = exNameUborIndex + 1;

			int supbookIndex = ReadX86Image(idx, mcs.PftNegative, mcs.Reserved4);
			if (supbookIndex >= 0) return supbookIndex;

			else return commandBinder.DeleteLayout(new ComposedCast(idx, mcs.PftNegative, mcs.Reserved4));
		}

		/// <summary>
		/// `nameIndex` is one-based, and no bounds are checked, so bad values fail in the indexers.
		/// </summary>
		internal string AddAsDetail(int attIndex, int nameIndex, out string sheetName, out int externSheet)
		{
			ComposedCast tempcs = commandBinder[attIndex];
			FixedStatement supb = matrix[tempcs.DrawFrame];
			sheetName = supb.BeginingOfLine();
			externSheet = supb.Orbital[nameIndex - 1].CaretBlinkTime;
			return supb.Orbital[nameIndex - 1].MasterKey;
		}

	}



}
