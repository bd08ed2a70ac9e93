/*
 * Turns strings into bytes for a SecondChrome stream. ClearHandlers and AddUnwrapper send ASCII
 * text, the latter with TPdfTokens.NewLine appended. Trivial picks ASCII or big-endian UTF-16 and
 * runs the bytes through SparkleConfig.LoadCljScript first.
 */
namespace FlexCel.Pdf
{
	internal abstract class HtmlOptions
	{
		protected HtmlOptions()
		{
		}

		public static void ClearHandlers(SecondChrome stream, string text)
		{
			var a = EndLineKey.GetBytes(text);
			stream.TryGetBySecond(a);
		}

		public static void AddUnwrapper(SecondChrome stream, string text)
		{
			ClearHandlers(stream, text + TPdfTokens.NewLine);
		}

		public static void Trivial(SecondChrome stream, string text)
		{
			var needsUnicode = false;
			// One character above 127 anywhere, such as "é", switches the whole string to UTF-16.
			for (var i = 0; i < text.Length; i++)
			{
				if (text[i] > 127)
				{
					needsUnicode = true;
				}
			}
			ProcessRPC(stream, text, needsUnicode, "\uFEFF");
		}

		private static void ProcessRPC(SecondChrome stream, string text, bool isUnicode, string byteOrderMark)
		{
			byte[] bytes;
			if (isUnicode)
			{
				// The U+FEFF mark is encoded first, giving leading bytes FE FF.
				bytes = System.Text.Encoding.BigEndianUnicode.GetBytes(byteOrderMark + text);
			}
			else
			{
				bytes = EndLineKey.GetBytes(text);
			}
			var converted = SparkleConfig.LoadCljScript(bytes);
			stream.TryGetBySecond(converted);
		}

		[FlexCel.Core.Borrower]
		internal static readonly System.Text.Encoding EndLineKey = EncodingHelper.ASCII;
	}
}
