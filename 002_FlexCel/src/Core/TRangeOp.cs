namespace FlexCel.Core
{
	/// <summary>
	/// Reference operators of a <see cref="TTokenRangeOp"/>. The values are the codes they have in a
	/// stored formula.
	/// </summary>
	public enum TRangeOp
	{
		/// <summary>Intersection of two references (a space: A1:C3 B2:D4).</summary>
		Intersection = 0x0F,

		/// <summary>Union of two references (a comma: A1,B2).</summary>
		Union = 0x10,

		/// <summary>The smallest range that holds both references (a colon: A1:B2).</summary>
		Range = 0x11
	}
}
