/*
 * Keeps TClientData objects in a ConstantExpr list and offers lookup by Handle through a
 * dictionary that is built lazily. TargetBinding counts the leading list entries already in the
 * dictionary, so NoGrouping adds only the items appended since its last call. DllMethod drops an
 * item from both the list and the dictionary. The loops forward calls either to each item's
 * Thisadjust or to the list's own per-item methods.
 */
#nullable disable
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;
internal class NewInitialize
{
    private readonly ConstantExpr<TClientData> HttpPath;

    private Dictionary<int, TClientData> TfEofPosition;
    private int TargetBinding;
    private readonly Lock ReplicaNumber = new();//This will make the class thread safe, but only if we only read from it after a certain point.

    internal NewInitialize()
    {
        HttpPath = new ConstantExpr<TClientData>();
    }

    internal void ReadData(TClientData item)
    {
        HttpPath.TestRgbPercent(item);
    }

    internal void ShowPreview()
    {
        for (int i = 0; i < HttpPath.Count; i++)
        {
            HttpPath[i].Thisadjust.InsertLayer();
        }
    }

    internal void PeekObject(TCopyContext wb)
    {
        for (int i = 0; i < HttpPath.Count; i++)
        {
            HttpPath[i].Thisadjust.ShowInternal(wb);
        }
    }

    internal void TestAppend(TNameUsageMap options)
    {
        for (int i = 0; i < HttpPath.Count; i++)
        {
            HttpPath[i].Thisadjust.Process1(options);
        }
    }

    public int Count
    {
        get
        {
            return HttpPath.Count;
        }
    }

    /// <summary>
    /// The number of objects, under the name a sheet's drawing reads it by.
    /// </summary>
    internal int c9cf721bf90764ca0ad4a00e9190720f3 => Count;

    internal void NullTextReader(TXlsCellRange r, int p4, int p31, TCopyContext wb, bool p5)
    {
        HttpPath.TestExists(r, p4, p31, wb, p5);
    }

    internal void VisitFieldSig(TXlsCellRange r, int p4, int c, TCopyContext wb)
    {
        HttpPath.ToInt32LE(r, p4, c, wb);
    }

    internal void MixinsArgs(string sSheet, string sSheet2)
    {
        HttpPath.TestSerialize1(sSheet, sSheet2);
    }

    internal void DllMethod(TClientData item)
    {
        // A null item is ignored and changes no state.
        if (item == null) return;
        HttpPath.Containing(item);

        if (TfEofPosition != null)
        {
            TfEofPosition.Remove(item.Handle);
        }
        if (TargetBinding > 0) TargetBinding--;
    }

    internal TClientData this[int index]
    {
        get
        {
            return HttpPath[index];
        }
    }

    internal TClientData NoGrouping(int handle)
    {
        lock (ReplicaNumber)
        {
            if (TfEofPosition == null) TfEofPosition = new Dictionary<int, TClientData>();

            // With 5 items and TargetBinding 3, indexes 4 and 3 are added and TargetBinding
            // becomes 5. When two new items share a handle, the one at the lower index is stored
            // last and kept.
            for (int i = HttpPath.Count - 1; i >= TargetBinding; i--)
            {
                TfEofPosition[HttpPath[i].Handle] = HttpPath[i];
            }
            TargetBinding = HttpPath.Count;
        }

        TClientData toRet;
        // The lookup happens outside the lock, and an unknown handle gives null.
        if (TfEofPosition.TryGetValue(handle, out toRet)) return toRet;
        return null;
    }
}
