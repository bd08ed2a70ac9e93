/*
 * Keeps a list of rectangular cell areas, each stored as first row (SymrecStream), last row
 * (TypeReference), first column (VERSION) and last column (Snapshots), and keeps the list in step
 * with sheet edits. Areas enter directly or through SetHeight, which can fuse a new area into a
 * touching one. DrawText reads areas from a byte stream, SmartBind and ProcessAllFor write them in
 * chunks of at most UriRouter entries, and DeleteTag and CallMoveNext size that layout. Insert,
 * delete, cut and copy operations split areas at range edges, shift or drop the pieces, and, when
 * ShouldEmbedUrl is false, pass each piece to GetMetaInfo. Several edit loops run from the last
 * entry down, so removals and appended pieces leave the indices still to be visited intact.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// All state lives in OPUriSsl plus the flags set at construction; other code reaches entries
    /// through the indexer and the AutoShowDelay count.
    /// </summary>
    internal class NameContainer
    {
        /// <summary>
        /// When false, every split, trim or shift step hands the affected entry to GetMetaInfo,
        /// which removes it if its CommentUri is set.
        /// </summary>
        internal bool ShouldEmbedUrl = true;
        /// <summary>
        /// Group size: the most entries one chunk holds in SmartBind and ProcessAllFor, and the
        /// divisor in UseTestHost and OnAnnouncement.
        /// </summary>
        internal int UriRouter;
        /// <summary>
        /// Passed unchanged to CreateFile when records are read and to VkKeyScan when they are
        /// written.
        /// </summary>
        internal bool AclMetaWrite;
        /// <summary>
        /// Turns on the fusing search in SetHeight; when false, SetHeight simply appends.
        /// </summary>
        internal bool LastName;
        /// <summary>
        /// Read by IsUTF8: when true, new areas go to a side list and are fused only after both
        /// passes; when false, each goes through SetHeight at once.
        /// </summary>
        internal bool Thoroughfare;
        /// <summary>
        /// The only list the members share, so entries returned by the indexer are live and
        /// changing their bounds changes the container.
        /// </summary>
        protected List<DummyTool> OPUriSsl;

        /// <summary>
        /// The area list starts empty; the five arguments only set the group size and the four
        /// flags.
        /// </summary>
        internal NameContainer(int IntroSent, bool LogOnProvider, bool HasShopVerb, bool Remaining, bool OptionValues)
        {
            UriRouter = IntroSent;
            OPUriSsl = new List<DummyTool>();
            ShouldEmbedUrl = LogOnProvider;
            AclMetaWrite = HasShopVerb;
            LastName = Remaining;
            Thoroughfare = OptionValues;
        }

        /// <summary>
        /// Plain append with no fusing, used wherever an area must stay separate or its position at
        /// the end is relied on.
        /// </summary>
        internal void BuildModule(DummyTool UnderlyingType)
        {
            OPUriSsl.Add(UnderlyingType);
        }

        /// <summary>
        /// Adds an area, first trying to widen an existing one. An entry with the same columns
        /// fuses when the rows overlap or touch, and one with the same rows fuses when the columns
        /// overlap or touch. Only the first fusing entry found is widened, and the widened entry is
        /// not rechecked against the others.
        /// </summary>
        internal void SetHeight(DummyTool MyCookie)
        {
            if (LastName)
            {
                // Scans from the newest entry down, so an area is most likely fused with the one
                // added just before it.
                for (int i = AutoShowDelay - 1; i >= 0; i--)
                {
                    DummyTool h = OPUriSsl[i];
                    if (h.VERSION == MyCookie.VERSION && h.Snapshots == MyCookie.Snapshots)
                    {//vertical merge
                        // Rows 2..4 with new rows 5..7: 4+1 >= 5 and 2 <= 7+1, so the entry
                        // becomes rows 2..7. New rows 6..7 fail because 4+1 < 6, leaving a one-row
                        // gap.
                        if (h.TypeReference + 1 >= MyCookie.SymrecStream && h.SymrecStream <= MyCookie.TypeReference + 1)
                        {//Expand the merge.
                            h.SymrecStream = Math.Min(h.SymrecStream, MyCookie.SymrecStream);
                            h.TypeReference = Math.Max(h.TypeReference, MyCookie.TypeReference);
                            return;
                        }
                    }
                    else if (h.SymrecStream == MyCookie.SymrecStream && h.TypeReference == MyCookie.TypeReference)
                    {//horizontal merge
                        // The same touching test on columns: columns 1..3 and new 4..6 give 1..6,
                        // but new 5..6 do not fuse.
                        if (h.Snapshots + 1 >= MyCookie.VERSION && h.VERSION <= MyCookie.Snapshots + 1)
                        {
                            h.VERSION = Math.Min(h.VERSION, MyCookie.VERSION);
                            h.Snapshots = Math.Max(h.Snapshots, MyCookie.Snapshots);
                            return;
                        }
                    }
                }
            }
            // Reached when fusing is off or no entry matched; a match that failed the touching
            // test falls through to here too.
            OPUriSsl.Add(MyCookie);
        }

        /// <summary>
        /// Inserts at the given index with no fusing; later entries move up by one.
        /// </summary>
        internal void CreateBindData(int LabeledLatLngs, DummyTool CommandRunner)
        {
            OPUriSsl.Insert(LabeledLatLngs, CommandRunner);
        }


        internal DummyTool this[int IsMain]
        {
            get { return (DummyTool)OPUriSsl[IsMain]; }
            set { OPUriSsl[IsMain] = value; }
        }

        /// <summary>
        /// Entry count, reread on every use, so loops that test it see removals and appends made
        /// inside the loop.
        /// </summary>
        internal int AutoShowDelay
        {
            get { return OPUriSsl.Count; }
        }

        /// <summary>
        /// Virtual so a derived container can add its own work to clearing.
        /// </summary>
        internal virtual void AddAndWait()
        {
            OPUriSsl.Clear();
        }

        /// <summary>
        /// Removes by index; every later entry moves down one, which is why the edit loops that
        /// remove run backwards.
        /// </summary>
        internal void AddSibling(int IsSized)
        {
            OPUriSsl.RemoveAt(IsSized);
        }


        /// <summary>
        /// Converts every entry with LineUp1 in list order, so result index i matches this[i]; an
        /// empty list gives an empty array.
        /// </summary>
        internal TXlsCellRange[] ValidateConfig(bool IsCompiling)
        {
            TXlsCellRange[] r = new TXlsCellRange[OPUriSsl.Count];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = ((DummyTool)OPUriSsl[i]).LineUp1(IsCompiling);
            }
            return r;
        }




        /// <summary>
        /// Reads a two-byte count at AuthorCountry, then that many fixed-size records of
        /// DummyTool.AddinManager bytes, decoding each into a new entry that is appended without
        /// fusing. Param and offset are advanced by the reads, so the records follow the count.
        /// </summary>
        internal void DrawText(GuidController ReceiveCalls, int AuthorCountry)
        {
            int offset = AuthorCountry;
            GuidController Param = ReceiveCalls;

            // Holds the record count, later decoded with BitConverter.ToUInt16, so a block holds
            // at most 65535 records.
            Byte[] Enabled = new Byte[2];
            RemoveFlags.Prepend(ref Param, ref offset, Enabled);

            // One buffer serves every record: it is refilled each pass and decoded by CreateFile
            // before the next read.
            Byte[] TestActiveTime = new Byte[DummyTool.AddinManager];
            int IsVisible = BitConverter.ToUInt16(Enabled, 0);
            for (int i = 0; i < IsVisible; i++)
            {
                DummyTool MetaInfo = new DummyTool();

                RemoveFlags.Prepend(ref Param, ref offset, TestActiveTime);
                MetaInfo.CreateFile(TestActiveTime, AclMetaWrite);
                BuildModule(MetaInfo);
            }
        }

        /// <summary>
        /// Entry count of chunk LanguageParser when Sensitive entries are split into groups of
        /// UriRouter. With group 1024 and 2500 entries, chunk 0 holds 1024 and chunk 2 holds 2500 -
        /// 2048 = 452, because 3 * 1024 exceeds 2500.
        /// </summary>
        internal int UseTestHost(int LanguageParser, int Sensitive)
        {
            int group = UriRouter;
            int AfterCount = 0;
            if ((LanguageParser + 1) * group > Sensitive)
            {
                AfterCount = Sensitive - LanguageParser * group;
            }
            else
            {
                AfterCount = group;
            }
            return AfterCount;
        }

        // Ceil(Range/group)
        internal int OnAnnouncement(int ViewportWidth)
        {
            // Ceiling division by the group size, with 1 for zero or negative input.
            int group = UriRouter;
            // An empty list still counts as one chunk, so one (empty) chunk is written and sized.
            if (ViewportWidth > 0)
            {
                // 2500 with group 1024 gives 2499 / 1024 + 1 = 3; 2048 gives 2047 / 1024 + 1 = 2.
                return (ViewportWidth - 1) / group + 1;
            }
            return 1;
        }

        /// <summary>
        /// Writes chunk IsFlaged: its entry count via AddNamespace, then each entry's VkKeyScan
        /// bytes of length DummyTool.AddinManager. The entries are those starting at IsFlaged times
        /// the group size.
        /// </summary>
        internal void SmartBind(PutUserData TestClient, AfterMapAction YesterdayLower, int IsFlaged)
        {
            int group = UriRouter;

            // UseTestHost never exceeds UriRouter here, so the ushort cast holds while the group
            // size fits in 16 bits.
            ushort count = (ushort)UseTestHost(IsFlaged, OPUriSsl.Count);
            TestClient.AddNamespace(count);

            for (int i = IsFlaged * group; i < IsFlaged * group + count; i++)
            {
                TestClient.PopContext(this[i].VkKeyScan(AclMetaWrite), DummyTool.AddinManager);
            }
        }

        /// <summary>
        /// Returns the first index after AuthorAge whose area lies wholly inside the range, or -1
        /// if none. Passing -1 starts the search at entry 0.
        /// </summary>
        private int HandleInclude(TXlsCellRange ValidatorType, int AuthorAge)
        {
            for (int i = AuthorAge + 1; i < AutoShowDelay; i++)
            {
                if (ValidatorType.Top <= this[i].SymrecStream && ValidatorType.Bottom >= this[i].TypeReference &&
                    ValidatorType.Left <= this[i].VERSION && ValidatorType.Right >= this[i].Snapshots)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Writes one chunk of only those areas wholly inside Postfixes. AddressType is the total
        /// the chunk count is taken from, so callers pass a count of matching areas such as
        /// AddRange gives. The loop counter sets how many are written; the entries themselves come
        /// from successive HandleInclude matches.
        /// </summary>
        internal void ProcessAllFor(PutUserData AsBsonArray, AfterMapAction AddDevices, int CommandTimeout, int AddressType, TXlsCellRange Postfixes)
        {
            int group = UriRouter;

            ushort count = (ushort)UseTestHost(CommandTimeout, AddressType);
            AsBsonArray.AddNamespace(count);

            // Finds the first area inside the range, before any record is written.
            int ok = HandleInclude(Postfixes, -1);
            for (int i = CommandTimeout * group; i < CommandTimeout * group + count; i++)
            {
                AsBsonArray.PopContext(this[ok].VkKeyScan(AclMetaWrite), DummyTool.AddinManager);

                // Moves to the next area inside the range after the one just written.
                ok = HandleInclude(Postfixes, ok);
            }
        }

        /// <summary>
        /// Total byte size for Tenant entries: 6 + SmtpPassword per chunk plus
        /// DummyTool.AddinManager per entry. With group 1024, 2500 entries and SmtpPassword 0 this
        /// is 6 * 3 + 2500 * AddinManager.
        /// </summary>
        internal long DeleteTag(int Tenant, int SmtpPassword)
        {
            return (6 + SmtpPassword) * OnAnnouncement(Tenant) + DummyTool.AddinManager * Tenant;
        }

        /// <summary>
        /// Byte size of one chunk: its entries at DummyTool.AddinManager bytes each, 2 for the
        /// count written first, plus NullableDouble.
        /// </summary>
        internal int CallMoveNext(int OtherGuid, int SpaRoom10, int NullableDouble)
        {
            int count = UseTestHost(OtherGuid, SpaRoom10);
            return DummyTool.AddinManager * count + 2 + NullableDouble;
        }

        // Calculate the number of splits a Range will need
        internal int AddRange(TXlsCellRange RouteParam)
        {
            // Only areas wholly inside the range count; one that merely overlaps it is left out.
            int a = 0;
            for (int i = 0; i < AutoShowDelay; i++)
            {
                if (RouteParam.Top <= this[i].SymrecStream && RouteParam.Bottom >= this[i].TypeReference &&
                    RouteParam.Left <= this[i].VERSION && RouteParam.Right >= this[i].Snapshots)
                {
                    a += 1;
                }
            }
            return a;
        }

        #region HOR&VER PageBreaks
        /// <summary>
        /// Appends the ResizeCanvas result of each entry in the other container, in order and
        /// without fusing. A null argument leaves this list unchanged.
        /// </summary>
        internal void MDCTest1(NameContainer InnerContent)
        {//assert both lists are different
            // Adding a list to itself would grow the list while it is being read. Sharing the
            // underlying list is treated as an internal error.
            if (InnerContent != null && (object)InnerContent.OPUriSsl == (object)OPUriSsl)
            {
                InputArg.TransformUri(XlsErr.ErrInternal);
            }

            if (InnerContent != null)
            {
                // Reserves room up front so the appends below do not reallocate the list
                // repeatedly.
                OPUriSsl.Capacity += InnerContent.AutoShowDelay;
                for (int i = 0; i < InnerContent.AutoShowDelay; i++)
                {
                    // Each added entry is the object ResizeCanvas returns, not the other
                    // container's entry.
                    DummyTool p = (DummyTool)InnerContent[i].ResizeCanvas();
                    OPUriSsl.Add(p);
                }
            }
        }
        #endregion

        #region "ResizeCanvas"
        //***ResizeCanvas methods. occurs when a row or column is inserted or deleted.***
        private static bool Encrypt(DummyTool ReflectedType, TXlsCellRange WriteCount3, int IntegralSets)
        {
            // Shifts the area's rows for IntegralSets copies of the range's row count, moving only
            // the bounds at or below the range top, and returns false once the last row ends above
            // the first. Callers treat false as the area being gone.
            if (ReflectedType.SymrecStream >= WriteCount3.Top)
            {
                ReflectedType.SymrecStream = FlexCel.Core.FakeRegistry.Reorder(ReflectedType.SymrecStream, IntegralSets * WriteCount3.RowCount, FlxConsts.Max_Rows, WriteCount3.Top);
            }

            // Runs after the first row is updated, because the bound passed for the last row is
            // the new first row minus one.
            if (ReflectedType.TypeReference >= WriteCount3.Top)
            {
                ReflectedType.TypeReference = FlexCel.Core.FakeRegistry.Reorder(ReflectedType.TypeReference, IntegralSets * WriteCount3.RowCount, FlxConsts.Max_Rows, ReflectedType.SymrecStream - 1);
            }
            // True while at least one row remains.
            return ReflectedType.TypeReference >= ReflectedType.SymrecStream;
        }

        /// <summary>
        /// Splits at column ViewState: the original now ends at ViewState, and r, taken from
        /// ResizeCanvas, starts at ViewState + 1 and is appended. Splitting columns 2..8 at 5
        /// leaves the original at 2..5 and r starting at 6.
        /// </summary>
        private void ClearTake(DummyTool IsRuntime, int ViewState)
        {
            DummyTool r = (DummyTool)IsRuntime.ResizeCanvas();
            r.VERSION = ViewState + 1;
            IsRuntime.Snapshots = ViewState;

            BuildModule(r);
        }

        /// <summary>
        /// Splits at column AdminDistrict2 the other way: r ends at AdminDistrict2 - 1 and is
        /// appended, while the original starts at AdminDistrict2.
        /// </summary>
        private void ToUTCTime(DummyTool Statuses, int AdminDistrict2)
        {
            DummyTool r = (DummyTool)Statuses.ResizeCanvas();
            r.Snapshots = AdminDistrict2 - 1;
            Statuses.VERSION = AdminDistrict2;

            BuildModule(r);
        }

        /// <summary>
        /// Column form of Encrypt: shifts bounds at or right of the range's left column by Employee
        /// times its column count, and returns false when no column remains.
        /// </summary>
        private static bool FormatObject(DummyTool ConceptId, TXlsCellRange Representation, int Employee)
        {
            if (ConceptId.VERSION >= Representation.Left)
            {
                ConceptId.VERSION = FlexCel.Core.FakeRegistry.Reorder(ConceptId.VERSION, Employee * Representation.ColCount, FlxConsts.Max_Columns, Representation.Left);
            }

            if (ConceptId.Snapshots >= Representation.Left)
            {
                ConceptId.Snapshots = FlexCel.Core.FakeRegistry.Reorder(ConceptId.Snapshots, Employee * Representation.ColCount, FlxConsts.Max_Columns, ConceptId.VERSION - 1);
            }

            return ConceptId.Snapshots >= ConceptId.VERSION;
        }

        /// <summary>
        /// Row form of ClearTake: the original ends at row ActionName and the appended r starts at
        /// ActionName + 1.
        /// </summary>
        private void ClearSetting(DummyTool OmitRootObject, int ActionName)
        {
            DummyTool r = (DummyTool)OmitRootObject.ResizeCanvas();
            r.SymrecStream = ActionName + 1;
            OmitRootObject.TypeReference = ActionName;
            BuildModule(r);
        }

        /// <summary>
        /// Row form of ToUTCTime: the appended r ends at row MemberProvider - 1 and the original
        /// starts at MemberProvider.
        /// </summary>
        private void LoadNameStream(DummyTool SpanColor, int MemberProvider)
        {
            DummyTool r = (DummyTool)SpanColor.ResizeCanvas();
            r.TypeReference = MemberProvider - 1;
            SpanColor.SymrecStream = MemberProvider;

            BuildModule(r);
        }

        /// <summary>
        /// Drops the entry at Traits when its CommentUri is set; callers reach it only when
        /// ShouldEmbedUrl is false.
        /// </summary>
        private void GetMetaInfo(int Traits)
        {
            if (this[Traits].CommentUri)
            {
                AddSibling(Traits);
            }
        }

        /// <summary>
        /// Cuts away the parts of entry Phones outside the range and appends them, in the order
        /// right, bottom, left, top, so the entry ends wholly inside. For rows 1..10, columns 1..10
        /// against rows 3..5, columns 4..6, the entry ends as rows 3..5, columns 4..6, and the
        /// appended pieces start at column 7, start at row 6, end at column 3 and end at row 2.
        /// </summary>
        private void TypesOf(int Phones, TXlsCellRange HasLayoutInfo)
        {
            // Marks the entry so a later OnCommit pass with OptionalInput false skips it.
            this[Phones].Input = true;

            if (this[Phones].Snapshots > HasLayoutInfo.Right)
            {
                ClearTake(this[Phones], HasLayoutInfo.Right);
                // The piece just added is always last, at an index above Phones, so a removal here
                // leaves Phones pointing at the same entry.
                if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);
            }

            if (this[Phones].TypeReference > HasLayoutInfo.Bottom)
            {
                ClearSetting(this[Phones], HasLayoutInfo.Bottom);
                if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);
            }

            if (this[Phones].VERSION < HasLayoutInfo.Left)
            {
                ToUTCTime(this[Phones], HasLayoutInfo.Left);
                if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);
            }

            if (this[Phones].SymrecStream < HasLayoutInfo.Top)
            {
                LoadNameStream(this[Phones], HasLayoutInfo.Top);
                if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);
            }
        }

        /// <summary>
        /// One pass of a cut: with OptionalInput true, areas meeting the range are trimmed to it
        /// and shifted to the target row and column; with false, areas meeting the range are
        /// trimmed and their inside part removed, leaving the pieces outside.
        /// </summary>
        private void OnCommit(TXlsCellRange CardText, int RParToken, int Rating, bool OptionalInput)
        {
            // Backwards, so pieces appended by TypesOf lie beyond i and are not revisited, and
            // removing i leaves lower indices alone.
            for (int i = AutoShowDelay - 1; i >= 0; i--)
            {
                // The moving pass clears every mark first, so only areas moved in this pass carry
                // it afterwards.
                if (OptionalInput)
                {
                    this[i].Input = false;
                }
                else if (this[i].Input)
                {
                    // In the clearing pass, areas moved by the first pass are kept even if they
                    // lie in the target range.
                    continue;
                }

                // Overlap test: the area and range share at least one row and one column.
                if (this[i].TypeReference >= CardText.Top && this[i].SymrecStream <= CardText.Bottom && this[i].Snapshots >= CardText.Left && this[i].VERSION <= CardText.Right)
                {
                    TypesOf(i, CardText);
                    if (OptionalInput)
                    {
                        // Adds the same row and column offsets to both bounds, so the trimmed area
                        // keeps its size. Range top 5 and target row 20 move rows 5..7 to 20..22.
                        this[i].SymrecStream += RParToken - CardText.Top;
                        this[i].TypeReference += RParToken - CardText.Top;

                        this[i].VERSION += Rating - CardText.Left;
                        this[i].Snapshots += Rating - CardText.Left;
                    }
                    else
                    {
                        // Only the part inside the range is removed; the outside pieces TypesOf
                        // appended stay.
                        AddSibling(i);
                        continue;
                    }
                    if (!ShouldEmbedUrl) GetMetaInfo(i);
                }
            }
        }

        #region Cut Row
        //Inserts and Cut Rows. 
        internal void GetPlugins(TXlsCellRange OptAttributes, int SourceFooValue, int CCFormat, ServiceControl IsConditional)
        {
            // Does nothing unless the two ServiceControl values match.
            if (IsConditional.LoopUntil != IsConditional.DatabaseStatus) return;

            // Moves areas in the source range to the target first, marking them through TypesOf.
            OnCommit(OptAttributes, SourceFooValue, CCFormat, true);

            // Then clears whatever is left in the target range, skipping the marked areas just
            // moved there; swapping the two calls would delete the moved areas.
            OnCommit(OptAttributes.Offset(SourceFooValue, CCFormat), 0, 0, false);
        }
        #endregion

        /// <summary>
        /// Shifts areas when ConfigPath rows or TokenValidator columns of the range are inserted
        /// or, with negative counts, deleted. An area partly across the range is split so only the
        /// part sharing its columns (for rows) or rows (for columns) is shifted, and a shifted
        /// piece left empty is removed. Areas wholly beside the range are left alone.
        /// </summary>
        internal void IntroCard(TXlsCellRange HasGet, int ConfigPath, int TokenValidator, ServiceControl ExpectedUser)
        {
            for (int i = AutoShowDelay - 1; i >= 0; i--)
            {
                if (ConfigPath != 0)
                {
                    // Areas ending above the range top are not moved by a row change.
                    if (this[i].TypeReference < HasGet.Top) continue;

                    if (HasGet.HasCol(this[i].VERSION) && HasGet.HasCol(this[i].Snapshots)) //col fully Resizes
                    {
                        if (!Encrypt(this[i], HasGet, ConfigPath))
                        {
                            AddSibling(i); //If it is 0, it must be eliminated if we are resizing rows (because a full row resize eliminates the object)
                        }
                        else if (!ShouldEmbedUrl)
                        {
                            GetMetaInfo(i);
                        }
                    }
                    else if (HasGet.HasCol(this[i].VERSION))//col fully Resizes Left partially
                    {
                        // Left edge inside the range: the part right of the range is split off, so
                        // the original lies within the range columns before its rows shift.
                        ClearTake(this[i], HasGet.Right);
                        if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);

                        if (!Encrypt(this[i], HasGet, ConfigPath))
                        {
                            AddSibling(i);
                        }
                        else if (!ShouldEmbedUrl)
                        {
                            GetMetaInfo(i);
                        }
                    }
                    else if (HasGet.HasCol(this[i].Snapshots))//col fully Resizes, Right partially
                    {
                        // - copy rectangle
                        // - Delete right side of original part
                        ClearTake(this[i], HasGet.Left - 1);
                        // Here the original keeps the part left of the range; the piece covering
                        // the range columns was appended last and is the one shifted below.
                        if (!ShouldEmbedUrl) GetMetaInfo(i);

                        // The shifted piece is the last entry, so it is addressed by count rather
                        // than i.
                        if (!Encrypt(this[AutoShowDelay - 1], HasGet, ConfigPath))
                        {
                            AddSibling(AutoShowDelay - 1);
                        }
                        else if (!ShouldEmbedUrl)
                        {
                            GetMetaInfo(AutoShowDelay - 1);
                        }
                    }
                    else if (this[i].VERSION < HasGet.Left && this[i].Snapshots > HasGet.Right)
                    {
                        // - copy rectangle
                        // - Delete right and left side of original part
                        ClearTake(this[i], HasGet.Right);
                        // The area spans past both sides: first the right part is cut off, then
                        // the left, leaving the middle piece as the last entry.
                        if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);
                        // Splitting the original a second time makes the newest appended piece
                        // start at the range's left column and end at its right one.
                        ClearTake(this[i], HasGet.Left - 1);
                        if (!ShouldEmbedUrl) GetMetaInfo(i);

                        if (!Encrypt(this[AutoShowDelay - 1], HasGet, ConfigPath))
                        {
                            AddSibling(AutoShowDelay - 1);
                        }
                        else if (!ShouldEmbedUrl)
                        {
                            GetMetaInfo(AutoShowDelay - 1);
                        }
                    }

                }

                if (TokenValidator != 0)
                {
                    // The row step may have removed entry i; this guard stops the column step
                    // reading past the end.
                    if (i < AutoShowDelay && this[i].Snapshots >= HasGet.Left)
                    {
                        if (HasGet.HasRow(this[i].SymrecStream) && HasGet.HasRow(this[i].TypeReference))//col fully Resizes
                        {
                            if (!FormatObject(this[i], HasGet, TokenValidator))
                            {
                                AddSibling(i);//If it is 0, it must be eliminated if we are inserting or cutting rows (because a full col insert or cut eliminates the object)
                            }
                            else if (!ShouldEmbedUrl)
                            {
                                GetMetaInfo(i);
                            }
                        }
                        else if (HasGet.HasRow(this[i].SymrecStream))//col fully Resizes Top partially
                        {
                            ClearSetting(this[i], HasGet.Bottom);
                            if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);

                            if (!FormatObject(this[i], HasGet, TokenValidator))
                            {
                                AddSibling(i);
                            }
                            else if (!ShouldEmbedUrl)
                            {
                                GetMetaInfo(i);
                            }
                        }
                        else if (HasGet.HasRow(this[i].TypeReference))//col fully Resizes, Bottom partially
                        {
                            // - copy rectangle
                            // - Delete right side of original part
                            ClearSetting(this[i], HasGet.Top - 1);
                            if (!ShouldEmbedUrl) GetMetaInfo(i);

                            if (!FormatObject(this[AutoShowDelay - 1], HasGet, TokenValidator))
                            {
                                AddSibling(AutoShowDelay - 1);
                            }
                            else if (!ShouldEmbedUrl)
                            {
                                GetMetaInfo(AutoShowDelay - 1);
                            }
                        }
                        else if (this[i].SymrecStream < HasGet.Top && this[i].TypeReference > HasGet.Bottom)
                        {
                            // - copy rectangle
                            // - Delete right and left side of original part
                            ClearSetting(this[i], HasGet.Bottom);
                            if (!ShouldEmbedUrl) GetMetaInfo(AutoShowDelay - 1);
                            ClearSetting(this[i], HasGet.Top - 1);
                            if (!ShouldEmbedUrl) GetMetaInfo(i);

                            if (!FormatObject(this[AutoShowDelay - 1], HasGet, TokenValidator))
                            {
                                AddSibling(AutoShowDelay - 1);
                            }
                            else if (!ShouldEmbedUrl)
                            {
                                GetMetaInfo(AutoShowDelay - 1);
                            }
                        }
                    }
                }

            }
        }
        #endregion

        #region Delete
        //Delete rows & columns
        internal bool ChangeDatabase(TXlsCellRange SpaRoom5)
        {
            // Deletes rows and columns: every area meeting the range is trimmed to it, its outside
            // pieces are kept and its inside part removed. Returns true if any area met the range.
            bool forD = false;
            for (int i = AutoShowDelay - 1; i >= 0; i--)
            {
                if (this[i].TypeReference >= SpaRoom5.Top && this[i].SymrecStream <= SpaRoom5.Bottom && this[i].Snapshots >= SpaRoom5.Left && this[i].VERSION <= SpaRoom5.Right)
                {
                    TypesOf(i, SpaRoom5);
                    AddSibling(i);
                    forD = true;
                }
            }
            return forD;
        }
        #endregion

        #region FormulaHelper
        /// <summary>
        /// Places one more copy of Version2 at an offset, starting from the object ResizeCanvas
        /// returns. The row offset is destination row minus range top plus the row count times
        /// Employer; columns use TabCount, Left and NavigatePage the same way. Each bound goes
        /// through OutputJson with the sheet limit and the error for too many columns or rows, and
        /// the result goes through SetHeight so copies can fuse.
        /// </summary>
        private void SerializeInner(DummyTool Version2, TXlsCellRange SnapshotTime, int TimeoutDefault, int TabCount, int Employer, int NavigatePage)
        {
            DummyTool r = (DummyTool)Version2.ResizeCanvas();

            // Both column bounds take the same offset, so the copy keeps its width.
            RemoveFlags.OutputJson(ref r.VERSION, TabCount - SnapshotTime.Left + SnapshotTime.ColCount * NavigatePage, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            RemoveFlags.OutputJson(ref r.Snapshots, TabCount - SnapshotTime.Left + SnapshotTime.ColCount * NavigatePage, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);

            RemoveFlags.OutputJson(ref r.SymrecStream, TimeoutDefault - SnapshotTime.Top + SnapshotTime.RowCount * Employer, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            RemoveFlags.OutputJson(ref r.TypeReference, TimeoutDefault - SnapshotTime.Top + SnapshotTime.RowCount * Employer, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);

            // Fusing lets stacked copies of one area become a single taller or wider area.
            SetHeight(r);
        }

        /// <summary>
        /// Builds the areas that copies of Jobtype produce when the range is pasted DummyParameter
        /// times down at row MergePolicy or ExecutingQuery times across at column ModifierTokens.
        /// New areas go to LabelToken, or through SetHeight when it is null. The ref values widen
        /// to the smallest first row, largest last row, smallest first column and largest last
        /// column of all areas made.
        /// </summary>
        private void GetQualifier(List<DummyTool> LabelToken, DummyTool Jobtype, TXlsCellRange IsUnmanaged, int MergePolicy, int ModifierTokens, int DummyParameter, int ExecutingQuery, ref int Facebook, ref int MessageLog, ref int SharedSet, ref int IndentLevel)
        {
            if (DummyParameter > 0)
            {
                // Total rows the row copies fill.
                int NInfo = IsUnmanaged.RowCount * DummyParameter;
                // An area spanning every row of the range becomes one area over all copies at
                // once. Range rows 10..14 copied twice to row 30 give rows 30..39.
                if (Jobtype.SymrecStream <= IsUnmanaged.Top && Jobtype.TypeReference >= IsUnmanaged.Bottom)
                {
                    DummyTool RowArea = new DummyTool();
                    RowArea.Input = Jobtype.Input;

                    RowArea.SymrecStream = MergePolicy;
                    RowArea.TypeReference = MergePolicy + NInfo - 1;

                    // Columns are moved to the destination column and clipped to the copied width,
                    // so a part of the area outside the range's columns is not copied.
                    RowArea.VERSION = Math.Max(ModifierTokens + Jobtype.VERSION - IsUnmanaged.Left, ModifierTokens);
                    RowArea.Snapshots = Math.Min(ModifierTokens + Jobtype.Snapshots - IsUnmanaged.Left, ModifierTokens + IsUnmanaged.ColCount - 1);

                    // Going through SetHeight now lets the area fuse at once; the list defers that
                    // to the caller.
                    if (LabelToken == null)
                        SetHeight(RowArea);
                    else
                        LabelToken.Add(RowArea);

                    // Keeps the running bounds wide enough to cover the new area.
                    if (RowArea.VERSION < SharedSet)
                        SharedSet = RowArea.VERSION;

                    if (RowArea.Snapshots > IndentLevel)
                        IndentLevel = RowArea.Snapshots;

                    if (RowArea.SymrecStream < Facebook)
                        Facebook = RowArea.SymrecStream;

                    if (RowArea.TypeReference > MessageLog)
                        MessageLog = RowArea.TypeReference;
                }
                else
                {
                    // Otherwise one area is made for each copy, placed in block k and trimmed
                    // where the source area starts or ends inside the range.
                    for (int k = 0; k < DummyParameter; k++)
                    {
                        DummyTool y = new DummyTool();
                        y.Input = Jobtype.Input;

                        // Range rows 10..14 (5 rows), area rows 12..20, destination row 30: copy 0
                        // starts at 30 + 12 - 10 = 32, copy 1 at 37.
                        y.SymrecStream = MergePolicy + IsUnmanaged.RowCount * k;
                        if (Jobtype.SymrecStream > IsUnmanaged.Top)
                            y.SymrecStream = y.SymrecStream + Jobtype.SymrecStream - IsUnmanaged.Top;

                        // Copy k ends at its block's last row, moved up when the area ends before
                        // the range does; in the example the area reaches past 14, so copies end
                        // at 34 and 39.
                        y.TypeReference = MergePolicy + IsUnmanaged.RowCount * (k + 1) - 1;
                        if (Jobtype.TypeReference < IsUnmanaged.Bottom)
                            y.TypeReference = y.TypeReference - (IsUnmanaged.Bottom - Jobtype.TypeReference);

                        y.VERSION = Math.Max(ModifierTokens + Jobtype.VERSION - IsUnmanaged.Left, ModifierTokens);
                        y.Snapshots = Math.Min(ModifierTokens + Jobtype.Snapshots - IsUnmanaged.Left, ModifierTokens + IsUnmanaged.ColCount - 1);

                        if (LabelToken == null)
                            SetHeight(y);
                        else
                            LabelToken.Add(y);

                        if (y.VERSION < SharedSet)
                            SharedSet = y.VERSION;

                        if (y.Snapshots > IndentLevel)
                            IndentLevel = y.Snapshots;

                        if (y.SymrecStream < Facebook)
                            Facebook = y.SymrecStream;

                        if (y.TypeReference > MessageLog)
                            MessageLog = y.TypeReference;
                    }
                }
            }


            if (ExecutingQuery > 0)
            {
                // Total columns the column copies fill; the code below mirrors the row case with
                // rows and columns swapped.
                int GotString = IsUnmanaged.ColCount * ExecutingQuery;
                // An area spanning every column of the range becomes one area across all copies.
                if (Jobtype.VERSION <= IsUnmanaged.Left && Jobtype.Snapshots >= IsUnmanaged.Right)
                {
                    DummyTool LpMessage = new DummyTool();
                    LpMessage.Input = Jobtype.Input;

                    LpMessage.VERSION = ModifierTokens;
                    LpMessage.Snapshots = ModifierTokens + GotString - 1;

                    LpMessage.SymrecStream = Math.Max(MergePolicy + Jobtype.SymrecStream - IsUnmanaged.Top, MergePolicy);
                    LpMessage.TypeReference = Math.Min(MergePolicy + Jobtype.TypeReference - IsUnmanaged.Top, MergePolicy + IsUnmanaged.RowCount - 1);

                    if (LabelToken == null)
                        SetHeight(LpMessage);
                    else
                        LabelToken.Add(LpMessage);

                    if (LpMessage.VERSION < SharedSet)
                        SharedSet = LpMessage.VERSION;

                    if (LpMessage.Snapshots > IndentLevel)
                        IndentLevel = LpMessage.Snapshots;

                    if (LpMessage.SymrecStream < Facebook)
                        Facebook = LpMessage.SymrecStream;

                    if (LpMessage.TypeReference > MessageLog)
                        MessageLog = LpMessage.TypeReference;
                }
                else
                {
                    // Per-copy areas, placed in column block k and trimmed at the area's own left
                    // and right edges.
                    for (int k = 0; k < ExecutingQuery; k++)
                    {
                        DummyTool y = new DummyTool();
                        y.Input = Jobtype.Input;

                        y.VERSION = ModifierTokens + IsUnmanaged.ColCount * k;
                        if (Jobtype.VERSION > IsUnmanaged.Left)
                            y.VERSION = y.VERSION + Jobtype.VERSION - IsUnmanaged.Left;

                        y.Snapshots = ModifierTokens + IsUnmanaged.ColCount * (k + 1) - 1;
                        if (Jobtype.Snapshots < IsUnmanaged.Right)
                            y.Snapshots = y.Snapshots - (IsUnmanaged.Right - Jobtype.Snapshots);

                        y.SymrecStream = Math.Max(MergePolicy + Jobtype.SymrecStream - IsUnmanaged.Top, MergePolicy);
                        y.TypeReference = Math.Min(MergePolicy + Jobtype.TypeReference - IsUnmanaged.Top, MergePolicy + IsUnmanaged.RowCount - 1);

                        if (LabelToken == null)
                            SetHeight(y);
                        else
                            LabelToken.Add(y);

                        if (y.VERSION < SharedSet)
                            SharedSet = y.VERSION;

                        if (y.Snapshots > IndentLevel)
                            IndentLevel = y.Snapshots;

                        if (y.SymrecStream < Facebook)
                            Facebook = y.SymrecStream;

                        if (y.TypeReference > MessageLog)
                            MessageLog = y.TypeReference;
                    }
                }
            }
        }
        #endregion
        #region Resize

        /// <summary>
        /// Pastes the range Int16Property times down at row SubFlowMode and TokenUri times across
        /// at column AccessorSecond. Every area wholly inside the source gets one new area per copy
        /// through SerializeInner.
        /// </summary>
        internal void Resize(TXlsCellRange ShowLogo, int SubFlowMode, int AccessorSecond, int Int16Property, int TokenUri)
        {
            // Rows and columns added by the paste; the source range is moved by these if it lies
            // at or after the destination.
            int InsertedRows = ShowLogo.RowCount * Int16Property;
            int InsertedCols = ShowLogo.ColCount * TokenUri;

            int SVersion = ShowLogo.Top, SnapshotTime = ShowLogo.Bottom;
            // Uses the source's position after the insertion, since areas already shifted there
            // are the ones to match.
            if (ShowLogo.Top >= SubFlowMode) SVersion += InsertedRows;
            if (ShowLogo.Bottom >= SubFlowMode) SnapshotTime += InsertedRows;

            int TimeoutDefault = ShowLogo.Left, Employer = ShowLogo.Right;
            if (ShowLogo.Left >= AccessorSecond) TimeoutDefault += InsertedCols;
            if (ShowLogo.Right >= AccessorSecond) Employer += InsertedCols;

            for (int i = 0; i < AutoShowDelay; i++)
            {
                DummyTool ImageHeightEffect = this[i];

                // Only areas wholly inside the source range are copied; partly overlapping ones
                // get no copy.
                if (ImageHeightEffect.SymrecStream >= SVersion && ImageHeightEffect.TypeReference <= SnapshotTime &&
                    ImageHeightEffect.VERSION >= TimeoutDefault && ImageHeightEffect.Snapshots <= Employer)
                {
                    // Copy positions: source rows 2..3, destination row 5, three copies place
                    // copies at 5, 7 and 9. With the source at rows 10..11 and moved to 16..17,
                    // the negative index gives 16 + 5 - 10 - 2 = 9, then 7 and 5, filling the same
                    // rows in reverse order.
                    for (int r = 0; r < Int16Property; r++)
                    {
                        int NavigatePage = r;
                        if (ShowLogo.Top >= SubFlowMode)
                            NavigatePage = -(r + 1); //When inserting in rows flag for inserting below the row. 

                        // Argument order sets the row index here and passes 0 for columns; the
                        // column loop below does the reverse.
                        SerializeInner(ImageHeightEffect, ShowLogo, SubFlowMode, AccessorSecond, NavigatePage, 0);
                    }

                    for (int c = 0; c < TokenUri; c++)
                    {
                        int Lat = c;
                        if (ShowLogo.Left >= AccessorSecond)
                            Lat = -(c + 1); //When inserting in columns flag for inserting right of the column. 

                        SerializeInner(ImageHeightEffect, ShowLogo, SubFlowMode, AccessorSecond, 0, Lat);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Extends areas for a copy of PaidDate to row TimeDefault and column QueueCount, with
        /// ReplyEmails row copies and SourceProjects column copies. The ref values track the
        /// smallest first row, largest last row, smallest first column and largest last column
        /// reached.
        /// </summary>
        internal void IsUTF8(TXlsCellRange PaidDate, int TimeDefault, int QueueCount, int ReplyEmails, int SourceProjects, ref int IsVerbatim, ref int SyncingFolder, ref int PathExample, ref int EncodeMessage)
        {
            // The side list exists only when Thoroughfare is set; a null list makes GetQualifier
            // fuse each area at once.
            List<DummyTool> a = null;
            if (Thoroughfare)
                a = new List<DummyTool>();

            // Rows are handled before columns.
            if (ReplyEmails > 0)//delete rows first
            {
                int bot, top, bot2;
                // bot is the number of rows added; top and bot2 are the source rows after any
                // shift the insertion causes.
                RemoveLink(PaidDate, TimeDefault, ReplyEmails, out bot, out top, out bot2);

                // Count fixed before the loop, so areas added through SetHeight during the pass
                // are not examined again in it.
                int count2 = AutoShowDelay;
                for (int i = 0; i < count2; i++)
                {
                    DummyTool x = this[i];

                    if (x.SymrecStream <= bot2 && x.TypeReference >= top && x.VERSION <= PaidDate.Right && x.Snapshots >= PaidDate.Left)
                    {
                        // Source at or below the destination: copies sit directly above the
                        // shifted source.
                        if (PaidDate.Top >= TimeDefault)
                        {
                            // When the source starts at the destination column, only areas
                            // starting at or below the first row after the copies are handled;
                            // others are left unchanged.
                            if (x.SymrecStream >= TimeDefault + bot || PaidDate.Left != QueueCount)
                            {
                                // An area starting just below the copies and reaching the source's
                                // last row grows upward by bot to cover them, instead of getting
                                // new areas.
                                if (x.SymrecStream == TimeDefault + bot && x.TypeReference >= bot2 && PaidDate.Left == QueueCount)
                                {
                                    x.SymrecStream -= bot;
                                    if (x.SymrecStream < IsVerbatim)
                                        IsVerbatim = x.SymrecStream;
                                }
                                else
                                {
                                    GetQualifier(a, x, new TXlsCellRange(top, PaidDate.Left, bot2, PaidDate.Right), TimeDefault, QueueCount, ReplyEmails, SourceProjects, ref IsVerbatim, ref SyncingFolder, ref PathExample, ref EncodeMessage);
                                }
                            }
                        }
                        else
                        {
                            // Source above the destination: copies sit directly below row
                            // TimeDefault - 1.
                            if (x.TypeReference <= TimeDefault - 1 || PaidDate.Left != QueueCount)
                            {
                                // An area ending just above the copies and starting at or above
                                // the source's first row grows downward by bot to cover them.
                                if (x.TypeReference == TimeDefault - 1 && x.SymrecStream <= top && PaidDate.Left == QueueCount)
                                {
                                    x.TypeReference += bot;
                                    if (x.TypeReference > SyncingFolder)
                                        SyncingFolder = x.TypeReference;
                                }
                                else
                                {
                                    GetQualifier(a, x, new TXlsCellRange(top, PaidDate.Left, bot2, PaidDate.Right), TimeDefault, QueueCount, ReplyEmails, SourceProjects, ref IsVerbatim, ref SyncingFolder, ref PathExample, ref EncodeMessage);
                                }
                            }
                        }
                    }
                }
            }

            // Columns follow the same rules as rows, with le, ri and ri2 in place of bot, top and
            // bot2.
            if (SourceProjects > 0) //delete columns later
            {
                int le, ri, ri2;
                AwaitInForEach(PaidDate, QueueCount, SourceProjects, out le, out ri, out ri2);

                int count2 = AutoShowDelay;
                for (int i = 0; i < count2; i++)
                {
                    DummyTool x = this[i];

                    if (x.VERSION <= ri2 && x.Snapshots >= ri && x.SymrecStream <= PaidDate.Bottom && x.TypeReference >= PaidDate.Top)
                    {
                        if (PaidDate.Left >= QueueCount)
                        {
                            // When the source starts at the destination row, only areas starting
                            // at or right of the first column after the copies are handled.
                            if (x.VERSION >= QueueCount + le || PaidDate.Top != TimeDefault)
                            {
                                if (x.VERSION == QueueCount + le && x.Snapshots >= ri2 && PaidDate.Top == TimeDefault)
                                {
                                    x.VERSION -= le;
                                    if (x.VERSION < PathExample)
                                        PathExample = x.VERSION;
                                }
                                else
                                {
                                    GetQualifier(a, x, new TXlsCellRange(PaidDate.Top, ri, PaidDate.Bottom, ri2), TimeDefault, QueueCount, ReplyEmails, SourceProjects, ref IsVerbatim, ref SyncingFolder, ref PathExample, ref EncodeMessage);
                                }
                            }
                        }
                        else
                        {
                            if (x.Snapshots <= QueueCount - 1 || PaidDate.Top != TimeDefault)
                            {
                                if (x.Snapshots == QueueCount - 1 && x.VERSION <= ri && PaidDate.Top == TimeDefault)
                                {
                                    x.Snapshots += le;
                                    if (x.Snapshots > EncodeMessage)
                                        EncodeMessage = x.Snapshots;
                                }
                                else
                                {
                                    GetQualifier(a, x, new TXlsCellRange(PaidDate.Top, ri, PaidDate.Bottom, ri2), TimeDefault, QueueCount, ReplyEmails, SourceProjects, ref IsVerbatim, ref SyncingFolder, ref PathExample, ref EncodeMessage);
                                }
                            }
                        }
                    }
                }
            }

            // Fused only now, so the column pass never saw the row pass's new areas.
            if (a != null)
            {
                foreach (DummyTool aa in a)
                {
                    SetHeight(aa);
                }
            }
        }

        /// <summary>
        /// Replaces the whole list with the areas made for copies of the range, using the same
        /// row-then-column placement as IsUTF8. Existing areas are discarded, nothing is fused, and
        /// the ref values collect the outer bounds.
        /// </summary>
        internal void TryReadString(TXlsCellRange ParentFolder, int GlobalReadLock, int SwitchToken, int RouteLength, int MenuIcon, ref int PrefSize, ref int EmailValidator, ref int BuildingEngine, ref int ContextType)
        {
            // Every new area goes here instead of through SetHeight.
            List<DummyTool> TestListItem = new List<DummyTool>();

            if (RouteLength > 0)//delete rows first
            {
                int bot, top, bot2;
                RemoveLink(ParentFolder, GlobalReadLock, RouteLength, out bot, out top, out bot2);

                int MessageCount = AutoShowDelay;
                for (int i = 0; i < MessageCount; i++)
                {
                    DummyTool x = this[i];

                    if (x.SymrecStream <= bot2 && x.TypeReference >= top && x.VERSION <= ParentFolder.Right && x.Snapshots >= ParentFolder.Left)
                    {
                        // Unlike IsUTF8, every area meeting the shifted source is copied, with no
                        // growing of areas beside the copies.
                        GetQualifier(TestListItem, x, new TXlsCellRange(top, ParentFolder.Left, bot2, ParentFolder.Right), GlobalReadLock, SwitchToken, RouteLength, MenuIcon, ref PrefSize, ref EmailValidator, ref BuildingEngine, ref ContextType);
                    }
                }
            }

            if (MenuIcon > 0) //delete columns later
            {
                int le, ri, ri2;
                AwaitInForEach(ParentFolder, SwitchToken, MenuIcon, out le, out ri, out ri2);

                int MessageCount = AutoShowDelay;
                for (int i = 0; i < MessageCount; i++)
                {
                    DummyTool x = this[i];

                    if (x.VERSION <= ri2 && x.Snapshots >= ri && x.SymrecStream <= ParentFolder.Bottom && x.TypeReference >= ParentFolder.Top)
                    {
                        GetQualifier(TestListItem, x, new TXlsCellRange(ParentFolder.Top, ri, ParentFolder.Bottom, ri2), GlobalReadLock, SwitchToken, RouteLength, MenuIcon, ref PrefSize, ref EmailValidator, ref BuildingEngine, ref ContextType);
                    }
                }
            }

            // Only the generated areas remain; if none were made, the container ends empty.
            OPUriSsl.Clear();
            for (int i = 0; i < TestListItem.Count; i++)
            {
                OPUriSsl.Add(TestListItem[i]);
            }
        }
        /// <summary>
        /// Column counterpart of RemoveLink. Source columns 5..7 with two copies inserted at column
        /// 3 give 6 added columns and shifted columns 11..13.
        /// </summary>
        private static void AwaitInForEach(TXlsCellRange IsProcessed, int MessageCounter, int IndentString, out int TypExpression, out int Grocery, out int MetaWriteRole)
        {
            TypExpression = IsProcessed.ColCount * IndentString;
            Grocery = IsProcessed.Left;
            MetaWriteRole = IsProcessed.Right;

            if (IsProcessed.Left >= MessageCounter) Grocery = Grocery + TypExpression;
            if (IsProcessed.Right >= MessageCounter) MetaWriteRole = MetaWriteRole + TypExpression;
        }

        /// <summary>
        /// bot is rows added; top and bottom of the source move down by that amount when at or
        /// below the insertion row. Rows 10..11, three copies at row 5: 6 rows added, source
        /// becomes rows 16..17.
        /// </summary>
        private static void RemoveLink(TXlsCellRange EllipseOffset, int DirectionToken, int IsVariadic, out int PhotoId, out int ValueInt, out int StatsPeriodSec)
        {
            PhotoId = EllipseOffset.RowCount * IsVariadic;
            ValueInt = EllipseOffset.Top;
            StatsPeriodSec = EllipseOffset.Bottom;

            if (EllipseOffset.Top >= DirectionToken) ValueInt = ValueInt + PhotoId;
            if (EllipseOffset.Bottom >= DirectionToken) StatsPeriodSec = StatsPeriodSec + PhotoId;
        }

        #region Helper Functions

        /// <summary>
        /// Returns null for an empty list, else a Google object built from the first area's first
        /// row and column. A later area replaces both values together whenever its first column or
        /// first row is smaller, so both come from one area.
        /// </summary>
        internal FlexCel.Core.Google CompileStub()
        {
            FlexCel.Core.Google a = null;
            foreach (DummyTool x in OPUriSsl)
            {
                // Either coordinate being smaller triggers the update, even if the other is
                // larger.
                if (a == null || x.VERSION < a.Applicables || x.SymrecStream < a.GetHttpContext)
                {
                    if (a == null)
                    {
                        a = new Google((ExcelFile)null, -1, x.SymrecStream, x.VERSION);
                    }
                    else
                    {
                        a.Applicables = x.VERSION;
                        a.GetHttpContext = x.SymrecStream;
                    }
                }
            }
            return a;
        }

        /// <summary>
        /// Builds a container with the given flags and adds one entry per range through AssertData,
        /// in array order and without fusing; a null array yields an empty container.
        /// </summary>
        internal static NameContainer GetFolderPath(int TimeDelta, bool IsCData, bool BottomFrames, bool NewEndDate, bool CanceledText, TXlsCellRange[] GoBackToStart, bool ConventionPack)
        {
            NameContainer a = new NameContainer(TimeDelta, IsCData, BottomFrames, NewEndDate, CanceledText);
            if (GoBackToStart != null)
                for (int i = 0; i < GoBackToStart.Length; i++)
                {
                    a.BuildModule(DummyTool.AssertData(GoBackToStart[i], ConventionPack));
                }
            return a;
        }

        #endregion
    }
}
