/*
 * Row state with a fixed row count in which every value is null for any row or column. MoveFirst
 * and MoveNext do nothing, so Position is never moved here; LateBoundCtor creates it.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ReaderNode : VirtualDataTableState
    {
        private readonly int FixedRowCount;

        public ReaderNode(VirtualDataTable aTableData, int aRowCount)
            : base(aTableData)
        {
            FixedRowCount = aRowCount;
        }

        public override int RowCount
        {
            get { return FixedRowCount; }
        }

        public override object GetValue(int aColumn)
        {
            return null;
        }

        public override object GetValue(int aRow, int aColumn)
        {
            return null;
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
    }
}
