/*
 * Keeps two linked tables. Books is a list of FieldBase entries, each with its own Watch list of
 * names. References is a list of triples: OldTextLength indexes Books, and CommandLookup and
 * MediaTypeKey hold two further indices. LocalBook remembers the Books entry whose SendQueueSize
 * flag is set. Most methods either read a triple and turn it into text, or find-or-add a book,
 * then a name, then a triple, and return the triple's index. GlobalIsAlias, ParseHexString and
 * AsCompleted bring entries over from another CoreTick's instance and re-map their indices.
 */
using FlexCel.Core;
using System;
using System.Globalization;
using System.Text;

namespace FlexCel.XlsAdapter
{
	internal class Friend
	{
		private readonly SymWriter Books;
		private readonly ModifierEntity References;
		/// <summary>
		/// Stays -1 until IsAccessor adds a book with SendQueueSize set. Each later such book moves
		/// it to the newest entry.
		/// </summary>
		private int LocalBook;

		internal Friend()
		{
			Books = new SymWriter();
			References = new ModifierEntity();
			LocalBook = -1;
		}

		internal int DummyProp { get { return References.IsInDesignTime; } }

		internal long OnGotFocus()
		{
			// References add to the total only when at least one book exists. This matches
			// IndexOfKey, which reads them only in that case.
			long result = Books.Decimal1;

			if (Books.StringB > 0)
			{
				result += References.TestAsString();
			}
			return result;
		}

		internal SymWriter KbAnswer => Books;

		internal void IndexOfKey(MongoUtils DbConstant, CV_PMFR32_NVMA BeforePartial)
		{
			Books.Decode(DbConstant, BeforePartial, 0);
			if (Books.StringB > 0)
				References.WhatNext(DbConstant, BeforePartial);
		}

		internal void IsAccessor(FieldBase Str)
		{
			Books.AddToUri(Str);
			if (Str.SendQueueSize)
				LocalBook = Books.StringB - 1;
		}

		internal void WriteText(SelectMany Strm)
		{
			References.WriteCss(Strm);
		}

		internal void BinaryToHex(NancyViewFile join)
		{
			// With no books there is no last entry, so this throws rather than indexing at -1.
			if (Books.StringB <= 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			Books[Books.StringB - 1].EnumProcesses(join);
		}

		internal void IgnoreResponse(string TheExpression, out int SetProc10, out int SetProcForNum)
		{
			// The name goes into the first book whose ArrayLength is set, which is created if
			// missing. The triple uses 65534 for both other indices and is added if it does not
			// exist yet.
			int itab = RunCodeGen();
			SetProcForNum = HistCount(itab, TheExpression);
			SetProc10 = SendMail(itab, 65534, 65534);
			if (SetProc10 < 0) SetProc10 = References.BitwiseXor(new TypeRankPair(itab, 65534, 65534));
		}

		internal void AsTypes(int P1, int P2)
		{
			References.AddResources(P1, P2, Books);
			// Only the LocalBook entry is told about P2. With no local book, only References
			// change.
			if (LocalBook >= 0)
				Books[LocalBook].ClearSubject(P2);
		}

		private bool UpdateToken(int Idx)
		{
			// A negative index, such as LocalBook before any local book exists, counts as true.
			// Indices past the end count as false.
			if (Idx < 0) return true;
			if (Idx >= Books.StringB) return false;
			return Books[Idx].SendQueueSize;
		}

		private string IsSelectedPage(int Idx)
		{
			if (Idx < 0) return null;
			if (Idx >= Books.StringB) return null;
			return Books[Idx].RegisterFile();
		}

		internal bool FixUpOldFormat(int suppIndex)
		{
			// Only the upper bound is checked here. The message reports the valid range as 0 to
			// count-1.
			if (suppIndex >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, suppIndex, "Sheet Reference", 0, References.IsInDesignTime - 1);

			return UpdateToken(References[suppIndex].OldTextLength);
		}

		private bool AddFieldRVA(int Idx)
		{
			if (Idx < 0 || Idx >= Books.StringB) return false;
			return Books[Idx].ArrayLength;
		}

		internal bool LoadAssembly(int suppIndex)
		{
			if (suppIndex >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, suppIndex, "Sheet Reference", 0, References.IsInDesignTime - 1);

			return AddFieldRVA(References[suppIndex].OldTextLength);
		}

		internal int MakeActivity(int suppIndex)
		{
			// Both 0xffff and -1 mean no reference and return -1 directly.
			if (suppIndex == 0xffff || suppIndex == -1) return -1;
			if (suppIndex >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, suppIndex, "Sheet Reference", 0, References.IsInDesignTime - 1);

			// A single index is returned only for a local book whose two indices are equal. For
			// example, (LocalBook, 2, 2) gives 2, while (LocalBook, 2, 4) gives -1.
			if (UpdateToken(References[suppIndex].OldTextLength) && References[suppIndex].CommandLookup == References[suppIndex].MediaTypeKey)
				return References[suppIndex].CommandLookup;
			else
				return -1;
		}

		internal FancyWriter GetStackValue(int suppindex)
		{
			if (suppindex >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, suppindex, "Sheet Reference", 0, References.IsInDesignTime - 1);

			// Books that are not local yield the pair (0, -1) instead of their stored indices.
			if (UpdateToken(References[suppindex].OldTextLength))
				return new FancyWriter(References[suppindex].CommandLookup, References[suppindex].MediaTypeKey);
			else
				return new FancyWriter(0, -1);
		}

		internal void ForMethod(int TBox)
		{
			// Adds a local book only while none is known, so a second one is never created here.
			if (LocalBook < 0)
				IsAccessor(new FieldBase(TBox));
		}

		private int RunCodeGen()
		{
		    for(int i = 0; i < Books.StringB; i++)
		    {
		        // Reuses the first book with ArrayLength set. Otherwise it appends one from
		        // DefineParam, which then sits at the last index.
		        if (AddFieldRVA(i)) return i;
		    }
            IsAccessor(FieldBase.DefineParam());
			return Books.StringB -1;
		}

		private int SaveMessage(string TheExpression, string sheetName, string TheForm, out int SetProc, out int SetProcForNum)
		{
			for(int i = 0; i < Books.StringB; i++)
			{
				FieldBase temp = Books[i];
				// Books with ArrayLength set are skipped. File names compare without regard to
				// case, so two spellings that differ only in case share one book.
				if (!temp.ArrayLength && String.Equals(temp.RegisterFile(), TheExpression, StringComparison.OrdinalIgnoreCase))
				{
					SetProc = temp.TryDeserialize(sheetName);
					SetProcForNum = temp.TryDeserialize(TheForm);
					return i;
				}
			}
			// The new book is appended through IsAccessor, so LocalBook is updated if the entry
			// has SendQueueSize set.
			FieldBase str = FieldBase.BeforeRollback(TheExpression, sheetName);
			IsAccessor(str);
			SetProc = str.TryDeserialize(sheetName);
			SetProcForNum = str.TryDeserialize(TheForm);

			return Books.StringB - 1;
		}

		private int HistCount(int idx1, string Text)
		{
			for (int i = 0; i < Books[idx1].Watch.StringB;i++)
			{
				// Matching ignores case. A miss appends a new entry and returns its index, so
				// repeated calls with the same text give the same index.
				if (String.Equals(Books[idx1].Watch[i].PrimaryKeySql, Text, StringComparison.OrdinalIgnoreCase) ) return i;
			}
			Books[idx1].Watch.AddToUri(NancyViewFile.ColumnInt(Text));
			return Books[idx1].Watch.StringB -1;
		}

		internal int EnsureChars(int idx, string Str)
		{
			// The stored token is one more than CommandLookup, with 0xffff wrapping to 0.
			// CommandLookup 3 gives 4, while 0xfffe gives 0xffff and then 0. GetItem subtracts the
			// 1 back.
			int tabid = References[idx].CommandLookup + 1;
			if (tabid == 0xffff) tabid = 0;

			int tab = References[idx].OldTextLength;
			for (int i = 0; i < Books[tab].Watch.StringB; i++)
			{
				NancyViewFile a = Books[tab].Watch[i];
				if (a.ThrowToken == tabid && String.Equals(a.PrimaryKeySql, Str, StringComparison.OrdinalIgnoreCase)) return i;
			}
			// The name is stored upper-cased, while lookups above ignore case.
			Books[tab].Watch.AddToUri(NancyViewFile.GetIsSkip(tabid, Str.ToUpperInvariant()));
			return Books[tab].Watch.StringB -1;
		}

		private int SendMail(int idx1, int idx2, int idx3)
		{
			for (int i = 0; i < References.IsInDesignTime; i++)
			{
				// Requires an exact match on all three indices. The first hit wins, so later
				// duplicates are never returned.
				if (References[i].OldTextLength == idx1 && References[i].CommandLookup == idx2 && References[i].MediaTypeKey == idx3) return i;
			}
			return -1;
		}

		private int LookupSubject(int idx1, NancyViewFile idx2)
		{
			DeviceHelpers SendOption = Books[idx1].Watch;
			for (int i = 0; i < SendOption.StringB; i++)
			{
				// Entries are matched by comparing their LogRecord through Preferences.Stopping,
				// not by name.
				if (FlexCel.Core.Preferences.Stopping(SendOption[i].LogRecord, idx2.LogRecord)) return i;
			}
			return -1;
		}

		internal int AfterSelf(int TTable, int Tbl2)
		{
			return OnTimerFired(TTable, Tbl2, Tbl2);
		}

		internal int OnTimerFired(int TBox, int Tbl2, int TextToRet)
		{
			// While LocalBook is still -1, this search runs with -1. After ForMethod creates the
			// local book, the new triple uses that book's index.
			int itab = SendMail(LocalBook, Tbl2, TextToRet);
			if (itab >= 0)
				return itab;

			ForMethod(TBox);
			References.BitwiseXor(new TypeRankPair(LocalBook, Tbl2, TextToRet));
			return References.IsInDesignTime -1;
		}

		internal int IsDelimiter(string TheExpression, string sheetName, string TheForm)
		{
				// Works as find-or-add at two levels: first the book by file name, then the triple
				// built from that book and the two sheet indices.
				int tab = SaveMessage(TheExpression, sheetName, TheForm, out int tabRef, out int tabForm);
				int found = SendMail(tab, tabRef, tabForm);
				if (found >= 0)
					return found;

				References.BitwiseXor(new TypeRankPair(tab, tabRef, tabForm));
				return References.IsInDesignTime -1;
		}

	    internal int ParseReplies(ExcelFile TBox, int itab, string Tbl2, string TheExpression)
		{
			if (itab < 0  || itab >= Books.StringB)
			{
				// A bad book index throws only outside recovery mode and when
				// ErrorOnXlsxInvalidName is set. Otherwise the method returns -1.
				if (!TBox.RecoveryMode && (TBox.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0)
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				return -1;
			}

			int tabid = Books[itab].TryDeserialize(Tbl2);
			int toptabid = Books[itab].TryDeserialize(TheExpression);

			int found = SendMail(itab, tabid, toptabid);
			if (found >= 0)
				return found;

			References.BitwiseXor(new TypeRankPair(itab, tabid, toptabid));
			return References.IsInDesignTime -1;
		}

		internal int GlobalIsAlias(int idx, CoreTick TBox)
		{
			// Negative values, and values of 0xffff or more, pass through unchanged.
			if (idx < 0 || idx >= 0xffff) return idx;
			TypeRankPair tabRec = TBox.EventTypes.References[idx];

			if (TBox.EventTypes.UpdateToken(tabRec.OldTextLength))
			{
				// When both indices equal the source's BufferQ, the reference is rebuilt as
				// AfterSelf(Contravariant.CountryType, IsInitialized).
				if (tabRec.CommandLookup == TBox.BufferQ)
				{
					if (tabRec.MediaTypeKey == TBox.BufferQ)
						return AfterSelf(TBox.Contravariant.CountryType, TBox.IsInitialized);
				}
				// The span is re-mapped by name. The first name in Multiline is looked up in
				// Contravariant with an exact, case-sensitive compare, and each following name
				// must match in order. For tab1 = 2, tab2 = 4 and a match at 5, Multiline 3 and 4
				// are checked against Contravariant 6 and 7, giving the triple (local, 5, 7).
				int tab1 = Math.Min(tabRec.CommandLookup, tabRec.MediaTypeKey);
				int tab2 = Math.Max(tabRec.CommandLookup, tabRec.MediaTypeKey);
				if (tab2 >= TBox.Multiline.CountryType)
					return -1;

				string startSheetname = TBox.Multiline.ExecuteUndo(tab1);
				int tabToCheck = -1;
				for (int i = 0; i < TBox.Contravariant.CountryType; i++)
				{
					if (TBox.Contravariant.ExecuteUndo(i) == startSheetname)
					{
						tabToCheck = i;
						break;
					}
				}
				if (tabToCheck < 0)
					return -1;

				int tabRefi = tabToCheck + 1;
				for (int i = tab1 + 1; i <= tab2; i++)
				{
					if (tabRefi >= TBox.Contravariant.CountryType || i >= TBox.Multiline.CountryType || TBox.Contravariant.ExecuteUndo(tabRefi) != TBox.Multiline.ExecuteUndo(i))
						return -1;
					tabRefi++;
				}

				return OnTimerFired(TBox.Contravariant.CountryType, tabToCheck, tabToCheck + tab2 - tab1);
			}

			// Other books are found or added in this instance by AsCompleted and keep their stored
			// pair of indices.
			int tabF = AsCompleted(TBox, tabRec);
			int found = SendMail(tabF, tabRec.CommandLookup, tabRec.MediaTypeKey);
			if (found >= 0)
				return found;

			return References.BitwiseXor(new TypeRankPair(tabF, tabRec.CommandLookup, tabRec.MediaTypeKey));
		}

		private int AsCompleted(CoreTick TBox, TypeRankPair tabRec)
		{
			int tabF = -1;
			FieldBase tabSht = TBox.EventTypes.Books[tabRec.OldTextLength];
			for (int i = 0; i < Books.StringB; i++)
			{
				if (FlexCel.Core.Preferences.Stopping(Books[i].LogRecord, tabSht.LogRecord))
				{
					tabF = i;
					break;
				}
			}
			// When no book matches, the result of TestReplace is appended, and its index is the
			// count before adding.
			if (tabF < 0)
			{
				FieldBase temp = (FieldBase)LogOnModel.TestReplace(tabSht, TBox);
				tabF = Books.StringB;
				Books.AddToUri(temp);
			}
			return tabF;
		}

		internal int GetPackages(int NodeType)
		{
			return References[NodeType].OldTextLength;
		}

		internal int BlobName { get { return LocalBook; } }

		internal void Capitalize(int ifmt, out int xfIndex, out int font, out bool cfx, out string cell_locked)
		{
			// cfx is true for books that are not the local kind. cell_locked is null when the book
			// index is negative or past the end.
			cfx = !UpdateToken(References[ifmt].OldTextLength);

			cell_locked = IsSelectedPage(References[ifmt].OldTextLength);
			xfIndex = References[ifmt].CommandLookup;
			font = References[ifmt].MediaTypeKey;
		}

		internal string GetClrType(int SheetRef, int idx, OpenIdLogin TBox, bool internalName)
		{
			// A negative SheetRef falls back to LocalBook. If that is still -1, UpdateToken treats
			// it as local.
			int sup = LocalBook;
			if (SheetRef >= 0)
			{
				if (SheetRef >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, SheetRef, "Sheet Reference", 0, References.IsInDesignTime - 1);

				sup = References[SheetRef].OldTextLength;
			}

			if (UpdateToken(sup))
			{
				if (idx < 0 || idx >= TBox.ExplicitThis.StringB)  XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idx, "NameIndex", 0, TBox.ExplicitThis.StringB - 1);

				string result = TBox.ExplicitThis[idx].PointerRank;
				if (internalName) result = TXlsNamedRange.DispatchAction(result);

				bool builtIn;
				// Names that fail IsValidRangeName are returned quoted by QuoteSheet.
				if (!TXlsNamedRange.IsValidRangeName(result, out builtIn))
					return TCellAddress.QuoteSheet(result);

				return result;
			}
			else
			{
				if (sup < 0 || sup >= Books.StringB)  XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sup, "idx", 0, Books.StringB - 1);
				if (idx < 0 || idx >= Books[sup].Watch.StringB)  XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idx, "NameIndex", 0, Books[sup].Watch.StringB - 1);

				string result = Books[sup].Watch[idx].PrimaryKeySql;

				bool builtIn;
				if (!TXlsNamedRange.IsValidRangeName(result, out builtIn))
					return TCellAddress.QuoteSheet(result);

				return result;
			}
		}

		internal string GetItem(int nameSheetRef, int idx, OpenIdLogin TBox)
		{
			int lastsup = LocalBook;
			if (nameSheetRef >= 0)
			{
				if (nameSheetRef >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nameSheetRef, "Sheet Reference", 0, References.IsInDesignTime - 1);

				lastsup = References[nameSheetRef].OldTextLength;
			}

			if (UpdateToken(lastsup))
			{
				if (idx < 0 || idx >= TBox.ExplicitThis.StringB)  XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idx, "NameIndex", 0, TBox.ExplicitThis.StringB - 1);

				// Indices below 0, or at 0xfffe and above, give an empty string instead of a
				// lookup.
				int nameIdx = TBox.ExplicitThis[idx].FindParking;
				if (nameIdx < 0 || nameIdx >= 0xfffe)
					return string.Empty;
				else
					return TBox.ExecuteUndo(nameIdx);

			}
			else
			{
				if (lastsup < 0 || lastsup >= Books.StringB)  XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, lastsup, "idx", 0, Books.StringB - 1);
				if (idx < 0 || idx >= Books[lastsup].Watch.StringB)  XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idx, "NameIndex", 0, Books[lastsup].Watch.StringB - 1);

				// Stored tokens are one-based, as EnsureChars writes them. A token of 0 becomes -1
				// and gives an empty string.
				int nameIdx = Books[lastsup].Watch[idx].ThrowToken -1;
				if (nameIdx < 0)
					return string.Empty;
				else
					return Books[lastsup].HasModifier(nameIdx, TBox);
			}
		}

		internal string SetFaulted(int ifmt, OpenIdLogin TBox, bool allowExternal, bool IsString, bool firstCall)
		{
			if (ifmt >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, ifmt, "Sheet Reference", 0, References.IsInDesignTime);
			int tab = References[ifmt].OldTextLength;
			// A triple with 0xfffe in both index slots, as IgnoreResponse creates, renders as just
			// "!" on the first call when external references are allowed.
			if (allowExternal && firstCall && References[ifmt].CommandLookup == 0xfffe && References[ifmt].MediaTypeKey == 0xfffe)
			{
				return "!";
			}
			StringBuilder NewPage = new StringBuilder(Books[tab].HasModifier(References[ifmt].CommandLookup, TBox));
			// Two different indices render as first name, range separator, second name. Equal
			// indices render once.
			if (References[ifmt].CommandLookup != References[ifmt].MediaTypeKey)
				NewPage.Append(TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + Books[tab].HasModifier(References[ifmt].MediaTypeKey, TBox));

			// The prefix is built with PreviousTime true only when external references are allowed
			// and the value is not a string.
			return IsCharacter(tab, NewPage.ToString(), TBox, allowExternal && !IsString);
		}

		internal string IsCharacter(int tab, string InitLocals, OpenIdLogin TBox, bool PreviousTime)
		{
			StringBuilder ClearEntityResolverEntries = new StringBuilder();
			if (!UpdateToken(tab))
			{
				if (PreviousTime)
				{
					if (!AddFieldRVA(tab))
					{
						// The number written is tab + 1 minus the earlier books whose
						// TriggerResumed is false. For tab 3 with one such book among 0..2, the
						// prefix is the open token, then 3, then the close token.
						int tabRef = tab + 1;
						int maxTab = Math.Min(tab, Books.StringB);
						for (int i = 0; i < maxTab; i++)
						{
							if (!Books[i].TriggerResumed())
								tabRef--;
						}
						ClearEntityResolverEntries.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						ClearEntityResolverEntries.Append(tabRef.ToString(CultureInfo.InvariantCulture));
						ClearEntityResolverEntries.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
				else
				{
					ClearEntityResolverEntries.Append(Books[tab].RegisterFile());
					if (InitLocals.Length > 0)
					{
						// The open token goes right after the last backslash, so any folder part
						// stays outside the brackets. Without a backslash it goes at the start.
						int pos = ClearEntityResolverEntries.ToString().LastIndexOf('\\');
						if (pos >= 0)
						{
							ClearEntityResolverEntries.Insert(pos + 1, TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						}
						else
						{
							ClearEntityResolverEntries.Insert(0, TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						}

						ClearEntityResolverEntries.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
			}
			else if (PreviousTime && String.IsNullOrEmpty(InitLocals))
			{
				// A local book gets workbook number 0 when there is no sheet text.
				ClearEntityResolverEntries.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
				ClearEntityResolverEntries.Append((0).ToString(CultureInfo.InvariantCulture));
				ClearEntityResolverEntries.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
			}
			ClearEntityResolverEntries.Append(InitLocals);
			string result = ClearEntityResolverEntries.ToString();
			// An empty result means there is neither a prefix nor sheet text, so no external-ref
			// token is added.
			if (ClearEntityResolverEntries.Length > 0)
				return TCellAddress.QuoteSheet(result) + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
			else
				return string.Empty;
		}

		internal void FindWord2(int atabid, OpenIdLogin TBox, out string PeekSemicolon, out string SlashIfEqual)
		{
			if (atabid >= References.IsInDesignTime) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, atabid, "Sheet Reference", 0, References.IsInDesignTime);
			int tab = References[atabid].OldTextLength;
			// Unlike SetFaulted, this returns the two names separately and does no quoting or
			// prefixing.
			PeekSemicolon = Books[tab].HasModifier(References[atabid].CommandLookup, TBox);
			SlashIfEqual = Books[tab].HasModifier(References[atabid].MediaTypeKey, TBox);
		}

		internal int ParseHexString(int CallReturnsCount, ref int itab1, CoreTick index1)
		{
			//Copy from another file.
			TypeRankPair tabRec = index1.EventTypes.References[CallReturnsCount];
			// itab1 is a one-based index into the source Watch list, both on input and on output.
			NancyViewFile tabBk = index1.EventTypes.Books[tabRec.OldTextLength].Watch[itab1-1];
			int tab = AsCompleted(index1, tabRec);

			// An equal name entry is reused. Otherwise the TestReplace result is appended, and
			// itab1 becomes the new count, which is the one-based index of that entry.
			int temp = LookupSubject(tab, tabBk);
			if (temp >= 0)
				itab1 = temp + 1;
			else
			{
				Books[tab].Watch.AddToUri((NancyViewFile)LogOnModel.TestReplace(tabBk, index1));
				itab1 = Books[tab].Watch.StringB;
			}

			int found = SendMail(tab, tabRec.CommandLookup, tabRec.MediaTypeKey);
			if (found >= 0)
				return found;

			return References.BitwiseXor(new TypeRankPair(tab, tabRec.CommandLookup, tabRec.MediaTypeKey));
		}

		internal string WriteCache(int itab2, int itab1, out string i1stName, out int ixti)
		{
			TypeRankPair tabRec = References[itab2];
			FieldBase tabBk = Books[tabRec.OldTextLength];

			i1stName = tabBk.RegisterFile();
			// itab1 is one-based, so a value of 1 reads the first name.
			ixti = tabBk.Watch[itab1 - 1].ThrowToken;
			return tabBk.Watch[itab1 - 1].PrimaryKeySql;
		}
	}
}
