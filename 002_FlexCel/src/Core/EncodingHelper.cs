using System;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// The text encodings that the file formats use. The code pages provider, asked directly, gives the legacy code pages
	/// (1252, 932, 10007...; Mono lacks some), the framework the others; <see cref="EncodingCompat"/> would register the
	/// provider, after which Mono can no longer give the default code page (Encoding.GetEncoding(0) asks Windows), for
	/// any library of the process.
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
			return CodePagesEncodingProvider.Instance.GetEncoding(codePage) ?? Encoding.GetEncoding(codePage);
		}

		/// <summary>
		/// 7 bit ASCII, used for the parts of the files that are plain text.
		/// </summary>
		public static Encoding ASCII
		{
			get { return Encoding.ASCII; }
		}
	}
}
