/*
 * Base and helper types for report actions that work on a cell range. AReference stores its range
 * either as fixed corners resolved at construction, or as an expression that is evaluated again
 * each time TranslateLast runs. TranslateLast moves the corners that are not absolute by the
 * offsets. FlowBranching uses the moved range to delete cells, rows or columns and records the
 * resulting shift. SortByBuilder collects CallEmitter items and sorts them with a Dispatch
 * comparer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 1591
    internal abstract class AReference : CallEmitter, IDisposable
    {
        /// <summary>
        /// Holds the range expression when it is not resolved at construction. TranslateLast
        /// evaluates it again each time.
        /// </summary>
        [Borrower]
        protected TOneCellValue SizeOfRawData;
        /// <summary>
        /// Linsiz and InnerContext are the bottom row and right column. ExpectNode fills them from
        /// the end of a reference or from a named range.
        /// </summary>
        protected int Linsiz;
        protected int InnerContext;
        /// <summary>
        /// DelegateRemove and ClsCompliant are the first and last sheet of the range. -1 means the
        /// active sheet.
        /// </summary>
        protected int DelegateRemove;
        protected int ClsCompliant;

        /// <summary>
        /// CellRenderer, MongoDBSetting, ShiftRightRole and LogWriteError mark the top row, left
        /// column, bottom row and right column as absolute. TranslateLast leaves an absolute corner
        /// where it is.
        /// </summary>
        protected bool CellRenderer;
        protected bool MongoDBSetting;
        protected bool ShiftRightRole;
        protected bool LogWriteError;

        internal AReference(TOneCellValue rangeExpression, PdbFunction kind, int row, int col)
            : base(kind, 0, 0, row, col)
        {
            if (rangeExpression != null)
            {
                // An expression of exactly one token whose header value is 0 is resolved now and
                // not stored. Any other expression is kept and resolved later in TranslateLast.
                if (rangeExpression.SymbolStream == 1 && (int)rangeExpression[0].AdtTokenHeader == 0)
                {
                    this.ExpectNode(rangeExpression);
                    return;
                }
                this.SizeOfRawData = rangeExpression;
            }
        }

        /// <summary>
        /// Evaluates the expression and first tries it as a named range, looked up with the active
        /// sheet and then with 0. Failing that, it parses the text as one or two cell references
        /// joined by the range separator.
        /// </summary>
        protected void ExpectNode(TOneCellValue cellValue)
        {
            TimerMessage log = new TimerMessage();
            log.WcfAccessToken = cellValue.LpCommand;
            checked { cellValue.OpenSCManager(this.NameOfDay - 1, this.LocalMarkC - 1, 0, 0, log); }

            TXlsNamedRange namedRange = log.WcfAccessToken.GetNamedRange(LogWriter.RemoveHandlers(log.Committed2), -1, log.WcfAccessToken.ActiveSheet);
            if (namedRange == null) namedRange = log.WcfAccessToken.GetNamedRange(LogWriter.RemoveHandlers(log.Committed2), -1, 0);
            if (namedRange != null)
            {
                this.Multiline = namedRange.Top;
                this.Public = namedRange.Left;
                this.Linsiz = namedRange.Bottom;
                this.InnerContext = namedRange.Right;
                // A named range on another sheet fixes both sheet fields to that sheet. On the
                // active sheet both are set to -1.
                if (namedRange.SheetIndex != log.WcfAccessToken.ActiveSheet)
                {
                    this.DelegateRemove = namedRange.SheetIndex;
                    this.ClsCompliant = namedRange.SheetIndex;
                }
                else
                {
                    this.DelegateRemove = -1;
                    this.ClsCompliant = -1;
                }
                // Named-range corners are all treated as relative, so TranslateLast moves every
                // one of them.
                CellRenderer = false;
                MongoDBSetting = false;
                ShiftRightRole = false;
                LogWriteError = false;
                return;
            }

            string[] refs = LogWriter.RemoveHandlers(log.Committed2).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            // More than two parts, as in "A1:B2:C3", is reported as ErrInvalidRef. Split never
            // returns null or an empty array, so only that case is caught.
            if (refs == null || refs.Length != 2 && refs.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, LogWriter.RemoveHandlers(log.Committed2));
            TCellAddress ca = new TCellAddress(refs[0]);
            if (ca.Sheet == null || ca.Sheet.Length == 0) this.DelegateRemove = -1;
            else this.DelegateRemove = cellValue.LpCommand.GetSheetIndex(ca.Sheet);

            this.Multiline = ca.Row;
            this.Public = ca.Col;
            CellRenderer = ca.RowAbsolute;
            MongoDBSetting = ca.ColAbsolute;

            // With a single reference, ca is reused, so the end corner equals the start. For
            // example, "Sheet2!B3" makes both corners B3.
            if (refs.Length > 1) ca = new TCellAddress(refs[1]);
            // An end reference with no sheet takes the start's sheet, so "Sheet2!A1:C4" sets both
            // sheet fields to Sheet2's index.
            if (ca.Sheet == null || ca.Sheet.Length == 0) this.ClsCompliant = this.DelegateRemove;
            else this.ClsCompliant = cellValue.LpCommand.GetSheetIndex(ca.Sheet);

            this.Linsiz = ca.Row;
            this.InnerContext = ca.Col;
            ShiftRightRole = ca.RowAbsolute;
            LogWriteError = ca.ColAbsolute;
        }

        /// <summary>
        /// Re-resolves a stored expression first, so a range that depends on data is read again on
        /// each call. Each non-absolute row gets SetterRole, plus BadXri if past FlagsOffset. Each
        /// non-absolute column gets Refanyval, plus MemberIdString if past ErrorList. For example,
        /// with bottom 8, SetterRole 2 and FlagsOffset 9, bottom becomes 10 + BadXri.
        /// </summary>
        protected void TranslateLast(ToolBarItem offsets, out int top, out int left, out int bottom, out int right)
        {
            if (this.SizeOfRawData != null)
            {
                this.ExpectNode(this.SizeOfRawData);
            }


            top = this.LogUsername;
            if (!this.CellRenderer)
            {
                top = checked(top + offsets.SetterRole);
                if (top > offsets.FlagsOffset) top = checked(top + offsets.BadXri);
            }


            bottom = this.Linsiz;
            if (!this.ShiftRightRole)
            {
                bottom = checked(bottom + offsets.SetterRole);
                if (bottom > offsets.FlagsOffset) bottom = checked(bottom + offsets.BadXri);
            }


            left = this.TypeOfToken;
            if (!this.MongoDBSetting)
            {
                left = checked(left + offsets.Refanyval);
                if (left > offsets.ErrorList) left = checked(left + offsets.MemberIdString);
            }

            right = this.InnerContext;
            if (!this.LogWriteError)
            {
                right = checked(right + offsets.Refanyval);
                if (right > offsets.ErrorList) right = checked(right + offsets.MemberIdString);
            }
        }

        /// <summary>
        /// The expression is set to null after disposal, so a second Dispose call does nothing.
        /// Subclasses override this and call the base last.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.SizeOfRawData != null)
                {
                    this.SizeOfRawData.Dispose();
                }
                this.SizeOfRawData = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class FlowBranching : AReference
    {
        internal FlowBranching(TOneCellValue rangeExpression, PdbFunction kind, int row, int col)
            : base(rangeExpression, kind, row, col)
        {
        }

        /// <summary>
        /// Deletes the moved range in the mode given by OrderedNodes, and records the shift only
        /// when the deletion affects the active sheet.
        /// </summary>
        internal override void MoveViewDown(ExcelFile xls, ToolBarItem offsets, PowerSetting shifts)
        {
            int top;
            int left;
            int bottom;
            int right;
            this.TranslateLast(offsets, out top, out left, out bottom, out right);

            TFlxInsertMode insertMode;
            TXlsCellRange range;
            this.GetDeleteRange(top, left, bottom, right, out insertMode, out range);
            // GetDeleteRange leaves the range null for modes it doesn't handle, and then nothing
            // is deleted.
            if (range == null) return;

            // A sheet value of -1 or 0 means the delete runs on the current sheet only. Otherwise
            // the same range is deleted on every sheet from DelegateRemove to ClsCompliant.
            if (DelegateRemove <= 0 || ClsCompliant <= 0)
            {
                xls.DeleteRange(range, insertMode);
            }
            else
            {
                xls.DeleteRange(this.DelegateRemove, this.ClsCompliant, range, insertMode);
            }

            // Shifts are recorded when either sheet field is non-positive or when the active sheet
            // lies between the two sheet fields. A null shifts is allowed and skips the recording.
            if (DelegateRemove <= 0 || ClsCompliant <= 0 || DelegateRemove <= xls.ActiveSheet && ClsCompliant >= xls.ActiveSheet)
            {

                if (shifts != null)
                {
                    if (this.OrderedNodes == TFlxInsertMode.ShiftRangeDown || this.OrderedNodes == TFlxInsertMode.ShiftRowDown)
                    {
                        // A downward delete is recorded as a negative row shift over the
                        // translated columns it covers. For example, deleting 3 rows of a 2-column
                        // range records -3 for columns c to c + 1.
                        checked { shifts.StateFormatter(0 - range.RowCount, this.TypeOfToken + offsets.Refanyval, this.TypeOfToken + offsets.Refanyval + range.ColCount - 1, offsets.Refanyval); }
                        shifts.PerfServer = checked(shifts.PerfServer + (0 - range.RowCount));
                    }
                    else if (this.OrderedNodes == TFlxInsertMode.ShiftColRight || this.OrderedNodes == TFlxInsertMode.ShiftRangeRight)
                    {
                        checked { shifts.AcquireReader(0 - range.ColCount, this.LogUsername + offsets.SetterRole, this.LogUsername + offsets.SetterRole + range.RowCount - 1, offsets.SetterRole); }
                        shifts.ConfirmSend = checked(shifts.ConfirmSend + (0 - range.ColCount));
                    }
                }
            }
        }

        /// <summary>
        /// A whole-row mode becomes a range delete spanning every column, up to Max_Columns + 1. A
        /// whole-column mode becomes one spanning every row, up to Max_Rows + 1. Range modes use
        /// the corners as given.
        /// </summary>
        private void GetDeleteRange(int top, int left, int bottom, int right, out TFlxInsertMode insertMode, out TXlsCellRange range)
        {
            insertMode = OrderedNodes;
            range = null;
            switch (this.OrderedNodes)
            {
                case TFlxInsertMode.ShiftRowDown:
                    insertMode = TFlxInsertMode.ShiftRangeDown;
                    range = new TXlsCellRange(top, 1, bottom, checked(FlxConsts.Max_Columns + 1));
                    break;
                case TFlxInsertMode.ShiftColRight:
                    insertMode = TFlxInsertMode.ShiftRangeRight;
                    range = new TXlsCellRange(1, left, checked(FlxConsts.Max_Rows + 1), right);
                    break;
                case TFlxInsertMode.ShiftRangeDown:
                case TFlxInsertMode.ShiftRangeRight:
                    range = new TXlsCellRange(top, left, bottom, right);
                    break;
            }
        }
    }

    /// <summary>
    /// Collects CallEmitter items in the order they are added until Handles sorts them.
    /// </summary>
    internal class SortByBuilder
    {
        private readonly List<CallEmitter> items;

        internal SortByBuilder()
        {
            this.items = new List<CallEmitter>();
        }

        internal void FireChanged(CallEmitter item)
        {
            this.items.Add(item);
        }

        internal int RetryText { get { return this.items.Count; } }

        internal CallEmitter this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

        /// <summary>
        /// Sorts the list in place with a Dispatch comparer. List.Sort is not stable, so items the
        /// comparer treats as equal may change their relative order.
        /// </summary>
        internal void Handles()
        {
            Dispatch comparer = new Dispatch();
            this.items.Sort(comparer);
        }
    }
}
