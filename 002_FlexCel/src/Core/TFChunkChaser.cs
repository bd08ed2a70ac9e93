namespace FlexCel.Core
{
	/// <summary>
	/// Base for the binary reference operators of the parser's tokens (range and intersection): both operands are
	/// read as lists of areas, and the subclass combines them into the areas of the result. It is the twin of
	/// MethodRefSig, the same base for the tokens of the other evaluator.
	/// </summary>
	internal abstract class TFChunkChaser: DisposeMethod
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal TFChunkChaser(): base(2) {}

		/// <summary>
		/// Combines the areas of both operands. The result is an area (TCellRef[] with the top-left and the
		/// bottom-right cell), a list of areas, or an error.
		/// </summary>
		protected abstract object AcquireChunk(ParserService A, ParserService B);

		/// <summary>
		/// Evaluates the caller over the areas of the result: one area is handed on whole, a list of areas is
		/// handed on area by area and the results are joined. Areas must be on one sheet of the evaluating
		/// workbook, or the result is #REF!.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Parser, TFormulaCellContext Interp, TRangeAggregator Caller, TEvalState Data, TEvaluationId CalcEngine)
		{
			object o = ReadResolution(Parser, Interp, Data, CalcEngine);
			if (o is TFlxFormulaErrorValue) return o;

			TCellRef[] ops = o as TCellRef[];
			if (ops != null)
			{
				if (Interp.Workbook != ops[0].Defaulto || ops[0].Defaulto != ops[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;
				return Caller.OnFailed(Interp, ops[0].ProgramStart, ops[0].FireMethod, ops[0].FireMethod, ops[0].GetterRole, ops[0].Scrollable, ops[1].GetterRole, ops[1].Scrollable, Data, CalcEngine);
			}

			ParserService areas = o as ParserService;
			if (areas != null)
			{
				object res = null;
				for (int i = 0; i < areas.OldNode; i++)
				{
					// An error from an earlier area stops the loop before the next area is evaluated.
					if (res is TFlxFormulaErrorValue) return res;
					ops = areas[i];
					if (Interp.Workbook != ops[0].Defaulto || ops[0].Defaulto != ops[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;
					res = Caller.CopyDatabase(res, Caller.OnFailed(Interp, ops[0].ProgramStart, ops[0].FireMethod, ops[1].FireMethod, ops[0].GetterRole, ops[0].Scrollable, ops[1].GetterRole, ops[1].Scrollable, Data, CalcEngine), Interp.Dates1904);
				}
				return res;
			}

			return TFlxFormulaErrorValue.ErrRef;
		}

		/// <summary>
		/// Reads both operands as references, in order; the first operand's error is returned before the second
		/// one is read.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList Parser, TFormulaCellContext Interp, TEvalState Data, TEvaluationId CalcEngine)
		{
			ParserService first = null;
			object[,] values = null;
			TFlxFormulaErrorValue err = WarnFormat(Parser, Interp, Data, CalcEngine, out first, out values, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (err != NoError) return err;

			ParserService second = null;
			err = WarnFormat(Parser, Interp, Data, CalcEngine, out second, out values, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (err != NoError) return err;

			return AcquireChunk(first, second);
		}
	}
}
