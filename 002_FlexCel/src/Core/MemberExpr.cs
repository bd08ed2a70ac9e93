/*
 * Abstract two-argument base that converts its first two values to integers as column then row. It
 * returns any conversion error, or ErrNum for a negative, and otherwise hands the pair to
 * TestNestedNor with the row first.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class MemberExpr: TBaseClass
	{
		#region Overrides
		protected override object OnGotFocus(double[] original, bool nextTableName)
		{
			int Col;
			TFlxFormulaErrorValue err;
			if(!TParsedToken.SpecTestSub(original[0], out Col, out err)) return err;

			int Row;
			if(!TParsedToken.SpecTestSub(original[1], out Row, out err)) return err;

			if (Col < 0 || Row < 0) return TFlxFormulaErrorValue.ErrNum;
			return TestNestedNor(Row, Col);
		}
		#endregion

		#region Abstract
		protected abstract object TestNestedNor(long row, long col);
		#endregion

		protected MemberExpr(TParsedTokenKind retValCorrect, TFunctionAndCache modules):base(2, retValCorrect, modules){}
	}
}
