/*
 * Lowest-level output helpers. Text is encoded with LineDown and passed to CreateArgNames;
 * PushBack adds the ObjectPool.RemoteEndPoint suffix, and StatusMessage4 encodes string contents.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class LocationRegion
	{
		[Borrower]
		internal static readonly Encoding LineDown = OutputNode.Thumbsdown;

		protected LocationRegion()
		{
		}

		public static void BuildOptions(ResolveFlags HasGetHashCode, string IsWindows)
		{
			byte[] StreamResetId = LineDown.GetBytes(IsWindows);
			HasGetHashCode.CreateArgNames(StreamResetId);
		}

		public static void PushBack(ResolveFlags Namespaces, string DatetimeV2)
		{
			BuildOptions(Namespaces, DatetimeV2 + ObjectPool.RemoteEndPoint);
		}

		public static void StatusMessage4(ResolveFlags SomeStrings, string HasThis)
		{
			bool unicode = false;
			// Any character above 127 switches the whole string to UTF-16 big endian with a
			// leading byte order mark. For example, "Café" becomes FE FF 00 43 00 61 00 66 00 E9.
			for (int i = 0; i < HasThis.Length; i++)
			{
				if (HasThis[i] > 127)
				{
					unicode = true;
				}
			}

			TestAsObjectId(SomeStrings, HasThis, unicode, "\uFEFF");
		}

		private static void TestAsObjectId(ResolveFlags CurrentProcess, string CreationTime, bool DeletedSize, string NodeValue)
		{
			byte[] StrBytes;
			if (DeletedSize)
			{
				StrBytes = Encoding.BigEndianUnicode.GetBytes(NodeValue + CreationTime);
			}
			else
			{
				StrBytes = LineDown.GetBytes(CreationTime);
			}
			// The encoded bytes pass through ModelSubDto.TestPushEach before they are written.
			byte[] OutBuffer = ModelSubDto.TestPushEach(StrBytes);
			CurrentProcess.CreateArgNames(OutBuffer);

		}

	}
}
