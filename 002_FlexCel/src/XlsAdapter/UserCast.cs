/*
 * Keeps two linked lists for formula references: ModuleForNancy entries in fExternSheets and
 * AndConnector triples in fSheetReferences. Each triple holds an index into the first list
 * (PreDecrement) plus a first and last position (LastPoint, Arrays). Lookup methods check a
 * reference index, pick its entry and branch on AsAttachment, reading names either from a
 * caller-supplied MongoIndex or from the entry's own InitFixture list. Adding methods first search
 * for an equal triple or entry and append only when none matches, so repeated requests return the
 * same index. fCurprint holds the index of the latest appended entry whose MessageFactory is set.
 */
using System;
namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using FlexCel.Core;
	#endregion //Using Directives

	internal class UserCast
	{
		private readonly ExitCommand fExternSheets;
		private readonly BaseJob fSheetReferences;
		/// <summary>
		/// Starts at -1 and changes only in SetTimeout, so it stays -1 until an entry with
		/// MessageFactory set is appended.
		/// </summary>
		private int fCurprint;
		
		#region Constructors
		internal UserCast()
		{
			fExternSheets=new ExitCommand();
			fSheetReferences=new BaseJob();
			fCurprint=-1;
		}
		#endregion
		
		#region Properties
		internal int WrittenEvents
		{
			get
			{
				return fSheetReferences.TextEditor;
			}
		}

		internal ExitCommand Producers
		{
			get
			{
				return fExternSheets;
			}
		}

		internal int SomeDate
		{
			get
			{
				return fCurprint;
			}
		}
		
		#endregion

		#region Methods
		/// <summary>
		/// The reference list's FromFile size is added only when there is at least one entry,
		/// matching AddDistinct, which writes that list under the same condition. The checked
		/// addition throws OverflowException rather than wrapping.
		/// </summary>
		internal long AddMenuItem()
		{
			long bytes = fExternSheets.LoggedInUser;
			if (fExternSheets.NumberUpdated > 0)
			{
				bytes = checked(bytes + fSheetReferences.FromFile());
			}

			return bytes;
		}

		/// <summary>
		/// Entries are written before references, and references are skipped when there are no
		/// entries, so output size agrees with AddMenuItem.
		/// </summary>
		internal void AddDistinct(RenderStatus context, BsonInfo builder)
		{
			fExternSheets.CompareLambda(context, builder, 0);
			if (fExternSheets.NumberUpdated > 0)
			{
				fSheetReferences.EndBlock(context, builder);
			}
		}

		/// <summary>
		/// Every entry is appended, but fCurprint moves only for entries with MessageFactory set.
		/// If several such entries are added, the last one wins.
		/// </summary>
		internal void SetTimeout(ModuleForNancy externSheet)
		{
			fExternSheets.FindLoops(externSheet);
			if (externSheet.MessageFactory)
			{
				fCurprint = checked(fExternSheets.NumberUpdated - 1);
			}
		}

		internal void Test2142(FormattingMode rules)
		{
			fSheetReferences.TextChanged(rules);
		}

		/// <summary>
		/// Needs at least one entry and always targets the last one appended, so it must follow the
		/// SetTimeout call for the entry it belongs to.
		/// </summary>
		internal void Disconnect(Palette otherName)
		{
			if (fExternSheets.NumberUpdated <= 0)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
			fExternSheets[checked(fExternSheets.NumberUpdated - 1)].GetDbProvider(otherName);
		}

		/// <summary>
		/// Uses the first entry with Tomorrow set, or appends one, then finds or adds the name in
		/// that entry. The reference always uses 0xFFFE for both first and last, and an existing
		/// equal triple is reused before a new one is added.
		/// </summary>
		internal void GetRefreshUri(String includeSheet, out int changeId, out int extSheetIndex)
		{
			int externSheet = LoadChunk();
			extSheetIndex = UseIfValid(externSheet, includeSheet);

			changeId = Reposition(externSheet, 0xFFFE, 0xFFFE);

			if (changeId < 0)
			{
				changeId = fSheetReferences.GetInstruction(new AndConnector(externSheet, 0xFFFE, 0xFFFE));
			}
		}

		/// <summary>
		/// The entry at fCurprint is passed ixFirstSheet only when such an entry exists.
		/// </summary>
		internal void ParseNew(int iSheetRef, int ixFirstSheet)
		{
			fSheetReferences.WithName(iSheetRef, ixFirstSheet, fExternSheets);
			if (fCurprint >= 0)
			{
				fExternSheets[fCurprint].BlockAndBail(ixFirstSheet);
			}
		}

		/// <summary>
		/// A negative index counts as true, while an index past the end counts as false. Callers
		/// that default to fCurprint = -1 therefore take the MongoIndex branch.
		/// </summary>
		private bool AsAttachment(int externSheet)
		{
			if (externSheet < 0)
			{
				return true;
			}
			if (externSheet >= fExternSheets.NumberUpdated)
			{
				return false;
			}
			return fExternSheets[externSheet].MessageFactory;
		}

		/// <summary>
		/// Out-of-range indexes give null instead of throwing; RescheduleJob passes that null on as
		/// its path.
		/// </summary>
		private string EchoValue(int externSheet)
		{
			if (externSheet < 0)
			{
				return null;
			}
			if (externSheet >= fExternSheets.NumberUpdated)
			{
				return null;
			}
			return fExternSheets[externSheet].KillProcess();
		}

		/// <summary>
		/// Only the upper bound is checked here; a negative index goes straight to the list
		/// indexer.
		/// </summary>
		internal bool FlushTest(int iSheet)
		{
			if (iSheet >= fSheetReferences.TextEditor)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSheet, "Sheet Reference", 0, checked(fSheetReferences.TextEditor - 1));
			}
			return AsAttachment(fSheetReferences[iSheet].PreDecrement);
		}

		private bool StopFetcher(int i)
		{
			if (i < 0 || i >= fExternSheets.NumberUpdated)
			{
				return false;
			}
			return fExternSheets[i].Tomorrow;
		}

		internal bool AssignNewAlias(int iSheet)
		{
			if (iSheet >= fSheetReferences.TextEditor)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSheet, "Sheet Reference", 0, checked(fSheetReferences.TextEditor - 1));
			}
			return StopFetcher(fSheetReferences[iSheet].PreDecrement);
		}

		/// <summary>
		/// Both 0xFFFF and -1 mean no reference and give -1. A sheet index is returned only when
		/// AsAttachment holds and the reference covers one position, for example LastPoint 3 and
		/// Arrays 3 gives 3, but 3 and 5 gives -1.
		/// </summary>
		internal int HasAnyClaim(int iSheet)
		{
			if (iSheet == 0xFFFF || iSheet == -1) return -1;

			if (iSheet >= fSheetReferences.TextEditor)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSheet, "Sheet Reference", 0, checked(fSheetReferences.TextEditor - 1));
			}
			if (AsAttachment(fSheetReferences[iSheet].PreDecrement) && fSheetReferences[iSheet].LastPoint == fSheetReferences[iSheet].Arrays)
			{
				return fSheetReferences[iSheet].LastPoint;
			}
			return -1;
		}

		/// <summary>
		/// When AsAttachment fails, the pair (0, -1) is returned, with last below first.
		/// </summary>
		internal FlexCel.Core.AsyncHelpers AddCookie(int iSheet)
		{
			if (iSheet >= fSheetReferences.TextEditor)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSheet, "Sheet Reference", 0, checked(fSheetReferences.TextEditor - 1));
			}
			if (AsAttachment(fSheetReferences[iSheet].PreDecrement))
			{
				return new FlexCel.Core.AsyncHelpers(fSheetReferences[iSheet].LastPoint, fSheetReferences[iSheet].Arrays);
			}
			return new FlexCel.Core.AsyncHelpers(0, -1);
		}

		/// <summary>
		/// Adds an entry only while fCurprint is still -1. The new entry moves fCurprint only if
		/// its MessageFactory is set.
		/// </summary>
		internal void MatchEvent(int extSheet)
		{
			if (fCurprint < 0)
			{
				SetTimeout(new ModuleForNancy(extSheet));
			}
		}

		/// <summary>
		/// Linear search for the first entry with Tomorrow set. When none exists, one from
		/// ModuleForNancy.Cleanup is appended through SetTimeout, which may also move fCurprint.
		/// </summary>
		private int LoadChunk()
		{
			for (int i = 0; i < fExternSheets.NumberUpdated; i++)
			{
				if (StopFetcher(i)) 
				{
					return i;
				}
			}
			SetTimeout(ModuleForNancy.Cleanup());
			return checked(fExternSheets.NumberUpdated - 1);
		}

		/// <summary>
		/// Matches entries without Tomorrow whose KillProcess text equals fileName ignoring case.
		/// file1 and file2 come from InvokeObject on startupPath and type, on either the found
		/// entry or a newly appended one.
		/// </summary>
		private int UnmapProperty(string fileName, string startupPath, string type, out int file1, out int file2)
		{
			for (int i = 0; i < fExternSheets.NumberUpdated; i++)
			{
				ModuleForNancy st = fExternSheets[i];
				if (!st.Tomorrow && string.Equals(st.KillProcess(), fileName, StringComparison.OrdinalIgnoreCase))
				{
					file1 = st.InvokeObject(startupPath);
					file2 = st.InvokeObject(type);
					return i;
				}
			}
			var restCallArgs= ModuleForNancy.WriteInternal(fileName, startupPath);
			SetTimeout(restCallArgs);

			file1 = restCallArgs.InvokeObject(startupPath);
			file2 = restCallArgs.InvokeObject(type);
			return checked(fExternSheets.NumberUpdated - 1);
		}


		/// <summary>
		/// Assumes externSheet is a valid entry index. The name match ignores case, and the
		/// returned value is a 0-based position in InitFixture.
		/// </summary>
		private int UseIfValid(int externSheet, String name)
		{
			for (int i = 0; i < fExternSheets[externSheet].InitFixture.NumberUpdated; i++)
			{
				if (string.Equals(fExternSheets[externSheet].InitFixture[i].TypeFormat, name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			fExternSheets[externSheet].InitFixture.FindLoops(Palette.GetFilesIn(name));
			return checked(fExternSheets[externSheet].InitFixture.NumberUpdated - 1);
		}

		/// <summary>
		/// The stored first position is shifted up by one, so LastPoint 2 searches for AppSecret 3.
		/// LastPoint 0xFFFE gives 0xFFFF, which is folded to 0. The name is upper-cased invariantly
		/// only when a new item is added; the search itself ignores case.
		/// </summary>
		internal int ReplaceChar2(int iSheet, String name)
		{
			int firstSheet = checked(fSheetReferences[iSheet].LastPoint + 1); 
			if (firstSheet == 0xFFFF) firstSheet = 0;
			int externSheet = fSheetReferences[iSheet].PreDecrement;
			for (int i = 0; i < fExternSheets[externSheet].InitFixture.NumberUpdated; i++)
			{
				Palette exTab = fExternSheets[externSheet].InitFixture[i];
				if (exTab.AppSecret == firstSheet && string.Equals(exTab.TypeFormat, name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			fExternSheets[externSheet].InitFixture.FindLoops(Palette.TestEvalNoArgs(firstSheet, name.ToUpperInvariant()));
			return checked(fExternSheets[externSheet].InitFixture.NumberUpdated - 1);
		}

		/// <summary>
		/// Returns the first reference whose entry index, first and last all match exactly, or -1.
		/// Most add methods call it so that equal triples are not duplicated.
		/// </summary>
		private int Reposition(int externSheet, int firstSheet, int lastSheet)
		{
			for (int i = 0; i < fSheetReferences.TextEditor; i++)
			{
				if (fSheetReferences[i].PreDecrement == externSheet && fSheetReferences[i].LastPoint == firstSheet && fSheetReferences[i].Arrays == lastSheet)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Compares TextConvert values with MergeResult.WritePages instead of comparing names.
		/// </summary>
		private int TestBinaryRead(int externSheet,  Palette name)
		{
			CSharpResolver list = fExternSheets[externSheet].InitFixture;
			for (int i = 0; i < list.NumberUpdated; i++)
			{
				if (MergeResult.WritePages(list[i].TextConvert, name.TextConvert))
				{
					return i;
				}
			}
			return -1;
		}

		internal int WriteToken(int iSheet, int firstSheet)
		{
			return GetTypeIcon(iSheet, firstSheet, firstSheet);
		}

		/// <summary>
		/// The search runs against fCurprint as it stands, which may still be -1. MatchEvent may
		/// create the entry first, and the new triple then uses the current fCurprint. The returned
		/// index is the last reference.
		/// </summary>
		internal int GetTypeIcon(int iSheet, int firstSheet, int lastSheet)
		{
			int ind = Reposition(fCurprint, firstSheet, lastSheet);

			if (ind >= 0) return ind;
            
			MatchEvent(iSheet);

			fSheetReferences.GetInstruction(new AndConnector(fCurprint, firstSheet, lastSheet));
			return checked(fSheetReferences.TextEditor - 1);
		}

		/// <summary>
		/// Finds or creates the entry for fileName, then reuses or appends the triple (entry,
		/// file1, file2).
		/// </summary>
		internal int ProcessValue(string fileName, string startupPath, String type)
		{
			int file1;
			int file2;
			int extSheet = UnmapProperty(fileName, startupPath, type, out file1, out file2);
			int ind = Reposition(extSheet, file1, file2);
			
			if (ind >= 0) return ind;
            
			fSheetReferences.GetInstruction(new AndConnector(extSheet, file1, file2));
			return checked(fSheetReferences.TextEditor - 1);
		}

		/// <summary>
		/// An out-of-range entry index throws only when the workbook is not in RecoveryMode and
		/// ErrorOnXlsxInvalidName is set; otherwise it gives -1. A valid index resolves both names
		/// through InvokeObject and reuses or adds the triple.
		/// </summary>
		internal int IsValidUri(FlexCel.Core.ExcelFile xls, int iSheet, String fileName, String startupPath)
		{
			if (iSheet < 0 || iSheet >= fExternSheets.NumberUpdated)
			{
				if (!xls.RecoveryMode && (xls.ErrorActions & FlexCel.Core.TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0)
				{
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				}
				return -1;
			}

			int file1 = fExternSheets[iSheet].InvokeObject(fileName);
			int file2 = fExternSheets[iSheet].InvokeObject(startupPath);

			int ind = Reposition(iSheet, file1, file2);
			
			if (ind >= 0) return ind;
			fSheetReferences.GetInstruction(new AndConnector(iSheet, file1, file2));
			return checked(fSheetReferences.TextEditor - 1);
		}

		/// <summary>
		/// Copies a reference from another instance (bi.Posted) into this one. Indexes that are
		/// negative or at least 0xFFFF pass through unchanged.
		/// </summary>
		internal int EmitPredefined(int iSheet, HorzJoinRec bi)
		{
			if (iSheet < 0 || iSheet >= 0xFFFF) 
			{
				return iSheet;
			}

			AndConnector ae = bi.Posted.fSheetReferences[iSheet];
			if (bi.Posted.AsAttachment(ae.PreDecrement))
			{
				// A reference whose first and last both equal bi.AnyString is remapped to a single
				// position, bi.WowBuffer.
				if (ae.LastPoint == bi.AnyString && ae.Arrays == bi.AnyString)
				{
					return WriteToken(bi.UpperCase.MsDateUtc, bi.WowBuffer);
				}


				// The range is reordered before matching, so (4, 2) is handled as 2..4.
				int first = Math.Min(ae.LastPoint, ae.Arrays);
				int last = Math.Max(ae.LastPoint, ae.Arrays);
				if (last >= bi.AppDomains.MsDateUtc)
				{
					//Out of bounds!
					return -1;
				}

				// Keys are compared with ==, which is an ordinal, case-sensitive string
				// comparison.
				String s = bi.AppDomains.FetchHostKey(first);
				int fixIndex = -1;
				for (int i = 0; i < bi.UpperCase.MsDateUtc; i++)
				{
					if (bi.UpperCase.FetchHostKey(i) == s) 
					{
						fixIndex = i;
						break;
					}
				}

				if (fixIndex < 0)
				{
					return -1;
				}

				// Each later source position must match the next target position. For example,
				// source 2..4 whose first key sits at target 5 must also match 3→6 and 4→7, giving
				// GetTypeIcon(count, 5, 7). Any gap or overrun returns -1.
				int newFixIndex = fixIndex + 1;
				for (int i = first + 1; i <= last; i++)
				{
					if (newFixIndex >= bi.UpperCase.MsDateUtc || i >= bi.AppDomains.MsDateUtc || bi.UpperCase.FetchHostKey(newFixIndex) != bi.AppDomains.FetchHostKey(i)) return -1;
					newFixIndex++;
				}
				return GetTypeIcon(bi.UpperCase.MsDateUtc, fixIndex, fixIndex + last - first);
			}

			// For other entries, the source entry is matched or cloned here, and the first and
			// last positions are kept as they are.
			int extSheet = AddOnce(bi, ae);
		
			int ind = Reposition(extSheet, ae.LastPoint, ae.Arrays);
			if (ind >= 0) return ind;
			return fSheetReferences.GetInstruction(new AndConnector(extSheet, ae.LastPoint, ae.Arrays));
		}

		/// <summary>
		/// Clones are appended with FindLoops directly, not through SetTimeout, so fCurprint never
		/// changes here. The new index is the count taken before the append.
		/// </summary>
		private int AddOnce(HorzJoinRec bi, AndConnector sre)
		{
			int externSheet = -1;
			ModuleForNancy src = bi.Posted.fExternSheets[sre.PreDecrement];

			for (int i = 0; i < fExternSheets.NumberUpdated; i++)
			{
				if (MergeResult.WritePages(fExternSheets[i].TextConvert, src.TextConvert))
				{
					externSheet = i;
					break;
				}
			}
			if (externSheet < 0)
			{
				ModuleForNancy st = (ModuleForNancy)SetUpFixture.EmitEmbedded(src, bi);
				externSheet = fExternSheets.NumberUpdated;
				fExternSheets.FindLoops(st);
			}
			return externSheet;
		}

		internal int OnLeaveScript(int iSheet)
		{
			return fSheetReferences[iSheet].PreDecrement;
		}


		/// <summary>
		/// sheetInternal is the negation of AsAttachment, and path is null when the entry index is
		/// out of range.
		/// </summary>
		internal void RescheduleJob(int iSheet, out int firstSheet, out int lastSheet, out bool sheetInternal, out string path)
		{
			sheetInternal = !AsAttachment(fSheetReferences[iSheet].PreDecrement);
			path = EchoValue(fSheetReferences[iSheet].PreDecrement);
			firstSheet = fSheetReferences[iSheet].LastPoint;
			lastSheet = fSheetReferences[iSheet].Arrays;
		}

		/// <summary>
		/// With a negative iSheet the entry defaults to fCurprint. Both branches quote the result
		/// with TCellAddress.QuoteSheet when IsValidRangeName rejects it.
		/// </summary>
		internal string ReadXmlString(int iSheet, int iFirstName, MongoIndex cps, bool includeSheet)
		{
			int bookIndex = fCurprint;
			if (iSheet >= 0)
			{
				if (iSheet >= fSheetReferences.TextEditor)
				{
					XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSheet, "Sheet Reference", 0, checked(fSheetReferences.TextEditor - 1));
				}
				bookIndex = fSheetReferences[iSheet].PreDecrement;
			}

			if (AsAttachment(bookIndex))
			{
				if (iFirstName < 0 || iFirstName >= cps.AccessCode.NumberUpdated)
				{
					XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iFirstName, "NameIndex", 0, checked(cps.AccessCode.NumberUpdated - 1));
				}
				// On this branch the text comes from the caller's MongoIndex, not from this
				// object's entries. includeSheet passes it through TXlsNamedRange.GoToNextNode.
				string res = cps.AccessCode[iFirstName].IsUnicodeClass;
				if (includeSheet) res = TXlsNamedRange.GoToNextNode(res);

				bool isR1C1;
				if (!TXlsNamedRange.IsValidRangeName(res, out isR1C1)) 
				{
					return TCellAddress.QuoteSheet(res);
				}

				return res;
			}

			if (bookIndex < 0 || bookIndex >= fExternSheets.NumberUpdated)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, bookIndex, "idx", 0, checked(fExternSheets.NumberUpdated - 1));
			}
			if (iFirstName < 0 || iFirstName >= fExternSheets[bookIndex].InitFixture.NumberUpdated)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iFirstName, "NameIndex", 0, checked(fExternSheets[bookIndex].InitFixture.NumberUpdated - 1));
			}

			string name = fExternSheets[bookIndex].InitFixture[iFirstName].TypeFormat;;

			bool isR1C1_XTI;
			if (!TXlsNamedRange.IsValidRangeName(name, out isR1C1_XTI)) 
			{
				return TCellAddress.QuoteSheet(name);
			}

			return name;
		}

		/// <summary>
		/// Entry selection mirrors ReadXmlString. On the MongoIndex branch, a FieldDef below 0 or
		/// at least 0xFFFE gives an empty string.
		/// </summary>
		internal string GetStorageKey(int iNameRef, int iName, MongoIndex NameCache)
		{
			int bookIndex = fCurprint;
			if (iNameRef >= 0)
			{
				if (iNameRef >= fSheetReferences.TextEditor)
				{
					XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iNameRef, "Sheet Reference", 0, checked(fSheetReferences.TextEditor - 1));
				}
				bookIndex = fSheetReferences[iNameRef].PreDecrement;
			}

			if (AsAttachment(bookIndex))
			{
				if (iName < 0 || iName >= NameCache.AccessCode.NumberUpdated)
				{
					XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iName, "NameIndex", 0, checked(NameCache.AccessCode.NumberUpdated - 1));
				}
				int iSBuffer =NameCache.AccessCode[iName].FieldDef;
				if (iSBuffer < 0 || iSBuffer >=0xFFFE) return string.Empty;

				return NameCache.FetchHostKey(iSBuffer);
			}

			if (bookIndex < 0 || bookIndex >= fExternSheets.NumberUpdated)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, bookIndex, "idx", 0, checked(fExternSheets.NumberUpdated - 1));
			}
			if (iName < 0 || iName >= fExternSheets[bookIndex].InitFixture.NumberUpdated)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iName, "NameIndex", 0, checked(fExternSheets[bookIndex].InitFixture.NumberUpdated - 1));
			}

			// AppSecret is stored one higher than the sheet index, so AppSecret 0 gives -1 and an
			// empty result, and AppSecret 3 reads sheet 2.
			int iSheet =checked(fExternSheets[bookIndex].InitFixture[iName].AppSecret - 1);
			if (iSheet < 0) return string.Empty;

			return fExternSheets[bookIndex].FullDelegate(iSheet, NameCache);
		}

		internal string ToTuplePairs(int iSheet, MongoIndex cps, bool includeExternal, bool forceExternal, bool delete3DRefs)
		{
			if (iSheet >= fSheetReferences.TextEditor)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSheet, "Sheet Reference", 0, fSheetReferences.TextEditor);
			}

			int bookIndex = fSheetReferences[iSheet].PreDecrement;

			// When external output is wanted with delete3DRefs and both positions are 0xFFFE, only
			// "!" is returned.
			if (includeExternal && delete3DRefs && fSheetReferences[iSheet].LastPoint == 0xFFFE && fSheetReferences[iSheet].Arrays == 0xFFFE)
			{
				return "!";
			}

			// The last position is appended after the range-separator token only when it differs
			// from the first.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(fExternSheets[bookIndex].FullDelegate(fSheetReferences[iSheet].LastPoint, cps));
			if (fSheetReferences[iSheet].LastPoint != fSheetReferences[iSheet].Arrays)
			{
				sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + fExternSheets[bookIndex].FullDelegate(fSheetReferences[iSheet].Arrays, cps));
			}
			// The workbook part is numbered only when external references are requested and not
			// forced.
			return AddEntities(bookIndex, sb.ToString(), cps, includeExternal && !forceExternal);

		}

		/// <summary>
		/// Builds the prefix placed before name. Unless the entry passes AsAttachment, the prefix
		/// is either a numbered workbook in open/close tokens or the entry's KillProcess text with
		/// the open token after its last backslash. A non-empty result is quoted and followed by
		/// the external-reference token.
		/// </summary>
		internal string AddEntities(int bookIndex, string name, MongoIndex nc, bool absolute)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if (!AsAttachment(bookIndex))
			{
				if (absolute)
				{
					if (!StopFetcher(bookIndex))
					{
						// The number is bookIndex+1 minus each earlier entry whose ToMongoCommit
						// is false. For example, bookIndex 3 with one such entry among 0..2 gives
						// 4-1 = 3.
						int i = checked(bookIndex + 1);
						for (int j = 0, len = Math.Min(bookIndex, fExternSheets.NumberUpdated); j < len; j++)
						{
							if (!fExternSheets[j].ToMongoCommit()) i = checked(i - 1);
						}

						sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						sb.Append(i.ToString(System.Globalization.CultureInfo.InvariantCulture));
						sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
				else
				{
					sb.Append(fExternSheets[bookIndex].KillProcess());
					if (name.Length > 0)
					{
						// When the text has no backslash, the open token goes at the start.
						int slash = sb.ToString().LastIndexOf('\\');
						if (slash >= 0) sb.Insert(checked(slash + 1), TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						else sb.Insert(0, TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
			}
			else if (absolute && string.IsNullOrEmpty(name))
			{
				sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
				sb.Append(0.ToString(System.Globalization.CultureInfo.InvariantCulture));
				sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
			}

			sb.Append(name);

			string res = sb.ToString();
			
			// An empty result stays empty and gets no quoting or reference token.
			if (sb.Length > 0)
			{
				return TCellAddress.QuoteSheet(res) + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
			}
			return string.Empty;
		}

		internal void IfUrlContains(int iSheet, MongoIndex cps, out String firstSheet, out String lastSheet)
		{
			if (iSheet >= fSheetReferences.TextEditor)
			{
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSheet, "Sheet Reference", 0, fSheetReferences.TextEditor);
			}

			int bookIndex = fSheetReferences[iSheet].PreDecrement;
			firstSheet = fExternSheets[bookIndex].FullDelegate(fSheetReferences[iSheet].LastPoint, cps);
			lastSheet = fExternSheets[bookIndex].FullDelegate(fSheetReferences[iSheet].Arrays, cps); 
		} 

		/// <summary>
		/// iName is 1-based on input and output. The external name is found in, or cloned into, the
		/// matching entry here, and iName becomes its new 1-based position. The triple keeps the
		/// source first and last positions.
		/// </summary>
		internal int GetPeopleXDoc(int iSheetRef, ref int iName, HorzJoinRec bi)
		{
			AndConnector ae = bi.Posted.fSheetReferences[iSheetRef];
			Palette exName = bi.Posted.fExternSheets[ae.PreDecrement].InitFixture[checked(iName - 1)];

			int extSheet = AddOnce(bi, ae);
			int fixIndex = TestBinaryRead(extSheet, exName);
			if (fixIndex >= 0)
			{
				iName = checked(fixIndex + 1);
			}
			else
			{
				fExternSheets[extSheet].InitFixture.FindLoops((Palette)SetUpFixture.EmitEmbedded(exName, bi));
				// After the append, the count equals the 1-based position of the new name.
				iName = fExternSheets[extSheet].InitFixture.NumberUpdated;
			}


			int ind = Reposition(extSheet, ae.LastPoint, ae.Arrays);
			if (ind >= 0) return ind;
			return fSheetReferences.GetInstruction(new AndConnector(extSheet, ae.LastPoint, ae.Arrays)); 
		}

		/// <summary>
		/// nameInd is 1-based, and state returns the name's AppSecret unchanged.
		/// </summary>
		internal string AddWrapper(int iSheet, int nameInd, out String sst, out int state)
		{
			AndConnector ae = fSheetReferences[iSheet];
			ModuleForNancy st = fExternSheets[ae.PreDecrement];
			sst = st.KillProcess();

			Palette exName = st.InitFixture[checked(nameInd - 1)];
			state = exName.AppSecret;
			return exName.TypeFormat;
		} 
		#endregion
	}
}
