/*
 * String counterpart of the one-argument evaluator. EndClearPages supplies a string or an array
 * and returns early with any error. NthFrom then produces the value for the scalar, or for each
 * array cell that ResolveCref accepts. An exception raised for one cell becomes a formula error in
 * that cell, so one bad cell does not fail the whole array.
 */
using System;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;

namespace FlexCel.Core
{
	internal abstract class ModuleWriter: TFunctionToken
	{
		protected  abstract object NthFrom(string ScrolledWindow, bool RelativePath);

		
		protected ModuleWriter(TParsedTokenKind Snapshot, TFunctionAndCache ReadWriteProp) : base(1, Snapshot, ReadWriteProp)
		{
		}

		internal override object Evaluate(TParsedTokenList AssignmentsId, TFormulaCellContext IndentLevel, TRangeAggregator FixedToken, TEvalState IsActive, TEvaluationId TheInt2)
		{
			string Val = string.Empty;
			object[,] Arr;
			object Err = EndClearPages(AssignmentsId, IndentLevel, IsActive, TheInt2, ref Val, out Arr);
			if (Err != null) return Err;

			if (Arr != null)
			{
				object[,] Result = new object[Arr.GetLength(0), Arr.GetLength(1)];
				for (int R = 0; R < Result.GetLength(0); R++)
					for (int C = 0; C < Result.GetLength(1); C++)
					{
						// When ResolveCref returns false, NthFrom is not called and the cell stays
						// as ResolveCref left it.
						if (ResolveCref(ref Result, ref Arr, R, C, out Val)) 
							try
							{
									Result[R, C] = NthFrom(Val, IndentLevel.Dates1904);
							}
						catch (FlexCelException)
						{
							Result[R,C] = TFlxFormulaErrorValue.ErrNA;
						}
						catch (FormatException)
						{
							Result[R, C] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (OverflowException)
						{
							// Overflow must be caught before ArithmeticException, its base type,
							// and maps to #NUM!.
							Result[R, C] = TFlxFormulaErrorValue.ErrNum;
						}
						catch (ArithmeticException)
						{
							Result[R, C] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (ArgumentOutOfRangeException)
						{
							Result[R, C] = TFlxFormulaErrorValue.ErrNum;
						}
	
					}

				return SetFullName(Result);
			}
			
			return NthFrom(Val, IndentLevel.Dates1904);
		}
    }
}
