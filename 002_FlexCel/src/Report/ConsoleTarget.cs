/*
 * Base for report operations that act on a cell range given by an expression, which evaluates to
 * either a named range or an A1-style reference. WriteBlock turns that value into first and last
 * rows, columns and sheets plus an absolute flag for each edge, and OnViewCreate shifts the
 * non-absolute edges by the offsets of a LightenBlendOp. When the expression is a single error
 * value it is resolved once in the constructor; otherwise it is kept and re-resolved on every
 * OnViewCreate call. Dispose releases the kept expression.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Report
{

    /// <summary>
    /// An abstract class where all update and copy operations are based.
    /// </summary>
    internal abstract class ConsoleTarget : ServiceBuilder, IDisposable
    {
        /// <summary>
        /// Null unless the reference must be re-read before each shift; stays null when none was
        /// given or when the constructor resolved it at once.
        /// </summary>
        [Borrower]
        protected TOneCellValue PropertySender;
        protected int LastRow;
        protected int LastCol;
        /// <summary>
        /// Sheet span of the reference; -1 when the reference names no sheet or the named range
        /// lies on the active sheet, which the delete operation treats as acting on the active
        /// sheet.
        /// </summary>
        protected int FirstSheet;
        protected int LastSheet;
        /// <summary>
        /// When an absolute flag is set, OnViewCreate leaves that edge where it is instead of
        /// shifting it.
        /// </summary>
        protected bool RowAbsolute;
        protected bool ColAbsolute;
        protected bool LastRowAbsolute;
        protected bool LastColAbsolute;
        internal ConsoleTarget(TOneCellValue PropertySender, NullIdentifier Checksum, int StartPos, int XmlMode):base(Checksum, 0, 0, StartPos, XmlMode)
        {
            if (PropertySender != null)
            {
                // A value with exactly one entry that is an error is resolved right away and not
                // stored, so OnViewCreate will not evaluate it again.
                if (PropertySender.IsNotPublic == 1 && PropertySender[0].ClaimedIdLabel == TValueType.Error)
                {
                    WriteBlock(PropertySender);
                    return;
                }
                this.PropertySender = PropertySender;
            }
        }
    
        protected void WriteBlock(TOneCellValue Path)
        {
            // The expression is evaluated one row and one column before LogicalTime and SeatType,
            // and its result is read as text to be used as a name or a reference.
            CaseLabel CoreSys = new CaseLabel();
            CoreSys.CorFunction = Path.HttpPortDescr;
            Path.CanBeVolatile(LogicalTime - 1, SeatType - 1, 0, 0, CoreSys);
            // A name scoped to the active sheet is tried first; if none is found, the lookup is
            // repeated with 0 as the last argument.
            TXlsNamedRange nr = CoreSys.CorFunction.GetNamedRange(DtoChildObject.DetachDragDrop(CoreSys.Doers), -1, CoreSys.CorFunction.ActiveSheet);
            if (nr == null) nr = CoreSys.CorFunction.GetNamedRange(DtoChildObject.DetachDragDrop(CoreSys.Doers), -1, 0);
            if (nr != null)
            {
                TargetSize = nr.Top;
                DeadLetter = nr.Left;
                LastRow = nr.Bottom;
                LastCol = nr.Right;
                // The sheet is recorded only when it differs from the active sheet; -1 means act
                // on the active sheet.
                if (nr.SheetIndex != CoreSys.CorFunction.ActiveSheet)
                {
                    FirstSheet = nr.SheetIndex;
                    LastSheet = nr.SheetIndex;
                }
                else
                {
                    FirstSheet = -1;
                    LastSheet = -1;
                }
                // Edges taken from a named range are all relative, so they move with inserted rows
                // and columns.
                RowAbsolute = false;
                ColAbsolute = false;
                LastRowAbsolute = false;
                LastColAbsolute = false;
                return;
            }

            string[] temp = DtoChildObject.DetachDragDrop(CoreSys.Doers).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep), StringSplitOptions.None);
            // Only "first" or "first:last" forms are accepted; three or more parts raise
            // ErrInvalidRef.
            if (temp == null || (temp.Length != 2 && temp.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, DtoChildObject.DetachDragDrop(CoreSys.Doers));

            TCellAddress c1 = new TCellAddress(temp[0]);
            if (c1.Sheet == null || c1.Sheet.Length == 0) FirstSheet = -1;
            else FirstSheet = Path.HttpPortDescr.GetSheetIndex(c1.Sheet);

            TargetSize = c1.Row;
            DeadLetter = c1.Col;

            RowAbsolute = c1.RowAbsolute;
            ColAbsolute = c1.ColAbsolute;

            // For a single cell such as "B3", c1 is not replaced, so the last row, column and
            // absolute flags copy the first ones.
            if (temp.Length > 1)
            {
                c1 = new TCellAddress(temp[1]);
            }

            // A last part without a sheet inherits the first part's sheet.
            if (c1.Sheet == null || c1.Sheet.Length == 0) LastSheet = FirstSheet;
            else LastSheet = Path.HttpPortDescr.GetSheetIndex(c1.Sheet);

            LastRow = c1.Row;
            LastCol = c1.Col;

            LastRowAbsolute = c1.RowAbsolute;
            LastColAbsolute = c1.ColAbsolute;
        }

        protected void OnViewCreate(LightenBlendOp Operation, out int newFirstRow, out int newFirstCol, out int newLastRow, out int newLastCol)
        {
            // Re-resolves the kept reference so a name that now evaluates differently gives
            // current coordinates.
            if (PropertySender != null) WriteBlock(PropertySender);
            newFirstRow = RootVisual;
            // Each relative edge moves by the operation's offset, and by CultureService more once
            // it passes RootPath: with RootVisual 5, DoubleOBjNull 2, RootPath 6 and
            // CultureService 3, the row becomes 7, then 10.
            if (!RowAbsolute)
            {
                newFirstRow += Operation.DoubleOBjNull;
                if (newFirstRow > Operation.RootPath) newFirstRow += Operation.CultureService;
            }

            newLastRow = LastRow;
            if (!LastRowAbsolute)
            {
                newLastRow += Operation.DoubleOBjNull;
                if (newLastRow > Operation.RootPath) newLastRow += Operation.CultureService;
            }

            // Columns follow the same rule using DataFromFake, ModifierTable and BtnDown.
            newFirstCol = SendEmails;
            if (!ColAbsolute)
            {
                newFirstCol += Operation.DataFromFake;
                if (newFirstCol > Operation.ModifierTable) newFirstCol += Operation.BtnDown;
            }

            newLastCol = LastCol;
            if (!LastColAbsolute)
            {
                newLastCol += Operation.DataFromFake;
                if (newLastCol > Operation.ModifierTable) newLastCol += Operation.BtnDown;
            }
        }

        /// <summary>
        /// Only the held TOneCellValue is released; with disposing false nothing is touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (PropertySender != null) PropertySender.Dispose();
                PropertySender = null;
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
