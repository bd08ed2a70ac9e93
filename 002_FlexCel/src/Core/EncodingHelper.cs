using System;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// The text encodings that the file formats use. Legacy code pages (1252, 932, 10000...) work because
	/// <see cref="MethodPattern"/> registers the code pages provider before it gives any encoding.
	/// </summary>
	internal static class EncodingHelper
	{
		/// <summary>
		/// Encoding of a code page; 0 is the default code page of the system.
		/// </summary>
		public static Encoding GetEncoding(int codePage)
		{
			// The code pages provider asks the system for its default code page, which only Windows answers.
			if (codePage == 0) return Encoding.Default;
			return MethodPattern.GetEncodingForCodePage(codePage);
		}

		/// <summary>
		/// 7 bit ASCII, used for the parts of the files that are plain text.
		/// </summary>
		public static Encoding ASCII
		{
			get { return MethodPattern.SystemState; }
		}
	}
}
