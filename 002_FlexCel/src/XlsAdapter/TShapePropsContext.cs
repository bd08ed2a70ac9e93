namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The object context word of a SHAPEPROPSSTREAM record (TShapePropsStreamRecord.IsEmptyString): contexts 0
	/// to 3, or any other value.
	/// </summary>
	internal enum TShapePropsContext
	{
		/// <summary>Context 0.</summary>
		DivAssign = 0,

		/// <summary>Context 1.</summary>
		MaskExprClass = 1,

		/// <summary>Context 2.</summary>
		RBracket = 2,

		/// <summary>Context 3.</summary>
		TypeScope = 3,

		/// <summary>Any other context.</summary>
		ReadRequestId
	}
}
