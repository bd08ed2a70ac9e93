/*
 * Two deletion kinds built on AXmlAttribute, plus a comparer that orders them by Top and then
 * Left. ElementAccess deletes a horizontal span of one row, and ExitCommand deletes a vertical
 * span of one column. Each shifts its coordinates by the FoeList offset, widens the span to the
 * sheet edge when locked, deletes the range, then updates the named-range holder and decrements
 * its counter.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report

{
    internal class LeafProc : IComparer<AXmlAttribute>
    {
        public int Compare(AXmlAttribute x, AXmlAttribute y)
        {
            if (x.AsOfUtc != y.AsOfUtc)
            {
                return (x.AsOfUtc).CompareTo(y.AsOfUtc);
            }

            return (x.NoEncryption).CompareTo(y.NoEncryption);
        }
    }

    internal class ElementAccess : AXmlAttribute
    {
        internal int Column;
        private readonly bool LockedMode;

        /// <summary>
        /// Top and Bottom are both aRow, Left is aColumn and Right is aHandle, while the end column
        /// is kept in Column. LockedMode holds when the span starts at column 1 or earlier and
        /// reaches MaxColCount, meaning a full-width row.
        /// </summary>
        internal ElementAccess(int aRow, int aColumn, int aCount, int aHandle)
            : base(SortHelpers.QueryProcess, aRow, aColumn, aRow, aHandle)
        {
            Column = aCount;
            LockedMode = aColumn <= 1 && !(aCount < FlxConsts.MaxColCount);
        }

        internal override void AssertJson(ExcelFile aXls, FoeList aOffset, MyResources aNR)
        {
            // For example, with Top 5, offset Row 10, MaxRow 12 and Length 3, 15 is past 12, so
            // the row becomes 18.
            int aTop = Top + aOffset.Row;
            if (aTop > aOffset.MaxRow) aTop += aOffset.Length;
            int aLeft = NoEncryption + aOffset.Column;
            if (aLeft > aOffset.MaxCol) aLeft += aOffset.ColLength;
            int aRight = Column + aOffset.Column;
            if (aRight > aOffset.MaxCol) aRight += aOffset.ColLength;

            if (LockedMode || aLeft < 1) aLeft = 1; //we can't assume some datarow had a real value here.
            if (LockedMode || aRight > FlxConsts.MaxColCount) aRight = FlxConsts.MaxColCount; //we can't assume some datarow had a real value here.

            aXls.DeleteRange(new TXlsCellRange(aTop, aLeft, aTop, aRight), TFlxInsertMode.ShiftRangeDown);
            // The named-range update receives the offset columns without the extra ColLength shift
            // applied above.
            aNR.SwitchMode5(-1, NoEncryption + aOffset.Column, Column + aOffset.Column, aOffset.Column);
            aNR.SelectVarCount--;
        }
    }

    internal class ExitCommand : AXmlAttribute
    {
        internal int Row;
        private readonly bool Locked;

        /// <summary>
        /// Top is aTop, Left and Right are aColumn, and Bottom is aHandle, while the end row is
        /// kept in Row. The range is locked when it starts at row 1 or earlier and reaches
        /// MaxRowCount.
        /// </summary>
        internal ExitCommand(int aColumn, int aTop, int aRow, int aHandle)
            : base(SortHelpers.NoSpec, aTop, aColumn, aHandle, aColumn)
        {
            Row = aRow;
            Locked = aTop <= 1 && !(aRow < FlxConsts.MaxRowCount);
        }

        internal override void AssertJson(ExcelFile aXls, FoeList aOffset, MyResources aNR)
        {
            int aTop = Top + aOffset.Row;
            if (aTop > aOffset.MaxRow) aTop += aOffset.Length;
            int aBottom = Row + aOffset.Row;
            if (aBottom > aOffset.MaxRow) aBottom += aOffset.Length;
            // The column comes from Right, which the constructor set to aColumn, the same value as
            // Left.
            int aLeft = Right + aOffset.Column;
            if (aLeft > aOffset.MaxCol) aLeft += aOffset.ColLength;

            if (Locked || aTop < 1) aTop = 1; //we can't assume some datarow had a real value here.
            if (Locked || aBottom > FlxConsts.MaxRowCount) aBottom = FlxConsts.MaxRowCount; //we can't assume some datarow had a real value here.

            aXls.DeleteRange(new TXlsCellRange(aTop, aLeft, aBottom, aLeft), TFlxInsertMode.ShiftRangeRight);
            aNR.FreeResult(-1, Top + aOffset.Row, Row + aOffset.Row, aOffset.Row);
            aNR.ReferenceRef--;
        }
    }
}
