/*
 * ReaderChain adds no fields, so CreateTwo returns a new instance that ResetEnum fills from this
 * one.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ReaderChain : ArgumentSource
	{

		public ReaderChain ResetBuffer()
		{
			ReaderChain r = new ReaderChain();
			ResetEnum(r);
	
			return r;

		}

		public override TypeRankPair CreateTwo()
		{
			return this.ResetBuffer();
		}

	}
}
