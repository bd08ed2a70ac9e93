/*
 * CreateTwo returns a new NancyEngine filled by NameConflict2, then copies ReadRequestId and
 * ShouldRecover, whose default for a new instance is 0.1.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NancyEngine : JsonObject
	{
        internal int ReadRequestId;
		public NancyEngine TestSize12()
		{
			NancyEngine r = new NancyEngine();
            NameConflict2(r);
			r.ReadRequestId = this.ReadRequestId;
            r.ShouldRecover = this.ShouldRecover;
			return r;
		}

		public override TypeRankPair CreateTwo()
		{
			return this.TestSize12();
		}
        internal double ShouldRecover = 0.1;
	}
}
