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
		/// Size in bytes of the anchor as a drawing record of an xls file stores it: the width and the
		/// height, 4 bytes each.
		/// </summary>
		internal int Length
		{
			get { return 8; }
		}

		/// <summary>
		/// Returns a copy of this anchor.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
