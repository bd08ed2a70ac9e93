/*
 * Holds the data for template actions that run after the rest of a band is filled. TWaitingCoords
 * packs offsets and sizes into one argument for Execute. TDeferredAction keeps the band type and
 * the cell where an action sits, and turns the band type into an insert mode.
 * TDeferredActionComparer sorts actions top to bottom and then left to right.
 */
using System;
using FlexCel.Core;
using System.Security;

namespace FlexCel.Report
{
    /// <summary>
    /// Plain holder for six integers, passed as one object so that Execute takes a single argument.
    /// </summary>
    internal class TWaitingCoords 
    {
        internal int RowOffset;
        internal int ColOffset;
        internal int InternalRows;
        internal int InternalColumns;
        internal int RowsInMaster;
        internal int ColumnsInMaster;

        internal TWaitingCoords(int aRowOffset, int aColOffset, int aInternalRows, int aInternalColumns, int aRowsInMaster, int aColumnsInMaster)
        {
            RowOffset = aRowOffset;
            ColOffset = aColOffset;
            InternalRows = aInternalRows;
            InternalColumns = aInternalColumns;
            RowsInMaster = aRowsInMaster;
            ColumnsInMaster = aColumnsInMaster;
        }
    }
    internal abstract class TDeferredAction: ITemplateItem
    {
        internal TBandType BandType;
     

        /// <summary>
        /// Each subclass does its work here, given the source book, the band's coordinates and the
        /// band.
        /// </summary>
        internal abstract void Execute(ExcelFile aBookSrc, TWaitingCoords ibm, TBand ar);

        /// <summary>
        /// Only FullColumns shifts whole columns; RowRange and ColumnRange shift just the range;
        /// the two NoInsert types use None modes; every other band type falls through to
        /// ShiftRowDown.
        /// </summary>
        internal TFlxInsertMode GetInsertMode
        {
            get
            {
                switch(BandType)
                {
                    case TBandType.FullColumns:
                        return TFlxInsertMode.ShiftColRight;
                    case TBandType.RowRange:
                        return TFlxInsertMode.ShiftRangeDown;
                    case TBandType.ColumnRange:
                        return TFlxInsertMode.ShiftRangeRight;
                    case TBandType.ColumnsNoInsert:
                        return TFlxInsertMode.NoneRight;
                    case TBandType.RowsNoInsert:
                        return TFlxInsertMode.NoneDown;
                    default:
                        return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

        /// <summary>
        /// FRow and FCol are read through both Row/Col and the ITemplateItem Y1/X1, so the two
        /// views always agree; RowPos and ColPos are only for subclasses.
        /// </summary>
        protected int FRow;
        protected int FCol;
        protected int RowPos;
        protected int ColPos;

        public int Row
        {
            get {return FRow;}
  
        }

        public int Col
        {
            get {return FCol;}
           
        }

        int ITemplateItem.Y1
        {
            get {return FRow;}
        }

        int ITemplateItem.X1
        {
            get {return FCol;}
        }

  

        internal TDeferredAction(TBandType aBandType, int aRow, int aCol, int aRowPos, int aColPos) 
        {
            BandType = aBandType;
            FRow = aRow;
            FCol = aCol;
            RowPos = aRowPos;
            ColPos = aColPos;
        }

 
    }

    internal class TDeferredActionComparer: System.Collections.Generic.IComparer<TDeferredAction>
    {
        /// <summary>
        /// A null action sorts before any other, and two nulls are equal; actions at (3,5), (3,7)
        /// and (4,1) come out in that order.
        /// </summary>
        public int Compare(TDeferredAction a, TDeferredAction b)
        {
            if (a == null)
            {
                if (b == null) return 0;
                return -1;
            }

            if (b == null) return 1;
            if (a.Row != b.Row) return a.Row.CompareTo(b.Row);

            return a.Col.CompareTo(b.Col);
        }
    }
}
