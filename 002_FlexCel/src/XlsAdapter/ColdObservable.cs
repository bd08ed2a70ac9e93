/*
 * Wraps a list of items and keeps two flags about it: Super is set after ResolveTypeOf sorts the
 * list and is cleared by NewAlpha's append, while Geometries records that the list has changed.
 * Items are added, inserted, replaced and removed through these methods, and every one of them
 * sets Geometries. FromObject and TestSizeAndAll pass the same range and arguments to each item in
 * list order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ColdObservable<T> where T : SourceClass
    {
        internal ColdObservable()
        {
            Super = false;
            ColumnContext = new List<T>();
        }

        internal void NewAlpha(T NewItems)
        {
            ColumnContext.Add(NewItems);
            // An appended item can land out of order, so the sorted flag is dropped here.
            Super = false;
            Geometries = true;
        }

        internal void GetRole(int CanSeek, T ShowEndOfLine)
        {
            ColumnContext.Insert(CanSeek, ShowEndOfLine);
            Geometries = true;
        }

        protected void NotJson3(T TargetFolder, int ShortValue)
        {
            ColumnContext[ShortValue] = TargetFolder;
            Geometries = true;
        }

        protected List<T> ColumnContext;

        /// <summary>
        /// Writes go through NotJson3, so assigning by index also marks the list as changed.
        /// </summary>
        internal T this[int UrlPrefix]
        {
            get
            {
                return ColumnContext[UrlPrefix];
            }
            set
            {
                NotJson3(value, UrlPrefix);
            }
        }

        internal int BsonNull { get { return ColumnContext.Count; } }

        internal void FromObject(TXlsCellRange SomeValuefff, int ListItemText, int HttpForbidden, Murmur2Unsafe PackageId, bool Signum)
        {
            for (int i = 0; i < BsonNull; i++)
            {
                // Items are visited by index from the first to the last; BsonNull is read again on
                // every pass of the loop.
                this[i].IsChildChainOf(SomeValuefff, ListItemText, HttpForbidden, PackageId, Signum);
            }
        }
        internal void TestSizeAndAll(TXlsCellRange CompletedTask, int BuiltinTypes, int HeadRevision, Murmur2Unsafe RewriteHtml)
        {
            for (int i = 0; i < BsonNull; i++)
            {
                this[i].MatchThis(CompletedTask, BuiltinTypes, HeadRevision, RewriteHtml);
            }
        }

        /// <summary>
        /// List.Sort with a null comparer falls back to the default comparer for T, which throws
        /// InvalidOperationException when T has no default ordering.
        /// </summary>
        protected IComparer<T> EmptyStream;

        protected bool Super;

        protected bool Geometries;

        internal void ResolveTypeOf()
        {
            ColumnContext.Sort(EmptyStream);
            Super = true;
            Geometries = true;
        }

        internal void WriteType(int UseProperties)
        {
            ColumnContext.RemoveAt(UseProperties);
            Geometries = true;
        }

        internal void AddToArchive(T CollectionName)
        {
            // The changed flag is set only when an equal item was actually found and removed.
            if (ColumnContext.Remove(CollectionName)) Geometries = true;
        }
    }
}
