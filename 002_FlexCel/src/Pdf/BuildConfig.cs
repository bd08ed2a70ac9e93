/*
 * Writes the start of the file: a version header, a short byte marker and the header comment
 * token, in that order.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class BuildConfig
	{
		internal static void Close1(CronTrigger dataStream, TPdfVersion version)
		{
			// TypeSystem on the stream forces the Header17 token whatever version is asked for;
			// any version other than v17 or v16 gets Header14.
			if (dataStream.TypeSystem || version == TPdfVersion.v17)
			{
				MultiFn.ClearAsync(dataStream, TPdfTokens.GetString(TPdfToken.Header17));
			}
			else if (version == TPdfVersion.v16)
			{
				MultiFn.ClearAsync(dataStream, TPdfTokens.GetString(TPdfToken.Header16));
			}
			else
			{
				MultiFn.ClearAsync(dataStream, TPdfTokens.GetString(TPdfToken.Header14));
			}
			byte[] headerBinary = new byte[] { (byte)'%', 0xe0, 0xe1, 0xe8, 0xe9, (byte)'\n', (byte)'%' }; //binary bytes mark the file as binary
			dataStream.WriteAsJson(headerBinary);

			HttpResponse.ParseTens(dataStream, TPdfTokens.GetString(TPdfToken.HeaderComment));
		}
	}
}
