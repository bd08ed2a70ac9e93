using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How much of each side of an image is cut, as 16.16 fractions of its size (65536 = all of it).
	/// </summary>
	public class TCropArea : ICloneable
	{
		/// <summary>Creates an area that cuts nothing.</summary>
		public TCropArea()
		{
		}

		/// <summary>Creates an area that cuts the given parts of each side.</summary>
		public TCropArea(int cropFromTop, int cropFromBottom, int cropFromLeft, int cropFromRight)
		{
			CropFromTop = cropFromTop;
			CropFromBottom = cropFromBottom;
			CropFromLeft = cropFromLeft;
			CropFromRight = cropFromRight;
		}

		/// <summary>Cut from the top.</summary>
		public int CropFromTop { get; set; }

		/// <summary>Cut from the bottom.</summary>
		public int CropFromBottom { get; set; }

		/// <summary>Cut from the left.</summary>
		public int CropFromLeft { get; set; }

		/// <summary>Cut from the right.</summary>
		public int CropFromRight { get; set; }

		/// <summary>True when nothing is cut.</summary>
		public bool IsEmpty
		{
			get { return CropFromTop == 0 && CropFromBottom == 0 && CropFromLeft == 0 && CropFromRight == 0; }
		}

		/// <summary>Returns a copy of this area.</summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
