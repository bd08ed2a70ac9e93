namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The protection of a cell format: whether the cell is locked and whether its formula is
	/// hidden when the sheet is protected. As read flags of a differential format, each one tells
	/// instead whether the file sets it.
	/// </summary>
	internal struct TXFProtection
	{
		/// <summary>
		/// The cell is locked.
		/// </summary>
		internal bool LoopLabelVar;

		/// <summary>
		/// The formula of the cell is hidden.
		/// </summary>
		internal bool Hidden;

		#region Members under the names their callers use
		// Each stands for the field named in its body.
		internal bool Realizing { get { return Hidden; } set { Hidden = value; } }
		internal bool v88d6bf9062904755b92b4173691ff823 { get { return Hidden; } set { Hidden = value; } }
		#endregion
	}
}
