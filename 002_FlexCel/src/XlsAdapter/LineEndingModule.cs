/*
 * Works out the byte size of the records for a list of items, or writes them, where each item
 * holds conditional-format rules over a set of ranges. With a null ComponentDTO, GetTodosHtml only
 * adds up sizes, which is how ReducedFrom uses it. With a writer, GetRepl writes each item's main
 * records and returns 0. CollapseLines sorts each item: if every rule qualifies, it uses record
 * ids 2169 and 2170; otherwise it uses record 432 with at most three 433 rule records. Those
 * non-simple rows each queue a UrlHelpers entry, and the second loop then writes a 2171 record per
 * rule for each entry.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal static class LineEndingMode
    {
        /// <summary>
        /// RowIndex starts at 1 and is passed by reference through every item, so rows are numbered
        /// one after another in item order. The first loop must fill Pending completely before the
        /// second loop runs, because each queued entry needs its row index and its item.
        /// </summary>
        internal static int GetTodosHtml(AddressOne RefNum, ComponentDTO RouteParam, OutputBehavior IsCheckable, FlexCel.Core.TXlsCellRange NameFullPath)
        {
            int Result = 0;
            List<UrlHelpers> Pending = new List<UrlHelpers>();
            int RowIndex = 1;

            for (int i = 0; i < RefNum.KeepConnection; i++)
            {
                Result += GetRepl(RefNum[i], ref RowIndex, RouteParam, IsCheckable, NameFullPath, Pending);
            }

            // Trailing records follow all main records. In the writing pass this loop is the only
            // source of a nonzero Result.
            for (int i = 0; i < Pending.Count; i++)
            {
                Result += KeyTypeName(Pending[i], RouteParam, IsCheckable);
            }

            return Result;
        }

        /// <summary>
        /// Returns the size of the item's main records when Data is null, and 0 when writing. An
        /// item with no rules, or whose ranges count to zero, adds nothing and leaves RowIndex
        /// unchanged.
        /// </summary>
        private static int GetRepl(SimpleExample Item, ref int RowIndex, ComponentDTO Data, OutputBehavior Behavior, FlexCel.Core.TXlsCellRange Range, List<UrlHelpers> Pending)
        {
            if (Item.RetrieveRowKey == null || Item.RetrieveRowKey.Length == 0) return 0;

            // Count is the number of ranges: all of them, or only those ConvertText picks out for
            // Range. CreateOne turns Count into RowCount, the number of records the ranges are
            // split across, and each record repeats the header and the rules.
            int Count = Range == null ? Item.TokenResponse.EpochNumber : Item.TokenResponse.ConvertText(Range);
            if (Count == 0) return 0;

            int RowCount = Item.TokenResponse.CreateOne(Count);
            // AllSimple is true only when every rule passes CollapseLines. A single failing rule
            // sends the whole item down the 432 path, and there the passing rules are skipped.
            bool AllSimple = RemoveAt(Behavior.ActiveEvals.Broadcast, Item.RetrieveRowKey, Item.TokenResponse);
            ushort RecordId = AllSimple ? (ushort)2169 : (ushort)432;

            // Head of this row
            int HeaderSize = 4 + FakeReadIndex.UrlPathSegment;
            // The base header covers the two ushorts and the UrlPathSegment bytes that TestIndexer
            // writes for every record. AllSimple records carry an extra prefix, counted here as
            // 12, and ProcessFor receives the total.
            if (AllSimple) HeaderSize += 12;

            // Sizing pass: nothing is written. The size is built for one record and then
            // multiplied by RowCount.
            if (Data == null)
            {
                int Size = 4;
                if (AllSimple) Size += (4 + FakeReadIndex.UrlPathSegment);
                Size += (4 + FakeReadIndex.UrlPathSegment);
                UrlHelpers Extra = null;
                if (AllSimple)
                    Size += NewLines2(Item.RetrieveRowKey, Item.TokenResponse, Data, Behavior);
                else
                    Size += TestServer(Item.RetrieveRowKey, Item.TokenResponse, Data, Behavior, out Extra);

                // One pending entry is queued per row, as in the writing pass, where each row's
                // TestServer call makes its own entry. Later rows get shallow clones, so each
                // clone can hold its own row index while sharing the rule slots.
                UpdateFolders(Item, RowIndex, Pending, Extra);
                for (int r = 1; r < RowCount; r++)
                {
                    if (Extra != null) UpdateFolders(Item, checked(RowIndex + r), Pending, Extra.CreateWikiPage());
                }
                RowIndex += RowCount;

                //end row
                Size += 2;
                // Example: RowCount 2, Count 3, a non-simple item, rule bytes S and U for
                // UrlPathSegment give (4 + 4 + U + S + 2) * 2, then 3 * U. Range bytes are counted
                // once in total, not once per record.
                Size *= RowCount;
                Size += FakeReadIndex.UrlPathSegment * Count;
                return Size;
            }

            // RuleCount goes into each record header. For non-simple items it is capped at 3,
            // matching the limit in IsCheckIntent.
            int RuleCount = SqlDecl(Behavior.ActiveEvals.Broadcast, Item.RetrieveRowKey, Item.TokenResponse, AllSimple);
            for (int r = 0; r < RowCount; r++)
            {
                // The checked cast throws OverflowException if the computed record size is above
                // 65535.
                ushort RecordSize = checked((ushort)Item.TokenResponse.ProcessFor(r, Count, HeaderSize));
                // The order matters: the header opens first, then ComputeNames or TestFunctions
                // write the ranges for row r, then the rule records follow.
                TestIndexer(Item, RowIndex, Data, AllSimple, RecordId, RuleCount, RecordSize);

                if (Range == null)
                    Item.TokenResponse.ComputeNames(Data, Behavior, r);
                else
                    Item.TokenResponse.TestFunctions(Data, Behavior, r, Count, Range);

                // Each row gets a fresh Extra from its own TestServer call, so each queued entry
                // keeps its own row index.
                UrlHelpers Extra = null;
                if (AllSimple)
                    NewLines2(Item.RetrieveRowKey, Item.TokenResponse, Data, Behavior);
                else
                    TestServer(Item.RetrieveRowKey, Item.TokenResponse, Data, Behavior, out Extra);

                UpdateFolders(Item, RowIndex, Pending, Extra);

                // The row index moves forward by one for each row. The sizing pass advances the
                // caller's counter by RowCount in the same way.
                RowIndex++;
            }

            // The writing pass returns 0, so in this mode the caller's total comes only from the
            // trailing records.
            return 0;
        }

        /// <summary>
        /// Tags Extra with its row and item and queues it. A null Extra means no rule went into a
        /// 433 record, and then nothing is queued.
        /// </summary>
        private static void UpdateFolders(SimpleExample Item, int RowIndex, List<UrlHelpers> Pending, UrlHelpers Extra)
        {
            if (Extra != null)
            {
                Extra.Transient = RowIndex;
                Extra.FullProperty = Item;
                Pending.Add(Extra);
            }
        }

        /// <summary>
        /// Starts record RecordId with RecordSize. AllSimple items then get 2169, 1 and the
        /// UrlPathSegment bytes from EndProperty. Every item then gets the rule count, the doubled
        /// row index and those bytes again.
        /// </summary>
        private static void TestIndexer(SimpleExample Item, int RowIndex, ComponentDTO Data, bool AllSimple, ushort RecordId, int RuleCount, ushort RecordSize)
        {
            Data.NormalizeLine(RecordId, RecordSize);
            if (AllSimple)
            {
                Data.SlopesEqual(2169);
                Data.SlopesEqual(1);
                Data.SetupBase(Item.GetKeywordRole.EndProperty(true), FakeReadIndex.UrlPathSegment);
            }
            Data.SlopesEqual(checked((ushort)RuleCount));
            // The row index is shifted left by one, so row 5 is written as 10. The checked cast
            // throws once RowIndex reaches 32768.
            Data.SlopesEqual(checked((ushort)(RowIndex << 1)));
            Data.SetupBase(Item.GetKeywordRole.EndProperty(true), FakeReadIndex.UrlPathSegment);
        }

        /// <summary>
        /// Sorts a copy, so the caller's rule array keeps its order. Array.Sort throws
        /// InvalidOperationException if HeartbeatInfo cannot be compared. The sorted order decides
        /// which three rules are written.
        /// </summary>
        private static int TestServer(HeartbeatInfo[] Rules, InPlaceControl Ranges, ComponentDTO Data, OutputBehavior Behavior, out UrlHelpers Extra)
        {
            HeartbeatInfo[] SortedRules = new HeartbeatInfo[Rules.Length];
            Array.Copy(Rules, SortedRules, Rules.Length);
            Array.Sort(SortedRules);

            return IsCheckIntent(Ranges, Data, Behavior, SortedRules, out Extra);
        }

        /// <summary>
        /// Writes a 433 record for each rule that fails CollapseLines and has a nonzero size,
        /// stopping at three; in the sizing pass it only measures them. Extra records which rules
        /// went into slots 0 to 2.
        /// </summary>
        private static int IsCheckIntent(InPlaceControl Ranges, ComponentDTO Data, OutputBehavior Behavior, HeartbeatInfo[] Rules, out UrlHelpers Extra)
        {
            Extra = null;
            int Size = 0;
            int Written = 0;

            for (int i = 0; i < Rules.Length; i++)
            {
                if (!CollapseLines(Behavior.ActiveEvals.Broadcast, Rules[i], Ranges))
                {
                    int RuleSize;
                    byte[] RuleData = IndentType.ToArray(Behavior.ActiveEvals.ServerTooBusy, Behavior.ActiveEvals.Broadcast, Rules[i], Ranges, Behavior.ActiveEvals.IsMainAssembly, Behavior.EndColor, Behavior.EndColor == null, out RuleSize);
                    if (RuleSize != 0)
                    {
                        // A fourth qualifying rule ends the method. Rules left out here, like
                        // those skipped above, later get a 2170 record from CreateSpecs, because
                        // IsCorEval returns -1 for them.
                        if (Written >= 3) return Size;

                        // Extra stays null when no rule is written, so nothing is queued for this
                        // row.
                        if (Extra == null) Extra = new UrlHelpers();
                        Extra.TestUpdateAll(Written, Rules[i]);
                        // On top of the rule bytes, 4 is added for each record started with
                        // NormalizeLine.
                        Size += 4 + RuleSize;

                        if (Data != null)
                        {
                            Data.NormalizeLine(433, checked((ushort)RuleData.Length));
                            Data.SetupBase(RuleData, RuleData.Length);
                        }
                        Written++;
                    }
                }
            }
            return Size;
        }

        /// <summary>
        /// Every rule of an AllSimple item gets a 2170 record, and each one adds 4 plus the size
        /// WriteAcl reports.
        /// </summary>
        private static int NewLines2(HeartbeatInfo[] Rules, InPlaceControl Ranges, ComponentDTO Data, OutputBehavior Behavior)
        {
            int Size = 0;
            for (int i = 0; i < Rules.Length; i++)
            {
                int RuleSize = GetHttpContext(Rules[i], Ranges, Data, Behavior);
                Size += 4 + RuleSize;
            }

            return Size;
        }

        private static int GetHttpContext(HeartbeatInfo Rule, InPlaceControl Ranges, ComponentDTO Data, OutputBehavior Behavior)
        {
            int RuleSize;
            // The returned size is WriteAcl's out value, while the record length written is
            // RuleData.Length.
            byte[] RuleData = ComboBoxWidget.WriteAcl(Behavior.ActiveEvals.ServerTooBusy, Behavior.ActiveEvals.Broadcast, Rule, Ranges, Behavior.ActiveEvals.IsMainAssembly, Behavior.EndColor, Behavior.EndColor == null, out RuleSize);
            if (Data != null)
            {
                Data.NormalizeLine(2170, checked((ushort)RuleData.Length));
                Data.SetupBase(RuleData, RuleData.Length);
            }
            return RuleSize;
        }

        /// <summary>
        /// Counts rules that fail CollapseLines, stopping at 3. Example: five such rules give 3,
        /// and two give 2. For AllSimple items every rule is counted.
        /// </summary>
        private static int SqlDecl(GoogleGraph Graph, HeartbeatInfo[] Rules, InPlaceControl Ranges, bool AllSimple)
        {
            if (AllSimple) return Rules.Length;
            int Count = 0;
            for (int i = 0; i < Rules.Length; i++)
            {
                if (!CollapseLines(Graph, Rules[i], Ranges)) Count++;
                if (Count >= 3) return 3;
            }
            return Count;
        }

        /// <summary>
        /// True when every rule passes CollapseLines, and also for an empty array. GetRepl rules
        /// out empty arrays before calling this.
        /// </summary>
        private static bool RemoveAt(GoogleGraph Graph, HeartbeatInfo[] Rules, InPlaceControl Ranges)
        {
            for (int i = 0; i < Rules.Length; i++)
            {
                if (!CollapseLines(Graph, Rules[i], Ranges)) return false;
            }

            return true;
        }

        /// <summary>
        /// Data-bar, color-scale and SpecialRegion rules always qualify. Kinds from CfrText1 to
        /// CfrTime4Working, going by the enum's declared order, qualify unless there is exactly one
        /// range. Every other rule is decided by SetSortMode on the graph.
        /// </summary>
        private static bool CollapseLines(GoogleGraph Graph, HeartbeatInfo Rule, InPlaceControl Ranges)
        {
            FlexCel.Core.TConditionalFormatKind Kind = Rule.MapSize;
            switch (Kind)
            {
                case FlexCel.Core.TConditionalFormatKind.SpecialRegion:
                case FlexCel.Core.TConditionalFormatKind.CfrDataBar:
                case FlexCel.Core.TConditionalFormatKind.CfrColorScale:
                    return true;
            }

            if (Kind >= FlexCel.Core.TConditionalFormatKind.CfrText1 && Kind <= FlexCel.Core.TConditionalFormatKind.CfrTime4Working && Ranges.EpochNumber != 1) return true;

            return Rule.SetSortMode(Graph);
        }

        /// <summary>
        /// Writes one 2171 record per rule of the queued item, passing the row index stored in
        /// Extra and the rule's slot. A rule that got no 433 record gets -1 and NotWritten.
        /// </summary>
        private static int KeyTypeName(UrlHelpers Extra, ComponentDTO Data, OutputBehavior Behavior)
        {
            int Size = 0;
            SimpleExample Item = Extra.FullProperty;
            for (int i = 0; i < Item.RetrieveRowKey.Length; i++)
            {
                int Position = Extra.IsCorEval(Item.RetrieveRowKey[i]);
                bool NotWritten = Position < 0;
                Size += CreateSpecs(Item.RetrieveRowKey[i], Item.GetKeywordRole, Item.TokenResponse, Data, Behavior, NotWritten, Extra.Transient, Position);
            }

            return Size;
        }

        /// <summary>
        /// Data == null tells FormatLocation this is a sizing call. The size adds 4 for the 2171
        /// record, and for a rule not written earlier it adds a 2170 record plus another 4.
        /// </summary>
        private static int CreateSpecs(HeartbeatInfo Rule, FakeReadIndex Index, InPlaceControl Ranges, ComponentDTO Data, OutputBehavior Behavior, bool NotWritten, int RowIndex, int Position)
        {
            int Size;
            byte[] RuleData = Schedule.FormatLocation(Behavior.EndColor, Behavior.ActiveEvals.Broadcast, Rule, Index, Data == null, NotWritten, RowIndex, Position, out Size);
            if (Data != null)
            {
                Data.NormalizeLine(2171, checked((ushort)RuleData.Length));
                Data.SetupBase(RuleData, RuleData.Length);
            }

            Size += 4;

            if (NotWritten)
            {
                Size += GetHttpContext(Rule, Ranges, Data, Behavior);
                Size += 4;
            }

            return Size;
        }

        /// <summary>
        /// Runs the sizing pass with a null writer and a new OutputBehavior for Excel2003 with all
        /// error actions, and widens the total to long.
        /// </summary>
        internal static long ReducedFrom(AddressOne SubtypeId, FlexCel.Core.TXlsCellRange Confused, AsyncTagger FailCounter)
        {
            return GetTodosHtml(SubtypeId, null, new OutputBehavior(null, null, FailCounter, FlexCel.Core.TXlsBiffVersion.Excel2003, FlexCel.Core.TExcelFileErrorActions.All), Confused);
        }
    }

    /// <summary>
    /// Per-row note of which rules went into the up to three 433 records. UpdateFolders sets the
    /// row index (Transient) and the owning item (FullProperty).
    /// </summary>
    internal class UrlHelpers
    {
        public int Transient;
        internal SimpleExample FullProperty;

        internal HeartbeatInfo Question;
        internal HeartbeatInfo MatcherCache;
        internal HeartbeatInfo PipelineCount;

        /// <summary>
        /// Position must be 0, 1 or 2, and IsCheckIntent stops before passing more. Any other value
        /// raises an internal error.
        /// </summary>
        internal void TestUpdateAll(int Position, HeartbeatInfo Rule)
        {
            switch (Position)
            {
                case 0: Question = Rule; break;
                case 1: MatcherCache = Rule; break;
                case 2: PipelineCount = Rule; break;
                default: FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); break;
            }
        }

        /// <summary>
        /// Matches by reference, so a rule that is equal but a separate instance counts as not
        /// written.
        /// </summary>
        internal int IsCorEval(HeartbeatInfo Rule)
        {
            if (ReferenceEquals(Rule, Question)) return 0;
            if (ReferenceEquals(Rule, MatcherCache)) return 1;
            if (ReferenceEquals(Rule, PipelineCount)) return 2;
            return -1;
        }

        /// <summary>
        /// Shallow copy: the clone shares the item and the rule references, and only its Transient
        /// is overwritten afterwards.
        /// </summary>
        internal UrlHelpers CreateWikiPage()
        {
            return (UrlHelpers)MemberwiseClone();
        }
    }
}
