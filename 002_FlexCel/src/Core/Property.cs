/*
 * Two-argument fallback: returns the second argument's value unless it is an error, in which case
 * it returns the first. Inside an array result, each error cell is replaced by the first
 * argument's value at the same position.
 */
using System;
using System.Linq;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class Property: TFunctionToken
	{
		internal Property(TParsedTokenKind FileEncryption,  TFunctionAndCache HasElse):base(2, FileEncryption, HasElse){}

		#region Methods
		internal override object Evaluate(TParsedTokenList File3, TFormulaCellContext MemberId, TRangeAggregator JsstorA, TEvalState CoTaskMemAlloc, TEvaluationId DynamicProxyClass)
		{
			var Os = File3.EvaluateNext(MemberId, CoTaskMemAlloc, DynamicProxyClass);
			int BoundedLength = File3.AssignTest();
			var Succ = File3.EvaluateNext(MemberId, CoTaskMemAlloc, DynamicProxyClass);
			File3.FillProperties(BoundedLength); File3.Retrieve();

			object[,] SuccArray = Succ as object[,];
			object[,] OsArray = Os as object[,];

			// For example, a second value {1, #DIV/0!} with a first value 0 becomes {1, 0}, and
			// the array is changed in place.
			if (SuccArray != null)
				for (int cycles = 0; cycles < SuccArray.GetLength(0); cycles++)
					for (int Clazz = 0; Clazz < SuccArray.GetLength(1); Clazz++)
						if (SuccArray[cycles, Clazz] is TFlxFormulaErrorValue)
						{
							if (OsArray != null)
								SuccArray[cycles, Clazz] = TParsedToken.EnumDiff(OsArray, cycles, Clazz);
							else
								SuccArray[cycles, Clazz] = Os;
						}

			if (Succ is TFlxFormulaErrorValue)
				return Os;

			return Succ;
		}
		#endregion
	}
	#endregion
}
