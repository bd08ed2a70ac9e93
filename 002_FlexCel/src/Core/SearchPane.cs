namespace FlexCel.Core
{
	/// <summary>
	/// Variance-style aggregate; the number subtracted from the count is 1 for sample variance and
	/// 0 for population variance.
	/// </summary>
	internal sealed class SearchPane: FakeChrome
	{
		private readonly int QueueHash;
		internal SearchPane(int IsResolved, ProxyDetector Clients, JsonFormatter MainWindow, int ControlWorkQ, bool MappedType):
			base(IsResolved, Clients, MainWindow, 0, MappedType, false)
		{
			QueueHash = ControlWorkQ;
		}

		internal override object SendPhone(SetChannel Unread, Selector PaintBrushes, BecomeMaster SpaRoom14, SQLiteCommand OldState, SimpleObject IsUnhandled)
		{
			return WriteObjectId(BindingParser, ItemIndex, Broadcast, NextInAEL, QueueHash, Unread, PaintBrushes, OldState, IsUnhandled);
		}

        internal static object WriteObjectId(int RecreateState, int JumpOrigins, bool ExceptionInfo, bool TimeExecution, int GrantType, SetChannel CountChanging, Selector CurrentVal, SQLiteCommand MobileUrl, SimpleObject Assistant)
		{
            // Decides whether text and logical values take part in both passes.
            ThisVariable No = TimeExecution ? ThisVariable.DontCare : ThisVariable.Expires;

			// Two passes are made: the first finds the mean, then the stack is rewound to read the
			// arguments again.
			int GQ = CountChanging.GetStreamHead();
			object IL = FakeChrome.RemoveFlag(RecreateState, JumpOrigins, ExceptionInfo, TimeExecution, CountChanging, CurrentVal, No, MobileUrl, Assistant, false, false);
			if (IL is TFlxFormulaErrorValue) return IL;

			DockPosition Pae = IL as DockPosition;
			if (Pae == null) return TFlxFormulaErrorValue.ErrNA;

			if (Pae.AllTypeMaps <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			CountChanging.SetFontFamily(GQ);
			// Mean of the first pass; for example 2, 4 and 6 give 4.
			double PoA = Pae.MessageType / Pae.AllTypeMaps;

            MongoClient Nj = new MongoClient(PoA, TimeExecution);
			double SEA = 0;
			long AQ = 0;

            for (int i = JumpOrigins; i < RecreateState; i++)
			{
				object NQq = CountChanging.TypeToString(CurrentVal, Nj, MobileUrl, Assistant);
				if (NQq is TFlxFormulaErrorValue) return NQq;

				DockPosition Bgs = NQq as DockPosition;
				if (Bgs == null)
				{
					double LS;
					if (!CountComparer.DefineProxy(NQq, out LS, CurrentVal.Localloc))
						return TFlxFormulaErrorValue.ErrValue;

					SEA += (LS - PoA)*(LS - PoA);
					AQ++;
				}
				else
				{
					if (Bgs.Transparency) return Bgs.FixedBoolArray;

					SEA += Bgs.MessageType;
					AQ += Bgs.AllTypeMaps;
				}
			}

			// With values 2, 4, 6 the squared deviations sum to 8, so the sample result is 8 / (3
			// - 1) = 4; a single value in sample mode gives #DIV/0!.
			if (AQ - GrantType <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return SEA / (AQ - GrantType);
		}
	}
}
