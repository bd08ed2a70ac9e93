/*
 * Returns the formula text of referenced cells. A single reference gives that cell's text. A
 * two-corner range whose corners share Defaulto and FireMethod gives an array with one text per
 * cell. Anything else gives #VALUE!. Prepare2 yields #N/A for a cell holding no TFormula or a
 * reference with no Defaulto.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class AddHtml : TFunctionToken
	{
		internal AddHtml(TParsedTokenKind Database, TFunctionAndCache IsEmpty)
			: base(1, Database, IsEmpty)
		{
		}

		internal override object Evaluate(TParsedTokenList Prototype, TFormulaCellContext AreSame, TRangeAggregator DaysExcluded, TEvalState Scheme, TEvaluationId ParsedOperator)
		{
			object o = Prototype.TestMonthShift(AreSame, Scheme, ParsedOperator);

			TCellRef r = o as TCellRef;
			if (r != null) { return Prepare2(r); }

			TCellRef[] ra = o as TCellRef[];
			if (ra != null && ra.Length == 2 && ra[0].Defaulto == ra[1].Defaulto && ra[0].FireMethod == ra[1].FireMethod)
			{
				int nCol = ra[0].FireMethod;
				int nCol2 = ra[1].FireMethod;

				int StartRow = ra[0].GetterRole;
				int EndRow = ra[1].GetterRole;
				int StartCol = ra[0].Scrollable;
				int EndCol = ra[1].Scrollable;
				// The array size below assumes StartRow <= EndRow and StartCol <= EndCol after
				// this call.
				TParsedToken.SetPinvokeMap(ref nCol, ref nCol2, ref StartRow, ref StartCol, ref EndRow, ref EndCol);

				object[,] Result = new object[EndRow - StartRow + 1, EndCol -  StartCol + 1];

				// One TCellRef is reused and moved to each cell in turn. For example, rows 2..4
				// and columns 1..2 fill a 3x2 Result.
				var r1 = new TCellRef(ra[0].Defaulto, nCol, 0, 0);

				for (int row = StartRow; row <= EndRow; row++ )
				{
					for (int col = StartCol; col <= EndCol; col++)
					{
						r1.GetterRole = row;
						r1.Scrollable = col;
						Result[row - StartRow, col - StartCol] = Prepare2(r1);
					}
				}
				return Result;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		private static object Prepare2(TCellRef SkillMode)
		{
			if (SkillMode.Defaulto == null) return TFlxFormulaErrorValue.ErrNA;
			int oc = -1;
			var f = SkillMode.Defaulto.GetCellValue(SkillMode.FireMethod, SkillMode.GetterRole, SkillMode.Scrollable, ref oc) as TFormula;
			if (f == null) return TFlxFormulaErrorValue.ErrNA;
			return f.Text;
		}

	}
}
