using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a photo must be turned to show upright, as the Orientation tag of its EXIF data says. The values are
	/// those of the tag.
	/// </summary>
	public enum TJpegOrientation
	{
		/// <summary>
		/// The image shows as stored.
		/// </summary>
		Normal = 1,

		/// <summary>
		/// The image is mirrored left to right.
		/// </summary>
		FlipHorizontal = 2,

		/// <summary>
		/// The image is turned 180 degrees.
		/// </summary>
		Rotate180 = 3,

		/// <summary>
		/// The image is mirrored top to bottom.
		/// </summary>
		FlipVertical = 4,

		/// <summary>
		/// The image is mirrored left to right and turned 270 degrees clockwise.
		/// </summary>
		FlipHorizontalAndRotate270CW = 5,

		/// <summary>
		/// The image is turned 90 degrees clockwise.
		/// </summary>
		Rotate90CW = 6,

		/// <summary>
		/// The image is mirrored left to right and turned 90 degrees clockwise.
		/// </summary>
		FlipHorizontalAndRotate90CW = 7,

		/// <summary>
		/// The image is turned 270 degrees clockwise.
		/// </summary>
		Rotate270CW = 8
	}
}
