/*
 * Holds a list of drawing records of one type and keeps two flags about it. Aggregates is set only
 * by OpenBlock after sorting with the comparer in MediaElement, and is cleared by the constructor
 * and when TestRgbPercent appends. TheWriterDef is set by adding, inserting, replacing, sorting
 * and removing. The three pass-through methods call the same method on each item, from index 0 up.
 */
#nullable disable
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;
internal class ConstantExpr<T> where T : TDrawingRecord
{
    /// <summary>
    /// Items stay in insertion order until OpenBlock sorts them in place, and the indexer reads and
    /// writes this list directly by position.
    /// </summary>
    protected List<T> DefaultLines;
    protected IComparer<T> MediaElement;
    protected bool Aggregates;

    /// <summary>
    /// Set by every change; nothing here ever clears it.
    /// </summary>
    protected bool TheWriterDef;

    internal ConstantExpr()
    {
        Aggregates = false;
        DefaultLines = new List<T>();
    }

    /// <summary>
    /// An appended item can break the sorted order, so Aggregates is cleared here.
    /// </summary>
    internal void TestRgbPercent(T item)
    {
        DefaultLines.Add(item);
        Aggregates = false;
        TheWriterDef = true;
    }

    internal void GetFake(int index, T item)
    {
        DefaultLines.Insert(index, item);
        TheWriterDef = true;
    }

    protected void GetEndRegion(T item, int index)
    {
        DefaultLines[index] = item;
        TheWriterDef = true;
    }

    internal T this[int index]
    {
        get
        {
            return DefaultLines[index];
        }
        set
        {
            GetEndRegion(value, index);
        }
    }

    internal int Count
    {
        get 
        {
            return DefaultLines.Count;
        }
    }

    /// <summary>
    /// The number of items, under the name the lists built on this one read it.
    /// </summary>
    internal int ya0c1b7a44c604f8cba45d13a10f6b763 => Count;

    /// <summary>
    /// Each item receives the same range and arguments, and the loop reads Count on every pass.
    /// </summary>
    internal void TestExists(TXlsCellRange r, int p4, int p31, TCopyContext wb, bool p5)
    {
        for (int i = 0; i < Count; i++)
        {
            this[i].GetBottom(r, p4, p31, wb, p5);
        }
    }

    internal void ToInt32LE(TXlsCellRange range, int startCol, int endCol, TCopyContext w)
    {
        for (int i = 0; i < Count; i++)
        {
            this[i].NewString(range, startCol, endCol, w);
        }
    }

    internal void TestSerialize1(string sSheet, string sSheet2)
    {
        for (int i = 0; i < Count; i++)
        {
            this[i].TestTicks(sSheet, sSheet2);
        }
    }

    internal void OpenBlock()
    {
        DefaultLines.Sort(MediaElement);

        Aggregates = true;
        TheWriterDef = true;
    }

    internal void RemoveAt(int index)
    {
        DefaultLines.RemoveAt(index);
        TheWriterDef = true;
    }

    internal void Containing(T item)
    {
        // Removing an item leaves the order intact; like the other changes it sets TheWriterDef.
        if (DefaultLines.Remove(item)) TheWriterDef = true;
    }

}
