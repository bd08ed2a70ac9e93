/*
 * Grid of cells for the conditional aggregates, where each cell holds either a pair of cell
 * references or a formula error. Reads broadcast a grid that is one row high or one column wide
 * across any index, and they turn positions outside the grid into ErrNA. Writes index the grid
 * directly.
 */
namespace FlexCel.Core
{
    internal struct SkillResponses
    {
        private readonly ListItemData[,] FLines;

        /// <summary>
        /// Wraps one range as a 1×1 grid, which PrependNode then returns for every position.
        /// </summary>
        public SkillResponses(TCellRef[] Value)
        {
            FLines = new ListItemData[1, 1];
            FLines[0, 0] = new ListItemData(Value);
        }

        /// <summary>
        /// Cells not yet written hold a default ListItemData, whose NextOther is not 255, so they
        /// read as errors until they are set.
        /// </summary>
        public SkillResponses(int row_count, int column_count)
        {
            FLines = new ListItemData[row_count, column_count];
        }

        public bool ConvertTime(int i, int j)
        {
            return PrependNode(i, j).Original;
        }

        /// <summary>
        /// Scans row by row and returns the first cell that holds a range, or ErrNA when no cell
        /// does.
        /// </summary>
        internal ListItemData DisableAsync()
        {
            for (int i = 0; i < FLines.GetLength(0); i++)
                for (int j = 0; j < FLines.GetLength(1); j++)
                    if (FLines[i, j].RenamedField != null) return FLines[i, j];

            return new ListItemData(TFlxFormulaErrorValue.ErrNA);
        }

        internal ListItemData PrependNode(int i, int j)
        {
            // A dimension of length 1 is broadcast. In a 1×3 grid, (5, 2) reads cell (0, 2), while
            // in a 2×3 grid, (5, 2) is outside the grid and yields ErrNA.
            int first = FLines.GetLength(0) == 1 ? 0 : i;
            int second = FLines.GetLength(1) == 1 ? 0 : j;
            if (first < FLines.GetLength(0) && second < FLines.GetLength(1)) return FLines[first, second];
            
            return new ListItemData(TFlxFormulaErrorValue.ErrNA);
        }

        internal void PrependIndexed(int i, int j, ListItemData LI)
        {
            // Unlike PrependNode, this does no broadcasting and no bounds handling, so an index
            // outside the grid throws.
            FLines[i, j] = LI;
        }

        /// <summary>
        /// i picks the dimension: 0 gives the row count and 1 the column count.
        /// </summary>
        internal int GetProxy(int i)
        {
            return FLines.GetLength(i);
        }

        #region The same operations under the names the conditional aggregates (BsonInfo, TableType) call
        internal bool CreatePipeline(int i, int j) { return ConvertTime(i, j); }
        internal ListItemData AddForwarder() { return DisableAsync(); }
        internal ListItemData EnumerateKeys(int i, int j) { return PrependNode(i, j); }
        internal void InvalidToken(int i, int j, ListItemData LI) { PrependIndexed(i, j, LI); }
        internal int SetPosition(int i) { return GetProxy(i); }
        #endregion
    }

    /// <summary>
    /// Holds either a range or an error, and a NextOther of 255 marks the case without an error.
    /// </summary>
    internal struct ListItemData
    {
        public TCellRef[] RenamedField;
        public TFlxFormulaErrorValue NextOther;

        public ListItemData(TCellRef[] OneRange)
        {
            this.RenamedField = OneRange;
            NextOther = (TFlxFormulaErrorValue)255;
        }

        public ListItemData(TFlxFormulaErrorValue ferr)
        {
            this.RenamedField = null;
            this.NextOther = ferr;
        }

        /// <summary>
        /// True when the item carries an error instead of a range, so callers check it before they
        /// use RenamedField.
        /// </summary>
        public bool Original
        {
            get
            {
                return (NextOther != (TFlxFormulaErrorValue)255);

            }
        }

        #region The same values under the names the conditional aggregates (BsonInfo, TableType) read
        public TCellRef[] CaretRectangle { get { return RenamedField; } }
        public TFlxFormulaErrorValue DeftypeSym { get { return NextOther; } }
        public bool Literal { get { return Original; } }
        #endregion

    }
}
