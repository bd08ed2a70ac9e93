/*
 * Holds the workbook's defined names as StateMachine items, with NameCache as a lookup keyed by
 * name text and sheet. The base list calls OnAdd and OnDelete on every add, replace and delete,
 * which keeps the cache in step. Sheet insert, move, rename, copy and delete operations walk every
 * name. Whenever a name's sheet (ContactName) changes, its cache entry is refreshed. Deletions go
 * through a GeoJsonFeature taken from the GuidSerializer references: names it reports as in use
 * are kept or blanked, and removed indexes are passed back through SendStatsAsync. Names carrying
 * option bit 32 trigger globals.HIWORD after they are added or changed.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class NameRecordList : RecordList<StateMachine>, EnumValues
    {
        [ScriptPack]
        [Borrower]
        internal readonly DockedPane Globals;

        /// <summary>
        /// Must mirror the list contents exactly. Anything that changes a name's text or sheet
        /// without going through the indexer, Add or Delete has to refresh the cache, as
        /// UpdateSheetIndex does.
        /// </summary>
        private readonly UserController NameCache = new UserController();

        public NameRecordList(DockedPane globals)
        {
            Globals = globals;
        }

        /// <summary>
        /// Bit 32 is the flag that AddName and ModifyName set for names IsValidRangeName classifies
        /// as internal.
        /// </summary>
        private static void NotifyBuiltIn(int optionFlags, DockedPane globals)
        {
            if ((optionFlags & 32) != 0)
            {
                globals.HIWORD();
            }
        }

        /// <summary>
        /// The flag tells the cache whether the item sits at the end of the list. Add always passes
        /// Count - 1, so it is true; an Insert in the middle gives false.
        /// </summary>
        internal override void OnAdd(StateMachine item, int index)
        {
            NameCache.AddContent(item, (index >= Count - 1));
        }

        /// <summary>
        /// Delete calls this before RemoveAt, so Count still includes the item. Removing the last
        /// entry therefore passes true.
        /// </summary>
        internal override void OnDelete(StateMachine item, int index)
        {
            NameCache.ReadInt32(item, index == Count - 1);
        }

        /// <summary>
        /// Null slots are skipped. Every remaining name adjusts its own references to the inserted
        /// rows and columns.
        /// </summary>
        internal void ArrangeInsertRange(TXlsCellRange range, int rowCount, int colCount, ClientMap sheetInfo)
        {
            for (int i = 0; i < Count; i++)
            {
                StateMachine name = this[i];
                if (name != null)
                {
                    name.FontLoader(range, rowCount, colCount, sheetInfo);
                }
            }
        }

        internal void ArrangeMoveRange(TXlsCellRange range, int newRow, int newCol, ClientMap sheetInfo)
        {
            for (int i = 0; i < Count; i++)
            {
                StateMachine name = this[i];
                if (name != null)
                {
                    name.TestHours(range, newRow, newCol, sheetInfo);
                }
            }
        }

        internal void RenameSheet(string oldName, string newName)
        {
            for (int i = 0; i < Count; i++)
            {
                StateMachine name = this[i];
                if (name != null)
                {
                    name.CreateIndex(oldName, newName);
                }
            }
        }

        /// <summary>
        /// First shifts the sheet index of every existing name to make room for sheetCount new
        /// sheets at destSheet. It then clones each accepted source name once per new sheet, with
        /// SpecialName set to that sheet. A clone is added only if no name with the same text
        /// already exists on that sheet.
        /// </summary>
        internal void CopySheetNames(int sourceSheet, int destSheet, int sheetCount, ClientMap copyData, bool copyFilterNames)
        {
            int sourceCount = copyData.CanPage.Count;
            for (int i = Count - 1; i >= 0; i--)
            {
                UpdateSheetIndex(this[i], destSheet, sheetCount);
            }
            for (int i = 0; i < sourceCount; i++)
            {
                // A negative sourceSheet disables copying entirely; only the index shift above
                // takes place.
                if (sourceSheet >= 0 && MustCopyName(sourceSheet, copyData, i))
                {
                    // The filter database name is copied only when copyFilterNames is true.
                    if (copyFilterNames || copyData.CanPage[i].CurrentQueue != TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase))
                    {
                        for (int k = 0; k < sheetCount; k++)
                        {
                            copyData.SpecialName = destSheet + k;
                            StateMachine newName = (StartReader.OnConnected(copyData.CanPage[i], copyData) as StateMachine).CreateIfNeeded(copyData);
                            if (!NameExists(copyData.SpecialName, newName.CurrentQueue))
                            {
                                Add(newName);
                            }
                            // Runs for every target sheet, even when the clone was not added
                            // because it already existed.
                            NotifyBuiltIn(copyData.CanPage[i].MaxServerCount, Globals);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cache is keyed by sheet, so it is refreshed only when ToMongoCommit actually moved
        /// the name to another sheet.
        /// </summary>
        private void UpdateSheetIndex(StateMachine name, int sheetPos, int sheetCount)
        {
            int oldSheet = name.ContactName;
            name.ToMongoCommit(sheetPos, sheetCount);
            if (oldSheet != name.ContactName)
            {
                NameCache.Comments(name);
            }
        }

        /// <summary>
        /// Names marked FaqBlank are never copied. A name local to sourceSheet always is. Because
        /// &amp;&amp; binds tighter than ||, a global name (ContactName -1) is copied only when
        /// Substitute12 matches copyData.InlineArg and the name text is not already present on
        /// copyData.CodeSettings.
        /// </summary>
        private bool MustCopyName(int sourceSheet, ClientMap copyData, int index)
        {
            ExcelFile sourceXls = null;
            if (copyData.OpenSocial != null)
            {
                sourceXls = copyData.OpenSocial.PairwiseUnique;
            }
            if (copyData.CanPage[index].FaqBlank)
            {
                return false;
            }
            return copyData.CanPage[index].ContactName == sourceSheet || copyData.CanPage[index].ContactName == -1 && copyData.CanPage[index].Substitute12(sourceXls) == copyData.InlineArg && !NameExists(copyData.CodeSettings, copyData.CanPage[index].CurrentQueue);
        }

        private bool NameExists(int sheet, string name)
        {
            return NameCache.GetSlice(name, sheet) != null;
        }

        internal StateMachine GetName(int sheet, string name)
        {
            return NameCache.GetSlice(name, sheet);
        }

        /// <summary>
        /// Returns the list index found by the cache. Callers treat a negative result as not found.
        /// </summary>
        internal int FindName(int sheet, string name)
        {
            return NameCache.DropAllIndexes(this, name, sheet);
        }

        /// <summary>
        /// Assigns through the indexer, so SetItem fires OnDelete for the old entry and OnAdd for
        /// the blank one. The slot stays in place, and later indexes keep their positions.
        /// </summary>
        private void ReplaceWithEmpty(int index)
        {
            this[index] = this[index].AddToArchive();
        }

        internal static bool CanDelete(int index)
        {
            return true;
        }

        /// <summary>
        /// Walks backwards so Delete never shifts an index not yet visited. With sheetIndex 2 and
        /// sheetCount 3, names on sheets 2 to 4 are removed unless the references report them in
        /// use; those become global (-1) instead. Names on other sheets are shifted by -3.
        /// </summary>
        internal void DeleteSheets(int sheetIndex, int sheetCount, GuidSerializer references)
        {
            GeoJsonFeature deleted = references.IsFatRange(sheetIndex, sheetCount);
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].ContactName >= sheetIndex && this[i].ContactName < sheetIndex + sheetCount)
                {
                    if (!deleted.SessionParam(i) && CanDelete(i))
                    {
                        Delete(i);
                        deleted.AddCustom(i);
                    }
                    else if (this[i].ContactName != -1)
                    {
                        this[i].ContactName = -1;
                        NameCache.Comments(this[i]);
                    }
                }
                else
                {
                    UpdateSheetIndex(this[i], sheetIndex, -sheetCount);
                }
            }
            // References are notified only when something was actually deleted.
            if (deleted.Counter6)
            {
                references.SendStatsAsync(sheetIndex, sheetCount, deleted);
            }
        }

        /// <summary>
        /// Only names outside the deleted sheet range update their formulas for the removed items.
        /// </summary>
        internal void UpdateDeletedReferences(int sheetIndex, int sheetCount, GeoJsonFeature deleted)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].ContactName < sheetIndex || this[i].ContactName >= sheetIndex + sheetCount)
                {
                    this[i].WriteRawValue(deleted);
                }
            }
        }

        /// <summary>
        /// If the name already exists on that sheet, it is replaced in place without the table-name
        /// or validity checks, and its existing index is returned. A new name must not clash with a
        /// table name and must be valid unless range.Proc is set; it is then appended, and its
        /// index Count - 1 is returned.
        /// </summary>
        internal int AddName(TXlsNamedRange range, ExcelFile xls, DockedPane globals)
        {
            bool isInternal;
            bool isValid = TXlsNamedRange.IsValidRangeName(range.Name, out isInternal);
            if (isInternal)
            {
                range.OptionFlags |= 32;
            }
            int existing = NameCache.DropAllIndexes(this, range.Name, range.NameSheetIndex);
            if (existing >= 0)
            {
                this[existing] = new StateMachine(range, xls, globals);
                return existing;
            }
            CheckNotTableName(range.Name, globals);
            if (!isValid && !range.Proc)
            {
                MongoUrl.BuildResult(XlsErr.ErrInvalidNameForARange, new object[] { Convert.ToString(range.Name, CultureInfo.CurrentCulture) });
            }
            Add(new StateMachine(range, xls, globals));
            NotifyBuiltIn(range.OptionFlags, globals);
            return Count - 1;
        }

        /// <summary>
        /// Performs no validation. On a duplicate name and sheet it leaves the list unchanged and
        /// returns false with the existing index.
        /// </summary>
        internal bool TryAdd(StateMachine name, out int index)
        {
            int existing = NameCache.DropAllIndexes(this, name.CurrentQueue, name.ContactName);
            if (existing >= 0)
            {
                index = existing;
                return false;
            }
            Add(name);
            index = Count - 1;
            return true;
        }

        /// <summary>
        /// Validity and bounds are checked for every name. The duplicate and table-name checks
        /// apply only to non-internal names. A duplicate at the same index is allowed, since that
        /// is the entry being replaced.
        /// </summary>
        internal void ModifyName(int index, TXlsNamedRange range, ExcelFile xls, DockedPane globals)
        {
            bool isInternal;
            if (!TXlsNamedRange.IsValidRangeName(range.Name, out isInternal))
            {
                MongoUrl.BuildResult(XlsErr.ErrInvalidNameForARange, new object[] { Convert.ToString(range.Name, CultureInfo.CurrentCulture) });
            }
            if (index < 0 || index >= Count)
            {
                MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { index, "Index", 0, Count - 1 });
            }
            if (!isInternal)
            {
                int existing = NameCache.DropAllIndexes(this, range.Name, range.NameSheetIndex);
                if (existing >= 0 && existing != index)
                {
                    // Positions in this message are 1-based, so a clash at index 4 is reported as
                    // 5.
                    MongoUrl.BuildResult(XlsErr.ErrNameAlreadyExistsAtDifferentIndex, new object[] { Convert.ToString(range.Name, CultureInfo.CurrentCulture), existing + 1, index + 1 });
                }
                CheckNotTableName(range.Name, globals);
            }
            if (isInternal)
            {
                range.OptionFlags |= 32;
            }
            this[index] = new StateMachine(range, xls, globals);
            NotifyBuiltIn(range.OptionFlags, globals);
        }

        private static void CheckNotTableName(string name, DockedPane globals)
        {
            if (globals.CompletedDel.VisitArrayType(name))
            {
                MongoUrl.BuildResult(XlsErr.ErrNameCantBeNamedSameAsATable, new object[] { Convert.ToString(name, CultureInfo.CurrentCulture) });
            }
        }

        /// <summary>
        /// Uses an empty sheet range (-1, 0) so only this one name is considered. If the references
        /// report it in use, it is blanked in place and no notification is sent.
        /// </summary>
        internal void DeleteName(int index, GuidSerializer references)
        {
            if (index < 0 || index >= Count)
            {
                MongoUrl.BuildResult(XlsErr.ErrXlsIndexOutBounds, new object[] { index, "Index", 0, Count - 1 });
            }
            GeoJsonFeature deleted = references.IsFatRange(-1, 0);
            if (!deleted.SessionParam(index) && CanDelete(index))
            {
                Delete(index);
                deleted.AddCustom(index);
                references.SendStatsAsync(-1, 0, deleted);
                return;
            }
            ReplaceWithEmpty(index);
        }

        /// <summary>
        /// The scan runs downward from deleted.SomeField1 - 1, not from Count. A name is removed
        /// only when it is not reported in use and CommandTimeout is false.
        /// </summary>
        internal void DeleteUnusedNames(GuidSerializer references)
        {
            GeoJsonFeature deleted = references.IsFatRange(-1, 0);
            for (int i = deleted.SomeField1 - 1; i >= 0; i--)
            {
                if (!deleted.SessionParam(i) && !this[i].CommandTimeout && CanDelete(i))
                {
                    Delete(i);
                    deleted.AddCustom(i);
                }
            }
            if (deleted.Counter6)
            {
                references.SendStatsAsync(-1, 0, deleted);
            }
        }

        /// <summary>
        /// Bypasses NameCache with a linear, ordinal, case-insensitive scan. Any sheet matches, so
        /// the first entry with that text wins. When none is found, a new name is built with
        /// DeserializeUTC and appended.
        /// </summary>
        internal int EnsureName(string name, bool isFunction)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Equals(this[i].CurrentQueue, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            Add(StateMachine.DeserializeUTC(name, isFunction));
            return Count - 1;
        }

        /// <summary>
        /// Among the entries the cache yields for item.ReuseSlot, picks the lowest index whose
        /// DoToken is null. For example, matches at 5, 2 and 7 with DoToken null at 5 and 7 choose
        /// 5. The callback returns false every time.
        /// </summary>
        internal void AssignFirstFree(BigDecimal item)
        {
            if (item == null || Count == 0)
            {
                return;
            }
            int minIndex = -1;
            PrintCharacter(item.ReuseSlot, (int index) =>
            {
                if (this[index].DoToken == null)
                {
                    if (minIndex == -1 || minIndex > index)
                    {
                        minIndex = index;
                    }
                }
                return false;
            });
            if (minIndex >= 0)
            {
                this[minIndex].DoToken = item.EntityNotFound;
            }
        }

        public void PrintCharacter(string name, Func<int, bool> action)
        {
            NameCache.BoolFromYaml(this, name, action);
        }

        /// <summary>
        /// The sheet argument is one higher than the stored ContactName. Sheet 1 looks up names
        /// stored with sheet 0, and sheet 0 looks up -1, the global names. When searchGlobal is
        /// true and no local name is found, the global names are tried as well.
        /// </summary>
        public int MatchLdloca(string name, int sheet, bool searchGlobal)
        {
            int index = NameCache.DropAllIndexes(this, name, sheet - 1);
            if (index >= 0)
            {
                return index;
            }
            if (!searchGlobal)
            {
                return -1;
            }
            return NameCache.DropAllIndexes(this, name, -1);
        }

        /// <summary>
        /// Stores each name's current list position in its VersionElement.
        /// </summary>
        public void TestGroupJoin()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                this[i].VersionElement = i;
            }
        }

        internal bool ContainsName(string name)
        {
            return NameCache.ReleaseHandle(name);
        }
    }
}
