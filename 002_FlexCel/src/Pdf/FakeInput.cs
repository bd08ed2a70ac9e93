/*
 * Pairs an integer index with paper dimensions and stores both, unchanged, in its two fields.
 */
using System;

namespace FlexCel.Pdf
{
	internal class FakeInput
	{
        internal int ProtectThunk;
        internal FlexCel.Core.TPaperDimensions IsEnumerated;
		internal FakeInput(int Index, FlexCel.Core.TPaperDimensions PaperDimensions)
		{
            ProtectThunk = Index;
            IsEnumerated = PaperDimensions;
		}
	}
}
