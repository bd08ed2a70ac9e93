/*
 * Deletes one column of cells over a span of rows by shifting the cells to its right leftward,
 * then records that shift. The constructor keeps the last row and decides whether the span covers
 * the whole sheet height. MoveViewDown moves the row and column by the offsets and clamps the rows
 * to the sheet. It then deletes the range and records in shifts a one-column leftward shift for
 * the affected rows.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 1591
    internal class ClassWithEnum : CallEmitter
    {
        internal int MdSpecialName;
        private readonly bool allRows;

        internal ClassWithEnum(int col, int depth, int lastRow, int row)
            : base(PdbFunction.VariableA, depth, col, row, col)
        {
            this.MdSpecialName = lastRow;
            // The span counts as all rows when depth is at most 1 and the last row reaches
            // MaxRowCount. In that case the delete always runs from row 1 to MaxRowCount, whatever
            // the offsets are.
            this.allRows = depth <= 1 && lastRow >= FlxConsts.MaxRowCount;
        }

        internal override void MoveViewDown(ExcelFile xls, ToolBarItem offsets, PowerSetting shifts)
        {
            int LocalTop = this.LogUsername;
            LocalTop = checked(LocalTop + offsets.SetterRole);
            // A row is first moved by SetterRole, and gets the extra BadXri only if it then lies
            // past FlagsOffset. For example, with LogUsername 10, SetterRole 3 and FlagsOffset 12,
            // the row becomes 13 and then 13 + BadXri.
            if (LocalTop > offsets.FlagsOffset) LocalTop = checked(LocalTop + offsets.BadXri);

            int LocalBottom = this.MdSpecialName;
            LocalBottom = checked(LocalBottom + offsets.SetterRole);
            if (LocalBottom > offsets.FlagsOffset) LocalBottom = checked(LocalBottom + offsets.BadXri);

            int LocalCol = this.TypeOfToken;
            LocalCol = checked(LocalCol + offsets.Refanyval);
            if (LocalCol > offsets.ErrorList) LocalCol = checked(LocalCol + offsets.MemberIdString);

            // Clamping keeps the rows inside 1..MaxRowCount, so an offset that pushes the range
            // off the sheet can't produce an invalid range.
            if (this.allRows || LocalTop < 1) LocalTop = 1;
            if (this.allRows || LocalBottom > FlxConsts.MaxRowCount) LocalBottom = FlxConsts.MaxRowCount;

            xls.DeleteRange(new TXlsCellRange(LocalTop, LocalCol, LocalBottom, LocalCol), TFlxInsertMode.ShiftRangeRight);
            // The recorded rows use only the SetterRole offset, not the BadXri adjustment or the
            // clamping. shifts is used without a null check, so callers must pass a non-null
            // value.
            checked { shifts.AcquireReader(-1, this.LogUsername + offsets.SetterRole, this.MdSpecialName + offsets.SetterRole, offsets.SetterRole); }
            shifts.ConfirmSend = checked(shifts.ConfirmSend - 1);
        }
    }
}
