/*
 * Generic list of MvxBindingMode items with an optional comparer and two flags. RealmLabel says
 * the list is sorted by D2sLookupY, and ContinuePrompt says the list changed since a subclass last
 * cleared it, as CalendarEvent.TrimRight does. Every mutator sets ContinuePrompt and appending
 * clears RealmLabel, so searching subclasses check RealmLabel and call KeyEquals first. The three
 * loop methods pass their arguments to each item in list order.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class ServiceEvent<T> where T : MvxBindingMode
{
    protected List<T> NameSymbolPat;
    protected IComparer<T> D2sLookupY;
    protected bool RealmLabel;
    protected bool ContinuePrompt;

    internal ServiceEvent()
    {
        RealmLabel = false;
        NameSymbolPat = new List<T>();
    }

    internal void DoResolveCore(T Value)
    {
        // An appended item can land out of order, so the sorted flag is cleared.
        NameSymbolPat.Add(Value);
        RealmLabel = false;
        ContinuePrompt = true;
    }

    internal void OnShown(int Index, T Value)
    {
        NameSymbolPat.Insert(Index, Value);
        this.ContinuePrompt = true;
    }

    protected void FindField(T Value, int Index)
    {
        NameSymbolPat[Index] = Value;
        this.ContinuePrompt = true;
    }

    internal T this[int Index]
    {
        get { return NameSymbolPat[Index]; }
        set { FindField(value, Index); }
    }

    internal int Javascript
    {
        get { return NameSymbolPat.Count; }
    }

    internal void ForOpenType(TXlsCellRange range, int cellFormatId, int cellType, CreateBug create, bool recalc)
    {
        for (int i = 0; i < Javascript; i++)
        {
            this[i].FindIdMember(range, cellFormatId, cellType, create, recalc);
        }
    }

    internal void GetTypeKind(TXlsCellRange range, int cellFormatId, int cellType, CreateBug create)
    {
        for (int i = 0; i < Javascript; i++)
        {
            this[i].NextOne(range, cellFormatId, cellType, create);
        }
    }

    internal void GetResolver(string sheetFrom, string sheetTo)
    {
        for (int i = 0; i < Javascript; i++)
        {
            this[i].ActiveFormTest(sheetFrom, sheetTo);
        }
    }

    internal void KeyEquals()
    {
        // When D2sLookupY is null, the sort uses the default ordering; ContinuePrompt is set
        // because sorting can move items.
        NameSymbolPat.Sort(D2sLookupY);
        RealmLabel = true;
        ContinuePrompt = true;
    }

    internal void TestNotEmpty(int Index)
    {
        NameSymbolPat.RemoveAt(Index);
        ContinuePrompt = true;
    }

    internal void TestProjection(T Value)
    {
        // Removing an item keeps the sorted flag, because the order of the rest is kept.
        NameSymbolPat.Remove(Value);
        ContinuePrompt = true;
    }
}
