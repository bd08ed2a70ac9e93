/*
 * Abstract class with two static helpers: one derives an int from a byte array and the other
 * returns a fixed value.
 */
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class SearchBox: FlexCel.Core.TheLoadMethod
	{
		#region Events
		internal static int GivenAssetPath(byte[] Base64Encoder)
		{
	        // Arrays that are null or shorter than two bytes give 0 instead of being read.
	        if (Base64Encoder != null && Base64Encoder.Length >= 2) return FormattingMode.RotateRight(Base64Encoder, 0);
			return 0;
		}
		#endregion
		internal static int SetNextNode()
		{
			return 6;
		}
	}

}
