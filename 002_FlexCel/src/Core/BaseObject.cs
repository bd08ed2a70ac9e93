/*
 * Evaluates a one-argument formula function and leaves the numeric work to subclasses through
 * InvokeCommand. Evaluate reads the argument with TParsedToken.FromBgr and returns any error it
 * gets at once. A scalar goes straight to InvokeCommand. An array is mapped element by element
 * into a new array of the same shape. The Dates1904 flag is passed along in every call.
 */
using System;


namespace FlexCel.Core
{
	#region Formulas
	internal abstract class BaseObject: TFunctionToken
	{
		protected BaseObject(TParsedTokenKind Reg, TFunctionAndCache Reg2): base(1, Reg, Reg2){}

		internal override object Evaluate(TParsedTokenList UrlPath, TFormulaCellContext SystemGraphics, TRangeAggregator FromSelection, TEvalState GuidId, TEvaluationId Range)
		{
			double d = 0;
			object[,] av;

			object e = TParsedToken.FromBgr(UrlPath, SystemGraphics, GuidId, Range, ref d, out av);
			if (e != null) return e;
				
			if (av != null)
			{
				object[,] op = new object[av.GetLength(0), av.GetLength(1)];
				for (int i = 0; i < op.GetLength(0); i++)
				{
					for(int j = 0; j < op.GetLength(1); j++)
					{
						// Only cells for which TestMapDouble returns true are computed here. Each
						// exception becomes an error value for that cell alone, so one bad element
						// does not fail the whole array. OverflowException must stay ahead of
						// ArithmeticException because it derives from it; otherwise the first
						// handler would hide the second.
						if (TParsedToken.TestMapDouble(ref op, ref av, i, j, out d, SystemGraphics.Dates1904))
						{
							try
							{
								op[i, j] = InvokeCommand(d, SystemGraphics.Dates1904);
							}
							catch (FlexCelException) {op[i,j] = TFlxFormulaErrorValue.ErrNA;}
							catch (FormatException) {op[i,j] = TFlxFormulaErrorValue.ErrValue;}
							catch (OverflowException) {op[i,j] = TFlxFormulaErrorValue.ErrNum;}
							catch (ArithmeticException) {op[i,j] = TFlxFormulaErrorValue.ErrValue;}
							catch (ArgumentOutOfRangeException) {op[i,j] = TFlxFormulaErrorValue.ErrNum;}
						}
					}
				}
				return TParsedToken.SetFullName(op);
			}
			return InvokeCommand(d, SystemGraphics.Dates1904);
		}

		protected abstract object InvokeCommand(double d, bool Normal);

	}
	#endregion

}
