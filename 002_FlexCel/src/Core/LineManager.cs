/*
 * Base for one-argument functions that turn text into a value through Substitute14. A single text
 * argument gives one result. An array argument gives an array of results, with conversion failures
 * turned into Excel error values element by element.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class LineManager : TFunctionToken 
	{
		#region Constructors
		protected LineManager(TParsedTokenKind MaximumValue, TFunctionAndCache OldReference) : base(1, MaximumValue, OldReference) {}
		protected abstract object Substitute14(string SqlServer, bool SelectNone);
		#endregion 

		#region Overrides
		
		internal override object Evaluate(TParsedTokenList IsDefined, TFormulaCellContext SyntaxErrors, TRangeAggregator CacheKey, TEvalState ContentType, TEvaluationId ItemsRemoved)
		{
			string d1 = string.Empty;
			object[,] Arr1;
			// A non-null R1 ends evaluation and is returned as the result; otherwise the argument
			// comes back either as the string d1 or as the array Arr1.
			object R1 = EndClearPages(IsDefined, SyntaxErrors, ContentType, ItemsRemoved, ref d1, out Arr1);
			if (R1 != null) return R1;

			if (Arr1 != null)
			{
				object[,] res1 = new object[Arr1.GetLength(0), Arr1.GetLength(1)];

				for (int i = 0; i < res1.GetLength(0); i++)
					for (int j = 0; j < res1.GetLength(1); j++)
					{
						// Only elements for which ResolveCref returns true are converted; the
						// others keep whatever that call left in res1.
						if (ResolveCref(ref res1, ref Arr1, i, j, out d1))
						{
							try
							{

								res1[i, j] = Substitute14(d1, SyntaxErrors.Dates1904);
							}
								#region catches
							catch(FlexCelException)
							{
								res1[i, j] = TFlxFormulaErrorValue.ErrNA;
							}
							catch (System.FormatException)
							{
								res1[i, j] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (System.OverflowException)
							{
								res1[i, j] = TFlxFormulaErrorValue.ErrNum;
							}
							catch (ArithmeticException)
							{
								res1[i, j] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (ArgumentOutOfRangeException)
							{
								res1[i, j] = TFlxFormulaErrorValue.ErrNum;
							}
							#endregion
						}
					}
				return TParsedToken.SetFullName(res1);
			}

			// Unlike the array path, a scalar conversion has no catches here, so its exceptions
			// reach the caller.
			return Substitute14(d1, SyntaxErrors.Dates1904);
		}
		#endregion
	}
}
