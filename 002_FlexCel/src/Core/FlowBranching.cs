namespace FlexCel.Core
{
	internal class FlowBranching : TFunctionToken
	{
		internal FlowBranching(int n, TParsedTokenKind m, TFunctionAndCache au): base(n, m, au)
		{
		}

		internal override object Evaluate(TParsedTokenList fmt, TFormulaCellContext ch, TRangeAggregator vp, TEvalState r, TEvaluationId f)
		{
			// A single index reads only the choice it picks, through the caller's evaluator (as IF reads its
			// branch), so SUM(CHOOSE(2,A1:A2,B1:B2)) sums the range. An array index picks per element below.
			int start = fmt.AssignTest();
			int[] pos = new int[FArgCount];
			for (int k = FArgCount - 1; k > 0; k--) { pos[k] = fmt.AssignTest(); if (!fmt.Retrieve()) return TFlxFormulaErrorValue.ErrNA; }
			int index = 0;
			object indexError = Commands2(fmt, ch, r, f, ref index, out object[,] indexes);
			if (indexError != null) return indexError;
			if (indexes == null)
			{
				if (index <= 0 || index > FArgCount - 1) return TFlxFormulaErrorValue.ErrValue;
				int end = fmt.AssignTest();
				fmt.FillProperties(pos[index]);
				object picked = fmt.EvaluateNextWith(ch, vp, r, f);
				fmt.FillProperties(end);
				return picked;
			}
			fmt.FillProperties(start);

			object[] args = new object[FArgCount];
			TArrayArgKind[] kinds = new TArrayArgKind[FArgCount];
			// Argument 0 is the index and the rest are the choices, each read for every element of the index.
			for (int i = 1; i < kinds.Length; i++)
			{
				kinds[i] = TArrayArgKind.SnSectionHdr;
				args[i] = null;
			}

			kinds[0] = TArrayArgKind.OVERRIDE;
			args[0] = 0;
			return DeployElevated(fmt, ch, r, f, FArgCount, ref args, kinds, true);
		}

		/// <summary>
		/// Where a reference is wanted (A1:CHOOSE(2,B1,B2), CELL("row",CHOOSE(...))), the reference of the choice
		/// picked, as IF gives its branch's.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList fmt, TFormulaCellContext ch, TEvalState r, TEvaluationId f)
		{
			int[] pos = new int[FArgCount];
			for (int k = FArgCount - 1; k > 0; k--) { pos[k] = fmt.AssignTest(); if (!fmt.Retrieve()) return TFlxFormulaErrorValue.ErrNA; }
			int index = 0;
			object indexError = Commands2(fmt, ch, r, f, ref index, out object[,] indexes);
			if (indexError != null) return indexError;
			if (indexes != null || index <= 0 || index > FArgCount - 1) return TFlxFormulaErrorValue.ErrValue;
			int end = fmt.AssignTest();
			fmt.FillProperties(pos[index]);
			object picked = fmt.TestMonthShift(ch, r, f);
			fmt.FillProperties(end);
			return picked;
		}

		protected override object SetPinvokeMap(TFormulaCellContext od, object[] args)
		{
			int i = (int)args[0];
			// The index is 1-based over the choices, so with three choices it must be 1 to 3.
			if (i <= 0 || i > FArgCount - 1) return TFlxFormulaErrorValue.ErrValue;
			return args[i];
		}
	}
}
