using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Horizontal alignment of paragraphs of drawings.
	/// </summary>
	public enum TDrawingAlignment
	{
		/// <summary>
		/// Left.
		/// </summary>
		Left = 0,

		/// <summary>
		/// Centered.
		/// </summary>
		Center = 1,

		/// <summary>
		/// Right.
		/// </summary>
		Right = 2,

		/// <summary>
		/// Justified.
		/// </summary>
		Justified = 3,

		/// <summary>
		/// Justified, with low kashida for arabic.
		/// </summary>
		JustLow = 4,

		/// <summary>
		/// Distributed.
		/// </summary>
		Distributed = 5,

		/// <summary>
		/// Distributed for thai.
		/// </summary>
		ThaiDistributed = 6
	}
}
