using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class MvxWpfSetup:
        Examples
	{
		private ExplainPlan[] AvgSentiment;

		public override bool TestBit(GenClass Creates, TcpService HasConstraints, int Sublocation, int[] StrictMode, int UpdatedTime, LiftedOperator MetricsLevel, ushort StringB)
        {

            int Counter = TargetElement.AddNamespaces(Creates.AddNewChunk(0));
			if (Counter < 0 || Counter >= this.AvgSentiment.Length) {return false;}
			int UID;
			if (!Creates.GetRegion(MetricsLevel, StringB, out UID)) {return false;}
			this.AvgSentiment[Counter].Snippet.ToBigInt(this.AvgSentiment[Counter].LatestTask, Creates,
                ValueSet.AddBefore(Creates.AddNewChunk(UID), StrictMode), UpdatedTime, UID);

			return true;
		}

        #region Private Methods
        internal void SetName(int ChildProperty)
        {
            this.AvgSentiment = new ExplainPlan[ChildProperty];
        }

        internal void SearchWraps(int BodyEnd, JsonSchemaType ChannelName)
        {
            this.AvgSentiment[BodyEnd].LatestTask = ChannelName;
        }

        internal void SetElementName(int DBUserName, JsonSchemaType IsOrganizer)
        {
            this.AvgSentiment[DBUserName].Snippet = IsOrganizer;
        }
        #endregion
    }
}
