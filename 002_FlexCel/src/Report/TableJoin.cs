/*
 * Abstract PrintTime that finds a cell range either from coordinates or from a TOneCellValue that
 * evaluates to a name or reference text. DoSomething evaluates the instruction and tries a named
 * range first. Failing that, it parses one or two cell references split on the range separator,
 * and fills both corners, their sheet indexes and absolute flags. IsTableChain re-evaluates any
 * stored instruction and shifts the corners that are not absolute by the ParserService offsets.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    ///<summary>
    /// Serializes a run of records, image, picture, background image on a cell.
    ///</summary> 
    ///<exclude/>
    ///<internalClass/>
	///<Node>Miscelaneous</Node>
    internal abstract class TableJoin: PrintTime, IDisposable
    {
        /// <summary>
        /// Instruction re-evaluated on every IsTableChain call. It stays null when none was given
        /// or when it was resolved once in the constructor.
        /// </summary>
        protected TOneCellValue RequestTraces;

        /// <summary>
        /// Bottom row and right column, pairing with ContrastEffect and Payload as the top-left
        /// corner.
        /// </summary>
        protected int CursorZoomPan;
        protected int HideBySig;
        /// <summary>
        /// Sheet indexes of the first and second corner; -1 when no other sheet is named.
        /// </summary>
        protected int StringField;
        protected int Implementing;

        /// <summary>
        /// Absolute flags for first row, first column, second row and second column; absolute parts
        /// are not shifted by IsTableChain.
        /// </summary>
        protected bool InlineNone;
        protected bool CmapLength;
        protected bool Invoker;
        protected bool Minute;


        internal TableJoin(TOneCellValue anInstruction, Utilities aSnippetType)
            : base(aSnippetType, 0, 0)
        {
            if (anInstruction != null)
            {
                // A single-token instruction whose token is Transparent is resolved once here and
                // not kept. Any other instruction is stored for later evaluation.
                if (anInstruction.Center == 1 && anInstruction[0].CaretBrush == AttributeCrawler.Transparent)
                {
                    DoSomething(anInstruction);
                    return;
                }
                RequestTraces = anInstruction;
            }
        }

        protected void DoSomething(TOneCellValue anInstruction)
        {
            ErrorDialog NamedRangeProcessor = new ErrorDialog();
            NamedRangeProcessor.MethodMeta = anInstruction.AttemptTwice;
            anInstruction.ApiAsync(0, 0, 0, 0, NamedRangeProcessor);
            // Looks up the evaluated text as a name, first with the active sheet and then with
            // sheet argument 0.
            TXlsNamedRange nr = NamedRangeProcessor.MethodMeta.GetNamedRange(PushOperation.ListBlobsImpl(NamedRangeProcessor.GenericExecute), -1, NamedRangeProcessor.MethodMeta.ActiveSheet);
            if (nr == null) nr = NamedRangeProcessor.MethodMeta.GetNamedRange(PushOperation.ListBlobsImpl(NamedRangeProcessor.GenericExecute), -1, 0);

            if (nr != null)
            {
                ContrastEffect = nr.Top;
                Payload = nr.Left;
                CursorZoomPan = nr.Bottom;
                HideBySig = nr.Right;
                // A named range gets the same sheet index for both corners, with -1 when it is on
                // the active sheet. All four absolute flags are cleared.
                if (nr.SheetIndex != NamedRangeProcessor.MethodMeta.ActiveSheet)
                {
                    StringField = nr.SheetIndex;
                    Implementing = nr.SheetIndex;
                }
                else
                {
                    StringField = -1;
                    Implementing = -1;
                }
                InlineNone = false;
                CmapLength = false;
                Invoker = false;
                Minute = false;
                return;
            }

            string[] splitRef = PushOperation.ListBlobsImpl(NamedRangeProcessor.GenericExecute).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            // The text must split into one or two parts, such as "B2" or "A1:C5"; otherwise
            // ErrInvalidRef is thrown with that text.
            if (splitRef == null || (splitRef.Length != 2 && splitRef.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, PushOperation.ListBlobsImpl(NamedRangeProcessor.GenericExecute));

            TCellAddress fRef = new TCellAddress(splitRef[0]);

            if (fRef.Sheet == null || fRef.Sheet.Length == 0)
            {
                StringField = -1;
            }
            else
            {
                StringField = NamedRangeProcessor.MethodMeta.GetSheetIndex(fRef.Sheet);
            }


            ContrastEffect = fRef.Row;
            Payload = fRef.Col;
            InlineNone = fRef.RowAbsolute;
            CmapLength = fRef.ColAbsolute;

            // With a single part the second corner repeats the first, so "B2" gives the range
            // B2:B2.
            if (splitRef.Length > 1)
            {
                fRef = new TCellAddress(splitRef[1]);
            };

            // A second corner without a sheet inherits the first corner's index; for example,
            // "Sheet2!A1:C5" gives both corners the index of Sheet2.
            if (fRef.Sheet == null || fRef.Sheet.Length == 0)
            {
                Implementing = StringField;
            }
            else
            {
                Implementing = NamedRangeProcessor.MethodMeta.GetSheetIndex(fRef.Sheet);
            }

            CursorZoomPan = fRef.Row;
            HideBySig = fRef.Col;
            Invoker = fRef.RowAbsolute;
            Minute = fRef.ColAbsolute;

        }

        protected void IsTableChain(ParserService aOffsets, out int aRow1, out int aCol1, out int aRow2, out int aCol2)
        {

            if (RequestTraces != null)
            {
                DoSomething(RequestTraces);
            }
            
            // For example, with row offset 2, last row 10 and row count 5, a relative row 4
            // becomes 6, and a relative row 9 becomes 11, which passes the last row and becomes
            // 16. Absolute rows stay as they are.
            aRow1 = TextViewState;
            if (!InlineNone)
            {
                aRow1 += aOffsets.Accelerometer;
                if (aRow1 > aOffsets.SumFlushSize) aRow1 += aOffsets.PackageNumber;
            }
            aRow2 = CursorZoomPan;
            if (!Invoker)
            {
                aRow2 += aOffsets.Accelerometer;
                if (aRow2 > aOffsets.SumFlushSize) aRow2 += aOffsets.PackageNumber;
            }

            // Columns shift the same way, using the column offset, the last column and the column
            // count.
            aCol1 = EventId;
            if (!CmapLength)
            {
                aCol1 += aOffsets.UndoStack;
                if (aCol1 > aOffsets.SwitchType) aCol1 += aOffsets.Postfix;
            }

            aCol2 = HideBySig;
            if (!Minute)
            {
                aCol2 += aOffsets.UndoStack;
                if (aCol2 > aOffsets.SwitchType) aCol2 += aOffsets.Postfix;
            }


        }

        protected virtual void Dispose(bool aDisposing)
        {
            // Only a Dispose(true) call releases and clears the stored instruction.
            if (aDisposing)
            {
                if (RequestTraces != null) RequestTraces.Dispose();
                RequestTraces = null;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
