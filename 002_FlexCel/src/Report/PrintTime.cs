/*
 * Abstract base for NodeEvent items placed at a row and column, carrying a Utilities type that
 * chooses how cells are inserted. Derived classes implement CreateProcess against a workbook,
 * offsets and a snippet. TextViewState and EventId expose the row and column, so FacebookClient
 * can sort these items by position.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    ///<summary>
    /// Spetial attributes for DataCells
    ///</summary> 
    ///<exclude/>
    ///<internalClass/>
	///<Node>Miscelaneous</Node>
    internal abstract class PrintTime: NodeEvent
    {
        internal Utilities ModifierMask;

        /// <summary>
        /// Row given at construction; TableJoin overwrites it from a resolved reference.
        /// </summary>
        protected int ContrastEffect;

        /// <summary>
        /// Column given at construction; TableJoin overwrites it like the row.
        /// </summary>
        protected int Payload;

        internal abstract void CreateProcess(ExcelFile aWorkbook, ParserService aOffsets, Snippet aSnippet);

        internal PrintTime(Utilities aSnippetType, int aRow, int aCol)
        {
            ModifierMask = aSnippetType;
            ContrastEffect = aRow;
            Payload = aCol;

        }

        /// <summary>
        /// Returns the FlxInsertMode corresponding to this snippet.
        /// </summary>
        internal TFlxInsertMode RegisterUrl
        {
            get
            {
                // Newest shifts columns right, and SearchForNode and MyEvent shift a range down or
                // right. NormalModeImpl and IndexerAccess use None modes, and every other type
                // shifts whole rows down.
                switch (ModifierMask)
                {
                    case Utilities.Newest:
                        return TFlxInsertMode.ShiftColRight;

                    case Utilities.SearchForNode:
                        return TFlxInsertMode.ShiftRangeDown;

                    case Utilities.MyEvent: 
                        return TFlxInsertMode.ShiftRangeRight;

                    case Utilities.NormalModeImpl:
                        return TFlxInsertMode.NoneRight;

                    case Utilities.IndexerAccess:
                        return TFlxInsertMode.NoneDown;

                    default: //detail, Result, and so.
                        return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

        #region NodeEvent Members

        public int TextViewState
        {
            get { return ContrastEffect; }
        }

        public int EventId
        {
            get { return Payload; }
        }

        #endregion
    }
}
