/*
 * Holds a MemoryStream given at construction in TabSize, beside numeric and byte-array fields that
 * start at zero or null for other code to set.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace FlexCel.Pdf
{
    internal sealed class SpecialPolicy
	{
		internal long PublicKey;
		internal long SegmentLength;

		internal byte EcinfoSize;
		internal byte CustomerID;
		internal byte ProxyTypes;
		internal byte Resource4;
	    internal byte KeyNameHeader;

		internal double NameColumn;
		internal double UpdateUrl;
		internal MemoryStream TabSize;
		internal byte[] PairRegex;
		internal byte[] IsLink;
		internal byte[] OverloadViewer;
		internal byte[] StringField3;


		internal SpecialPolicy(MemoryStream compressedStreamStream)
		{
			TabSize = compressedStreamStream;
		}
	}
}
