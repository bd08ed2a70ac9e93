/*
 * Small record of a string and a long, where CreateEdge returns a new instance with both values
 * assigned from this one.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

#pragma warning disable 1591
namespace FlexCel.XlsAdapter
{
	internal class FakePolicy4
	{
		internal string SegmentLength;
		internal long TheFiles;

		internal FakePolicy4				CreateEdge()
		{
			return new FakePolicy4 {SegmentLength = SegmentLength, TheFiles = TheFiles};
		}

	}
}
