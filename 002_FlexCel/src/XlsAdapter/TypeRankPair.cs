using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A shape the xlsx sheet writer (TXlsxWriter) has written as a control or an object, with the relationship
	/// its object already holds: after the sheet, a shape with none gets a new control properties part, and one with a
	/// relationship gets that relationship on the sheet part.
	/// </summary>
	internal class TypeRankPair
	{
		/// <summary>
		/// The relationship the shape's object holds (Errmsg of the shape), or null.
		/// </summary>
		internal readonly HttpCompleted db73be2871b2647aa8d95771bd668ea03;

		/// <summary>
		/// The shape.
		/// </summary>
		internal readonly TShapeOptionsRecord a36331487a78d41c99beb5fc7d16264e7;

		internal TypeRankPair(HttpCompleted objectData, TShapeOptionsRecord shape)
		{
			db73be2871b2647aa8d95771bd668ea03 = objectData;
			a36331487a78d41c99beb5fc7d16264e7 = shape;
		}
	}
}
