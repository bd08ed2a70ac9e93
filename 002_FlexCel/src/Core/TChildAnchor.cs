using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Position of a shape inside the group that holds it, as fractions (0 to 1) of the size of the group.
	/// </summary>
	public class TChildAnchor : ICloneable
	{
		/// <summary>
		/// Creates a child anchor from its corners.
		/// </summary>
		public TChildAnchor(double dx1, double dy1, double dx2, double dy2)
		{
			Dx1 = dx1;
			Dy1 = dy1;
			Dx2 = dx2;
			Dy2 = dy2;
		}

		/// <summary>Left side, as a fraction of the width of the group.</summary>
		public double Dx1 { get; set; }

		/// <summary>Top side, as a fraction of the height of the group.</summary>
		public double Dy1 { get; set; }

		/// <summary>Right side, as a fraction of the width of the group.</summary>
		public double Dx2 { get; set; }

		/// <summary>Bottom side, as a fraction of the height of the group.</summary>
		public double Dy2 { get; set; }

		/// <summary>
		/// Returns a copy of this anchor.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
