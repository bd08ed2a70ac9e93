using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Kind of fill of a drawing.
	/// </summary>
	public enum TFillStyleType
	{
		/// <summary>
		/// No fill given: the default fill applies.
		/// </summary>
		None = 0,

		/// <summary>
		/// No fill.
		/// </summary>
		NoFill = 1,

		/// <summary>
		/// A solid color.
		/// </summary>
		Solid = 2,

		/// <summary>
		/// A gradient.
		/// </summary>
		Gradient = 3,

		/// <summary>
		/// An image.
		/// </summary>
		Blip = 4,

		/// <summary>
		/// A pattern.
		/// </summary>
		Pattern = 5,

		/// <summary>
		/// The fill of the group that holds the shape.
		/// </summary>
		Group = 6
	}
}
