/*
 * Decides which format a worksheet cell is drawn with, and whether its row and column are hidden,
 * by reading heights, widths and formats from an ExcelFile. A LeafDimCon that ReadOperator builds
 * for a cell range and AfterSelf drops can hold row and column visibility flags and per-cell
 * results. While that store exists, each lookup asks it first and writes values it computes back
 * into it. Formats fetched by id are cached in a dictionary that is shared across calls until
 * LoggerNameTest empties it. GetListRoot is the main path, and EqualBytes, MakeLevelsAuto and
 * HueSaturation wrap it or the visibility check.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    class CopyInput
    {
        LeafDimCon PendingWrites;
        /// <summary>
        /// Format cache keyed only by format id, not by file, so it has to be cleared with
        /// LoggerNameTest before it is used with a file whose formats differ.
        /// </summary>
        private readonly Dictionary<int, FlexCel.Core.TFlxFormat> FalseValue;

        public CopyInput()
        {
            FalseValue = new Dictionary<int, FlexCel.Core.TFlxFormat>();
        }

        /// <summary>
        /// Returns true only when the row height and the column width are both above zero. Flags
        /// use 0 for not yet known, 1 for visible and 2 for hidden. A known flag from PendingWrites
        /// is reused. An unknown one is computed from the file and written back only when
        /// PendingWrites accepted the row and column pair.
        /// </summary>
        bool EndSetMetadata(FlexCel.Core.ExcelFile BufferState, int Supplier, int AskForTitle)
        {
            byte rh = 0;
            byte cs = 0;
            bool flagsAreInitialized = false;

            if (PendingWrites != null && PendingWrites.StrongConnect(Supplier, AskForTitle))
            {
                rh = PendingWrites.ReadString(Supplier);
                cs = PendingWrites.AddNamespaces(AskForTitle);
                flagsAreInitialized = true;
            }

            if (rh == 0)
            {
                if (BufferState.GetRowHeight(Supplier, true) > 0)
                {
                    rh = 1;
                }
                else
                {
                    rh = 2;
                }
                if (flagsAreInitialized) PendingWrites.HandleContains(Supplier, rh);
            }

            if (cs == 0)
            {
                if (BufferState.GetColWidth(AskForTitle, true) > 0)
                {
                    cs = 1;
                }
                else
                {
                    cs = 2;
                }
                if (flagsAreInitialized) PendingWrites.Test1744(AskForTitle, cs);
            }

            return cs == 1 && rh == 1;
        }


        /// <summary>
        /// Calls GetListRoot with conditional formats always applied and drops the conditional
        /// drawing output. The visibility test is skipped when IsTrue is true.
        /// </summary>
        public FlexCel.Core.TFlxFormat EqualBytes(FlexCel.Core.ExcelFile QueryUri, int HasText, int PlaParent, bool IsTrue)
        {
            FlexCel.Core.TDrawingConditionalFormat xf2;
            return GetListRoot(QueryUri, HasText, PlaParent, IsTrue, true, out xf2);
        }

        public bool MakeLevelsAuto(FlexCel.Core.ExcelFile KindName, int IsBsonDocument, int AsGuid)
        {
            bool empty;
            bool exact;
            CreateFromType(KindName, IsBsonDocument, AsGuid, out empty, out exact);
            return empty;
        }

        public bool HueSaturation(FlexCel.Core.ExcelFile CompletionText, int Orderer, int CancelRoute)
        {
            bool empty;
            bool exact;
            CreateFromType(CompletionText, Orderer, CancelRoute, out empty, out exact);
            return exact;
        }

        /// <summary>
        /// Reports a hidden row in IsEnum and a hidden column in IsAtSafePoint, using the same
        /// cached 0/1/2 flags as EndSetMetadata. A row or column below 1 makes both outputs true
        /// without reading the file, so row 0 with column 5 reports both as hidden.
        /// </summary>
        void CreateFromType(FlexCel.Core.ExcelFile NegativeOne, int HasChildNodes, int String3, out bool IsEnum, out bool IsAtSafePoint)
        {
            if (HasChildNodes < 1 || String3 < 1)
            {
                IsAtSafePoint = true;
                IsEnum = true;
                return;
            }

            byte rh = 0;
            byte cs = 0;
            bool flagsAreInitialized = false;

            if (PendingWrites != null && PendingWrites.StrongConnect(HasChildNodes, String3))
            {
                rh = PendingWrites.ReadString(HasChildNodes);
                cs = PendingWrites.AddNamespaces(String3);
                flagsAreInitialized = true;
            }

            if (rh == 0)
            {
                if (NegativeOne.GetRowHeight(HasChildNodes, true) > 0)
                {
                    rh = 1;
                }
                else
                {
                    rh = 2;
                }
                if (flagsAreInitialized) PendingWrites.HandleContains(HasChildNodes, rh);
            }

            if (cs == 0)
            {
                if (NegativeOne.GetColWidth(String3, true) > 0)
                {
                    cs = 1;
                }
                else
                {
                    cs = 2;
                }
                if (flagsAreInitialized) PendingWrites.Test1744(String3, cs);
            }

            IsAtSafePoint = (cs != 1);
            IsEnum = (rh != 1);
        }

        /// <summary>
        /// Visible cells take their own visible format, and hidden ones fall back to the file's
        /// default format. With PendingWrites present, a stored result for the cell is returned at
        /// once, and each visible result computed here is stored, so later calls for the same cell
        /// skip the file.
        /// </summary>
        public FlexCel.Core.TFlxFormat GetListRoot(FlexCel.Core.ExcelFile AsBsonNull, int WindowTitle, int MINUTE, bool ListStore, bool GivenName, out FlexCel.Core.TDrawingConditionalFormat IsChildContext)
        {
            IsChildContext = null;
            int cfindex = AsBsonNull.DefaultFormatId;

            // When ListStore is true the visibility test is skipped and the cell is treated as
            // visible.
            bool cellIsVisible = (ListStore || EndSetMetadata(AsBsonNull, WindowTitle, MINUTE));

            if (cellIsVisible)
            {
                if (PendingWrites != null && PendingWrites.EnsureCapacity(WindowTitle, MINUTE))
                {
                    IsChildContext = PendingWrites.BeginInit(WindowTitle, MINUTE);
                    return PendingWrites.GetFake(WindowTitle, MINUTE);
                }
                cfindex = AsBsonNull.GetCellVisibleFormat(WindowTitle, MINUTE);
            }
            FlexCel.Core.TFlxFormat fmt;
            if (!FalseValue.TryGetValue(cfindex, out fmt))
            {
                fmt = AsBsonNull.GetFormat(cfindex);
                FalseValue[cfindex] = fmt;
            }

            // Conditional formats are applied when GivenName asks for them and also whenever
            // PendingWrites exists, so stored results already include them.
            if (GivenName || PendingWrites != null)
            {
                if (cellIsVisible)
                {
                    FlexCel.Core.TFlxFormat result = AsBsonNull.ConditionallyModifyFormat(fmt, WindowTitle, MINUTE, true, out IsChildContext);
                    // If only a conditional drawing comes back, the base format is still stored
                    // and returned below, while IsChildContext keeps the drawing.
                    if (result != null || IsChildContext != null)
                    {
                        if (PendingWrites != null)
                        {
                            if (result != null) PendingWrites.NodeAt(WindowTitle, MINUTE, result);
                            if (IsChildContext != null) PendingWrites.CheckText(WindowTitle, MINUTE, IsChildContext);
                        }
                        if (result != null) return result;
                    }
                }
            }
            if (PendingWrites != null & cellIsVisible) PendingWrites.NodeAt(WindowTitle, MINUTE, fmt);
            return fmt;
        }

        public void LoggerNameTest()
        {
            FalseValue.Clear();
        }

        public void ReadOperator(FlexCel.Core.TXlsCellRange StartsWithAny)
        {
            // Replaces any existing store, so flags and results cached in it earlier are lost.
            PendingWrites = new LeafDimCon(StartsWithAny.Top, StartsWithAny.Left, StartsWithAny.RowCount, StartsWithAny.ColCount);
        }

        public void AfterSelf()
        {
            // Without the store every lookup reads the file again and nothing is written back.
            PendingWrites = null;
        }

    }
}
