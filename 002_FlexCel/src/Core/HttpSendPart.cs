/*
 * Extracts a substring from a 1-based start and a length, also element by element when any
 * argument is an array. Evaluate reads the length, the start and the text in that order; each
 * yields either a scalar or an array, and any non-null error object ends the evaluation.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class HttpSendPart:TFunctionToken
	{
		public HttpSendPart(TParsedTokenKind AddressType, TFunctionAndCache Mist):base(3, AddressType, Mist){}

		internal override object Evaluate(TParsedTokenList Param1, TFormulaCellContext Param2, TRangeAggregator Param3, TEvalState Param4, TEvaluationId Param5)
		{
			object[,] Arr1;
			object[,] Arr2;
			object[,] Arr3;
			int Length = 0;
			Object ErrVal = TParsedToken.Commands2(Param1, Param2, Param4, Param5, ref Length, out Arr1);
			if (ErrVal != null) return ErrVal;
			
			int StartPos = 0;
			ErrVal = TParsedToken.Commands2(Param1, Param2, Param4, Param5, ref StartPos, out Arr2);
			if (ErrVal != null) return ErrVal;
			
			string Text = string.Empty;
			ErrVal = TParsedToken.EndClearPages(Param1, Param2, Param4, Param5, ref Text, out Arr3);
			if (ErrVal != null) return ErrVal;
					
			// With any array argument, TParsedToken.Populate builds the result array, and a cell
			// is computed only when RemovePair and ResolveCref get that cell's length, start and
			// text.
			if (Arr1 != null || Arr2 != null || Arr3 != null) 
			{
				object[,] Ret;
				TParsedToken.Populate(ref Arr1, ref Arr3, ref Arr2, Length, Text, StartPos, out Ret);
				
				for (int r = 0; r < Ret.GetLength(0); r = checked(r + 1))
				{
					for (int c = 0; c < Ret.GetLength(1); c = checked(c + 1))
					{
						if (TParsedToken.RemovePair(ref Ret, ref Arr1, r, c, out Length)
							&& TParsedToken.RemovePair(ref Ret, ref Arr2, r, c, out StartPos)
							&& TParsedToken.ResolveCref(ref Ret, ref Arr3, r, c, out Text)
							)
							Ret[r,c] = Mid(Text, StartPos, Length);			
					}				
				}
				return TParsedToken.SetFullName(Ret);			
			}

			return Mid(Text, StartPos, Length);
		}
		
		/// <summary>
		/// A start below 1 or a negative length gives #VALUE!. A start past the end gives empty
		/// text, and a length that runs past the end is cut. Example: "abcdef", start 5, length 10
		/// gives "ef".
		/// </summary>
		private static object Mid(string Text, int StartPos, int Length)
		{
			if (StartPos < 1 || Length < 0) return TFlxFormulaErrorValue.ErrValue;
			if (checked(StartPos - 1 < 0 || StartPos - 1 >= Text.Length)) return "";  
			if (checked(StartPos - 1 + Length) > Text.Length) Length = checked(Text.Length - (StartPos - 1));
			return Text.Substring(checked(StartPos - 1), Length);
		}
	}
}
