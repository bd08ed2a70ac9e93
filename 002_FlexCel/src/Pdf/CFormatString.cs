/*
 * Looks up an entry in a two-dimensional TheVarExpr table from two ushort values read off a
 * ChainPredicate, then passes each value's position to the found entry. AddBookmark sizes the
 * table, PromptToDelete sizes each row, and callers fill the public Filter3 field. If a Renderer
 * has been set through BeginingOfLine, both values are mapped straight to indices by the two
 * Renderers. Otherwise the row comes from the caller and the column is found by binary search
 * within that row.
 */
namespace FlexCel.Pdf
{
	internal class CFormatString : SsaBlock
    {
        #region Properties
        /// <summary>
        /// Jagged table indexed [row][column]. Rows may differ in length and stay null until
        /// PromptToDelete allocates them.
        /// </summary>
        public TheVarExpr[][] Filter3;
        #endregion

        #region Variables
        /// <summary>
        /// When non-null, this switches BeginUpdate to direct index mapping. ResourceRole is then
        /// used without a null check, so InContext must have been called as well.
        /// </summary>
        private Renderer Aggregate;
        private Renderer ResourceRole;
        #endregion

        #region Methods

        internal void AddBookmark(int AllModes)
		{
            // Replaces the whole table and drops any earlier rows, so every row must be allocated
            // again with PromptToDelete.
            Filter3 = new TheVarExpr[AllModes][];
		}

        internal void PromptToDelete(int CurrentHealth, int CanSplit)
		{
            Filter3[CurrentHealth] = new TheVarExpr[CanSplit];
		}

        internal void BeginingOfLine(Renderer SkipFinally)
        {
            Aggregate = SkipFinally;
        }

        internal void InContext(Renderer BytesSent)
        {
            ResourceRole = BytesSent;
        }

        /// <summary>
        /// On a hit, returns true with the entry in TextLines. On a miss, returns false with a
        /// fresh TheVarExpr, so callers must check the result before using the entry.
        /// </summary>
        private bool BeginUpdate(int AsInt32, ushort TypeResolver, ushort SkipReason, out TheVarExpr TextLines)
        {
            if (Aggregate != null)
            {
                int i = Aggregate.RemoveSuffix(TypeResolver);
                int j = ResourceRole.RemoveSuffix(SkipReason);

                // The column index is checked against the length of the first row only, and an
                // empty table rejects every lookup.
                if (Filter3.Length < 1 || i < 0 || i >= Filter3.Length || j < 0 || j >= Filter3[0].Length)
                {
                    TextLines = new TheVarExpr();
                    return false;
                }
                TextLines = Filter3[i][j];
                return true;
            }

            // The probe carries only the searched key. The row must be sorted by
            // DebugType.AutoClass for the binary search to work, and a negative result means no
            // match.
            TheVarExpr A_1 = new TheVarExpr();
            A_1.ParentModels = SkipReason;
            int y = System.Array.BinarySearch<TheVarExpr>(Filter3[AsInt32], A_1, DebugType.AutoClass);
            if (y < 0)
            {
                TextLines = new TheVarExpr();
                return false;
            }
            TextLines = Filter3[AsInt32][y];
            return true;
        }

        #endregion

        #region Table Handlers
        /// <summary>
        /// The row comes from the value at position 0, and Y is the second position found by
        /// ThisParameter. Returns false, without touching any entry, if the row is out of range or
        /// either lookup fails.
        /// </summary>
        public override bool JobPaused(ChainPredicate PostRequest, ArrayCreation Performers, int CompensationId, int[] OperatorType, int FillShape, NullHttp IsConfirmed, ushort IsTableEntity)
		{
			int ColorByMapping = Rethrow.IsNullOrEmpty(PostRequest.SetUri(0));
			if (ColorByMapping < 0 || ColorByMapping >= Filter3.Length) return false;

			TheVarExpr E;
            int Y;
            if (!PostRequest.ThisParameter(IsConfirmed, IsTableEntity, out Y)) return false;
            if (!BeginUpdate(ColorByMapping, PostRequest.SetUri(0), PostRequest.SetUri(Y), out E)) return false;

			// Each half of the entry gets its own position: UInteger gets 0 and Briefcase gets Y.
			E.UInteger.TestBsonMinKey(PostRequest, 0);
			E.Briefcase.TestBsonMinKey(PostRequest, Y);
			
			return true;
		}

		#endregion

	} 
}
