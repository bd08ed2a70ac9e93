/*
 * Gives item-by-position access to either an in-memory array or a worksheet range, where an item
 * is a row or, when RealNameOffset is true, a column. CountComparer reads values through
 * AddBeforeSelf and sizes through IgnoreFile, so both must agree on orientation.
 */
#region Using directives

using System.Drawing.Imaging;
using System.Drawing.Printing;


#endregion


namespace FlexCel.Core
{
    internal sealed class NoRetry
    {
        #region Variables
        internal readonly TFormulaCellContext BadRequest;
        internal readonly TEvalState SlashChar;
        internal readonly TEvaluationId Streams;

        /// <summary>
        /// When MultiUpdate is non-null it is used and the two cell references are not read;
        /// otherwise values are fetched one cell at a time from the range starting at Datetime.
        /// </summary>
        internal readonly object[,] MultiUpdate;

        internal readonly TCellRef Datetime;
        internal readonly TCellRef OpcodeBase;
        internal readonly bool RealNameOffset;
        #endregion

        internal NoRetry(TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags,  object[,] arrayValues, TCellRef rangeStart, TCellRef rangeEnd, bool byCol)
        {
            BadRequest = fCtx;
            SlashChar = formulaErr;
            Streams = flags;
            MultiUpdate = arrayValues;
            Datetime = rangeStart;
            OpcodeBase = rangeEnd;
            RealNameOffset = byCol;
        }


        /// <summary>
        /// item selects the row, or the column when RealNameOffset is set, and position is the
        /// offset within it; range reads add both offsets to the start cell's GetterRole and
        /// Scrollable.
        /// </summary>
        public object AddBeforeSelf(int item, int position)
        {
            if (RealNameOffset)
            {
                if (MultiUpdate != null)
                {
                    return MultiUpdate[position, item];
                }

                return Datetime.Defaulto.Adjust(Datetime.FireMethod, Datetime.GetterRole + position, Datetime.Scrollable + item, -1, SlashChar, Streams);
            }

            if (MultiUpdate != null)
            {
                return MultiUpdate[item, position];
            }

            return Datetime.Defaulto.Adjust(Datetime.FireMethod, Datetime.GetterRole + item, Datetime.Scrollable + position, -1, SlashChar, Streams);
        }

        /// <summary>
        /// Dimension 0 is the item count and 1 the item length: a range spanning GetterRole 3 to 7
        /// and Scrollable 2 to 4 gives 5 and 3, or 3 and 5 in column mode, and any other dimension
        /// on a range gives 0.
        /// </summary>
        public int IgnoreFile(int dimension)
        {
            if (RealNameOffset)
            {
                // In column mode the dimensions swap, so items are read along the array's second
                // index.
                int dim = (dimension == 1) ? 0 : 1;
                if (MultiUpdate != null)
                {
                    return MultiUpdate.GetLength(dim);
                }

                if (dimension == 0) return OpcodeBase.Scrollable - Datetime.Scrollable + 1;
                if (dimension == 1) return OpcodeBase.GetterRole - Datetime.GetterRole + 1;
            }

            if (MultiUpdate != null)
            {
                return MultiUpdate.GetLength(dimension);
            }

            if (dimension == 0) return OpcodeBase.GetterRole - Datetime.GetterRole + 1;
            if (dimension == 1) return OpcodeBase.Scrollable - Datetime.Scrollable + 1;

            return 0;
        }
    }
}
