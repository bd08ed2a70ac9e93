namespace FlexCel.Core
{
	/// <summary>
	/// The cell of an object read from a legacy (VML) drawing: the row and column of its client data, 1-based,
	/// -1 while not read. It keys <see cref="ChainsawTarget"/>, so two values with the same row and column are equal.
	/// </summary>
	internal struct CompileAsset
	{
		/// <summary>
		/// The row, 1-based, or -1.
		/// </summary>
		internal int IntKey;

		/// <summary>
		/// The column, 1-based, or -1.
		/// </summary>
		internal int DoWhile;

		internal CompileAsset(int row, int col)
		{
			IntKey = row;
			DoWhile = col;
		}
	}
}
