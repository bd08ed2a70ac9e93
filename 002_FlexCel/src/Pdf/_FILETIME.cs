/*
 * Helpers that write text to a PortFinder as bytes. Plain tokens are written as ASCII, optionally
 * followed by a newline. Text strings are written as ASCII when every character is below 128;
 * otherwise they are written as big-endian UTF-16 with a leading byte-order mark. Text strings are
 * also passed through HttpHelpers.AutoFormatter before writing.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	abstract class _FILETIME
	{
		protected _FILETIME()
		{
			
		}
		[Borrower]
		internal static readonly Encoding Relaxed = EncodingHelper.ASCII;     /// To be used with binary data only, not strings.

		public static void CharNoCast(PortFinder FalseBool, string IsBsonDocument)
		{
			byte[] b = Relaxed.GetBytes(IsBsonDocument);
			FalseBool.Generate(b);
		}

		public static void FromExpression(PortFinder FileChunks, string ReaderId)
		{
			// Appends TPdfTokens.NewLine so each call produces a complete line.
			CharNoCast(FileChunks, ReaderId + TPdfTokens.NewLine);
		}

		public static void AddPolygons(PortFinder Completed, string TimeDefault)
		{
			bool unicode = false;
			for (int i = 0; i < TimeDefault.Length; i++)
			{
				// A single character above 127, such as 'é' (233), switches the whole string to
				// UTF-16.
				if (TimeDefault[i] > 127)
				{
					unicode = true;
					break;
				}
			}

			EmitExit(Completed, TimeDefault, unicode, "\xfeff");
		}

		private static void EmitExit(PortFinder BuilderStack, string MaximumAge, bool BlobEndpoint, string IsChildContext)
		{
			byte[] b;

			if (BlobEndpoint)
				b = Encoding.BigEndianUnicode.GetBytes(IsChildContext + MaximumAge);
			else
				b = Relaxed.GetBytes(MaximumAge);

			byte[] p = HttpHelpers.AutoFormatter(b);
			BuilderStack.Generate(p);
		}
	}
}
