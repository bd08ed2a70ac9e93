namespace FlexCel.Core
{
	/// <summary>
	/// Which system long pattern a number format asks for: "[$-F800]" is the long date and
	/// "[$-F400]" the long time of the current culture; any other format keeps its own pattern.
	/// </summary>
	internal enum BinaryPixelOp
	{
		/// <summary>The format is not a system long date or time.</summary>
		CShort,

		/// <summary>The format holds [$-F800]: the long date pattern.</summary>
		EqualityUnits,

		/// <summary>The format holds [$-F400]: the long time pattern.</summary>
		Development
	}
}
