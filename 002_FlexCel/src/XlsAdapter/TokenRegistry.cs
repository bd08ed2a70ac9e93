/*
 * Keeps two linked lists for formula references to other workbooks: workbook nodes (FNodes, each
 * holding its own HasBeenSet list of sheet or name entries) and extern-sheet entries (FSubMods),
 * each pairing a node index (Border) with a first and last sheet index (AfterStop, DocsList).
 * Lookup methods search these lists by value and append only when nothing matches, so equal
 * references share one index, and this class never removes entries, so returned indexes stay
 * valid. FLastSupBook marks the latest node added with SupportsMeta set and is the default node
 * for building references and reading names. Reader methods turn extern-sheet indexes back into
 * node data and formula text, while RemoveNonceRow and FilterMaxStack translate indexes from
 * another MvxImageCache's registry into this one.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591
#pragma warning disable  0618

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Stores tokens by value. Allows to see the same token many times on the ptg stack
    /// </summary>
    /// <remarks>This allows unions</remarks>
    internal class TokenRegistry
    {
        /// <summary>
        /// Workbook nodes; Changing is their count. Every Border value in FSubMods is a position in
        /// this list.
        /// </summary>
        private readonly TDrawingObjectData FNodes;
        /// <summary>
        /// Extern-sheet entries; TileHeight is their count and PopFirst appends one and returns its
        /// position, which callers keep as the reference index.
        /// </summary>
        private readonly DisplayFlags FSubMods;
        /// <summary>
        /// Position of the latest node added with SupportsMeta true, or -1 while there is none.
        /// </summary>
        private int FLastSupBook;

        internal TokenRegistry()
        {
            FNodes = new TDrawingObjectData();
            FSubMods = new DisplayFlags();
            // -1 lets LineDown1 create the node lazily the first time a reference needs it.
            FLastSupBook = -1;
        }

        internal int OnlyFor => FSubMods.TileHeight;

        /// <summary>
        /// Total size is the nodes' AddedItems plus the extern-sheet list's size, the latter only
        /// when at least one node exists, matching what GetEmbedLevel writes; the checked sum
        /// throws OverflowException instead of wrapping.
        /// </summary>
        internal Int64 EmitContainer()
        {
            Int64 fileSize = FNodes.AddedItems;
            if (FNodes.Changing > 0) fileSize = checked(fileSize + FSubMods.ParseReference());
            return fileSize;
        }

        internal TDrawingObjectData Remaining => FNodes;

        internal void GetEmbedLevel(PlainStylizer stream, ProdTypeB recordProcessor)
        {
            FNodes.GetBitmap(stream, recordProcessor, 0);
            // The extern-sheet list is written after the nodes and only when nodes exist, so the
            // output agrees with the size from EmitContainer.
            if (FNodes.Changing > 0) FSubMods.ToIPEndPoint(stream, recordProcessor);
        }

		/// <summary>
		/// Appends a node and, if it has SupportsMeta, records its position; e.g. with two nodes
		/// present, the new one is at 2 and FLastSupBook becomes 2.
		/// </summary>
		internal void AskForEmail(BsonDouble supbook)
        {
            FNodes.TestMapByte(supbook);
            if (supbook.SupportsMeta)
            {
                FLastSupBook = checked(FNodes.Changing - 1);
            }
        }

        internal void PutPage(MyService ptg) => FSubMods.ParseValue(ptg);

        /// <summary>
        /// Applies the value to the most recently added node; with no nodes it throws
        /// ErrExcelInvalid, so a node must be added first.
        /// </summary>
        internal void ProcessAllFor(HelpActions value)
        {
            if (FNodes.Changing <= 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            FNodes[checked(FNodes.Changing - 1)].ApplyDefaults(value);
        }

        /// <summary>
        /// Resolves fileName as an entry of the IsGuid node (created if missing) and returns an
        /// extern-sheet entry for that node with both sheets 0xFFFE, reusing an identical entry if
        /// one exists.
        /// </summary>
        internal void GetFileType(string fileName, out int externSheetIndex, out int nameIndex)
        {
            int supbook = GetBaseMember(); //Find supbook for this workbook. As we do not have an extern sheet for this, this will autogenerate one.

            nameIndex = IsFloat(supbook, fileName);

            externSheetIndex = NodesInserted(supbook, 0xFFFE, 0xFFFE);
            if (externSheetIndex < 0) externSheetIndex = FSubMods.PopFirst(new SubModule2(supbook, 0xFFFE, 0xFFFE));
        }

        internal void KeyDown2(int typeCharacter, int locationsBag)
        {
			FSubMods.ReadTypeLayout(typeCharacter, locationsBag, FNodes);
            // The SupportsMeta node, if any, also receives the second value after the extern-sheet
            // list has handled both.
            if (FLastSupBook >= 0) FNodes[FLastSupBook].WriteNewEpoch(locationsBag);
        }

        /// <summary>
        /// A negative node index counts as true here, while an index past the end counts as false.
        /// </summary>
        private bool ReadCodeWScope(int selectedSupBookIndex)
        {
			if (selectedSupBookIndex < 0) return true; //3d ref

            if (selectedSupBookIndex >= FNodes.Changing) return false;
			return FNodes[selectedSupBookIndex].SupportsMeta;
		}

        /// <summary>
        /// Returns the node's AndOperator text, which FindBaseEvents compares against file names;
        /// null for a negative or out-of-range index.
        /// </summary>
        private string IsMemberMatch(int selectedSupBookIndex)
        {
			if (selectedSupBookIndex < 0) return null; //3d ref
			if (selectedSupBookIndex >= FNodes.Changing) return null;
			return FNodes[selectedSupBookIndex].AndOperator();
		}

        /// <summary>
        /// Reports ReadCodeWScope for the node that the given extern-sheet entry points to.
        /// </summary>
        internal bool BatchTaskAsync(int sheetRefIndex)
        {
            if (sheetRefIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheetRefIndex, "Sheet Reference", 0, checked(FSubMods.TileHeight - 1));
            return ReadCodeWScope(FSubMods[sheetRefIndex].Border);
        }

        /// <summary>
        /// Unlike ReadCodeWScope, a negative index gives false here.
        /// </summary>
        private bool ToJsonRaw(int selectedSupBookIndex)
        {
            if (selectedSupBookIndex < 0 || selectedSupBookIndex >= FNodes.Changing) return false;
            return FNodes[selectedSupBookIndex].IsGuid;
        }

        internal bool EmitBranchable(int sheetRefIndex)
        {
            if (sheetRefIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheetRefIndex, "Sheet Reference", 0, checked(FSubMods.TileHeight - 1));
            return ToJsonRaw(FSubMods[sheetRefIndex].Border);
        }

        /// <summary>
        /// Returns the single sheet index only when the entry is on a SupportsMeta node and its
        /// first and last sheets are equal; e.g. (node, 3, 3) gives 3, while (node, 3, 5) or an
        /// entry on another node gives -1.
        /// </summary>
        internal int AppendPolygon(int sheetRefIndex)
        {
			if (sheetRefIndex == 0xFFFF || sheetRefIndex == -1) return -1; //Deleted reference.
			if (sheetRefIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheetRefIndex, "Sheet Reference", 0, checked(FSubMods.TileHeight - 1));

			if (!ReadCodeWScope(FSubMods[sheetRefIndex].Border)) return -1;
			return (FSubMods[sheetRefIndex].AfterStop == FSubMods[sheetRefIndex].DocsList) ? FSubMods[sheetRefIndex].AfterStop : -1;
		}

        /// <summary>
        /// Entries on nodes without SupportsMeta yield the pair (0, -1) instead of their stored
        /// sheets.
        /// </summary>
        internal TBaseClass ReadElement(int sheetRefIndex)
        {
            if (sheetRefIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheetRefIndex, "Sheet Reference", 0, checked(FSubMods.TileHeight - 1));
			if (!ReadCodeWScope(FSubMods[sheetRefIndex].Border)) return new TBaseClass(0, -1);
            return new TBaseClass(FSubMods[sheetRefIndex].AfterStop, FSubMods[sheetRefIndex].DocsList);
        }

        internal void LineDown1(int pTokenOff)
        {
            // Creates the node from pTokenOff only when there is no FLastSupBook yet; AskForEmail
            // sets FLastSupBook if the new node has SupportsMeta.
            if (FLastSupBook < 0) AskForEmail(new BsonDouble(pTokenOff));
        }

        /// <summary>
        /// Returns the first node with IsGuid set; when none exists one is built by ConvertLambda
        /// and appended, so it is at the last position.
        /// </summary>
        private int GetBaseMember()
        {
            for (int i = 0; i < FNodes.Changing; i++)
			{
                if (ToJsonRaw(i)) return i;
			}

            //If we are here, this means the current workbook is not in our node dictionary, so we must add it.
            AskForEmail(BsonDouble.ConvertLambda());
            return checked(FNodes.Changing - 1);
        }

        /// <summary>
        /// Matches nodes that are not IsGuid by AndOperator text, ignoring case; on a match, both
        /// sheet names are resolved through TestPush on that node.
        /// </summary>
        private int FindBaseEvents(string fileName, string sheet1, string sheet2, out int externSheetIndex1, out int externSheetIndex2)
        {
            for (int i = 0; i < FNodes.Changing; i++)
            {
                BsonDouble currSupBook = FNodes[i];
                if (!currSupBook.IsGuid && String.Equals(currSupBook.AndOperator(), fileName, StringComparison.OrdinalIgnoreCase))
                {
					externSheetIndex1 = currSupBook.TestPush(sheet1);
					externSheetIndex2 = currSupBook.TestPush(sheet2);
                    return i;
                }
            }

            //Add a new workbook node.
            BsonDouble newSupBook = BsonDouble.WriteCString(fileName, sheet1);
            AskForEmail(newSupBook);
            externSheetIndex1 = newSupBook.TestPush(sheet1);
			externSheetIndex2 = newSupBook.TestPush(sheet2);
			return checked(FNodes.Changing - 1);
        }

        /// <summary>
        /// Case-insensitive search of the node's HasBeenSet by ExternalTcpIp; an unknown name is
        /// appended and its new position returned, so repeated calls with the same name give one
        /// index.
        /// </summary>
        private int IsFloat(int stringBookIndex, string sheet)
        {
            for (int i = 0; i < FNodes[stringBookIndex].HasBeenSet.Changing; i++)
            {
                if (String.Equals(FNodes[stringBookIndex].HasBeenSet[i].ExternalTcpIp, sheet, StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            //Add a new sheet node.
            FNodes[stringBookIndex].HasBeenSet.TestMapByte(HelpActions.CreateClassMap(sheet));
            return checked(FNodes[stringBookIndex].HasBeenSet.Changing - 1);
        }

        internal int OnNormalize(int idxExternSheet, string nameInfo)
        {
			// CanSeek values are stored one higher than AfterStop; e.g. AfterStop 2 gives 3.
			int firstSheet = checked(FSubMods[idxExternSheet].AfterStop + 1);

            if (firstSheet == 0xFFFF) firstSheet = 0; //deleted sheet

            int stringBookIndex = FSubMods[idxExternSheet].Border; 
            for (int i = 0; i < FNodes[stringBookIndex].HasBeenSet.Changing; i++)
            {
                HelpActions currSheet = FNodes[stringBookIndex].HasBeenSet[i];
                if (currSheet.CanSeek == firstSheet && String.Equals(currSheet.ExternalTcpIp, nameInfo, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            //Add a new sheet node.
            FNodes[stringBookIndex].HasBeenSet.TestMapByte(HelpActions.MaybeConvert(firstSheet, nameInfo.ToUpperInvariant()));
            // The name is stored upper-cased, but later searches ignore case, so they still find
            // it.
            return checked(FNodes[stringBookIndex].HasBeenSet.Changing - 1);
        }

        /// <summary>
        /// Linear search for an entry with the same node and the same first and last sheets; -1
        /// means the caller must append one.
        /// </summary>
        private int NodesInserted(int stringBookIndex, int firstSheet, int lastSheet)
        {
            for (int i = 0; i < FSubMods.TileHeight; i++)
			{
                if (FSubMods[i].Border == stringBookIndex && FSubMods[i].AfterStop == firstSheet && FSubMods[i].DocsList == lastSheet)
				{
					return i;
				}
			}

            return -1;
        }

        private int EnsureDateTime(int idxSupBook, HelpActions newSheet)
        {
            IconState sheetNames = FNodes[idxSupBook].HasBeenSet;
            for (int i = 0; i < sheetNames.Changing; i++)
            {
                // Sheets are matched by the bytes of their ConsumerId, not by name.
                if (FlexCel.Core.LittleEndian.SameBytes(sheetNames[i].ConsumerId, newSheet.ConsumerId)) return i;
            }

            return -1;
        }

        internal int CloseNamespace(int pTokenOff, int idxSheetDeleted)
		{
			return OnRemoved(pTokenOff, idxSheetDeleted, idxSheetDeleted);
		}

        /// <summary>
        /// Reuses an entry on FLastSupBook with these sheets if present; otherwise LineDown1 may
        /// create the node first, and the new entry reads FLastSupBook only afterwards so it points
        /// to that node.
        /// </summary>
        internal int OnRemoved(int pTokenOff, int firstSheet, int lastSheet)
        {
            int existing = NodesInserted(FLastSupBook, firstSheet, lastSheet);
            if (existing >= 0) return existing;

            LineDown1(pTokenOff);

            FSubMods.PopFirst(new SubModule2(FLastSupBook, firstSheet, lastSheet));

            return checked(FSubMods.TileHeight - 1);
        }

        internal int ShouldExecute(string fileName, string sheet1, string sheet2)
        {
            //Find the book in our list, if it's not there, add a new entry (at the end)
			int externSheetIndex1;
			int externSheetIndex2;
			// Finds or adds the workbook node and resolves both sheet names to its sheet indexes.
			int stringBookIndex = FindBaseEvents(fileName, sheet1, sheet2, out externSheetIndex1, out externSheetIndex2);

            //Look for a matching sheet now.
            int existingExternSheetIndex = NodesInserted(stringBookIndex, externSheetIndex1, externSheetIndex2);
			if (existingExternSheetIndex >= 0) return existingExternSheetIndex;

            //Add a new extern sheet ordered index.
            FSubMods.PopFirst(new SubModule2(stringBookIndex, externSheetIndex1, externSheetIndex2));

            return checked(FSubMods.TileHeight - 1);
        }

        internal int BuildTrie(ExcelFile xls, int codeKey, string sheetName1, string cCell)
        {
            // An unknown node index gives -1, unless the file is not in RecoveryMode and
            // ErrorOnXlsxInvalidName is set, in which case it throws.
            if (codeKey < 0 || codeKey >= FNodes.Changing)
			{
				if (!xls.RecoveryMode && ((xls.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0))
				{
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				}
				return -1;
			}

			int externSheetIndex1 = FNodes[codeKey].TestPush(sheetName1);
			int externSheetIndex2 = FNodes[codeKey].TestPush(cCell);

            int existing = NodesInserted(codeKey, externSheetIndex1, externSheetIndex2);
			if (existing >= 0) return existing;

			FSubMods.PopFirst(new SubModule2(codeKey, externSheetIndex1, externSheetIndex2));

			return checked(FSubMods.TileHeight - 1);
		}

        internal int RemoveNonceRow(int extSheetIdx, MvxImageCache formulaConverter)
        {
            // Negative indexes and those at or above 0xFFFF are passed through unchanged.
            if (extSheetIdx < 0 || extSheetIdx >= 0xFFFF) return extSheetIdx;
            SubModule2 extSheet = formulaConverter.VaryByType.FSubMods[extSheetIdx];
            // Maps an extern-sheet index of the registry in formulaConverter into this registry;
            // entries on its SupportsMeta node are matched by sheet names, others by node
            // ConsumerId.
            if (formulaConverter.VaryByType.ReadCodeWScope(extSheet.Border))
            {
                // A reference to the single LiteralDecimal sheet becomes a single-sheet entry for
                // Applies.
                if (extSheet.AfterStop == formulaConverter.LiteralDecimal && extSheet.DocsList == formulaConverter.LiteralDecimal) return CloseNamespace(formulaConverter.UnaryAddress.FillColor, formulaConverter.Applies);
                int firstSheet = Math.Min(extSheet.AfterStop, extSheet.DocsList);
                int lastSheet = Math.Max(extSheet.AfterStop, extSheet.DocsList);
                // Sheet indexes are looked up in BaseClass; the range must fit inside it.
                if (lastSheet >= formulaConverter.BaseClass.FillColor) return -1;
                string firstSheetName = formulaConverter.BaseClass.WriteChunk(firstSheet);

                int nfirstSheet = -1;
                // The first sheet's name is searched in UnaryAddress; without a match the
                // reference cannot be mapped.
                for (int i = 0; i < formulaConverter.UnaryAddress.FillColor; i++)
                {
                    if (formulaConverter.UnaryAddress.WriteChunk(i) == firstSheetName)
                    {
                        nfirstSheet = i;
                        break;
                    }
                }
                if (nfirstSheet < 0) return -1;

                int j = nfirstSheet + 1;
                // Every following sheet must have the same name at the next UnaryAddress position;
                // e.g. source sheets 2..4 named A, B, C map only if A, B, C sit at consecutive
                // positions such as 5, 6, 7.
                for (int i = firstSheet + 1; i <= lastSheet; i++)
                {
                    if (j >= formulaConverter.UnaryAddress.FillColor || i >= formulaConverter.BaseClass.FillColor) return -1;
                    if (formulaConverter.UnaryAddress.WriteChunk(j) != formulaConverter.BaseClass.WriteChunk(i)) return -1;
                    j++;
                }
                // The mapped range keeps its length: last is nfirstSheet + (lastSheet -
                // firstSheet), e.g. 5 + (4 - 2) = 7.
                return OnRemoved(formulaConverter.UnaryAddress.FillColor, nfirstSheet, checked(nfirstSheet + lastSheet - firstSheet));
            }
            // Other nodes keep their sheet indexes and only the node index is translated.
            int idxSupBook = CronSchedule(formulaConverter, extSheet);
            int existing = NodesInserted(idxSupBook, extSheet.AfterStop, extSheet.DocsList);
            if (existing >= 0) return existing;
            return FSubMods.PopFirst(new SubModule2(idxSupBook, extSheet.AfterStop, extSheet.DocsList));
        }

        /// <summary>
        /// Finds a node in this registry with the same ConsumerId bytes as the source node, or
        /// copies it in with Shortie.GetOperator.
        /// </summary>
        private int CronSchedule(MvxImageCache curr, SubModule2 extSheet)
        {
            int idxSupBook = -1;
            //need to find the same sheet in curr, then see if another with the same name exists in ours.
            BsonDouble currSupBook = curr.VaryByType.FNodes[extSheet.Border];
            for (int i = 0; i < FNodes.Changing; i++)
            {
                if (FlexCel.Core.LittleEndian.SameBytes(FNodes[i].ConsumerId, currSupBook.ConsumerId))
                {
                    idxSupBook = i;
                    break; 
                }
            }

            if (idxSupBook < 0) //if not found, add it to our list of SupBooks.
            {
                BsonDouble newSupBook = (BsonDouble)Shortie.GetOperator(currSupBook, curr);

                // The current count is the position the appended node will take. TestMapByte is
                // called directly, so FLastSupBook is not changed here.
                idxSupBook = FNodes.Changing;
                
                FNodes.TestMapByte(newSupBook);
            }

            return idxSupBook;
        }

        internal int OptimizeBranch(int extSheetIdx)
        {
            return FSubMods[extSheetIdx].Border;
        }

        internal int IsLast => FLastSupBook;

        /// <summary>
        /// relativeExtSheetR is true when the entry's node is not SupportsMeta; selectedSupBook is
        /// null for an index outside the node list.
        /// </summary>
        internal void FindOneById(int changeNewFilesFrom, out int firstSheetIdx, out int lastSheetIdx, out bool relativeExtSheetR, out string selectedSupBook)
        {
        	relativeExtSheetR = !ReadCodeWScope(FSubMods[changeNewFilesFrom].Border); //this is different from supbook since it does not include the path
            selectedSupBook = IsMemberMatch(FSubMods[changeNewFilesFrom].Border); //we need the sheet name anyway
            firstSheetIdx = FSubMods[changeNewFilesFrom].AfterStop;
			lastSheetIdx = FSubMods[changeNewFilesFrom].DocsList;
        }

        /// <summary>
        /// supBookIndex is an extern-sheet index; a negative value selects FLastSupBook instead.
        /// </summary>
        internal string PeekObject(int supBookIndex, int sheet, IsNotPartial nameIndex, bool namesAreSheets)
        {
			int selectedSupBookIndex = FLastSupBook;
			if (supBookIndex >= 0)
			{
				if (supBookIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, supBookIndex, "Sheet Reference", 0, checked(FSubMods.TileHeight - 1));
				selectedSupBookIndex = FSubMods[supBookIndex].Border;
			}
			// For SupportsMeta nodes, or a negative node index, the name comes from
			// nameIndex.VolumeInfo; otherwise from the node's own HasBeenSet.
			if (ReadCodeWScope(selectedSupBookIndex))
			{
				if (sheet < 0 || sheet >= nameIndex.VolumeInfo.Changing) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheet, "NameIndex", 0, checked(nameIndex.VolumeInfo.Changing - 1));
				string sheetName = nameIndex.VolumeInfo[sheet].NotNullOne;
				if (namesAreSheets) sheetName = TXlsNamedRange.NestedTypes(sheetName);

				bool u;
				// The name is returned as is when it is a valid range name, else through
				// QuoteSheet.
				return TXlsNamedRange.IsValidRangeName(sheetName, out u) ? sheetName : TCellAddress.QuoteSheet(sheetName);
            }
            if (selectedSupBookIndex < 0 || selectedSupBookIndex >= FNodes.Changing) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, selectedSupBookIndex, "idx", 0, checked(FNodes.Changing - 1));

            if (sheet < 0 || sheet >= FNodes[selectedSupBookIndex].HasBeenSet.Changing) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheet, "NameIndex", 0, checked(FNodes[selectedSupBookIndex].HasBeenSet.Changing - 1));
            string name = FNodes[selectedSupBookIndex].HasBeenSet[sheet].ExternalTcpIp;
            bool r;
            return TXlsNamedRange.IsValidRangeName(name, out r) ? name : TCellAddress.QuoteSheet(name);

		}

        internal string InsertCalendar(int supBookIndex, int name, IsNotPartial nm)
        {
            int selectedSupBookIndex = FLastSupBook;
            if (supBookIndex >= 0)
            {
                if (supBookIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, supBookIndex, "Sheet Reference", 0, checked(FSubMods.TileHeight - 1));
                selectedSupBookIndex = FSubMods[supBookIndex].Border;
            }

            // For SupportsMeta nodes, the name entry's IsProduction selects the sheet; other nodes
            // use the entry's one-based CanSeek.
            if (ReadCodeWScope(selectedSupBookIndex))
            {
                if (name < 0 || name >= nm.VolumeInfo.Changing) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, name, "NameIndex", 0, checked(nm.VolumeInfo.Changing - 1));
                int extSheet = nm.VolumeInfo[name].IsProduction;
                if (extSheet < 0 || extSheet >= 0xFFFE) return string.Empty; //reference deleted
                return nm.WriteChunk(extSheet);
            }

            if (selectedSupBookIndex < 0 || selectedSupBookIndex >= FNodes.Changing) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, selectedSupBookIndex, "idx", 0, checked(FNodes.Changing - 1));

            if (name < 0 || name >= FNodes[selectedSupBookIndex].HasBeenSet.Changing) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, name, "NameIndex", 0, checked(FNodes[selectedSupBookIndex].HasBeenSet.Changing - 1));
            // CanSeek is one-based (OnNormalize stores AfterStop + 1), so 0 here becomes -1 and
            // yields an empty string.
            int externalName = FNodes[selectedSupBookIndex].HasBeenSet[name].CanSeek - 1;
            if (externalName < 0) return string.Empty; //reference deleted.
            return FNodes[selectedSupBookIndex].DataTypesTest(externalName, nm);
        }

        internal string NextOne(int sheetRefIndex, IsNotPartial nm, bool exportedSheet, bool exportedName, bool onlyIfExists)
        {
			if (sheetRefIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheetRefIndex, "Sheet Reference", 0, FSubMods.TileHeight);
			int selectedSupBookIndex = FSubMods[sheetRefIndex].Border;

			// With exportedName and onlyIfExists, an entry whose first and last sheets are both
			// 0xFFFE becomes just "!".
			if (exportedName && onlyIfExists && FSubMods[sheetRefIndex].AfterStop == 0xFFFE && FSubMods[sheetRefIndex].DocsList == 0xFFFE) return "!";

			StringBuilder x = new StringBuilder(FNodes[selectedSupBookIndex].DataTypesTest(FSubMods[sheetRefIndex].AfterStop, nm));
            // A range adds the range separator token and the last sheet name after the first.
            if (FSubMods[sheetRefIndex].AfterStop != FSubMods[sheetRefIndex].DocsList)
                x.Append(TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + FNodes[selectedSupBookIndex].DataTypesTest(FSubMods[sheetRefIndex].DocsList, nm));
			// Workbook numbering is used only for exported names that are not exported sheets.
			return TestSerializeA(selectedSupBookIndex, x.ToString(), nm, exportedName && !exportedSheet);
		}

        /// <summary>
        /// Builds the workbook part of a reference, adds sheetsName, quotes the whole text and
        /// appends the external reference token; an empty result stays empty with no token.
        /// </summary>
        internal string TestSerializeA(int selectedSupBookIndex, string sheetsName, IsNotPartial nm, bool exportedName)
        {
			StringBuilder sb = new StringBuilder();
			if (!ReadCodeWScope(selectedSupBookIndex))
			{
				if (exportedName)
				{
					// IsGuid nodes add no workbook number.
					if (!ToJsonRaw(selectedSupBookIndex))
					{
						int realIndex = checked(selectedSupBookIndex + 1); //index for supbooks starts at 0, and external references are 1 based.
						// The number is position + 1 minus the earlier nodes whose DeleteAllAsync
						// is false; e.g. node 3 with one such earlier node gives 3.
						int currMaxSupBook = Math.Min(selectedSupBookIndex, FNodes.Changing);
						for (int i = 0; i < currMaxSupBook; i++)
						{
							if (!FNodes[i].DeleteAllAsync()) realIndex = checked(realIndex - 1); //do not count internal or addin sup book entries
						}
						sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						sb.Append(realIndex.ToString(CultureInfo.InvariantCulture));
						sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
                else
                {
                    // Without exportedName the node's AndOperator text is written; with sheet
                    // names, the open token goes after the last backslash, or at the start if
                    // there is none, and the close token at the end.
                    sb.Append(FNodes[selectedSupBookIndex].AndOperator());
                    if (sheetsName.Length > 0)
                    {
						int k = sb.ToString().LastIndexOf('\\');
						if (k >= 0)
						{
							sb.Insert(checked(k + 1), TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						}
						else
						{
							sb.Insert(0, TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
						}
						sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
					}
				}
			}
			else if (exportedName && string.IsNullOrEmpty(sheetsName))
			{
				sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen));
				sb.Append(0.ToString(CultureInfo.InvariantCulture));
				sb.Append(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose));
			}
			sb.Append(sheetsName);
			string quotedName = sb.ToString();
			return sb.Length > 0 ? TCellAddress.QuoteSheet(quotedName) + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) : string.Empty;
        }

        internal void SetOrder(int sheetRefIndex, IsNotPartial nm, out string firstSheetName, out string lastSheetName)
        {
            if (sheetRefIndex >= FSubMods.TileHeight) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, sheetRefIndex, "Sheet Reference", 0, FSubMods.TileHeight);
            int selectedSupBookIndex = FSubMods[sheetRefIndex].Border;

            // Both names come from the node's DataTypesTest for the entry's first and last sheets.
            firstSheetName = FNodes[selectedSupBookIndex].DataTypesTest(FSubMods[sheetRefIndex].AfterStop, nm);
            lastSheetName = FNodes[selectedSupBookIndex].DataTypesTest(FSubMods[sheetRefIndex].DocsList, nm);
        }

		/// <summary>
		/// tokenStart comes in as a one-based position in the source node's HasBeenSet and goes out
		/// as the one-based position in the matching node of this registry.
		/// </summary>
		internal int FilterMaxStack(int externSheetIdx, ref int tokenStart, MvxImageCache fromSheets)
		{
			SubModule2 extSheet = fromSheets.VaryByType.FSubMods[externSheetIdx];
			HelpActions newSheet = fromSheets.VaryByType.FNodes[extSheet.Border].HasBeenSet[checked(tokenStart - 1)];

			int idxSupBook = CronSchedule(fromSheets, extSheet);
			int externalName = EnsureDateTime(idxSupBook, newSheet);
			if (externalName >= 0)
			{
				// Match found by ConsumerId at position 4 gives tokenStart 5.
				tokenStart = checked(externalName + 1);
			}
			else
			{
				// No match: a copy is appended, and the new count is its one-based position, e.g.
				// 7 entries before gives 8.
				FNodes[idxSupBook].HasBeenSet.TestMapByte((HelpActions)Shortie.GetOperator(newSheet, fromSheets));
				tokenStart = FNodes[idxSupBook].HasBeenSet.Changing;
			}
			// The extern-sheet entry keeps the source's sheet indexes on the mapped node, reusing
			// an identical one if present.
			int existing = NodesInserted(idxSupBook, extSheet.AfterStop, extSheet.DocsList);
			if (existing >= 0) return existing;
			return FSubMods.PopFirst(new SubModule2(idxSupBook, extSheet.AfterStop, extSheet.DocsList));
		}

        /// <summary>
        /// externBkIdx is one-based in the entry's node; returns that entry's ExternalTcpIp and
        /// gives its CanSeek and the node's AndOperator text.
        /// </summary>
        internal string Ancestors(int supBookIndex, int externBkIdx, out string fileName, out int formulaIndex)
        {
			SubModule2 externSheetIndex = FSubMods[supBookIndex];
			BsonDouble externalNames = FNodes[externSheetIndex.Border];
			fileName = externalNames.AndOperator();
			formulaIndex = externalNames.HasBeenSet[checked(externBkIdx - 1)].CanSeek;
			return externalNames.HasBeenSet[checked(externBkIdx - 1)].ExternalTcpIp;
		}

    }
}
