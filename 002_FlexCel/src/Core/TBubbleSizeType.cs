namespace FlexCel.Core
{
	/// <summary>
	/// What the size of a bubble in a bubble chart stands for.
	/// </summary>
	public enum TBubbleSizeType
	{
		/// <summary>
		/// The size is not set.
		/// </summary>
		None,

		/// <summary>
		/// The value is the area of the bubble.
		/// </summary>
		BubbleSizeIsArea,

		/// <summary>
		/// The value is the width (diameter) of the bubble.
		/// </summary>
		BubbleSizeIsWidth
	}
}
