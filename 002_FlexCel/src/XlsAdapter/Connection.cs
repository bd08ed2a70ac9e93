/*
 * Maintains a sorted list of non-overlapping inclusive ranges over positions 0 to a fixed maximum,
 * where each range is an item with a start and an end. The list stays consistent as positions are
 * inserted, deleted, copied, moved or cleared. Lookups binary search on range starts and then
 * check the range just before the insertion point. Storing a range carves it out of whatever it
 * overlaps, and merges it with touching neighbors when the item's SetRequestSync agrees; items are
 * copied through AnalyzeSeq whenever a range must be split. A separate comparer orders cell values
 * for sorting, putting nulls last and error values just before them.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Base for a range item: NotEnoughQuota is the first position and Permanent the last, both
    /// inclusive. SetRequestSync tells whether another item may be merged with this one, and
    /// AnalyzeSeq returns a new item used when a range is split or copied.
    /// </summary>
    internal abstract class SettingList
    {
        internal int NotEnoughQuota;
        internal int Permanent;

        public abstract bool SetRequestSync(SettingList DateTimeUtc);
        public abstract SettingList AnalyzeSeq();

        public SettingList(int AllEndpoints, int CursorPosition)
        {
            NotEnoughQuota = AllEndpoints;
            Permanent = CursorPosition;
        }
    }

    /// <summary>
    /// The methods keep the list sorted by start with no two ranges overlapping; MongoDefault is
    /// the highest valid position, bounding lookups and clamping stored ranges.
    /// </summary>
    internal class TraceHelper<T> where T : SettingList, new()
    {
        private readonly List<T> NewPageBlob;
        private readonly int MongoDefault;

        public TraceHelper(int QueueId)
        {
            MongoDefault = QueueId;
            NewPageBlob = new List<T>();
        }

        /// <summary>
        /// Binary search on range starts. It returns the index of the range starting exactly at the
        /// position, or else -(Element1+1), which equals ~Element1, the complement of the insertion
        /// point. With starts 0 and 10, searching for 7 ends with Element1 at 1 and returns -2.
        /// </summary>
        private int GetElementType(int TextSnapshot)
        {
            int Element1 = 0;
            int Element2 = NewPageBlob.Count - 1;

            while (Element1 <= Element2)
            {
                int BraceLang = (Element1 + Element2) / 2;
                int BraceLangValue = NewPageBlob[BraceLang].NotEnoughQuota;

                if (BraceLangValue < TextSnapshot)
                    Element1 = BraceLang + 1;
                else if (BraceLangValue > TextSnapshot)
                    Element2 = BraceLang - 1;
                else return BraceLang;
            }

            return -(Element1 + 1);
        }

        /// <summary>
        /// Finds the range containing a position; a position outside 0..MongoDefault gives null
        /// with index 0. Otherwise the out index is the exact-start match or the last range
        /// starting before the position. When that range ends too early, null is returned but the
        /// index still points at it (or is -1 when no range starts earlier), and callers use it as
        /// the place to insert after.
        /// </summary>
        internal T SplitName(int IsSprite, out int SecurePassword)
        {
            SecurePassword = 0;
            if (IsSprite < 0 || IsSprite > MongoDefault) return null;

            SecurePassword = GetElementType(IsSprite);
            if (SecurePassword >= 0)
                return NewPageBlob[SecurePassword];

            // Example: with ranges [0,4] and [10,15] and position 12, the search returns -3; ~(-3)
            // is 2, minus one gives 1, and [10,15] contains 12, so it is returned. For position 7
            // the index becomes 0, and [0,4] does not reach 7, so null is returned.
            SecurePassword = ~SecurePassword - 1;

            if (SecurePassword >= 0 && SecurePassword < NewPageBlob.Count &&
                NewPageBlob[SecurePassword].NotEnoughQuota <= IsSprite && NewPageBlob[SecurePassword].Permanent >= IsSprite)
                return NewPageBlob[SecurePassword];

            return null;
        }

        /// <summary>
        /// Stores a range, overwriting whatever it overlaps, after clamping it to 0..MongoDefault.
        /// If it can merge with the range it lands in or with one ending just before its start,
        /// that stored range is extended instead. Otherwise the overlapped range is cut around it
        /// and the new item is inserted after it. Following ranges are then removed if fully
        /// covered, merged if touching and compatible, or trimmed to start after the new end.
        /// </summary>
        internal void TestHelp(T Venues)
        {

            if (Venues.NotEnoughQuota < 0) Venues.NotEnoughQuota = 0;
            if (Venues.Permanent > MongoDefault) Venues.Permanent = MongoDefault;

            int BodyFound;
            T Expiration = SplitName(Venues.NotEnoughQuota, out BodyFound);

            // When the start falls in a gap, BodyFound is the range just before it; if that range
            // ends exactly one before the start and accepts the merge, it is extended rather than
            // a new item being inserted.
            if (BodyFound >= 0 && NewPageBlob[BodyFound].Permanent == Venues.NotEnoughQuota - 1 && NewPageBlob[BodyFound].SetRequestSync(Venues))
                Expiration = NewPageBlob[BodyFound];
            {
                // This block always runs, and applies the same adjacency and merge check to the
                // range one place earlier in the list.
                if (BodyFound >= 1 && NewPageBlob[BodyFound - 1].Permanent == Venues.NotEnoughQuota - 1 && NewPageBlob[BodyFound - 1].SetRequestSync(Venues))
                {
                    BodyFound--;
                    Expiration = NewPageBlob[BodyFound];
                }
            }

            if (Venues.SetRequestSync(Expiration))
            {
                // The merged range keeps the stored item and grows to the larger end; Venues then
                // refers to the stored item, so the loop below extends that item.
                Expiration.Permanent = System.Math.Max(Expiration.Permanent, Venues.Permanent);
                Venues = Expiration;
            }
            else
            {
                // The new span is cut out of the overlapped range so the insert at BodyFound+1
                // does not overlap it; VisitAnyNode adjusts BodyFound when it trims or drops that
                // range.
                if (Expiration != null) 
                    VisitAnyNode(Expiration, ref BodyFound, Venues.NotEnoughQuota, Venues.Permanent);
                BodyFound++;
                NewPageBlob.Insert(BodyFound, Venues);
            }

            // Walk the ranges after the stored one; because the list is sorted, the first range
            // starting beyond end+1 ends the work.
            int HashUser = BodyFound + 1;

            while (HashUser < NewPageBlob.Count)
            {
                if (NewPageBlob[HashUser].Permanent <= Venues.Permanent)
                    NewPageBlob.RemoveAt(HashUser);
                else if (NewPageBlob[HashUser].NotEnoughQuota > Venues.Permanent + 1)
                    break;
                else if (NewPageBlob[HashUser].SetRequestSync(Venues))
                {
                    // A touching or overlapping compatible range is absorbed: the stored range
                    // takes its end and it is removed. Nothing further can overlap, so the method
                    // returns.
                    Venues.Permanent = NewPageBlob[HashUser].Permanent;
                    NewPageBlob.RemoveAt(HashUser);
                    return;
                }
                else
                {
                    // An incompatible overlapping range is cut to start after the new end, and is
                    // dropped if that leaves it empty; later ranges start after it, so none of
                    // them can overlap.
                    NewPageBlob[HashUser].NotEnoughQuota = Venues.Permanent + 1;
                    if (NewPageBlob[HashUser].Permanent < NewPageBlob[HashUser].NotEnoughQuota)
                        NewPageBlob.RemoveAt(HashUser);
                    break;
                }
            }
        }

        internal T WaitForCall(int NullableDate)
        {
            int BraceLookup;
            return SplitName(NullableDate, out BraceLookup);
        }

        /// <summary>
        /// Direct access by list index, not by position; used to iterate over all ranges.
        /// </summary>
        internal T MakeMemberName(int TableMappings)
        {
            return NewPageBlob[TableMappings];
        }

        internal void HashWith()
        {
            NewPageBlob.Clear();
        }

        /// <summary>
        /// Deletes SignReturnTo positions starting at IntValues and shifts later ranges left.
        /// Example with maximum 100, ranges [0,2],[5,8],[12,20] and 4 deleted at 3: ByteOut is 6,
        /// and no range contains 3, so BraceLook is 0. [5,8] shifts to [1,4] and its start is
        /// clamped up to 3, giving [3,4]; [12,20] becomes [8,16]. [0,2] and [3,4] then touch and
        /// become [0,4] if SetRequestSync allows.
        /// </summary>
        internal void SemErr(int IntValues, int SignReturnTo)
        {
            int ByteOut = IntValues + SignReturnTo - 1;

            int BraceLook;
            T BraceLex = SplitName(IntValues, out BraceLook);
            if (BraceLex != null)
                VisitAnyNode(BraceLex, ref BraceLook, IntValues, ByteOut);

            // KeyInitial counts ranges lying wholly inside the deleted span; since the list is
            // sorted these come right after BraceLook, so a single RemoveRange drops them.
            int KeyInitial = 0;
            for (int BraceLand = BraceLook + 1; BraceLand < NewPageBlob.Count; BraceLand++)
            {
                if (NewPageBlob[BraceLand].Permanent <= ByteOut)
                    KeyInitial++;
                else
                {
                    // Starts beyond MongoDefault are not shifted, and ends at MongoDefault-1 or
                    // above stay put, so a range reaching the end of the space keeps reaching it.
                    if (NewPageBlob[BraceLand].NotEnoughQuota <= MongoDefault)
                        NewPageBlob[BraceLand].NotEnoughQuota -= SignReturnTo;
                    if (NewPageBlob[BraceLand].NotEnoughQuota < IntValues)
                        NewPageBlob[BraceLand].NotEnoughQuota = IntValues;

                    if (NewPageBlob[BraceLand].Permanent < MongoDefault - 1)
                        NewPageBlob[BraceLand].Permanent -= SignReturnTo;
                }
            }
            
            if (KeyInitial > 0) 
                NewPageBlob.RemoveRange(BraceLook + 1, KeyInitial);

            // Deleting can bring the range before the gap and the one after it together; if they
            // now touch and are compatible, they become one.
            if (BraceLook >= 0 && BraceLook + 1 < NewPageBlob.Count && 
                NewPageBlob[BraceLook].Permanent + 1 == NewPageBlob[BraceLook + 1].NotEnoughQuota && NewPageBlob[BraceLook].SetRequestSync(NewPageBlob[BraceLook + 1]))
            {
                NewPageBlob[BraceLook].Permanent = NewPageBlob[BraceLook + 1].Permanent;
                NewPageBlob.RemoveAt(BraceLook + 1);
            }
        }

        /// <summary>
        /// Inserts RankCode positions at SystemFlags by shifting every range at or after it to the
        /// right. A range that starts before SystemFlags and contains it is split, with the part
        /// from SystemFlags on becoming a new item placed after it so the loop shifts it. Example:
        /// [3,9] with 2 inserted at 5 becomes [3,4] plus the copy, whose start moves from 5 to 7.
        /// </summary>
        internal void MoveViewRight(int SystemFlags, int RankCode)
        {
            int MaskOffset;
            T Boolean = SplitName(SystemFlags, out MaskOffset);
            
            if (Boolean != null)
            {
                if (Boolean.NotEnoughQuota < SystemFlags)
                {
                    var Desired = (T)Boolean.AnalyzeSeq();
                    Desired.NotEnoughQuota = SystemFlags;
                    NewPageBlob.Insert(MaskOffset + 1, Desired);

                    Boolean.Permanent = SystemFlags - 1;
                }
                else MaskOffset--;
            }

            // Shifts every range after MaskOffset. When no range contains SystemFlags, MaskOffset
            // is the range before it; when a range starts exactly there, MaskOffset was lowered so
            // that range moves too.
            for (int IgnoreEvents = NewPageBlob.Count - 1; IgnoreEvents > MaskOffset; IgnoreEvents--)
            {
                NewPageBlob[IgnoreEvents].NotEnoughQuota += RankCode;
                NewPageBlob[IgnoreEvents].Permanent += RankCode;
            }
        }

        internal int FieldDirection { get { return NewPageBlob.Count; } }

        /// <summary>
        /// Appends copies made by AnalyzeSeq of every range in another helper; the current list is
        /// not cleared first.
        /// </summary>
        internal void ParseName(TraceHelper<T> SchedulerType)
        {
            for (int Total_writes = 0; Total_writes < SchedulerType.FieldDirection; Total_writes++)
                NewPageBlob.Add((T)SchedulerType.MakeMemberName(Total_writes).AnalyzeSeq());
        }

        /// <summary>
        /// Visits Combine..MaxSideLength stretch by stretch. For a stretch covered by a range, a
        /// copy trimmed to the stretch is passed to IsDebugging and stored back. For a gap,
        /// KILOMETERS builds an item, or returns null to leave the gap empty. Storing through
        /// TestHelp can merge or remove ranges, so the index is re-synchronized after each store.
        /// </summary>
        internal void IsReplica(int Combine, int MaxSideLength, Action<T> IsDebugging, Func<int, int, T> KILOMETERS)
        {
            int DetailHaveUpdated;
            T IDesired = SplitName(Combine, out DetailHaveUpdated);

            for (int Pos = Combine; Pos <= MaxSideLength;)
            {
                int HostNameOfEntry;
                T Splits3;
                if ((object)IDesired == null)
                {
                    // A gap runs up to the position before the next range starts, capped at
                    // MaxSideLength.
                    if (DetailHaveUpdated + 1 < FieldDirection)
                        HostNameOfEntry = System.Math.Min(NewPageBlob[DetailHaveUpdated + 1].NotEnoughQuota - 1, MaxSideLength);
                    else 
                        HostNameOfEntry = MaxSideLength;

                    Splits3 = KILOMETERS(Pos, HostNameOfEntry);
                }
                else
                {
                    HostNameOfEntry = System.Math.Min(IDesired.Permanent, MaxSideLength);
                    Splits3 = (T)IDesired.AnalyzeSeq();
                    Splits3.NotEnoughQuota = Pos;
                    Splits3.Permanent = HostNameOfEntry;
                }

                if (Splits3 != null)
                {
                    IsDebugging(Splits3);
                    TestHelp(Splits3);
                    if (DetailHaveUpdated >= NewPageBlob.Count) DetailHaveUpdated = NewPageBlob.Count - 1; //If the element we are currently pointing to was deleted, we must go back
                    while (DetailHaveUpdated > 0 && NewPageBlob[DetailHaveUpdated].NotEnoughQuota > Pos) DetailHaveUpdated--;
                    while (DetailHaveUpdated + 1 < NewPageBlob.Count && NewPageBlob[DetailHaveUpdated + 1].NotEnoughQuota <= Pos) DetailHaveUpdated++;
                }

                // Continue right after the stretch just handled; if the next range starts there,
                // it is the next covered stretch, otherwise the next stretch is a gap.
                Pos = HostNameOfEntry + 1;
                if (DetailHaveUpdated + 1 >= NewPageBlob.Count || Pos < NewPageBlob[DetailHaveUpdated + 1].NotEnoughQuota) 
                    IDesired = null;
                else
                {
                    DetailHaveUpdated++;
                    IDesired = NewPageBlob[DetailHaveUpdated];
                }
            }
        }

        /// <summary>
        /// Clears every position from RequiredList to TestMember. The range containing the start is
        /// cut, following ranges wholly inside are removed, and the first range reaching past
        /// TestMember has its start moved to TestMember+1.
        /// </summary>
        internal void CheckColor(int RequiredList, int TestMember)
        {
            int NameColorList;
            T IFound = SplitName(RequiredList, out NameColorList);

            if (IFound != null)
                VisitAnyNode(IFound, ref NameColorList, RequiredList, TestMember);

            NameColorList++; //We will start removing from next element.

            int ColorOut = 0;
            for (int NameDatasetCopy = NameColorList; NameDatasetCopy < NewPageBlob.Count; NameDatasetCopy++)
            {
                if (NewPageBlob[NameDatasetCopy].Permanent > TestMember)
                    break;

                ColorOut++;
            }

            if (ColorOut > 0) NewPageBlob.RemoveRange(NameColorList, ColorOut);

            if (NameColorList >= NewPageBlob.Count) return;
            var NameResponse = NewPageBlob[NameColorList];
            if (NameResponse.NotEnoughQuota < TestMember + 1) NameResponse.NotEnoughQuota = TestMember + 1;
        }

        /// <summary>
        /// Removes HasLayoutInfo..Collation from the range at NullByteArray. If the range starts
        /// earlier, it keeps its head ending at HasLayoutInfo-1, and any part past Collation
        /// becomes a new item inserted after it. Otherwise it is trimmed to start at Collation+1 or
        /// removed, and the index is decremented so that inserting at NullByteArray+1 lands before
        /// what remains. Example: [2,10] minus [5,6] leaves [2,4] and a copy starting at 7.
        /// </summary>
        private void VisitAnyNode(T RichStatus, ref int NullByteArray, int HasLayoutInfo, int Collation)
        {
            if (RichStatus.NotEnoughQuota < HasLayoutInfo)
            {
                if (RichStatus.Permanent > Collation)
                {
                    var ExistList = (T)RichStatus.AnalyzeSeq();
                    ExistList.NotEnoughQuota = Collation + 1;
                    NewPageBlob.Insert(NullByteArray + 1, ExistList);
                }

                RichStatus.Permanent = HasLayoutInfo - 1;
            }
            else
            {
                if (RichStatus.Permanent > Collation)
                    RichStatus.NotEnoughQuota = Collation + 1;
                else
                    NewPageBlob.RemoveAt(NullByteArray);
                NullByteArray--;
            }
        }

        /// <summary>
        /// Moves the state at Endtime to HasOperators. The source is looked up first. If
        /// HasOperators lies within 0..MongoDefault, it is cleared when the source has no range, or
        /// else set to a one-position copy of the source item. The source position is then cleared.
        /// </summary>
        internal void ReplyUpdated(int Endtime, int HasOperators)
        {
            T Earliest = WaitForCall(Endtime);

            if (HasOperators >= 0 && HasOperators <= MongoDefault)
            {
                if (Earliest == null)
                {
                    CheckColor(HasOperators, HasOperators);
                }
                else
                {
                    var ReplyLast = (T)Earliest.AnalyzeSeq();
                    ReplyLast.NotEnoughQuota = HasOperators;
                    ReplyLast.Permanent = HasOperators;
                    TestHelp(ReplyLast);
                }
            }

            CheckColor(Endtime, Endtime);
        }

        /// <summary>
        /// Works like ReplyUpdated but leaves LBracketToken untouched, so its state is copied
        /// rather than moved.
        /// </summary>
        internal void GetNameByType(int LBracketToken, int Fulltrack)
        {
            T URecent = WaitForCall(LBracketToken);

            if (Fulltrack >= 0 && Fulltrack <= MongoDefault)
            {
                if (URecent != null)
                {
                    var NavRecent = (T)URecent.AnalyzeSeq();
                    NavRecent.NotEnoughQuota = Fulltrack;
                    NavRecent.Permanent = Fulltrack;
                    TestHelp(NavRecent);
                }
                else
                    CheckColor(Fulltrack, Fulltrack);
            }
        }
    }


    /// <summary>
    /// Compares two cell values for sorting after ConvertToAllowedObject normalizes them with the
    /// constructor's flag. Nulls sort after everything, formula error values after all other
    /// non-null values, and errors compare by their integer value. Everything else goes to
    /// PdbLines.MediaBubbling5, where a non-int result counts as equal.
    /// </summary>
    internal class OrderLineDto : System.Collections.IComparer
	{
		private readonly bool FdFamANDAssem;

		internal OrderLineDto(bool IsCollapsed)
		{
		    FdFamANDAssem = IsCollapsed;
		}

		/// <summary>
		/// Shared instances for the two flag values.
		/// </summary>
		internal static readonly OrderLineDto FormPost = new OrderLineDto(false);
		internal static readonly OrderLineDto FubuRequest = new OrderLineDto(true);

	    public int Compare(object LocationsBag, object Localities)
		{
		    LocationsBag = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(LocationsBag, FdFamANDAssem);
		    Localities = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(Localities, FdFamANDAssem);

            if (LocationsBag == null)
            {
                if (Localities == null) return 0;
                return 1;
            }
            if (Localities == null) return -1;

			if (LocationsBag is FlexCel.Core.TFlxFormulaErrorValue)
            {
                if (Localities is FlexCel.Core.TFlxFormulaErrorValue) return ((int)LocationsBag).CompareTo((int)Localities);
                return 1;
            }
            if (Localities is FlexCel.Core.TFlxFormulaErrorValue)
                return -1;

            object ls = FlexCel.Core.PdbLines.MediaBubbling5(LocationsBag, Localities);
		    return ls is int ? (int) ls : 0;
		}
    }
}
