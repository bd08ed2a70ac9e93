/*
 * Computes a variance-style result in two passes over the same arguments. The first pass sums them
 * through PropertyKey.RemoveFlag to get the mean. The second adds squared deviations from that
 * mean and divides the total by the count minus the offset given at construction.
 */
namespace FlexCel.Core
{
	internal sealed class SearchPane: PropertyKey
	{
		/// <summary>
		/// Subtracted from the value count before the final division.
		/// </summary>
		private readonly int QueueHash;
		internal SearchPane(int IsResolved, TParsedTokenKind Clients, TFunctionAndCache MainWindow, int ControlWorkQ, bool MappedType):
			base(IsResolved, Clients, MainWindow, 0, MappedType, false)
		{
			QueueHash = ControlWorkQ;
		}

		internal override object Evaluate(TParsedTokenList Unread, TFormulaCellContext PaintBrushes, TRangeAggregator SpaRoom14, TEvalState OldState, TEvaluationId IsUnhandled)
		{
			return WriteObjectId(FArgCount, CurrentTotal, Broadcast, NextInAEL, QueueHash, Unread, PaintBrushes, OldState, IsUnhandled);
		}

        internal static object WriteObjectId(int RecreateState, int JumpOrigins, bool ExceptionInfo, bool TimeExecution, int GrantType, TParsedTokenList CountChanging, TFormulaCellContext CurrentVal, TEvalState MobileUrl, TEvaluationId Assistant)
		{
            Evaluator No = TimeExecution ? Evaluator.DontCare : Evaluator.ReadingMode;

			int GQ = CountChanging.AssignTest();
			object IL = PropertyKey.RemoveFlag(RecreateState, JumpOrigins, ExceptionInfo, TimeExecution, CountChanging, CurrentVal, No, MobileUrl, Assistant, false, false);
			if (IL is TFlxFormulaErrorValue) return IL;

			DockPosition Pae = IL as DockPosition;
			if (Pae == null) return TFlxFormulaErrorValue.ErrNA;

			// A first pass that counts no values gives #DIV/0!.
			if (Pae.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			CountChanging.FillProperties(GQ);
			double PoA = Pae.Value / Pae.Count;

            // The second pass evaluates with a BoolParser built from the mean. A DockPosition
            // result has its Value and Count added as they are; a plain value is converted and its
            // squared deviation added.
            BoolParser Nj = new BoolParser(PoA, TimeExecution);
			double SEA = 0;
			long AQ = 0;

            for (int i = JumpOrigins; i < RecreateState; i++)
			{
				object NQq = CountChanging.EvaluateNextWith(CurrentVal, Nj, MobileUrl, Assistant);
				if (NQq is TFlxFormulaErrorValue) return NQq;

				DockPosition Bgs = NQq as DockPosition;
				if (Bgs == null)
				{
					double LS;
					if (!TParsedToken.Whitespace(NQq, out LS, CurrentVal.Dates1904))
						return TFlxFormulaErrorValue.ErrValue;

					SEA += (LS - PoA)*(LS - PoA);
					AQ++;
				}
				else
				{
					if (Bgs.InsideGrip) return Bgs.Custom;

					SEA += Bgs.Value;
					AQ += Bgs.Count;
				}
			}

			// Example: 2, 4, 6 have mean 4 and squared deviations 4+0+4 = 8. That gives 8/2 = 4
			// with an offset of 1, or 8/3 with 0. A single value with offset 1 gives #DIV/0!.
			if (AQ - GrantType <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return SEA / (AQ - GrantType);
		}
	}
}
