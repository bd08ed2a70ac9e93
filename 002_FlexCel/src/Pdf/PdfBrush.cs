/*
 * Turns strings into bytes and hands them to an AsyncAction through GetMagnitude. Plain text uses
 * the shared ClientType encoding, and Test3x1 appends HostMetaProxy.WorkerBuses first. GetTotal
 * switches to big-endian UTF-16 with a byte order mark when any character is above 127, and passes
 * those bytes through CanvasPad.SomeMethod before GetMagnitude.
 */
using System.Text;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591 // Missing XML Comment
namespace FlexCel.Pdf
{
	internal abstract class Detail
	{
		#region Variables
		[Borrower]
		internal static readonly Encoding ClientType = NameSnippet.Int64N;
		#endregion

		#region Ctor
		protected Detail()
		{
		}
		#endregion

		#region Public Functions
		public static void ParseAliasList(AsyncAction dataStream, string text)
		{
			byte[] bytes = ClientType.GetBytes(text);
			dataStream.GetMagnitude(bytes);
		}

		public static void Test3x1(AsyncAction dataStream, string text)
		{
			ParseAliasList(dataStream, text + HostMetaProxy.WorkerBuses);
		}

		public static void GetTotal(AsyncAction dataStream, string text)
		{
			bool isUnicode = false;
			for (int i = 0; i < text.Length; i++)
			{
				// A single character above 127 moves the whole string to UTF-16. The loop keeps
				// scanning, but the flag can never go back to false.
				if (text[i] > 127)
				{
					isUnicode = true;
				}
			}

			WriteString(dataStream, text, isUnicode, "\uFEFF");
		}
		#endregion

		#region Private Functions
		private static void WriteString(AsyncAction dataStream, string text, bool isUnicode, string byteOrderMark)
		{
			byte[] bytes;
			if (isUnicode)
				bytes = Encoding.BigEndianUnicode.GetBytes(byteOrderMark + text);
			else
				bytes = ClientType.GetBytes(text);

			byte[] converted = CanvasPad.SomeMethod(bytes);
			dataStream.GetMagnitude(converted);
		}
		#endregion
	}

	internal static class LeafReal64
	{
		public static void PartialAction(AsyncAction dataStream, string text)
		{
			Detail.Test3x1(dataStream, text);
		}
	}
}
