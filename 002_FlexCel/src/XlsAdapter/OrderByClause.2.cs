/*
 * Copies a stream into destination in chunks of up to twice CorILFrame bytes until Read returns 0.
 */
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal static partial class OrderByClause
	{
		internal static void TestKeepTemp(Stream source, LeafRefSym destination)
		{
			byte[] buffer = new byte[CorILFrame * 2];
			int iRead;
			while ((iRead = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				destination.GetWindowLong(buffer, 0, iRead);
			}
		}
	}
}
