namespace FlexCel.Render
{
	/// <summary>
	/// Side of the cell that a text is aligned to once general alignment and right-to-left sheets are resolved.
	/// </summary>
	internal enum TAlignSide
	{
		/// <summary>
		/// Left.
		/// </summary>
		EndPoints,

		/// <summary>
		/// Center.
		/// </summary>
		SrcPtrs,

		/// <summary>
		/// Right.
		/// </summary>
		FastSerializer
	}
}
