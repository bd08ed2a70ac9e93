/*
 * Classifies how two cell ranges relate: identical, disjoint, Source containing Region, Region
 * containing Source, or partly overlapping.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal static class DestinationDto
	{
		internal static ArgbFixture TestPushEach(TXlsCellRange Source, TXlsCellRange Region)
		{
			if (Source.Left == Region.Left && Source.Top == Region.Top &&
				Source.Right == Region.Right && Source.Bottom == Region.Bottom) return ArgbFixture.VimBuffer;

			if (Source.Right < Region.Left || Source.Left > Region.Right ||
				Source.Bottom < Region.Top || Source.Top > Region.Bottom) return ArgbFixture.PrefixLength;

			// Equality is tested first because equal ranges would also pass both containment
			// tests. For example, Source rows/cols 1–3 and Region 2–4 fail every test and return
			// Idxtype.
			if (Source.Left <= Region.Left && Source.Top <= Region.Top &&
				Source.Right >= Region.Right && Source.Bottom >= Region.Bottom) return ArgbFixture.Types;

			if (Region.Left <= Source.Left && Region.Top <= Source.Top &&
				Region.Right >= Source.Right && Region.Bottom >= Source.Bottom) return ArgbFixture.LicenseLines;

			return ArgbFixture.Idxtype;
		}
	}
}
