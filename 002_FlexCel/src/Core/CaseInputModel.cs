/*
 * Computes the base-10 logarithm of one numeric argument, mapping zero and negative inputs to
 * #NUM! rather than letting Math.Log10 produce infinity or NaN.
 */
using System;

namespace FlexCel.Core
{
	#region CaseInputModel
	/// <summary>
	/// A call to an LOG10  function.
	/// </summary>
	internal sealed class CaseInputModel: TUnaryNumberFunction
	{
		internal CaseInputModel(TParsedTokenKind EndRegex, TFunctionAndCache HttpServer)
            : base(EndRegex, HttpServer)
		{
		}

		protected override object MinusKey1(double RemovePrefix, bool OrderDate)
		{
            if (RemovePrefix <= 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log10(RemovePrefix);
		}
	}
	#endregion
}
