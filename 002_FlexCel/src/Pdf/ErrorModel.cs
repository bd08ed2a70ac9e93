namespace FlexCel.Pdf
{
    internal class ErrorModel : ConstSym
    {
		public bool Padding;
		public FakeRoute NoInterface;
		public FakeRoute OutputHelper;
		private ChildObject[] FlagOn;
		private PragmaCmd[][] QueueHash;

		internal ErrorModel(bool IsObsolete) {
			Padding = IsObsolete;
		}

		internal void NumberFromText(int OAuthChannel) {
			QueueHash = new PragmaCmd[OAuthChannel][];
		}

		internal void MapIdProperty(int Easting, int IsCharSetAuto) {
			QueueHash[Easting] = new PragmaCmd[IsCharSetAuto];
		}

		internal void GetMaximaPair(int HandlesClause, int KeyVals, PragmaCmd SenderName) {
			QueueHash[HandlesClause][KeyVals] = SenderName;
		}
		internal void SyncBookmarks(ChildObject[] BuildLogger) {
			FlagOn = BuildLogger;
		}

		/// <summary>
		/// The row comes from OutputHelper applied to the value at a, and the ChildObject from
		/// NoInterface applied to the value at 0. The column comes from that object's Increment.
		/// Any index out of range returns false before TestRgba runs.
		/// </summary>
		public override bool SetMemberName(PosDouble ClientUsername, TableJoin MarkerBrush, int IsDeclared, int[] OptionalInput, int FinalValue, DestType ElementMethod, ushort SignUpLinkText) {
            if (!ClientUsername.GetChangesTo(ElementMethod, SignUpLinkText, out var a))
            {
                return false;
            }
			int b = OutputHelper.IsEmptyString(ClientUsername.WriteUInt16(a));
			if (b < 0 || b >= QueueHash.Length)
			{
				return false;
			}
			int c = NoInterface.IsEmptyString(ClientUsername.WriteUInt16(0));
			if (c < 0 || c >= FlagOn.Length)
			{
				return false;
			}
            ushort d = FlagOn[c].Increment;
            if (d >= QueueHash[b].Length)
            {
                return false;
            }
			PragmaCmd e = QueueHash[b][d];
			PragmaCmd g = FlagOn[c].DeltaLineEnd;

			e.TestRgba(g, ClientUsername, RetryEx.ReadName(ClientUsername.WriteUInt16(a), OptionalInput), FinalValue, a);
			return true;
		}
	}
}
