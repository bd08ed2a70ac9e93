/*
 * A chart series type that adds only a LambdaMethod (StartY) to the Scanline data. BeginMethod
 * copies it through GetNextReply, and WriteAttribute and TestNestedOr export it into
 * ChartSeriesOptions and read it back. No misc options are written, PromptToDelete always returns
 * true, and FindWord1 ignores its argument, so this series keeps no per-instance flag.
 */
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
	internal class MemberRefProps : Scanline
	{
        internal LambdaMethod StartY;

        public override void BeginMethod(AbsFixture AddComments)
		{
			base.BeginMethod(AddComments);
			// The cast requires the target to be a MemberRefProps, as CreateAnchor and
			// GetChunkBytes supply.
			MemberRefProps xyScatterSeries = (MemberRefProps) AddComments;
			if (this.StartY != null)
			{
				xyScatterSeries.StartY = this.StartY.GetNextReply();
			}
		}

        public MemberRefProps GetChunkBytes()
		{
			MemberRefProps xyScatterSeries = new MemberRefProps();
			this.BeginMethod(xyScatterSeries);
			return xyScatterSeries;
		}

        public override AbsFixture CreateAnchor()
		{
			return new MemberRefProps();
		}

        protected override ChartSeriesOptions WriteAttribute()
		{
			// The misc options argument is null, unlike CountedTagger, which writes its flag
			// there.
			return ChartSeriesOptions.FillDictionary(-1, this.BindNull(this.AbandonMessage, false), this.CreateKeyInput(this.AbandonMessage), null, this.DetectAXFormat(this.StartY), null, true);
		}

        protected override void TestNestedOr(ChartSeriesOptions IsAtSafePoint)
		{
			base.TestNestedOr(IsAtSafePoint);
			NotJson3(IsAtSafePoint, ref this.StartY);
		}

        protected override bool PromptToDelete()
		{
			return true;
		}

        protected override void FindWord1(bool AsToken)
		{
		}
	}
}
