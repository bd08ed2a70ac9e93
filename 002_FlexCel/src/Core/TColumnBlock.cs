using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A block of adjacent columns of a sheet that share one width, format and option word, as
	/// <see cref="ExcelFile.GetColumnBlocks"/> returns them. Columns are 1 based.
	/// </summary>
	public class TColumnBlock
	{
		#region Variables
		private readonly int FFirstCol;
		private readonly int FLastCol;
		private readonly int FWidth;
		private readonly int FOptions;
		private readonly int FXF;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a block of columns.
		/// </summary>
		/// <param name="aFirstCol">First column of the block (1 based).</param>
		/// <param name="aLastCol">Last column of the block (1 based).</param>
		/// <param name="aWidth">Width of the columns, in 1/256 of a character.</param>
		/// <param name="aOptions">Option word: bit 0 hidden, bit 1 custom width, bit 2 best fit, bits 8-10 outline level, bit 12 collapsed.</param>
		/// <param name="aXF">Format (XF) index of the columns.</param>
		public TColumnBlock(int aFirstCol, int aLastCol, int aWidth, int aOptions, int aXF)
		{
			FFirstCol = aFirstCol;
			FLastCol = aLastCol;
			FWidth = aWidth;
			FOptions = aOptions;
			FXF = aXF;
		}
		#endregion

		#region Properties
		/// <summary>First column of the block (1 based).</summary>
		public int FirstCol { get { return FFirstCol; } }

		/// <summary>Last column of the block (1 based).</summary>
		public int LastCol { get { return FLastCol; } }

		/// <summary>Width of the columns, in 1/256 of a character.</summary>
		public int Width { get { return FWidth; } }

		/// <summary>Option word of the columns (hidden, custom width, outline level, collapsed).</summary>
		public int Options { get { return FOptions; } }

		/// <summary>Format (XF) index of the columns.</summary>
		public int XF { get { return FXF; } }
		#endregion
	}
}
