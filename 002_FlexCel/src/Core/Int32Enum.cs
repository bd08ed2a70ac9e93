/*
 * Reads an integer code from data and passes it, together with an adjusted copy of the evaluation
 * state, to TestFSync, which does the actual work.
 */
namespace FlexCel.Core
{
	internal sealed class Int32Enum : NewsSkill
	{
		#region Constructors
		internal Int32Enum(int lastIdx, TParsedTokenKind typeIndices, TFunctionAndCache s)
			: base(lastIdx, typeIndices, s, 1, false, false)
		{
		}
		#endregion

		#region Evaluate

		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext currentarg, TRangeAggregator key, TEvalState col, TEvaluationId s)
		{
			// cs is taken before the Retrieve calls and is given back to data.FillProperties once
			// the code has been read.
			int cs = data.AssignTest();
			for (int i = CurrentTotal; i < FArgCount; i++)
			{
				if (!data.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}

			object temp1 = data.EvaluateNext(currentarg, col, s);
			if (temp1 is TFlxFormulaErrorValue) return temp1;

			int indexRef;
			TFlxFormulaErrorValue err;
			if (!TParsedToken.ApplyInputType(temp1, out indexRef, out err)) return err;
			data.FillProperties(cs);

			TEvalState newCol = col.Redraw();
			newCol.TotalCount = true;
			newCol.ISeqSym = false;
			// Codes above 100 are reduced by 100 and switch on ISeqSym, so 109 becomes 9 with
			// ISeqSym set, while 9 keeps ISeqSym false.
			if (indexRef > 100)
			{
				indexRef -= 100;
				newCol.ISeqSym = true;
			}

			// Checked after the reduction, so 112 fails as 12.
			if (indexRef > 11) return TFlxFormulaErrorValue.ErrValue;

			return TestFSync(data, currentarg, col, ref s, indexRef, newCol);
		}
		#endregion
	}
}
