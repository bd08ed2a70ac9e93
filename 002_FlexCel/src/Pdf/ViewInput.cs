/*
 * Holds the results of one PNG decode, filled by TPdfPng.ResolveForIL and read by TypeVisitor:
 * size, bit depth, colour type, palette, transparency and mask data, plus the stream that receives
 * the decoded bytes.
 */
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
	sealed class ViewInput
	{
		internal ViewInput(MemoryStream FloatValue)
        {
			TrimmedLength = FloatValue;
        }

		internal long InXmlCloseTag;
		internal long GetValueMethod;	
			   
		internal byte MouseDevice;
		internal byte PopAll;
		internal byte Setupv1;
		internal byte ResponseID;
		/// <summary>
		/// Any non-zero value makes TypeVisitor reject the image.
		/// </summary>
		internal byte KeepCursor;

		internal double Candidates;
		internal double DECIMAL;

		internal MemoryStream TrimmedLength;

		internal byte[] Release;
		internal byte[] ReferenceRef;
		internal byte[] LabelOutput;
		internal byte[] BlacklistHosts;

    }
}
