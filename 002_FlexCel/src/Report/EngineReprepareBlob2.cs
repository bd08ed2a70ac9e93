/*
 * Deferred workbook changes applied when a report band is closed. Each DoClose gets TypeParameters
 * shift amounts and adds them to its stored coordinates. It then deletes cells or applies a format
 * on the workbook and, where a UnaryPixelOp is given, updates its row and column bookkeeping.
 * BsonRegex collects clones of GenericArg entries and stamps a position onto those added since its
 * last call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

// ReSharper disable once CheckNamespace
namespace FlexCel.Report
{
    /// <summary>
    /// Six shift values; the DoClose methods here read only IssueDate as the row shift and TextLine
    /// as the column shift.
    /// </summary>
    class TypeParameters
    {
        internal int IssueDate;
        internal int TextLine;
        internal int TryCast;
        internal int SzExeFile;
        internal int TrueBlock;
        internal int InternalCall;

        internal TypeParameters(int shiftAmountRow, int shiftAmountCol, int shiftFirstRow, int shiftFirstCol, int firstMarkColumn, int firstRow)
        {
            IssueDate = shiftAmountRow;
            TextLine = shiftAmountCol;
            TryCast = shiftFirstRow;
            SzExeFile = shiftFirstCol;
            TrueBlock = firstMarkColumn;
            InternalCall = firstRow;
        }
    }

    class MyBitVector : LeafQuad
    {
        internal int MarginControl;

        /// <summary>
        /// The base receives firstRow twice and the two column arguments, while plusRow is kept
        /// separately as the last row of the range.
        /// </summary>
        internal MyBitVector(int firstRow, int firstC, int plusRow, int firstC2): base(Model9.ArrowRole, firstC, firstRow, firstC2, firstRow){MarginControl = plusRow;}

        internal override void DoClose(ExcelFile workbook, TypeParameters shiftValues, UnaryPixelOp pf)
        {
            // Deletes one column of cells, with rows Following to MarginControl in column ViewBag,
            // all shifted. For example, Following 5, MarginControl 8, ViewBag 3 with shifts 10 and
            // 2 delete rows 15 to 18 in column 5.
            workbook.DeleteRange(new TXlsCellRange(Following + shiftValues.IssueDate, ViewBag + shiftValues.TextLine, MarginControl + shiftValues.IssueDate, ViewBag + shiftValues.TextLine), TFlxInsertMode.ShiftRangeRight);
            pf.VisitPredicate(-1, Following + shiftValues.IssueDate, MarginControl + shiftValues.IssueDate, shiftValues.IssueDate);
            // Exactly one column was removed, so the column counter drops by one.
            pf.SzArray--;
        }
    }

    class ResolveResult : GeoJsonPoint
    {
        internal ResolveResult(TOneCellValue alreadyEvaluatedValue, Model9 setWhenEmptyType, int firstRow, int firstCol)
            :base(alreadyEvaluatedValue, setWhenEmptyType, firstRow, firstCol)
        {}

        internal override void DoClose(ExcelFile workbook, TypeParameters shiftAmounts, UnaryPixelOp pf)
        {
            int realFirstRow, realFirstCol, realLastRow, realLastCol;
            OverrideMethod(shiftAmounts, out realFirstRow, out realFirstCol, out realLastRow, out realLastCol);
            TFlxInsertMode ins; TXlsCellRange deletedRange;
            // Turns whole-row or whole-column modes into explicit ranges. Any other mode yields
            // null, and then nothing is deleted.
            MergeSiblings(realFirstRow, realFirstCol, realLastRow, realLastCol, out ins, out deletedRange);
            if (deletedRange == null) return;

            // When both sheet bounds are positive, the deletion covers that span of sheets instead
            // of only the active sheet.
            if (StandAloneSig > 0 && IsSending > 0)
                workbook.DeleteRange(StandAloneSig, IsSending, deletedRange, ins);
            else
                workbook.DeleteRange(deletedRange, ins);
           
            // Bookkeeping is updated only when no sheet span is set or the span includes the
            // active sheet; deletions elsewhere do not move this sheet's rows or columns.
            if (StandAloneSig <= 0 || IsSending <= 0 || (StandAloneSig <= workbook.ActiveSheet && IsSending >= workbook.ActiveSheet))
            {

                if (pf != null)
                {
                    #region rows
                    // Uses the original mode, not the converted one. For example, ShiftRowDown
                    // over rows 4 to 6 deletes 3 rows, so VERSION drops by 3.
                    if (IsDoubleColon == TFlxInsertMode.ShiftRangeDown  || IsDoubleColon == TFlxInsertMode.ShiftRowDown)
                    {
                        pf.TryModify(-deletedRange.RowCount, ViewBag + shiftAmounts.TextLine, ViewBag + shiftAmounts.TextLine + deletedRange.ColCount - 1, shiftAmounts.TextLine);
                        pf.VERSION += -deletedRange.RowCount;
                    }
                    #endregion

                    #region cols
                    else if (IsDoubleColon == TFlxInsertMode.ShiftColRight || IsDoubleColon == TFlxInsertMode.ShiftRangeRight)
                    {
                        pf.VisitPredicate(-deletedRange.ColCount, Following + shiftAmounts.IssueDate, Following + shiftAmounts.IssueDate + deletedRange.RowCount - 1, shiftAmounts.IssueDate);
                        pf.SzArray += -deletedRange.ColCount;
                    }
                    #endregion
                }
            }
        }

        private void MergeSiblings(int realFirstRow, int realFirstCol, int realLastRow, int realLastCol, out TFlxInsertMode newInsertMode, out TXlsCellRange newDeletedRange)
        {
            newInsertMode = IsDoubleColon;
            newDeletedRange = null;
            switch (IsDoubleColon)
            {
                case TFlxInsertMode.ShiftColRight:
                    newInsertMode = TFlxInsertMode.ShiftRangeRight;
                    // Whole columns: rows 1 through Max_Rows + 1 between the two columns, deleted
                    // as a range shift.
                    newDeletedRange = new TXlsCellRange(1, realFirstCol, FlxConsts.Max_Rows + 1, realLastCol);

                    break;
                case TFlxInsertMode.ShiftRowDown:
                    newInsertMode = TFlxInsertMode.ShiftRangeDown;
                    newDeletedRange = new TXlsCellRange(realFirstRow, 1, realLastRow, FlxConsts.Max_Columns + 1);
                    break;

                case TFlxInsertMode.ShiftRangeDown:
                case TFlxInsertMode.ShiftRangeRight:
                    newDeletedRange = new TXlsCellRange(realFirstRow, realFirstCol, realLastRow, realLastCol);
                    break;
            }

        }
    }

    class GenericArg : GeoJsonPoint
    {
        private SystemSettings ReadLocalTime;
        private TOneCellValue SubConstraint;

        private TOneCellValue[] PrivateMeta;

        internal GenericArg(SystemSettings reader, TOneCellValue value, TOneCellValue range, TOneCellValue[] paramValues, int firstRow, int firstCol)
            :base(value, Model9.UInteger, firstRow, firstCol)
        {
            ReadLocalTime = reader;
            SubConstraint = range;
            PrivateMeta = paramValues;
        }

        internal override void DoClose(ExcelFile workbook, TypeParameters shiftAmounts, UnaryPixelOp pf)
        {
            int realFirstRow, realFirstCol, realLastRow, realLastCol;
            OverrideMethod(shiftAmounts, out realFirstRow, out realFirstCol, out realLastRow, out realLastCol);
            // Orders the corners, so reversed coordinates still form a valid range; for example,
            // rows 9 and 7 become 7 to 9.
            int firstRow = Math.Min(realFirstRow, realLastRow);
            int firstCol = Math.Min(realFirstCol, realLastCol);
            int lastRow = Math.Max(realFirstRow, realLastRow);
            int lastCol = Math.Max(realFirstCol, realLastCol);

            XmlFoldStart rangeArgs = new XmlFoldStart();
            rangeArgs.SwitchSection = workbook;

            // Evaluates the range value one row and one column before the stored start, with
            // rangeArgs carrying the workbook.
            SubConstraint.ParseBuffer(VboxInputSpin - 1,AclMetaRead - 1, 0, 0, rangeArgs);

            TXlsCellRange destCell = new TXlsCellRange(firstRow, firstCol, lastRow, lastCol);
            object[] argsToSend = SystemSettings.DateTimeTest(
                workbook,
                VboxInputSpin - 1, AclMetaRead - 1, 0, 0, PrivateMeta);

            WhereChildC f = ReadLocalTime.AsReadCommand(LogEventInfo.CompareField(rangeArgs.AdoAdapter), workbook, destCell, argsToSend);
            // With no apply mask, the whole format is set by index. With a mask, only the masked
            // parts of the format object are applied, using Ensures. In both cases nothing happens
            // when the entry holds no format.
            if (f.GcRequested == null)
            {
                if (f.ComputeWidth())
                    workbook.SetCellFormat(firstRow, firstCol, lastRow, lastCol, f.RemoveHandlers(workbook));
            }
            else
            {
                if (f.ComputeWidth())
                    workbook.SetCellFormat(firstRow, firstCol, lastRow, lastCol, f.WriteGuidHeap(workbook), f.GcRequested, f.Ensures);
            }
        }

        internal GenericArg PopulateForm()
        {
            // Shallow copy: the position fields are independent, but SubConstraint and PrivateMeta
            // are the same objects as in the original.
            return (GenericArg) MemberwiseClone();
        }

        internal void AddNonceRow(int ffirstRow, int ffirstCol)
        {
            // Sets both row fields to the same row and both column fields to the same column, so
            // the entry covers a single cell.
            CurrentPoly = ffirstRow;
            CurveG = ffirstRow;
            HeaderBytes = ffirstCol;
            TriggerAfter = ffirstCol;
        }

        internal void NamedArgs(ExcelFile workbook, int rowPos, int colPos)
        {
            // The given position is used as the shift, and no UnaryPixelOp is passed, so no
            // bookkeeping is updated.
            DoClose(workbook, new TypeParameters(rowPos, colPos, 0, 0, 0, 0), null);
        }

        #region IDisposable
        protected override void Dispose(bool calledfromDispose)
        {
            if (calledfromDispose)
            {
                // Clones from PopulateForm share these objects, so disposing one instance disposes
                // the values its clones use.
                if (SubConstraint != null) SubConstraint.Dispose();
                SubConstraint = null;

				if (PrivateMeta != null)
				{
					for (int i = 0; i < PrivateMeta.Length; i++)
					{
						if (PrivateMeta[i] != null) PrivateMeta[i].Dispose();
					}
				}
                PrivateMeta = null;
            }
            base.Dispose(calledfromDispose);
        }
        #endregion
    }



    class BsonRegex : IEnumerable, IEnumerable<GenericArg>
    {
        private List<GenericArg> IsOpen;
        /// <summary>
        /// Index of the first stored entry that has not yet received a position from ParseBoolean.
        /// </summary>
        private int SecParent;

        internal BsonRegex()
        {
            IsOpen = new List<GenericArg>();
            SecParent = 0;
        }

        internal void PrintMethod(GenericArg value)
        {
            // Stores a clone, so later position changes on the passed object do not affect the
            // stored entry.
            IsOpen.Add(value.PopulateForm());
        }

        internal void ParseBoolean(int row, int col)
        {
            int countArr = IsOpen.Count;
            // Only entries added since the last call are positioned. For example, with 3 entries
            // and SecParent 0, all three get the position and SecParent becomes 3. After two more
            // are added, the next call touches only indexes 3 and 4.
            for (int i = SecParent; i < countArr; i++)
            {
                IsOpen[i].AddNonceRow(row, col);
            }
            SecParent = countArr;
        }

        public IEnumerator GetEnumerator()
        {
            return IsOpen.GetEnumerator();
        }

        IEnumerator<GenericArg> IEnumerable<GenericArg>.GetEnumerator()
        {
            return IsOpen.GetEnumerator();
        }
    }
}
