/*
 * Abstract base for a deferred range deletion that stores a kind and a rectangle (Top, Left,
 * Bottom, Right) and applies itself to a workbook through AssertJson, given an offset and a
 * named-range holder. SpacePaths maps the kind to an insert mode, and AsOfUtc and NoEncryption
 * expose Top and Left, which LeafProc uses to sort instances.
 */
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Report
{
    internal abstract class AXmlAttribute : JobDataMap
    {
        internal SortHelpers RangeType;
        protected int Top;
        protected int Left;
        protected int Bottom;
        protected int Right;

        /// <summary>
        /// Subclasses turn the stored coordinates into sheet coordinates using the offset, then
        /// delete the range in the workbook and adjust the named-range holder.
        /// </summary>
        internal abstract void AssertJson(ExcelFile aXls, FoeList aOffset, MyResources aNR);

        internal AXmlAttribute(SortHelpers aType, int aTop, int aLeft, int aBottom, int aRight)
        {
            RangeType = aType;
            Top = aTop;
            Left = aLeft;
            Bottom = aBottom;
            Right = aRight;
        }

        internal TFlxInsertMode SpacePaths
        {
            get
            {
                switch (RangeType)
                {
                        //we are deleting the range, this doesn't really matters.
                    case SortHelpers.GlobalMsgId: return TFlxInsertMode.ShiftColRight;
                    case SortHelpers.QueryProcess: return TFlxInsertMode.ShiftRangeDown;
                    case SortHelpers.NoSpec: return TFlxInsertMode.ShiftRangeRight;
                    case SortHelpers.DecimalFloat: return TFlxInsertMode.NoneRight;
                    case SortHelpers.Alignment3: return TFlxInsertMode.NoneDown;
                    // Any kind not listed above, including one added later, falls back to
                    // whole-row shifting.
                    default: return TFlxInsertMode.ShiftRowDown;
                }
            }
        }

        public int AsOfUtc
        {
            get { return Top; }
        }

        public int NoEncryption
        {
            get { return Left; }
        }
    }
}
