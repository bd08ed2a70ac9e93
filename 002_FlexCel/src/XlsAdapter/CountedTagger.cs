/*
 * A chart series type that adds a LambdaMethod (TcpPortEnv) and one boolean flag (GetNameButton)
 * to the DataReportBase data. BeginMethod copies both into another instance. WriteAttribute
 * exports them into ChartSeriesOptions, and TestNestedOr reads them back, with the flag taken from
 * MiscOptions.SmoothedLines. PromptToDelete and FindWord1 read and write the same flag.
 */
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
	internal class CountedTagger : DataReportBase
	{
        internal LambdaMethod TcpPortEnv;

        internal bool GetNameButton;
		
		public override void BeginMethod(AbsFixture Param2)
		{
			base.BeginMethod(Param2);
			// The cast requires Param2 to be a CountedTagger, which CreateAnchor and Forward5
			// ensure for their own copies; any other AbsFixture makes this throw
			// InvalidCastException.
			CountedTagger scatterSeriesBase = (CountedTagger) Param2;
			if (this.TcpPortEnv != null)
			{
				// The target gets a GetNextReply result instead of this instance's object, so
				// later edits to one series do not reach the other.
				scatterSeriesBase.TcpPortEnv = this.TcpPortEnv.GetNextReply();
			}

			scatterSeriesBase.GetNameButton = this.GetNameButton;
		}

        public CountedTagger Forward5()
		{
			CountedTagger scatterSeriesBase = new CountedTagger();
			this.BeginMethod(scatterSeriesBase);
			return scatterSeriesBase;
		}

        public override AbsFixture CreateAnchor()
		{
			return new CountedTagger();
		}

        protected override ChartSeriesOptions WriteAttribute()
		{
			// GetNameButton becomes the first ChartSeriesMiscOptions argument, which TestNestedOr
			// later reads back as SmoothedLines.
			return ChartSeriesOptions.FillDictionary(-1, this.BindNull(this.AbandonMessage, false), this.CreateKeyInput(this.AbandonMessage), null, this.DetectAXFormat(this.TcpPortEnv), new ChartSeriesMiscOptions(this.GetNameButton, false, false), true);
		}

        protected override void TestNestedOr(ChartSeriesOptions Devices)
		{
			base.TestNestedOr(Devices);
			NotJson3(Devices, ref this.TcpPortEnv);
			// When the options carry no MiscOptions, the current flag is kept rather than reset to
			// false.
			if (Devices.MiscOptions != null)
			{
				this.GetNameButton = Devices.MiscOptions.SmoothedLines;
			}
		}

        protected override bool PromptToDelete()
		{
			return this.GetNameButton;
		}

        protected override void FindWord1(bool WordWrap)
		{
			this.GetNameButton = WordWrap;
		}
	}
}
