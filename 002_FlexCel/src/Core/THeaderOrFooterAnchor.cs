using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Size of an image in a header or footer, in points.
	/// </summary>
	public class THeaderOrFooterAnchor : ICloneable
	{
		/// <summary>
		/// Creates an anchor of the given size.
		/// </summary>
		public THeaderOrFooterAnchor(double width, double height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>Width of the image.</summary>
		public double Width { get; set; }

		/// <summary>Height of the image.</summary>
		public double Height { get; set; }

		/// <summary>
		/// Returns a copy of this anchor.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
