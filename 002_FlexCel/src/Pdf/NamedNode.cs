/*
 * Pairs a count with a ushort, storing the count plus one so that a default NamedNode reports an
 * ArrayRank of -1.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct NamedNode
	{
        readonly int SubjFillType;
        public readonly ushort Reserved1;

		public NamedNode(int numGlyphs, ushort cmapFormat)
		{
			SubjFillType = numGlyphs + 1;
			Reserved1 = cmapFormat;
		}
        
		public int ArrayRank
		{
			get{return SubjFillType - 1;}
		}
	}
}
