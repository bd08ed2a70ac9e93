/*
 * Holds a list of nullable MvxBindingMode entries and a flag, Int32Null, that only TestParam sets,
 * after sorting. Appending, setting and swapping clear the flag. Commands2 sorts only when the
 * flag is clear, then binary-searches with the default ordering and returns either the match or
 * the insertion point. Replacing or removing an entry calls SetAlignment on the entry that leaves,
 * and the bulk methods pass ParseFile, StartSTATask or SetAlignment to each non-null entry.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal class Input1Checker
{
    protected List<MvxBindingMode?> Lookup95;
    protected bool Int32Null;

    internal Input1Checker()
    {
        Int32Null = false;
        Lookup95 = new List<MvxBindingMode?>();
    }

    internal void AsHandled()
    {
        // Calls SetAlignment on every non-null entry but leaves all entries in the list.
        for (int i = 0; i < this.IdProperty; i++)
        {
            if (this[i] != null)
            {
                this[i].SetAlignment();
            }
        }
    }

    internal void IgnoreProperty(MvxBindingMode? Value)
    {
            Lookup95.Add(Value);
            Int32Null = false;
    }

    internal void Notify(int Index, MvxBindingMode? Value)
    {
            Lookup95.Insert(Index, Value);
    }

    protected void AcquireChunk(MvxBindingMode? Value, int Index)
    {
        // The old non-null value is released with SetAlignment before it is overwritten, and the
        // sorted flag is dropped because the new value may be out of order.
        if (Lookup95[Index] != null)
        {
            Lookup95[Index].SetAlignment();
        }

        Lookup95[Index] = Value;
        Int32Null = false;
    }

    internal MvxBindingMode? this[int Index]
    {
        // A negative index is clamped to 0, so this[-1] reads the first entry; the setter does no
        // clamping.
        get { return Lookup95[Index < 0 ? 0 : Index]; }
        set { AcquireChunk(value, Index); }
    }

    internal void OnStepComplete(int Index1, int Index2)
    {
            var temp = Lookup95[Index1];
            Lookup95[Index1] = Lookup95[Index2];
            Lookup95[Index2] = temp;
            // A swap can break the order, so the sorted flag is cleared.
            Int32Null = false;
    }

    internal int IdProperty
    {
        get { return this.Lookup95.Count; }
    }

    internal void TestParam()
    {
        this.Lookup95.Sort();
        Int32Null = true;
    }

    internal bool Commands2(MvxBindingMode Bar, out int Index)
    {
        if (!Int32Null)
        {
            TestParam();
        }

        // A null comparer means the default ordering, which TestParam also sorted with, so the
        // search agrees with the sort.
        Index = this.Lookup95.BinarySearch(0, Lookup95.Count, Bar, null);
        var ret = Index >= 0;
        if (Index < 0)
        {
            Index = ~Index;
        }

        return ret;
    }

    internal void AddKeyword(MessageOpcode? IsCompound, AMapEntry? Tracks, LeafFriendCls? CanToggle)
    {
        for (var i = 0; i < this.IdProperty; i++)
        {
            if (Lookup95[i] == null)
            {
                continue;
            }

            Lookup95[i].ParseFile(IsCompound, Tracks, CanToggle);
        }
    }

    internal void SetRefValue(int PointsToRow, int PointsToCol, Input1Checker? MetaWriteRole, MongoMessage? DialogType, GlowData? PictureUrl, CreateBug? Immediate)
    {
        if (MetaWriteRole == null)
        {
            return;
        }

        // Copying from the same list would append to the list being walked, and IdProperty would
        // grow at every step, so this case is raised as an internal error.
        if (MetaWriteRole.Lookup95 == this.Lookup95)
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
        }

        // Each source entry goes through GetPort with the row and column offsets and is appended,
        // so the copies follow any entries already here.
        for (var i = 0; i < MetaWriteRole.IdProperty; i++)
        {
            //arrays must be formulas, so we can always just copy them.
            IgnoreProperty(MvxBindingMode.GetPort(MetaWriteRole[i], PointsToRow, PointsToCol, DialogType, PictureUrl, Immediate));
        }
    }

    internal long BuildException()
    {
        long ret = 0;
        for (int i = 0; i < this.IdProperty; i++)
        {
            // Like the other loops, this one skips nulls.
            if (Lookup95[i] != null)
            {
                ret += Lookup95[i].StartSTATask();
            }
        }
        return ret;
    }

    internal void WriteOpCode(int Index)
    {
        // The entry is read before RemoveAt and released afterwards, so it must not be null at
        // Index.
        MvxBindingMode Record = Lookup95[Index];
        this.Lookup95.RemoveAt(Index);
        Record.SetAlignment();
    }

    internal void InitProperties(MvxBindingMode Record)
    {
        // Removes the first equal entry, if any; SetAlignment runs on Record whether or not it was
        // found.
        this.Lookup95.Remove(Record);
        Record.SetAlignment();
    }

    internal int OnExecuteAsync(MvxBindingMode Record)
    {
        // Returns -1 when Record is not in the list.
        return this.Lookup95.IndexOf(Record);
    }
}
