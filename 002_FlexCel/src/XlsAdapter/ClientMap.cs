/*
 * Implements a drawing-group record that holds two 32-bit counters in its data: an object count at
 * offset 0 and an object number at offset 4. Each instance registers as the single ListParent of
 * its InlineField on construction or copy, and clears it on Close2. AddRelease and WriteFile raise
 * and lower the count together with the group cache's LazyCollection, passing PeekFirst() as the
 * key.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class ClientMap: TDrawingDataRecord
{
    internal ClientMap(TDrawingRecordHeader fieldsInitSettings, TDrawingGroupCache nonVirtMethod, TDrawingContext methodRefEntity, TContainerRecord constructorOwner): 
        base(fieldsInitSettings, nonVirtMethod, methodRefEntity, constructorOwner)
    {
        Alternating();
    }

    /// <summary>
    /// Allows at most one such record per InlineField: the first one claims ListParent, and any
    /// later one raises ErrDgDuplicated. Both constructors and the copy call this.
    /// </summary>
    private void Alternating()
    {
        if (InlineField.ListParent == null)
            InlineField.ListParent = this;
        else
            XlsMessages.ThrowException(XlsErr.ErrDgDuplicated, new object[] {});
    }

    /// <summary>
    /// The header's instance field is endOfRecord shifted left four bits (3 gives 48), and the data
    /// is 8 bytes. The count starts as readDataSize and the object number as numberOfObj + 1.
    /// </summary>
    internal ClientMap(long readDataSize, int endOfRecord, long numberOfObj, TDrawingGroupCache nonVirtMethod, TDrawingContext methodRefEntity, TContainerRecord constructorOwner) : 
        base(new TDrawingRecordHeader(endOfRecord << 4, 61448, 8), nonVirtMethod, methodRefEntity, constructorOwner)
    {
        Alternating();

        FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, readDataSize);
        FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4, numberOfObj + 1);
        ExtensionsOnly = OsFlavor;
    }

    /// <summary>
    /// The group cache is notified through TestCopyTo before the base close. ListParent is released
    /// last so that a later record of this type can register in the same context.
    /// </summary>
    internal override void Close2()
    {
        NullRoleId.LazyCollection.TestCopyTo(PeekFirst());
        base.Close2();
        InlineField.ListParent = null;
    }

    /// <summary>
    /// The copy starts with a count of 0, and the group cache issues it a fresh id and last number
    /// through SetNewTime. The id is stored shifted like the constructor's header field (2 gives
    /// 32), and the object number becomes lastNumObj + 1.
    /// </summary>
    protected override TDrawingRecord GetTestBitmap(int hashCode, int cS, TDrawingContext mClassNames, TDrawingGroupCache lastCreated, TCopyContext method)
    {
        ClientMap newEl = (ClientMap)base.GetTestBitmap(hashCode, cS, mClassNames, lastCreated, method);
        newEl.Alternating();

        FlexCel.Core.ByteArrayConverter.SetUInt32(newEl.Subscribed, 0, 0);
        int TheID;
        long lastNumObj;
        newEl.NullRoleId.LazyCollection.SetNewTime(out TheID, out lastNumObj);
        newEl.IsAssigned = (int) TheID << 4;
        FlexCel.Core.ByteArrayConverter.SetUInt32(newEl.Subscribed, 4, lastNumObj + 1);
        return newEl;
    }

    internal long AddRelease() //adds an object to the dictionary and return the objnum.
    {
        // The count goes up before the group cache is asked. The cache's CopyDivRem receives the
        // current value at offset 4, and its answer replaces that value and is returned.
        FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, 0, 1); //increment 1 obj

        long newObj = FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 4);
        long newLastObj = NullRoleId.LazyCollection.CopyDivRem(PeekFirst(), newObj);
        FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4,  newLastObj);

        return newLastObj;
    }

    /// <summary>
    /// Undoes AddRelease's count: the count is decremented and the group cache's InitFromBundle is
    /// called with the same PeekFirst() key.
    /// </summary>
    internal void WriteFile()
    {
        FlexCel.Core.ByteArrayConverter.AddUInt32(Subscribed, 0, -1);
        NullRoleId.LazyCollection.InitFromBundle(PeekFirst());
    }


}
}
