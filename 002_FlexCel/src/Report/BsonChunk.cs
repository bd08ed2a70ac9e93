/*
 * Applies a named cell format to a range while a report is written. The constructor keeps the
 * format tables, the range expression and the expressions for the format name and its parameters.
 * MoveViewDown moves the stored range by the given offsets and evaluates the name and parameters
 * at the tag's own cell. It then looks the name up through AsExpression.GetXML and applies either
 * a whole format by index or a partial format. WindowClosed and BindSetMember let a copy be pinned
 * to one cell, and RunCommandRaw runs it there with only row and column offsets.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 1591
    internal class BsonChunk : AReference
    {
        private AsExpression formats;
        private TOneCellValue formatName;
        private TOneCellValue[] formatParams;

        internal BsonChunk(AsExpression formatList, TOneCellValue rangeExpression, TOneCellValue nameExpression, TOneCellValue[] paramExpressions, int row, int col)
            : base(rangeExpression, PdbFunction.SearchInfo, row, col)
        {
            this.formats = formatList;
            this.formatName = nameExpression;
            this.formatParams = paramExpressions;
        }

        internal override void MoveViewDown(ExcelFile xls, ToolBarItem offsets, PowerSetting shifts)
        {
            int top;
            int left;
            int bottom;
            int right;
            this.TranslateLast(offsets, out top, out left, out bottom, out right);

            // Min and Max sort the corners, so a range given bottom-up or right-to-left still
            // becomes a valid range. For example, top 5 and bottom 2 give rows 2 to 5.
            int firstRow = Math.Min(top, bottom);
            int firstCol = Math.Min(left, right);
            int lastRow = Math.Max(top, bottom);
            int lastCol = Math.Max(left, right);

            TimerMessage nameValue = new TimerMessage();
            nameValue.WcfAccessToken = xls;
            // The name is evaluated at the same position as the parameters below, so both see the
            // same cell context.
            checked { this.formatName.OpenSCManager(this.NameOfDay - 1, this.LocalMarkC - 1, 0, 0, nameValue); }

            TXlsCellRange range = new TXlsCellRange(firstRow, firstCol, lastRow, lastCol);

            object[] paramValues = checked(AsExpression.EventsEmitted(xls, this.NameOfDay - 1, this.LocalMarkC - 1, 0, 0, formatParams));
            EnumeratorSeq format = formats.GetXML(LogWriter.RemoveHandlers(nameValue.Committed2), xls, range, paramValues);

            // With no apply mask, the format is set by index as a whole. With a mask, the format
            // object is applied partially, together with the external-borders flag.
            if (format.Attempt == null)
            {
                if (format.LengthShouldBe())
                {
                    //We do not check for format != null, 'cause it is very fast to set the same 'format as the current one.
                    xls.SetCellFormat(firstRow, firstCol, lastRow, lastCol, format.AddMember(xls));
                }
            }
            else
            {
                if (format.LengthShouldBe())
                    xls.SetCellFormat(firstRow, firstCol, lastRow, lastCol,
                        format.IsStreamEnd(xls), format.Attempt, format.Improvements);
            }
        }

        /// <summary>
        /// MemberwiseClone is a shallow copy, so the copy shares formatName and the formatParams
        /// array with the original. Disposing either one disposes the expressions the other still
        /// points to.
        /// </summary>
        internal BsonChunk WindowClosed()
        {
            return (BsonChunk)this.MemberwiseClone();
        }

        /// <summary>
        /// Sets the start and end row to the same value, and the start and end column to the same
        /// value, so the reference now covers a single cell. These are the same fields ExpectNode
        /// fills from a range's corners.
        /// </summary>
        internal void BindSetMember(int row, int col)
        {
            this.Multiline = row;
            this.Linsiz = row;
            this.Public = col;
            this.InnerContext = col;
        }

        internal void RunCommandRaw(ExcelFile xls, int rowOffset, int colOffset)
        {
            // Builds offsets that carry only the row and column shift, with all other offset parts
            // zero. Passing null for shifts is fine because this MoveViewDown never uses it.
            this.MoveViewDown(xls, new ToolBarItem(rowOffset, colOffset, 0, 0, 0, 0), null);
        }

        /// <summary>
        /// Each expression is set to null after it is disposed, so calling this a second time does
        /// nothing. The base class then disposes the range expression.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (formatName != null) formatName.Dispose();
                formatName = null;
                if (formatParams != null)
                {
                    for (int i = 0; i < formatParams.Length; i = checked(i + 1))
                    {
                        if (formatParams[i] != null) formatParams[i].Dispose();
                    }
                    formatParams = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
