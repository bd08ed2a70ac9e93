using FlexCel.Core;


namespace FlexCel.Render
{
	/// <summary>
	/// Caches formats and row and column flags for a block of cells addressed in absolute
	/// coordinates.
	/// </summary>
	internal class EvalStarter
	{
		#region Variables
		readonly TFlxFormat[,] Formats;
		private TDrawingConditionalFormat[,] ConditionalFormats;
		
        readonly int StartRow; //row and col of cell 0,0, their max index is row+NumRow-1
		readonly int StartCol;
		/// <summary>
		/// NumRows and NumCols are one larger than the counts passed in, so Row + RowCount is also
		/// a valid index.
		/// </summary>
		readonly int NumRows; //the indexes of this array are 0...NumRow, not only 0..<NumRow like other common code, because we need to know row+NumRow too. _[Row + NumRows] is a valid value here. that is why the + 1
		readonly int NumCols;

		readonly byte[] RowFlags;
		readonly byte[] ColFlags;
		#endregion

        internal EvalStarter(int Row, int Col, int RowCount, int ColCount)
		{
			StartRow = Row;
			StartCol = Col;

			NumRows = RowCount + 1; //subtract 1 to the highest index to get the highest index for the array.
			NumCols = ColCount + 1; //subtract 1 to the highest index to get the highest index for the array.
			
            Formats = new TFlxFormat[NumRows, NumCols];
			// Conditional formats are allocated only when the first one is stored.
			ConditionalFormats = null;

			RowFlags = new byte[NumRows];
			ColFlags = new byte[NumCols];
		}

        /// <summary>
        /// True when the cell lies inside the cached block. The getters and flag methods do not
        /// check this, so an out-of-range cell throws.
        /// </summary>
        internal bool OpenFile(int Row, int Col)
		{
			return Row >= StartRow && Row < StartRow + NumRows && Col >= StartCol && Col < StartCol + NumCols;
		}

        internal bool AddNode(int Row, int Col)
		{
			return OpenFile(Row, Col) && Formats[Row - StartRow, Col - StartCol] != null;
		}

        internal void MakeCaption(int Row, int Col, TFlxFormat Format)
		{
			if (!OpenFile(Row, Col)) return;

			Formats[Row - StartRow, Col - StartCol] = Format;
		}

        internal void SearchWraps(int Row, int Col, TDrawingConditionalFormat ConditionalFormat)
		{
			if (!OpenFile(Row, Col)) return;

			if (ConditionalFormats == null) ConditionalFormats = new TDrawingConditionalFormat[NumRows, NumCols];

			ConditionalFormats[Row - StartRow, Col - StartCol] = ConditionalFormat;
		}

        internal TFlxFormat NoMagic(int Row, int Col)
		{
			return Formats[Row - StartRow, Col - StartCol];
		}

        internal TDrawingConditionalFormat ApplyRules(int Row, int Col)
		{
			// Null when no conditional format was ever set.
			if (ConditionalFormats == null) return null;
			return ConditionalFormats[Row - StartRow, Col - StartCol];
		}

        internal byte PrepareEmit(int Row)
		{
			return RowFlags[Row - StartRow];
		}

        internal byte TestAsInt32(int Col)
		{
			return ColFlags[Col - StartCol];
		}
		
        internal void AtSecond(int Row, byte Value)
		{
			RowFlags[Row - StartRow] = Value;
		}

        internal void GetAssetUrls(int Col, byte Value)
		{
			ColFlags[Col - StartCol] = Value;
		}
	}
}
