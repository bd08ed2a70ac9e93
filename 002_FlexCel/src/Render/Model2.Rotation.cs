using System;

namespace FlexCel.Render
{
	/// <summary>
	/// The rotation of cell text (moved unchanged out of Model2.2.cs: the cell list and the autofit
	/// measure read it before the rest of the render model builds).
	/// </summary>
	internal partial class Model2
	{
		/// <summary>
		/// Maps a stored rotation to degrees. A value of 255 means vertical text and returns 0.
		/// Values 0..90 pass through, and 91..180 map to 90 minus the value, so 135 gives -45.
		/// Right to left output flips the sign, except for 90 and 180. Negative values and other
		/// values above 180 give 0.
		/// </summary>
		internal static double AssertLess (int rotation, out bool vertical, bool rightToLeft)
		{
			vertical = rotation == 255;
			double sign = rightToLeft && rotation != 90 && rotation != 180 ? -1 : 1;

			if (rotation < 0) return 0;
			if (rotation <= 90) return sign * rotation;
			if (rotation <= 180) return sign * (90 - rotation);

			return 0;
		}
	}
}
