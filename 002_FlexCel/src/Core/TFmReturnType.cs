namespace FlexCel.Core
{
	/// <summary>
	/// What a token of a formula hands to the token that uses it: a reference, a single value or
	/// an array. Functions declare it for their result and for each of their arguments.
	/// </summary>
	public enum TFmReturnType
	{
		/// <summary>A reference to cells, kept as a reference (as the argument of ROW or OFFSET).</summary>
		Ref,

		/// <summary>A single value. A reference used here is read as the value of its cell.</summary>
		Value,

		/// <summary>An array of values. A reference used here is read as the array of its cells.</summary>
		Array
	}
}
