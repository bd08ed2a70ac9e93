/*
 * Holds six integers that TableJoin.IsTableChain uses to shift a range. Accelerometer and
 * UndoStack are the row and column offsets, PackageNumber and Postfix the row and column counts,
 * and SumFlushSize and SwitchType the last row and last column.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    ///<summary>
    /// Stores the row/col at the top/left/right/bottom of the datatable.
    ///</summary> 
	///<exclude/>
    internal class ParserService
    {
        internal int Accelerometer;
        internal int UndoStack;
        internal int PackageNumber;
        internal int Postfix;
        internal int SumFlushSize;
        internal int SwitchType;

        internal ParserService(int aRowOffset, int aColOffset, 
            int aRowCount, int aColCount, 
            int aLastRow, int aLastCol)
        {
            Accelerometer = aRowOffset;
            UndoStack = aColOffset;
            PackageNumber = aRowCount;
            Postfix = aColCount;
            SumFlushSize = aLastRow;
            SwitchType = aLastCol;
        }

    }
}
