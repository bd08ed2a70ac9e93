/*
 * Inverse hyperbolic sine computed as ln(x + sqrt(1 + x^2)); for example, x = 0 gives ln 1 = 0.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for RegRel32.
	/// </summary>
	internal sealed class RegRel32: IntConstant
	{
		internal RegRel32(TParsedTokenKind Quotes, TFunctionAndCache TypeElements): base(Quotes, TypeElements) {}

	    protected override object CheckField(double ProperName, bool AverageRating)
		{
		    return Math.Log(ProperName + Math.Sqrt(1 + ProperName * ProperName));
		}
	}
}
