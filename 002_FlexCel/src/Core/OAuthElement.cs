/*
 * Gathers the arguments through ResetValues and returns the Count-th root of the accumulated
 * Value, with #N/A when no TValueAndCount comes back and #NUM! when nothing was counted.
 */
using System;
using FlexCel.Core;
#nullable disable

namespace FlexCel.Core
{
	/// <summary>
	/// For internal use only.
	/// </summary>
	internal sealed class OAuthElement: PropertyKey
	{

		internal OAuthElement(int EpochNumber, TParsedTokenKind ElementTrie, TFunctionAndCache UpdateMillis):
			base(EpochNumber, ElementTrie, UpdateMillis, 0, false, false)
		{
		}

		#region Accessing Values

		internal override object Evaluate (TParsedTokenList SendEmail, TFormulaCellContext LastError, TRangeAggregator TabSize, TEvalState IsVector, TEvaluationId HeaderText)
		{
			object Result = ResetValues(SendEmail, LastError, MixinsFixture.HalfEven, IsVector, HeaderText, false, true);
			if (Result is TFlxFormulaErrorValue)
				return Result;

			TValueAndCount V = Result as TValueAndCount;
			if(V == null)
				return TFlxFormulaErrorValue.ErrNA;

			if (V.Count == 0)
				return TFlxFormulaErrorValue.ErrNum;

			// For example, Value 8 with Count 3 gives 8^(1/3) = 2.
			return Math.Pow(V.Value, 1.0/V.Count);
		}

		#endregion
	}
}
