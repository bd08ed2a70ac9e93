namespace FlexCel.Render
{
	/// <summary>
	/// Shape of a clipping region of the SVG canvas (<see cref="TSVGClip"/>), which decides the element it is written as.
	/// </summary>
	internal enum TSVGClipShape
	{
		/// <summary>A rectangle, stored as its top-left and bottom-right corners; written as rect.</summary>
		RecordType,
		/// <summary>Bézier curves, one point array each; written as a path.</summary>
		TheBinder,
		/// <summary>A polygon; written as polygon.</summary>
		AnyValue,
	}
}
