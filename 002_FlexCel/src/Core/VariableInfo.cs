/*
 * Hyperbolic tangent via Math.Tanh; the result lies in [-1, 1] and is 0 at x = 0.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for VariableInfo.
	/// </summary>
	internal sealed class VariableInfo: IntConstant
	{
        internal VariableInfo(TParsedTokenKind ProxyFormat, TFunctionAndCache WatermarkText): base(ProxyFormat, WatermarkText) {}

        protected override object CheckField(double IsShadowing, bool OnlyInB)
        {
 			return Math.Tanh(IsShadowing);
       }
    }
}
