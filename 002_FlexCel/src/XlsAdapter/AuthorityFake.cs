/*
 * Keeps two linked tables for formula references: pSheets, a list of book entries that each carry
 * their own list of names, and pParent, a list of entries that each point at a book by position
 * and hold a first and a last index. Lookups scan these lists in order and, when nothing matches,
 * append a new entry and return its position; no method here removes entries. n1stExtSheet
 * remembers which book entry is flagged by Values4 and is treated as local, and a negative book
 * index also counts as local. Substitute8, ClearMessages and AssertJson copy references from
 * another instance's tables into this one, and the string methods turn entries back into formula
 * text. Sizing and output handle pSheets first and touch pParent only when pSheets has entries.
 */
namespace FlexCel.XlsAdapter
{
    internal class AuthorityFake
    {
        /// <summary>
        /// Book entries; positions in this list are what GoogleTab in each pParent entry refers to,
        /// so entries must not be reordered.
        /// </summary>
        private readonly XshdKeywords pSheets;
        /// <summary>
        /// Entries of (book position, first index, last index); callers hold positions in this list
        /// as reference ids.
        /// </summary>
        private readonly HostExpr pParent;
        /// <summary>
        /// Position in pSheets of the book flagged as local by Values4, or -1 until TrimRight
        /// appends one.
        /// </summary>
        private int n1stExtSheet;

        internal AuthorityFake()
        {
            pSheets = new XshdKeywords();
            pParent = new HostExpr();
            n1stExtSheet = -1;
        }

        /// <summary>
        /// Number of entries in pParent, used as the upper bound in the range checks below.
        /// </summary>
        internal int MessageList { get { return pParent.ReturnToUrl; } }

        /// <summary>
        /// Adds the pParent size only when pSheets is non-empty, matching UpdateStates, which
        /// writes pParent under the same condition.
        /// </summary>
        internal long ExistsAsync()
        {
            long Result = pSheets.TotalTime;
            if (pSheets.AbsolutePath > 0) Result += pParent.PopAllColors();
            return Result;
        }


        /// <summary>
        /// Gives direct access to the book list held in pSheets, not a separate list.
        /// </summary>
        internal XshdKeywords SelectedFont { get { return pSheets; } }

        /// <summary>
        /// Order matters: books are written before the entries that point at them, and the entries
        /// are skipped entirely when there are no books.
        /// </summary>
        internal void UpdateStates(PragmaCmd StringStream, OutlineData Pos)
        {
            pSheets.GetFragment(StringStream, Pos, 0);
            if (pSheets.AbsolutePath > 0) pParent.GeoSpatial(StringStream, Pos);
        }

        /// <summary>
        /// Every book append that must track the local book goes through here; if several appended
        /// books report Values4, the last one wins.
        /// </summary>
        internal void TrimRight(MetaExpr TheExternSheetExpr)
        {
            pSheets.GdkColorAlpha(TheExternSheetExpr);
            if (TheExternSheetExpr.Values4) this.n1stExtSheet = pSheets.AbsolutePath - 1;
        }

        internal void ResolveTypeRef(PortFinder AutoDc)
        {
            pParent.FormatInteger(AutoDc);
        }

        /// <summary>
        /// Attaches the name to the most recently appended book, so names must follow their book;
        /// with no book yet it throws ErrExcelInvalid.
        /// </summary>
        internal void EchoMessage(HelpBuilder AExternNameExpr)
        {
            if (pSheets.AbsolutePath <= 0)
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            pSheets[pSheets.AbsolutePath - 1].Singularize(AExternNameExpr);
        }

        /// <summary>
        /// Finds or creates the first book with LuisResult set, finds or adds the name in it, then
        /// finds or adds an entry for that book whose first and last indexes are both 0xFFFE.
        /// </summary>
        internal void PatchRawCode(string NameLowerInvariant, out int SheetIndex, out int ExtNameIndex)
        {
            int ExtSheetIndex = DatabaseExists();

            ExtNameIndex = UseEncoding(ExtSheetIndex, NameLowerInvariant);
            SheetIndex = GetValues(ExtSheetIndex, 0xFFFE, 0xFFFE);
            if (SheetIndex < 0)
                SheetIndex = pParent.AtLeastOne(new InnerDest(ExtSheetIndex, 0xFFFE, 0xFFFE));
        }

        internal void Substitute10(int RightCol, int Data)
        {
            pParent.BuildAttribute(RightCol, Data, pSheets);
            if (n1stExtSheet >= 0)
                pSheets[n1stExtSheet].Passivate(Data);
        }

        /// <summary>
        /// A negative index counts as local (true), one past the end counts as external (false),
        /// and otherwise the book's Values4 flag decides.
        /// </summary>
        private bool AddLeaseAction(int idxSheet)
        {
            if (idxSheet < 0) return true;
            if (idxSheet >= pSheets.AbsolutePath) return false;
            return pSheets[idxSheet].Values4;
        }

        /// <summary>
        /// Returns null for any index outside pSheets, including negative ones.
        /// </summary>
        private string ToEventInfo(int iExternSheet)
        {
            if (iExternSheet < 0) return null;
            if (iExternSheet >= pSheets.AbsolutePath) return null;
            return pSheets[iExternSheet].ReadAndResolve();
        }

        /// <summary>
        /// Only the upper bound is checked here; the answer comes from AddLeaseAction on the
        /// entry's book.
        /// </summary>
        internal bool WithIndex(int iSupBook)
        {
            if (iSupBook >= pParent.ReturnToUrl)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSupBook, "Sheet Reference", 0, pParent.ReturnToUrl - 1);

            return AddLeaseAction(pParent[iSupBook].GoogleTab);
        }

        /// <summary>
        /// Unlike AddLeaseAction, any index outside pSheets, negative included, gives false.
        /// </summary>
        private bool SetUserAgent(int idxSheet)
        {
            if (idxSheet < 0 || idxSheet >= pSheets.AbsolutePath) return false;
            return pSheets[idxSheet].LuisResult;
        }

        internal bool GeoNearAs(int iSupBook)
        {
            if (iSupBook >= pParent.ReturnToUrl)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iSupBook, "Sheet Reference", 0, pParent.ReturnToUrl - 1);

            return SetUserAgent(pParent[iSupBook].GoogleTab);
        }

        /// <summary>
        /// 0xFFFF and -1 both mean no reference and return -1. A local entry with equal indexes
        /// gives that index, so (local, 3, 3) returns 3, while (local, 2, 4) or any external entry
        /// returns -1.
        /// </summary>
        internal int PostProcess(int PTG)
        {
            if (PTG == 0xFFFF || PTG == -1) return -1;
            if (PTG >= pParent.ReturnToUrl)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, PTG, "Sheet Reference", 0, pParent.ReturnToUrl - 1);

            if (AddLeaseAction(pParent[PTG].GoogleTab) && pParent[PTG].ChildValidator == pParent[PTG].LocalCaptures)
                return pParent[PTG].ChildValidator;

            return -1;
        }

        /// <summary>
        /// For a local entry the stored first and last indexes are returned; for an external one
        /// the pair (0, -1) is returned.
        /// </summary>
        internal AssocFn IncludeType(int RelativeTo3d)
        {
            if (RelativeTo3d >= pParent.ReturnToUrl)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, RelativeTo3d, "Sheet Reference", 0, pParent.ReturnToUrl - 1);

            if (AddLeaseAction(pParent[RelativeTo3d].GoogleTab))
                return new AssocFn(pParent[RelativeTo3d].ChildValidator, pParent[RelativeTo3d].LocalCaptures);

            return new AssocFn(0, -1);
        }

        /// <summary>
        /// Makes sure a local book exists; the new entry becomes n1stExtSheet only if it reports
        /// Values4 when TrimRight sees it.
        /// </summary>
        internal void ScriptNames(int SupBookCount)
        {
            if (n1stExtSheet < 0)
                TrimRight(new MetaExpr(SupBookCount));
        }

        /// <summary>
        /// Returns the first book with LuisResult set; if none exists, appends one from RenderBody
        /// and returns its position.
        /// </summary>
        private int DatabaseExists()
        {
            for (int i = 0; i < pSheets.AbsolutePath; i++)
            {
                if (SetUserAgent(i)) return i;
            }

            TrimRight(MetaExpr.RenderBody());
            return pSheets.AbsolutePath - 1;
        }

        /// <summary>
        /// Books with LuisResult set are skipped, and the file name is compared without regard to
        /// case; both out indexes come from ToCairoColor on the matched book.
        /// </summary>
        private int WordBoundary6(string AExtNameUpperInvariant, string AExtNameLowerInvariant, string ASheetNameUpperInvariant,
            out int idxNameIndex, out int idxSheetIndex)
        {
            for (int i = 0; i < pSheets.AbsolutePath; i++)
            {
                if (!pSheets[i].LuisResult && string.Equals(pSheets[i].ReadAndResolve(), AExtNameUpperInvariant, System.StringComparison.OrdinalIgnoreCase))
                {
                    idxNameIndex = pSheets[i].ToCairoColor(AExtNameLowerInvariant);
                    idxSheetIndex = pSheets[i].ToCairoColor(ASheetNameUpperInvariant);
                    return i;
                }
            }

            // When no entry matches, a new book is appended, and the returned indexes are taken
            // as in the branch above.
            MetaExpr ES = MetaExpr.MyEquals(AExtNameUpperInvariant, AExtNameLowerInvariant);
            TrimRight(ES);
            idxNameIndex = ES.ToCairoColor(AExtNameLowerInvariant);
            idxSheetIndex = ES.ToCairoColor(ASheetNameUpperInvariant);
            return pSheets.AbsolutePath - 1;
        }

        /// <summary>
        /// Case-insensitive search of the book's names; a missing name is appended and its new
        /// position returned, so the result is always a valid index.
        /// </summary>
        private int UseEncoding(int TabIndex, string AnExtNameLowerInvariant)
        {
            for (int i = 0; i < pSheets[TabIndex].PropertyCustom.AbsolutePath; i++)
            {
                if (string.Equals(pSheets[TabIndex].PropertyCustom[i].SubName, AnExtNameLowerInvariant, System.StringComparison.OrdinalIgnoreCase)) return i;
            }
            pSheets[TabIndex].PropertyCustom.GdkColorAlpha(HelpBuilder.MiDarkPurple(AnExtNameLowerInvariant));
            return pSheets[TabIndex].PropertyCustom.AbsolutePath - 1;
        }

        /// <summary>
        /// The stored name key is the first index plus one, and the value 0xFFFE wraps to 0: first
        /// index 2 gives key 3, first index 0xFFFE gives 0xFFFF and then 0. OnClosed reverses this
        /// by subtracting one.
        /// </summary>
        internal int VisitOtherType(int aSupBookIndex, string ExtName)
        {
            int iExtSheet = pParent[aSupBookIndex].ChildValidator + 1;

            // Only a first index of 0xFFFE lands here, since that is the only value whose
            // successor is 0xFFFF.
            if (iExtSheet == 0xFFFF) iExtSheet = 0;

            int idxBook = pParent[aSupBookIndex].GoogleTab;
            for (int i = 0; i < pSheets[idxBook].PropertyCustom.AbsolutePath; i++)
            {
                HelpBuilder fn = pSheets[idxBook].PropertyCustom[i];
                if (fn.MobileUrl == iExtSheet && string.Equals(fn.SubName, ExtName, System.StringComparison.OrdinalIgnoreCase)) return i;
            }
            // The name is stored in upper case; later lookups compare without regard to case, so
            // this does not create duplicates.
            pSheets[idxBook].PropertyCustom.GdkColorAlpha(HelpBuilder.IsCommandFor(iExtSheet, ExtName.ToUpperInvariant()));
            return pSheets[idxBook].PropertyCustom.AbsolutePath - 1;
        }

        /// <summary>
        /// Exact match on all three values; -1 when no entry matches.
        /// </summary>
        private int GetValues(int aSupBook, int aFirstIx, int aLastIx)
        {
            for (int i = 0; i < pParent.ReturnToUrl; i++)
            {
                if ((pParent[i].GoogleTab == aSupBook) &&
                  (pParent[i].ChildValidator == aFirstIx) &&
                  (pParent[i].LocalCaptures == aLastIx)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first name of the book whose GroupName ReadEntry accepts against the given
        /// one, or -1.
        /// </summary>
        private int GetCastType(int aIdxBook, HelpBuilder TheExternNameExpr)
        {
            RpcType Names = pSheets[aIdxBook].PropertyCustom;
            for (int i = 0; i < Names.AbsolutePath; i++)
            {
                if (FlexCel.Core.MetroImage.ReadEntry(Names[i].GroupName, TheExternNameExpr.GroupName)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Shorthand for a range of one sheet, with the same value as first and last index.
        /// </summary>
        internal int RemoveByName(int AExtSheet, int typeIndex)
        {
            return ForOverArray(AExtSheet, typeIndex, typeIndex);
        }

        /// <summary>
        /// The search always uses the local book n1stExtSheet, not idxBook; idxBook is only passed
        /// to ScriptNames if the local book has to be created first.
        /// </summary>
        internal int ForOverArray(int idxBook, int FirstIx, int LastIx)
        {
            int ExtSheet = GetValues(n1stExtSheet, FirstIx, LastIx);
            if (ExtSheet >= 0) return ExtSheet;

            ScriptNames(idxBook);
            pParent.AtLeastOne(new InnerDest(n1stExtSheet, FirstIx, LastIx));
            return pParent.ReturnToUrl - 1;
        }

        /// <summary>
        /// Finds or creates the book and both name indexes, then finds or creates the entry (book,
        /// name index, sheet index) and returns its position.
        /// </summary>
        internal int FromObjectRaw(string AExtNameUpperInvariant, string AExtNameLowerInvariant, string ASheetNameUpperInvariant)
        {
            int iExtName;
            int iSheet;
            int iExtSheet = WordBoundary6(AExtNameUpperInvariant, AExtNameLowerInvariant, ASheetNameUpperInvariant, out iExtName, out iSheet);
            int iSupBook = GetValues(iExtSheet, iExtName, iSheet);

            if (iSupBook >= 0) return iSupBook;

            pParent.AtLeastOne(new InnerDest(iExtSheet, iExtName, iSheet));
            return pParent.ReturnToUrl - 1;
        }

        /// <summary>
        /// An out-of-range book returns -1, or throws when not in RecoveryMode and
        /// ErrorOnXlsxInvalidName is set in ErrorActions.
        /// </summary>
        internal int StartDelayed(FlexCel.Core.ExcelFile xls, int aExtSheet, string aSheetName, string anExtName)
        {
            if (aExtSheet < 0 || aExtSheet >= pSheets.AbsolutePath)
            {
                if (!xls.RecoveryMode && (xls.ErrorActions & FlexCel.Core.TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0)
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                return -1;
            }

            int iSheet = pSheets[aExtSheet].ToCairoColor(aSheetName);
            int iExtName = pSheets[aExtSheet].ToCairoColor(anExtName);

            // Here the sheet index is stored as the first index and the name index as the last,
            // the reverse of the order used in FromObjectRaw.
            int ExtSheet = GetValues(aExtSheet, iSheet, iExtName);

            if (ExtSheet >= 0) return ExtSheet;

            pParent.AtLeastOne(new InnerDest(aExtSheet, iSheet, iExtName));
            return pParent.ReturnToUrl - 1;
        }

        /// <summary>
        /// Translates an entry position from the tables of another workbook's Secondaries into a
        /// position in this table. Values below 0 or at least 65535 pass through unchanged.
        /// </summary>
        internal int Substitute8(int ExtSheet, OperatorCast ExcelFileAbstract)
        {
            if (ExtSheet < 0 || ExtSheet >= 65535) //used for defined names and errors
                return ExtSheet;

            //Check 3d ranges first.
            InnerDest SupBookLinks = ExcelFileAbstract.Secondaries.pParent[ExtSheet];
            if (ExcelFileAbstract.Secondaries.AddLeaseAction(SupBookLinks.GoogleTab))
            {
                // A local range whose two ends both equal Handler1Mock maps to a one-sheet range
                // at Reservation.
                if (SupBookLinks.ChildValidator == ExcelFileAbstract.Handler1Mock && SupBookLinks.LocalCaptures == ExcelFileAbstract.Handler1Mock)
                    return RemoveByName(ExcelFileAbstract.Person.ParsedOperator, ExcelFileAbstract.Reservation);

                //now start returning real 3d refs.
                int i1 = System.Math.Min(SupBookLinks.ChildValidator, SupBookLinks.LocalCaptures);
                int i2 = System.Math.Max(SupBookLinks.ChildValidator, SupBookLinks.LocalCaptures);

                if (i2 >= ExcelFileAbstract.SizeLimit.ParsedOperator) return -1; //not enough sheets to resolve it.

                // The range is matched by sheet name: the first sheet's name is looked up in
                // Person by ordinal string equality.
                string sSheetFrom = ExcelFileAbstract.SizeLimit.NullSafeEquals(i1);
                int originalidx = -1;
                for (int i = 0; i < ExcelFileAbstract.Person.ParsedOperator; i++)
                {
                    if (ExcelFileAbstract.Person.NullSafeEquals(i) == sSheetFrom)
                    {
                        originalidx = i;
                        break;
                    }
                }

                if (originalidx < 0) return -1; //happens when deleting sheet in the precedents. We will simply return an error.

                // Each further sheet in the range must sit right after the previous one in Person
                // with the same name. Example: source range 2..4 with first sheet found at 5 in
                // Person requires matching names at 6 and 7, then yields ForOverArray(count, 5,
                // 7).
                int newidxIniSheet = originalidx + 1;
                for (int i = i1 + 1; i <= i2; i++)
                {
                    if (newidxIniSheet >= ExcelFileAbstract.Person.ParsedOperator
                        || i >= ExcelFileAbstract.SizeLimit.ParsedOperator
                        || ExcelFileAbstract.Person.NullSafeEquals(newidxIniSheet) != ExcelFileAbstract.SizeLimit.NullSafeEquals(i)) return -1; //happens when deleting sheet in the precedents.
                    newidxIniSheet++;
                }

                return ForOverArray(ExcelFileAbstract.Person.ParsedOperator, originalidx, originalidx + i2 - i1);
            }

            // External entries keep their indexes; only the book is found or copied into this
            // table.
            int aExtSheet = AssertJson(ExcelFileAbstract, SupBookLinks);

            //See if we already have this index
            int ExistingExtSheet = GetValues(aExtSheet, SupBookLinks.ChildValidator, SupBookLinks.LocalCaptures);
            if (ExistingExtSheet >= 0) return ExistingExtSheet;

            return pParent.AtLeastOne(new InnerDest(aExtSheet, SupBookLinks.ChildValidator, SupBookLinks.LocalCaptures));
        }

        /// <summary>
        /// Finds a book here whose GroupName ReadEntry accepts against the source book, or appends
        /// a copy made by PointIsVertex and returns the new position.
        /// </summary>
        private int AssertJson(OperatorCast ExcelFileAbstract, InnerDest SupBookLinks)
        {
            int aExtSheet = -1;

            //External names and formulas only refer to external sheets, and the indexes should be the same. We just need to search the external sheet index (XTI)
            MetaExpr PointedExternSheet = ExcelFileAbstract.Secondaries.pSheets[SupBookLinks.GoogleTab];
            for (int i = 0; i < pSheets.AbsolutePath; i++)
            {
                if (FlexCel.Core.MetroImage.ReadEntry(pSheets[i].GroupName, PointedExternSheet.GroupName))
                {
                    aExtSheet = i;
                    break;
                }
            }
            if (aExtSheet < 0)
            {
                // Appends straight to the list rather than through TrimRight, so n1stExtSheet
                // stays as it is.
                MetaExpr ExternSheet = (MetaExpr)PointedExternSheet.PointIsVertex(ExcelFileAbstract);
                aExtSheet = pSheets.AbsolutePath;
                pSheets.GdkColorAlpha(ExternSheet);
            }

            return aExtSheet;
        }

        /// <summary>
        /// No range check; an invalid position fails in the pParent indexer.
        /// </summary>
        internal int GetObjectData(int AExtSheet)
        {
            return pParent[AExtSheet].GoogleTab;
        }

        /// <summary>
        /// Position of the local book, or -1 when none has been added.
        /// </summary>
        internal int SpecialFolders { get { return n1stExtSheet; } }

        /// <summary>
        /// For a negative book index IsExternal is false and ExtName is null, because
        /// AddLeaseAction and ToEventInfo treat negatives differently.
        /// </summary>
        internal void GetRouteInfo(int idxSheet, out int A, out int B, out bool IsExternal, out string ExtName)
        {
            IsExternal = !AddLeaseAction(pParent[idxSheet].GoogleTab);
            ExtName = ToEventInfo(pParent[idxSheet].GoogleTab);
            A = pParent[idxSheet].ChildValidator;
            B = pParent[idxSheet].LocalCaptures;
        }

        /// <summary>
        /// With a negative idxSheet the local book n1stExtSheet is used, and if that is also -1 the
        /// local branch is taken as well.
        /// </summary>
        internal string VerifyMatch(int idxSheet, int idxName, VBLexerMemento DataSize, bool TargetIsXlsx)
        {
            int iBook = this.n1stExtSheet;

            if (idxSheet >= 0)
            {
                if (idxSheet >= pParent.ReturnToUrl)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idxSheet, "Sheet Reference", 0, pParent.ReturnToUrl - 1);
                iBook = pParent[idxSheet].GoogleTab;
            }

            // Local names come from DataSize.BarValue2 and external names from the book's own name
            // list; either is quoted when IsValidRangeName rejects it.
            if (AddLeaseAction(iBook))
            {
                if (idxName < 0 || idxName >= DataSize.BarValue2.AbsolutePath) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idxName, "NameIndex", 0, DataSize.BarValue2.AbsolutePath - 1);
                string Name1 = DataSize.BarValue2[idxName].IsRendering;
                if (TargetIsXlsx) Name1 = FlexCel.Core.TXlsNamedRange.GetVirtualPath(Name1);

                bool Modificado;
                if (!FlexCel.Core.TXlsNamedRange.IsValidRangeName(Name1, out Modificado))
                    return FlexCel.Core.TCellAddress.QuoteSheet(Name1);

                return Name1;
            }
            else
            {
                if (iBook < 0 || iBook >= pSheets.AbsolutePath) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iBook, "idx", 0, pSheets.AbsolutePath - 1);
                if (idxName < 0 || idxName >= pSheets[iBook].PropertyCustom.AbsolutePath) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idxName, "NameIndex", 0, pSheets[iBook].PropertyCustom.AbsolutePath - 1);

                string Name = pSheets[iBook].PropertyCustom[idxName].SubName;

                bool Modified;
                if (!FlexCel.Core.TXlsNamedRange.IsValidRangeName(Name, out Modified))
                    return FlexCel.Core.TCellAddress.QuoteSheet(Name);
                return Name;
            }
        }

        /// <summary>
        /// Returns the sheet a name belongs to, or an empty string when it has none.
        /// </summary>
        internal string OnClosed(int idxSheet, int nIndex, VBLexerMemento DataSize)
        {
            int iBook = this.n1stExtSheet;

            if (idxSheet >= 0)
            {
                if (idxSheet >= pParent.ReturnToUrl)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idxSheet, "Sheet Reference", 0, pParent.ReturnToUrl - 1);
                iBook = pParent[idxSheet].GoogleTab;
            }

            if (AddLeaseAction(iBook))
            {
                if (nIndex < 0 || nIndex >= DataSize.BarValue2.AbsolutePath) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nIndex, "NameIndex", 0, DataSize.BarValue2.AbsolutePath - 1);
                int idx = DataSize.BarValue2[nIndex].VariantBool;
                // Values of 0xFFFE and above, and negatives, mean the name has no sheet.
                if (idx < 0 || idx >= 0xFFFE) return string.Empty; else return DataSize.NullSafeEquals(idx);
            }
            else
            {
                if (iBook < 0 || iBook >= pSheets.AbsolutePath) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, iBook, "idx", 0, pSheets.AbsolutePath - 1);
                if (nIndex < 0 || nIndex >= pSheets[iBook].PropertyCustom.AbsolutePath) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nIndex, "NameIndex", 0, pSheets[iBook].PropertyCustom.AbsolutePath - 1);

                // Undoes the plus-one key set in VisitOtherType: key 0 gives -1 and an empty
                // string, and key 3 gives sheet 2 of the book.
                int idx = pSheets[iBook].PropertyCustom[nIndex].MobileUrl - 1;
                if (idx < 0) return string.Empty;
                return pSheets[iBook].GetEmptyString(idx, DataSize);
            }
        }

        /// <summary>
        /// Builds the sheet prefix of a reference: the first sheet's name, followed by the range
        /// separator and the last sheet's name when the two indexes differ, then the book part from
        /// FromYaml.
        /// </summary>
        internal string GetPersistNull(int aExtSheet, VBLexerMemento DataSize, bool WithTickInName, bool NoRangeSep, bool QuoteIfNeeded)
        {
            if (aExtSheet >= pParent.ReturnToUrl) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, aExtSheet, "Sheet Reference", 0, pParent.ReturnToUrl);
            int iSupBook = pParent[aExtSheet].GoogleTab;

            // An entry whose indexes are both 0xFFFE has no sheet, so with both flags set only "!"
            // is returned.
            if (WithTickInName && QuoteIfNeeded && pParent[aExtSheet].ChildValidator == 0xFFFE && pParent[aExtSheet].LocalCaptures == 0xFFFE) return "!";

            System.Text.StringBuilder sb = new System.Text.StringBuilder(pSheets[iSupBook].GetEmptyString(pParent[aExtSheet].ChildValidator, DataSize));
            if (pParent[aExtSheet].ChildValidator != pParent[aExtSheet].LocalCaptures)
                sb.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmRangeSep) + pSheets[iSupBook].GetEmptyString(pParent[aExtSheet].LocalCaptures, DataSize));

            return FromYaml(iSupBook, sb.ToString(), DataSize, WithTickInName && !NoRangeSep);
        }

        /// <summary>
        /// Returns an empty string when neither a book part nor SheetName produced text; otherwise
        /// the whole text is quoted as needed and the external-ref token is appended.
        /// </summary>
        internal string FromYaml(int iSupBook, string SheetName, VBLexerMemento DataSize, bool WithTickInName)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (!AddLeaseAction(iSupBook))
            {
                if (WithTickInName)
                {
                    if (!SetUserAgent(iSupBook))
                    {
                        // Book number for the open and close tokens: the position plus one, minus
                        // each earlier book whose IsInsideType is false. Example: position 3 with
                        // one such earlier book gives 4 - 1 = 3.
                        int DestSheet = iSupBook + 1;

                        // Min keeps the loop inside pSheets when iSupBook is past its end.
                        for (int i = 0; i < System.Math.Min(iSupBook, pSheets.AbsolutePath); i++)
                        {
                            if (!pSheets[i].IsInsideType())
                                DestSheet--;
                        }
                        sb.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
                        sb.Append(DestSheet.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        sb.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookClose));
                    }
                }
                else
                {
                    sb.Append(pSheets[iSupBook].ReadAndResolve());
                    if (SheetName.Length > 0)
                    {
                        // The open token goes right after the last backslash, so only the file
                        // part sits inside the tokens, before the close token and sheet name; with
                        // no backslash it goes at the start.
                        int idx = sb.ToString().LastIndexOf('\\');
                        if (idx >= 0)
                        {
                            sb.Insert(idx + 1, FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
                        }
                        else sb.Insert(0, FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
                        sb.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookClose));
                    }
                }
            }
            else
            {
                // A local book gets an explicit book number 0 only when a tick is wanted and there
                // is no sheet name.
                if (WithTickInName && string.IsNullOrEmpty(SheetName))
                {
                    sb.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
                    sb.Append(0.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    sb.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookClose));
                }
            }

            sb.Append(SheetName);
            string TheSheetName = sb.ToString();

            return sb.Length > 0 ? (FlexCel.Core.TCellAddress.QuoteSheet(TheSheetName) + FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmExternalRef)) : string.Empty;
        }


        /// <summary>
        /// Both strings are read from the same book, one at the entry's first index and one at its
        /// last.
        /// </summary>
        internal void CompileModule(int idxExtSheet, VBLexerMemento DataSize, out string sBook, out string sSheet)
        {
            if (idxExtSheet >= this.pParent.ReturnToUrl)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, idxExtSheet, "Sheet Reference", 0, this.pParent.ReturnToUrl);

            int idx = pParent[idxExtSheet].GoogleTab;
            sBook = pSheets[idx].GetEmptyString(pParent[idxExtSheet].ChildValidator, DataSize);
            sSheet = pSheets[idx].GetEmptyString(pParent[idxExtSheet].LocalCaptures, DataSize);
        }

        /// <summary>
        /// NameIndex is one-based both on input and on output. The name is looked up in the source
        /// book, then found or copied into the matching book here, and NameIndex is rewritten to
        /// its position in this table.
        /// </summary>
        internal int ClearMessages(int AExtSheet, ref int NameIndex, OperatorCast WkBook)
        {
            AuthorityFake xls = WkBook.Secondaries;
            InnerDest supBookLinks = xls.pParent[AExtSheet];
            HelpBuilder SSNameExpr = xls.pSheets[supBookLinks.GoogleTab].PropertyCustom[NameIndex - 1];

            int iExtSheet = AssertJson(WkBook, supBookLinks);

            int idxName = GetCastType(iExtSheet, SSNameExpr);
            if (idxName >= 0)
                NameIndex = idxName + 1;
            else
            {
                pSheets[iExtSheet].PropertyCustom.GdkColorAlpha((HelpBuilder)SSNameExpr.PointIsVertex(WkBook));
                // After the append, the count equals the new name's one-based position.
                NameIndex = pSheets[iExtSheet].PropertyCustom.AbsolutePath;
            }

            //See if we already have this index
            int ExtSheet = GetValues(iExtSheet, supBookLinks.ChildValidator, supBookLinks.LocalCaptures);
            if (ExtSheet >= 0) return ExtSheet;

            return pParent.AtLeastOne(new InnerDest(iExtSheet, supBookLinks.ChildValidator, supBookLinks.LocalCaptures));
        }

        /// <summary>
        /// NameIndex is one-based; AENameText gets the book's text and NFormulaLen the name's
        /// stored key.
        /// </summary>
        internal string TestAddNull(int idxExtSheet, int NameIndex, out string AENameText, out int NFormulaLen)
        {
            InnerDest SupBookLinks = pParent[idxExtSheet];
            MetaExpr ExcelSupbook = pSheets[SupBookLinks.GoogleTab];
            AENameText = ExcelSupbook.ReadAndResolve();
            NFormulaLen = ExcelSupbook.PropertyCustom[NameIndex - 1].MobileUrl;
            return ExcelSupbook.PropertyCustom[NameIndex - 1].SubName;
        }
    }
}
