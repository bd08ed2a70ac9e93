/*
 * Stores per-entry report data: a hyperlink, a cell range, three cell values and an integer tag.
 * SymWriter keeps these entries in insertion order behind an index. Disposing a SymWriter disposes
 * each entry, and each entry disposes its non-null cell values once, guarded by its own flag.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Report
{
    internal class ListingContext : IDisposable
    {
        private readonly THyperLink hyperLink;
        private readonly FlexCel.Core.TXlsCellRange cellRange;

        internal readonly TOneCellValue HasAggregate;

        internal readonly TOneCellValue Strong;
        internal readonly TOneCellValue Violet;

        internal readonly int JsonEncoded;
        
        private bool disposed;

        internal ListingContext(THyperLink link, FlexCel.Core.TXlsCellRange range, TOneCellValue value1, TOneCellValue value2, TOneCellValue value3, int tag)
        {
            hyperLink = link;
            cellRange = range;
            HasAggregate = value1;
            Strong = value2;
            Violet = value3;
            JsonEncoded = tag;
        }

        /// <summary>
        /// Returns a clone so callers can change the link without altering the stored one; null
        /// when there is no link.
        /// </summary>
        internal THyperLink GenLocal()
        {
            if (hyperLink == null) return null;
            
            return (THyperLink)hyperLink.Clone();
        }

        /// <summary>
        /// Offsets are added to the stored range's top-left before calling Offset; for a range
        /// starting at row 5, column 2 with offsets 3 and 1, Offset receives 8 and 3.
        /// </summary>
        internal TXlsCellRange GetFirstLine(int rowOffset, int colOffset)
        {
            return cellRange.Offset(cellRange.Top + rowOffset, cellRange.Left + colOffset);
        }

  

        #region IDisposable Members

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposed)
            {                
                if (disposing)
                {
                    if (HasAggregate != null) HasAggregate.Dispose();
                    if (Strong != null) Strong.Dispose();
                    if (Violet != null) Violet.Dispose();
                }
                disposed = true;
            }
        }

        public void Dispose()
        {            
            Dispose(true);
        }

        #endregion
    }

    internal class SymWriter : IDisposable
    {
        private bool disposed;

        private readonly List<ListingContext> items = new System.Collections.Generic.List<ListingContext>();

        /// <summary>
        /// Wraps the arguments in a new entry and appends it; entries are never removed.
        /// </summary>
        internal void AddIfNotNull(THyperLink link, FlexCel.Core.TXlsCellRange range, TOneCellValue value1, TOneCellValue value2, TOneCellValue value3, int tag)
        {
            items.Add(new ListingContext(link, range, value1, value2, value3, tag));
        }
        
        internal int LineHeight
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Indexes run from 0 to LineHeight-1; the list throws ArgumentOutOfRangeException outside
        /// that range.
        /// </summary>
        internal ListingContext this[int index]      
        {           
            get
            {
                return (ListingContext)items[index];
            }
        }

        #region IDisposable Members
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Null slots are skipped; each entry guards against being disposed twice.
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i] != null) items[i].Dispose();
                    }
                }
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
