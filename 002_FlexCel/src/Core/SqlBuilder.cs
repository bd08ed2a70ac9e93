/*
 * Reads two integer codes from data. The first, from 0 to 7, sets flags on a copy of the
 * evaluation state. The second, up to 19, is passed with that state to TestFSync.
 */
namespace FlexCel.Core
{
	internal sealed class SqlBuilder: NewsSkill
	{
		#region Constructors
		internal SqlBuilder(int lastIdx, TParsedTokenKind typeIndices, TFunctionAndCache s)
			: base(lastIdx, typeIndices, s, 2, false, false)
		{
		}
		#endregion

		#region Evaluate

		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext currentarg, TRangeAggregator key, TEvalState col, TEvaluationId s)
		{
			int cs = data.AssignTest();
			for (int i = CurrentTotal; i < FArgCount; i++)
			{
				if (!data.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}

			object temp1 = data.EvaluateNext(currentarg, col, s);
			if (temp1 is TFlxFormulaErrorValue) return temp1;

			int infotype;
			TFlxFormulaErrorValue err;
			if (!TParsedToken.ApplyInputType(temp1, out infotype, out err)) return err;

			if (infotype < 0 || infotype > 7) return TFlxFormulaErrorValue.ErrValue;

			object temp2 = data.EvaluateNext(currentarg, col, s);
			if (temp2 is TFlxFormulaErrorValue) return temp2;

			int indexRef;
			if (!TParsedToken.ApplyInputType(temp2, out indexRef, out err)) return err;
			data.FillProperties(cs);

			TEvalState newCol = col.Redraw();
			// The three low bits of infotype act as flags: bit 0 sets ISeqSym, bit 1 sets Bytes
			// and bit 2 clears TotalCount. So 6 gives TotalCount false, ISeqSym false and Bytes
			// true.
			newCol.TotalCount = (infotype <= 3);
			newCol.ISeqSym = infotype == 1 || infotype == 3 || infotype == 5 || infotype == 7;
			newCol.Bytes = infotype == 2 || infotype == 3 || infotype == 6 || infotype == 7;

			if (indexRef > 19) return TFlxFormulaErrorValue.ErrValue;

			return TestFSync(data, currentarg, col, ref s, indexRef, newCol);
		}
		#endregion
	}
}
