/*
 * Keeps the ordered list of column descriptors for a table and rebuilds or renames them from a
 * worksheet range. VisitRule walks each column of the range and takes its header text from the
 * header cell or, when there is no header row, from a supplied table definition. It checks that
 * headers are non-empty and unique ignoring case, then either appends fresh descriptors or renames
 * the existing ones by position. When the range has a totals row, each column's totals cell is
 * read; if it holds a formula, the formula is classified as a recognised subtotal function or kept
 * as a custom formula. ExitSilent picks the next free number for a default column name.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class ArgModel
    {
        #region Variables
        private List<BaseTableQuery> CurrentSearch = new List<BaseTableQuery>();
        #endregion

        #region Public Methods
        public void ForeachLine(BaseTableQuery XapFile)
        {
            this.CurrentSearch.Add(XapFile);
        }
        internal void EnableTracing(int BackContent, BaseTableQuery SmtpServer)
        {
            this.CurrentSearch.Insert(BackContent, SmtpServer);
        }
        internal void LookupIndexers(int NativeType, int AppContainer)
        {
            this.CurrentSearch.RemoveRange(NativeType, AppContainer);
        }
        public BaseTableQuery this[int AutoCreate]
        {
            get
            {
                return CurrentSearch[AutoCreate];
            }
        }
        public int LanguageParser
        {
            get
            {
                return this.CurrentSearch.Count;
            }
        }
        public void TestCode()
        {
            this.CurrentSearch.Clear();
        }
        /// <summary>
        /// With Orderings true the list is emptied and one descriptor is appended per column. With
        /// false the existing descriptors are kept and renamed, which needs exactly one descriptor
        /// per column of the range.
        /// </summary>
        public void VisitRule(TouchedRange IgnoreAreaUrl, FlexCel.Core.TTableDefinition ExitToken, RedFixture RequestCountry, bool Orderings)
        {
            if (Orderings)
            {
                this.TestCode();
            }
            else
            {
                // Range width is inclusive, so columns 2 through 5 need 4 descriptors.
                if (this.LanguageParser != IgnoreAreaUrl.Segments - IgnoreAreaUrl.LineBegin + 1)
                    CurvesData.EnsureValue(XlsErr.TableColumnsDontMatchRange, IgnoreAreaUrl.InlineR);
            }

            // Maps each header seen so far, compared ignoring case, to the cell where it first
            // appeared, so a duplicate can be reported together with that earlier cell.
            Dictionary<string, string> TextRun = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            for (int i = IgnoreAreaUrl.LineBegin; i <= IgnoreAreaUrl.Segments; i++)
            {
                BaseTableQuery CachedFile = null;
                // With a header row, the text comes from the cell at row EmailTextBox in this
                // column. A rich string contributes its plain text, and any non-string value gives
                // null, which TransformBlock rejects.
                if (IgnoreAreaUrl.REGION > 0)
                {
                    object v;
                    int f;
                    FlexCel.Core.BsonCreatorMap fmt = new FlexCel.Core.BsonCreatorMap();
                    fmt.AttrRe = true;
                    RequestCountry.WriteToSync(IgnoreAreaUrl.EmailTextBox, i, -1, out v, out f, ref fmt);

                    string s = null;
                    FlexCel.Core.TRichString RadarRound = v as FlexCel.Core.TRichString;
                    if (RadarRound != null)
                        s = RadarRound.Value;
                    else
                        s = v as string;
                    
                    CachedFile = TransformBlock(IgnoreAreaUrl, Orderings, TextRun, i, s);
                }
                else if (ExitToken != null)
                {

                    // The column's offset inside the range must be a valid position in the table
                    // definition.
                    if (i - IgnoreAreaUrl.LineBegin >= ExitToken.ColumnCount)
                        CurvesData.EnsureValue(XlsErr.TableColumnsDontMatchRange, IgnoreAreaUrl.InlineR);
                    CachedFile = TransformBlock(IgnoreAreaUrl, Orderings, TextRun, i, ExitToken.ColumnFromPos(i - IgnoreAreaUrl.LineBegin).Name);
                }

                // When neither header source applies, CachedFile stays null and this column's
                // totals cell is not read.
                if (IgnoreAreaUrl.OnFirstWrite > 0 && CachedFile != null)
                {
                    int g;
                    FlexCel.Core.BsonCreatorMap fmt = new FlexCel.Core.BsonCreatorMap();
                    fmt.AttrRe = true;
                    object v;
                    RequestCountry.WriteToSync(IgnoreAreaUrl.LineEndingMode, i, -1, out v, out g, ref fmt);

                    FlexCel.Core.TFormula TotalBytesCopied = v as FlexCel.Core.TFormula;
                    if (TotalBytesCopied != null)
                    {
                        Transparent(IgnoreAreaUrl, CachedFile, TotalBytesCopied);
                    }
                    else
                    {
                        // A non-formula totals cell is stored as a constant value with its own
                        // kind marker.
                        CachedFile.RootUsingScope = FlexCel.Core.OrMatcher.BindSelect(v);
                        CachedFile.Event0 = UnquoteReader.BinderFlags;
                    }
                }
            }
        }

        private BaseTableQuery TransformBlock(TouchedRange FavoriteCheese, bool NumberScanned, Dictionary<string, string> FontWeight, int IsSecondary, string Exponent)
        {
            // The zero-based row and column become a one-based cell reference for the error.
            if (string.IsNullOrEmpty(Exponent))
                CurvesData.EnsureValue(XlsErr.TableHeadersMustBeStrings, new FlexCel.Core.TCellAddress(FavoriteCheese.EmailTextBox + 1, IsSecondary + 1).CellRef);

            string CampaignId;
            if (FontWeight.TryGetValue(Exponent, out CampaignId))
                CurvesData.EnsureValue(XlsErr.TableHeadersMustBeUnique, CampaignId, new FlexCel.Core.TCellAddress(FavoriteCheese.EmailTextBox + 1, IsSecondary + 1).CellRef);

            FontWeight.Add(Exponent, new FlexCel.Core.TCellAddress(FavoriteCheese.EmailTextBox + 1, IsSecondary + 1).CellRef);

            BaseTableQuery FoundResult;
            // When rebuilding, BitsPerDigit records the column's one-based position in the range;
            // column 4 of a range starting at column 2 gets 3. Otherwise the existing descriptor
            // at the same zero-based offset is reused.
            if (NumberScanned)
            {
                this.ForeachLine(new BaseTableQuery());
                FoundResult = this[LanguageParser - 1];
                FoundResult.BitsPerDigit = IsSecondary - FavoriteCheese.LineBegin + 1;
                
            }
            else
                FoundResult = this[IsSecondary - FavoriteCheese.LineBegin];

            FoundResult.BehaviorIds = Exponent;
            return FoundResult;

        }

        private void Transparent(TouchedRange IncludeMdc, BaseTableQuery Value4, FlexCel.Core.TFormula DateTimeUtc)
        {
            // The descriptor starts out marked as a custom formula and is reclassified only when
            // the formula matches the subtotal pattern exactly.
            Value4.Event0 = UnquoteReader.StreamName;

            //we check for "SUBTOTAL(102,Table1[[#This Row]|[colname]])"

            if (DateTimeUtc.RawBytes.RankCode == 3)
            {
                // Needs exactly three tokens: a MapReduce token at position 2, a FakeViewModel
                // token at position 1 that WriteRawData ties to this column, and a numeric token
                // at position 0.
                if (DateTimeUtc.RawBytes.StartAccepting(2) is FlexCel.Core.MapReduce && WriteRawData(IncludeMdc, DateTimeUtc.RawBytes.StartAccepting(1) as FlexCel.Core.FakeViewModel, Value4.BehaviorIds))
                {

                    FlexCel.Core.ListDependency Xint = DateTimeUtc.RawBytes.StartAccepting(0) as FlexCel.Core.ListDependency;
                    if (Xint != null)
                    {
                        double funct = Xint.ReadNull();
                        // Only function numbers from 100 to 199 are considered, and only eight of
                        // them have a case; 109 selects Indigo, while 106, 108 or 150 keep the
                        // custom-formula marker.
                        if (funct >= 100 && funct < 200)
                        {
                            switch ((int)funct)
                            {
                                case 101:
                                    Value4.Event0 = UnquoteReader.Centered;
                                    break;
                                case 102:
                                    Value4.Event0 = UnquoteReader.Relaxed;
                                    break;
                                case 103:
                                    Value4.Event0 = UnquoteReader.IpNone;
                                    break;
                                case 104:
                                    Value4.Event0 = UnquoteReader.ShiftRightRole;
                                    break;
                                case 105:
                                    Value4.Event0 = UnquoteReader.Field1;
                                    break;
                                case 107:
                                    Value4.Event0 = UnquoteReader.ReadShort;
                                    break;
                                case 109:
                                    Value4.Event0 = UnquoteReader.Indigo;
                                    break;
                                case 110:
                                    Value4.Event0 = UnquoteReader.Hometown;
                                    break;
                            }
                        }
                    }
                }
            }

            // Only custom formulas keep their token data; for a recognised subtotal the kind
            // marker is enough.
            if (Value4.Event0 == UnquoteReader.StreamName)
            {
                Value4.ThePredicate = new TextTool(DateTimeUtc.RawBytes.StoreTrigger(), DateTimeUtc.RawBytes.StaticMembers());
            }
            else
            {
                Value4.ThePredicate = null;
            }
        }

        /// <summary>
        /// Accepts the reference only when AdditionalInfo is -1, the named table is empty or
        /// matches InlineR, the text resolves to this column's name and evaluation reports no
        /// error.
        /// </summary>
        private bool WriteRawData(TouchedRange SubValue, FlexCel.Core.FakeViewModel StorageSize, string FullJobName)
        {
            if (StorageSize == null)
                return false;
            if (StorageSize.AdditionalInfo != -1)
                return false;
            if (!string.IsNullOrEmpty(StorageSize.ShowVersion) && StorageSize.ShowVersion != SubValue.InlineR)
                return false;

            FlexCel.Core.TFlxFormulaErrorValue Err;
            string ArcWatch = StorageSize.ReadDictionary(true, SubValue.NotEmpty(), null, -1, out Err);
            if (ArcWatch == null)
                return false;

            // Surrounding brackets are stripped before comparing, so "[Sales]" matches a column
            // named Sales; the comparison is case-sensitive.
            if (ArcWatch.StartsWith("[") && ArcWatch.EndsWith("]"))
            {
                ArcWatch = ArcWatch.Substring(1, ArcWatch.Length - 2);
            }

            if (ArcWatch != FullJobName)
                return false;
            // The reference is accepted only when evaluation reports no error.
            if (Err != FlexCel.Core.TFlxFormulaErrorValue.ErrNoError)
                return false;
            return true;

        }
        #endregion

        #region Utils
        internal string AsOctal(int Truncated)
        {
            return "Column" + Truncated.ToString();
        }

        /// <summary>
        /// The result is above the column count, above every BitsPerDigit and above every existing
        /// "ColumnN" name, matched ignoring case. With three columns named Column7, A and B at
        /// positions 1 to 3, the start value 4 is raised to 8.
        /// </summary>
        internal int ExitSilent()
        {
            int UntilChar = this.LanguageParser + 1;

            for (int i = 0; i < this.LanguageParser; i++)
            {

                if ((this[i]).BitsPerDigit >= UntilChar)
                    UntilChar = (this[i]).BitsPerDigit + 1;

                int Id = 0;
                // A bare "Column" leaves an empty suffix that fails to parse and is ignored.
                if ((this[i]).BehaviorIds.StartsWith("column", StringComparison.OrdinalIgnoreCase)
                    && Int32.TryParse((this[i]).BehaviorIds.Substring("column".Length), out Id))
                    if (Id >= UntilChar)
                        UntilChar = Id + 1;
            }

            return UntilChar;
        }
        #endregion

    }

}
