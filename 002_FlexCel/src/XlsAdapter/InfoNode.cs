/*
 * Stores drawing records in a list that is sorted on demand for lookups. PlusRole marks the list
 * as sorted: SetCurrentTool sets it, while appending, replacing and swapping clear it, and
 * ParseArray sorts first whenever it is clear. Replacing or removing a record calls Close2 on the
 * record that leaves the list, and DoSquare calls it on every non-null record.
 */
#nullable disable
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

/// <summary>
/// A list of items that can be sorted and binary searched.
/// </summary>
internal class InfoNode
{
    protected List<TDrawingRecord> SEMICOLON;
    protected bool PlusRole;

    internal InfoNode()
    {
        PlusRole = false;
        SEMICOLON = new List<TDrawingRecord>();
    }

    internal void DoSquare()
    {
        for (int i = 0; i < _count; i++)
        {
            if (this[i] != null) this[i].Close2();
        }
    }

    internal void UnDeleteFolder(TDrawingRecord item)
    {
        SEMICOLON.Add(item);
        PlusRole = false;
    }


    internal void Exactly(int index, TDrawingRecord item)
    {
        SEMICOLON.Insert(index, item);
    }

    protected void X64Module(TDrawingRecord item, int index)
    {
        // The displaced record is closed before it is overwritten, and a null slot is simply
        // replaced.
        if (SEMICOLON[index] != null) SEMICOLON[index].Close2();
        SEMICOLON[index] = item;
        PlusRole = false;
    }

    internal TDrawingRecord this[int index]
    {
        get
        {
            if (index < 0) return SEMICOLON[0]; //Negative indexes read as 0
            return SEMICOLON[index];
        }
        set
        {
            X64Module(value, index);
        }
    }



    internal void GetBaseMembers(int number1, int number2)
    {
        TDrawingRecord tmp = SEMICOLON[number1];
        SEMICOLON[number1] = SEMICOLON[number2];
        SEMICOLON[number2] = tmp;
        PlusRole = false;
    }

    internal int _count
    {
        get { return SEMICOLON.Count; }
    }

    internal void SetCurrentTool()
    {
        SEMICOLON.Sort();
        PlusRole = true;
    }


    internal bool ParseArray(TDrawingRecord item, out int index)
    {
        if (!PlusRole)
        {
            SetCurrentTool();
        }

        // BinarySearch with a null comparer uses the same default order as Sort. A miss returns
        // the complement of the insertion point, so -3 becomes index 2 and the method returns
        // false.
        index = SEMICOLON.BinarySearch(0, SEMICOLON.Count, item, null);
        Boolean exactMatch = index >= 0;

        if (index < 0)
        {
            index = ~index;
        }
        return exactMatch;
    }

    internal void TryHandleCut(IXlsStreamWriter oleContainer, TSaveData xlsFile, DummyTool backup)
    {
        for (int i = 0; i < _count; i++)
        {
            if (SEMICOLON[i] != null)
            {
                SEMICOLON[i].TestAddGet(oleContainer, xlsFile, backup);
            }
        }
    }

    internal void BaseImplements(int sSourceRow, int newRowIndex, InfoNode source, TDrawingContext xls, TDrawingGroupCache pdfFile, TCopyContext wb)
    {
        if (source == null) return;

        // Copying a list into itself would keep growing it while the loop reads it, so that case
        // throws.
        if (source.SEMICOLON == SEMICOLON) XlsMessages.ThrowException(XlsErr.ErrInternal);

        for (int i = 0; i < source._count; i++)
        {
            // Each source record is copied through CallInGuard with the row arguments and then
            // appended, which clears PlusRole.
            UnDeleteFolder(TDrawingRecord.CallInGuard(source[i], sSourceRow, newRowIndex, xls, pdfFile, wb));
        }
    }

    internal long NewBrowser()
    {
        long toRet = 0;
        for (int i = 0; i < _count; i++)
        {
            // Null items are skipped, as in the loops above.
            if (SEMICOLON[i] != null) toRet += SEMICOLON[i].ToPerson();
        }
        return toRet;
    }

    internal void SetIsEnabled(int index)
    {
        var c = SEMICOLON[index];
        SEMICOLON.RemoveAt(index);
        c.Close2();
    }

    internal void GetParent(TDrawingRecord centerCell)
    {
        SEMICOLON.Remove(centerCell);
        centerCell.Close2();
    }

    /// <summary>
    /// Returns -1 when the record is not in the list.
    /// </summary>
    internal int TryDeleteTopic(TDrawingRecord centerCell)
    {
        return SEMICOLON.IndexOf(centerCell);
    }

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal int p9851b6453f5d40edb1c6e2a6d281ce89 { get { return _count; } }
    #endregion

    /// <summary>
    /// The number of records, under the name a sheet's drawing uses.
    /// </summary>
    internal int DumpHandlers => _count;
    internal int intervalClass => _count;
    internal int Count => _count;
}
