/*
 * Manages an array of MemberCore entries (FieldLayouts) through a cursor, Factor, and most
 * accessors take an offset relative to that cursor. DiskName is the next cursor position, which
 * the stepping methods load into Factor before moving it forward or backward. FinalState is an
 * optional parallel array of NotReallyAView values: GetIndent creates it lazily, and ReadInt16,
 * ReOpenDb and CombineQueries resize it alongside FieldLayouts. WithEvents is another parallel
 * array, allocated by IsFound. ReadInt16 expands one entry into several, and ReOpenDb merges a run
 * of entries into one while keeping the entries that MaskAvg accepts.
 */
using System;

namespace FlexCel.Pdf;

internal class MailService
{
    /// <summary>
    /// Current cursor; every offset argument below is added to it.
    /// </summary>
    private int Factor;
    private MemberCore[] FieldLayouts;
    private readonly LeafVBClass[] Transaction;
    private readonly LeafVBClass[] LastPrepareId;
    private DatabaseHelper[] WithEvents;
    private NotReallyAView[] FinalState;
    /// <summary>
    /// Position that becomes Factor on the next step; TodayAt can push it further ahead.
    /// </summary>
    private int DiskName = 1;

    public MailService(MemberCore[] LengthLength, LeafVBClass[] HasConstant, LeafVBClass[] Succeed)
    {
        FieldLayouts = LengthLength;
        Transaction = HasConstant;
        LastPrepareId = Succeed;
    }

    /// <summary>
    /// True while the cursor is before the end; Quoted2 is the matching check against the start.
    /// </summary>
    public bool Test1760()
    {
        return Factor < AcceptChanges;
    }

    public bool Quoted2()
    {
        return Factor >= 0;
    }

    /// <summary>
    /// Forward step: Factor 0 with DiskName 1 becomes Factor 1 with DiskName 2.
    /// </summary>
    internal void ServerStatus()
    {
        Factor = DiskName;
        DiskName = checked(DiskName + 1);
    }

    /// <summary>
    /// Backward step: Factor takes DiskName, and DiskName then moves one lower.
    /// </summary>
    internal void GetElementName()
    {
        Factor = DiskName;
        DiskName = checked(DiskName - 1);
    }

    internal void WriteConsole()
    {
        Factor = 0;
        DiskName = 1;
    }

    /// <summary>
    /// Sets up a backward walk. With 5 entries, Factor becomes 4 and DiskName becomes 3.
    /// </summary>
    internal void UrlDecode()
    {
        Factor = checked(FieldLayouts.Length - 1);
        DiskName = checked(Factor - 1);
    }

    /// <summary>
    /// Puts the cursor one past the end, so Test1760 turns false.
    /// </summary>
    internal void PrettyPrint()
    {
        Factor = FieldLayouts.Length;
    }

    /// <summary>
    /// Makes the next step land at Factor + FirstSegment or beyond. With Factor 2 and three new
    /// entries at offset 0, DiskName becomes at least 5, which skips the new entries.
    /// </summary>
    internal void TodayAt(int FirstSegment)
    {
        int i = checked(Factor + FirstSegment);
        if (i > DiskName)
        {
            DiskName = i;
        }
    }

    public LeafVBClass[] MyString
    {
        get
        {
            return Transaction;
        }
    }

    public LeafVBClass[] ContainerType
    {
        get
        {
            return LastPrepareId;
        }
    }

    public NotReallyAView FormsAuth(int Interactivity)
    {
        // Returns the default value when no views exist or the position is out of range, instead
        // of throwing.
        if (FinalState == null || checked(Factor + Interactivity) < 0 || checked(Factor + Interactivity) >= FinalState.Length)
        {
            return default(NotReallyAView);
        }
        return FinalState[checked(Factor + Interactivity)];
    }

    public int AcceptChanges
    {
        get
        {
            return FieldLayouts.Length;
        }
    }

    internal bool ResponseRead(int MaxReadSize)
    {
        int i = checked(Factor + MaxReadSize);
        // True when the position is outside the array. With Factor 0, an offset of -1 is out of
        // range.
        return i < 0 || !(i < AcceptChanges);
    }

    /// <summary>
    /// Unlike FormsAuth this has no range check, so check with ResponseRead first.
    /// </summary>
    internal ushort GetIndexer(int TokenNotFound)
    {
        return FieldLayouts[checked(Factor + TokenNotFound)].PftEvenOdd;
    }

    internal TToUnicodeEntry ReadRoles(int RoleId)
    {
        return FieldLayouts[checked(Factor + RoleId)].Alignment2;
    }

    internal void Substitute2(int Unread, ushort LChevron)
    {
        FieldLayouts[checked(Factor + Unread)].PftEvenOdd = LChevron;
    }

    /// <summary>
    /// Replaces the entry at Factor + DocType with one entry per code in OptionalList. Example: 4
    /// entries, Factor 1, DocType 0 and 3 codes give 6 entries; the old entry 2 moves to 4 and
    /// entry 3 moves to 5. An empty list simply removes the entry.
    /// </summary>
    internal void ReadInt16(int DocType, ushort[] OptionalList)
    {
        TodayAt(OptionalList.Length);
        MemberCore[] array = new MemberCore[checked(FieldLayouts.Length + OptionalList.Length - 1)];
        Array.Copy(FieldLayouts, 0, array, 0, checked(Factor + DocType));
        MemberCore memberCore = FieldLayouts[checked(Factor + DocType)];
        // The old Alignment2 items are handed out one per new entry only when the counts match
        // exactly; otherwise every new entry gets 0.
        bool flag = memberCore.Alignment2.Count == OptionalList.Length;
        int num = OptionalList.Length - 1;
        for (int i = 0; i <= num; i = checked(i + 1))
        {
            if (flag)
            {
                array[checked(Factor + DocType + i)] = new MemberCore(OptionalList[i], memberCore.Alignment2.Get(i));
            }
            else
            {
                array[checked(Factor + DocType + i)] = new MemberCore(OptionalList[i], 0);
            }
        }
        checked
        {
            Array.Copy(FieldLayouts, Factor + DocType + 1, array, Factor + DocType + OptionalList.Length, FieldLayouts.Length - (Factor + DocType) - 1);
            FieldLayouts = array;
            if (FinalState != null)
            {
                NotReallyAView[] array2 = new NotReallyAView[FinalState.Length + OptionalList.Length - 1];
                Array.Copy(FinalState, 0, array2, 0, Factor + DocType);
                int num2 = OptionalList.Length - 1;
                for (int j = 0; j <= num2; j = unchecked(j + 1))
                {
                    checked
                    {
                        // Each new slot repeats the view of the entry it replaces, so FinalState
                        // stays the same length as FieldLayouts.
                        array2[Factor + DocType + j] = FinalState[Factor + DocType];
                    }
                }
                checked
                {
                    Array.Copy(FinalState, Factor + DocType + 1, array2, Factor + DocType + OptionalList.Length, FinalState.Length - (Factor + DocType) - 1);
                    FinalState = array2;
                }
            }
        }
    }

    /// <summary>
    /// Merges the Cusine entries starting at Factor + MisfireTime into one new entry with code
    /// ErrorReason. Entries that MaskAvg accepts are kept after the merged entry; the others are
    /// folded into it. The new array holds Length - ProxyUri + 1 entries, so the copies line up
    /// only when ProxyUri is one more than the number of folded entries. Example: 5 entries, start
    /// 1, Cusine 3, entry 2 folded and entry 3 kept, ProxyUri 2 gives [e0, merged, e3, e4].
    /// </summary>
    internal void ReOpenDb(int MisfireTime, int Cusine, int ProxyUri, ushort ErrorReason, CloudsEffect Behavior, ushort GuidValue)
    {
        MemberCore[] array = new MemberCore[checked(FieldLayouts.Length - ProxyUri + 1) - 1 + 1];
        int num = checked(Factor + MisfireTime);
        Array.Copy(FieldLayouts, 0, array, 0, num);
        array[num] = new MemberCore(ErrorReason, OnTurnAsync(FieldLayouts, num, Cusine, Behavior, GuidValue));
        int num2 = 1;
        int num3 = 0;
        // Tracks the code of the most recently folded entry, which is passed to GetIndent as the
        // view's code.
        ushort pftEvenOdd = FieldLayouts[num].PftEvenOdd;
        if (Cusine > ProxyUri)
        {
            int num4 = Cusine - 1;
            for (int i = 1; i <= num4; i = checked(i + 1))
            {
                ushort pftEvenOdd2 = FieldLayouts[checked(num + i)].PftEvenOdd;
                if (!Behavior.MaskAvg(pftEvenOdd2, GuidValue))
                {
                    // num3 counts the entries folded so far; it is recorded in the view of the
                    // next kept entry.
                    num3 = checked(num3 + 1);
                    pftEvenOdd = pftEvenOdd2;
                }
                else
                {
                    checked
                    {
                        array[num + num2] = FieldLayouts[num + i];
                    }
                    GetIndent(Cusine, ProxyUri, Behavior, array, num, num2, num3, pftEvenOdd, pftEvenOdd2);
                    num2 = checked(num2 + 1);
                }
            }
            if (FinalState != null)
            {
                CombineQueries(num, array.Length, Cusine, ProxyUri);
            }
        }
        else
        {
            // Without a loop, only the entry right after the merged run is checked for a view.
            if (checked(num + Cusine) < FieldLayouts.Length)
            {
                ushort pftEvenOdd3 = FieldLayouts[checked(num + Cusine)].PftEvenOdd;
                GetIndent(Cusine, ProxyUri, Behavior, array, num, 1, checked(ProxyUri - 1), pftEvenOdd, pftEvenOdd3);
            }
            if (FinalState != null)
            {
                CombineQueries(num, array.Length, Cusine, ProxyUri);
            }
        }
        checked
        {
            Array.Copy(FieldLayouts, num + Cusine, array, num + num2, FieldLayouts.Length - num - Cusine);
            FieldLayouts = array;
        }
    }

    /// <summary>
    /// Only when AddPaintBrush accepts the following code does the kept slot get a view recording
    /// the folded count and code. The first such view creates FinalState at the new size; later
    /// ones resize it through CombineQueries.
    /// </summary>
    private void GetIndent(int ClientPassword, int CloseAll, CloudsEffect Predecessor, MemberCore[] APIToken, int TrimTo, int Department, int MobilePhone, ushort ModulePath, ushort AppContainer)
    {
        if (Predecessor.AddPaintBrush(AppContainer))
        {
            if (FinalState == null)
            {
                FinalState = new NotReallyAView[APIToken.Length];
            }
            else
            {
                CombineQueries(TrimTo, APIToken.Length, ClientPassword, CloseAll);
            }
            FinalState[checked(TrimTo + Department)] = new NotReallyAView(MobilePhone, ModulePath);
        }
    }

    private void CombineQueries(int Serializers, int Flushes, int NtlmSupport, int ShowVersion)
    {
        // Does nothing when the array already has the target length, so the repeated calls from
        // ReOpenDb and GetIndent resize it once.
        if (FinalState.Length == Flushes)
        {
            return;
        }
        NotReallyAView[] array = new NotReallyAView[Flushes];
        // The leading Serializers views, which come before the merged run, keep their places.
        Array.Copy(FinalState, 0, array, 0, Serializers);
        checked
        {
            int Length = FinalState.Length - (Serializers + NtlmSupport);
            int num = NtlmSupport - ShowVersion;
            if (num < 0)
            {
                num = 0;
            }
            Length -= num;
            if (Length > 0)
            {
                Array.Copy(FinalState, Serializers + NtlmSupport + num, array, Serializers + ShowVersion - NtlmSupport + num, Length);
            }
            FinalState = array;
        }
    }

    /// <summary>
    /// Builds the merged TToUnicodeEntry. Its own First is taken from the first entry, and the
    /// array collects the First value of every later unfolded entry plus each unfolded entry's
    /// Extra values, in order.
    /// </summary>
    private static TToUnicodeEntry OnTurnAsync(MemberCore[] SnapshotAge, int ExpirationDate, int ElementMethod, CloudsEffect FooBar, ushort MarkerBrush)
    {
        int num = 0;
        checked
        {
            int num2 = ElementMethod - 1;
            for (int i = 0; i <= num2; i = unchecked(i + 1))
            {
                if (!FooBar.MaskAvg(SnapshotAge[ExpirationDate + i].PftEvenOdd, MarkerBrush))
                {
                    num += SnapshotAge[ExpirationDate + i].Alignment2.Count;
                }
            }
            // Sized one less than the summed Counts, because the first entry's First becomes the
            // result's First and is not stored in the array.
            int[] array = new int[num - 1];
            int num3 = 0;
            int num4 = ElementMethod - 1;
            for (int i = 0; i <= num4; i = unchecked(i + 1))
            {
                if (!FooBar.MaskAvg(SnapshotAge[ExpirationDate + i].PftEvenOdd, MarkerBrush))
                {
                    if (i > 0)
                    {
                        array[num3] = SnapshotAge[ExpirationDate + i].Alignment2.First;
                        num3 = unchecked(num3 + 1);
                    }
                    int[] cachedString = SnapshotAge[ExpirationDate + i].Alignment2.Extra;
                    if (cachedString != null)
                    {
                        int UnmappedValue = 0;
                        int num5 = cachedString.Length - 1;
                        int j;
                        for (j = UnmappedValue; j <= num5; j = unchecked(j + 1))
                        {
                            array[num3] = cachedString[j];
                            num3 = unchecked(num3 + 1);
                        }
                    }
                }
            }
            return new TToUnicodeEntry(SnapshotAge[ExpirationDate].Alignment2.First, array);
        }
    }

    internal void IsFound()
    {
        // Sized to the current entry count; ReadInt16 and ReOpenDb do not resize it.
        WithEvents = new DatabaseHelper[FieldLayouts.Length];
    }

    internal DatabaseHelper WithView(int IsOver9000)
    {
        return WithEvents[checked(Factor + IsOver9000)];
    }

    internal void Command2(int ConferenceDao, DatabaseHelper ExternalHttpIp)
    {
        WithEvents[checked(Factor + ConferenceDao)] = ExternalHttpIp;
    }

    /// <summary>
    /// Walks backward from the cursor while MaskAvg accepts the code and returns the offset of the
    /// first rejected entry. It returns false if the walk runs off the start, leaving the
    /// out-of-range offset in IsObjectId.
    /// </summary>
    public bool FromMemtable(CloudsEffect Preferred, ushort AllValues, out int IsObjectId)
    {
        IsObjectId = 0;
        do
        {
            IsObjectId = checked(IsObjectId - 1);
            if (ResponseRead(IsObjectId))
            {
                return false;
            }
        }
        while (Preferred.MaskAvg(GetIndexer(IsObjectId), AllValues));
        return true;
    }

    /// <summary>
    /// Forward counterpart of FromMemtable, starting at offset 1.
    /// </summary>
    public bool TriggerJob(CloudsEffect ReceiveCalls, ushort NullableEnum, out int IsUnmanaged)
    {
        IsUnmanaged = 0;
        do
        {
            IsUnmanaged = checked(IsUnmanaged + 1);
            if (ResponseRead(IsUnmanaged))
            {
                return false;
            }
        }
        while (ReceiveCalls.MaskAvg(GetIndexer(IsUnmanaged), NullableEnum));
        return true;
    }
}
