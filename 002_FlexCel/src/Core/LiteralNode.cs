/*
 * Hyperbolic secant, 2/(e^x + e^-x). x = 0 gives 1, and for large |x| one exponential becomes
 * infinity, so the result is 0.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for LiteralNode.
	/// </summary>
	internal sealed class LiteralNode: IntConstant
	{
		internal LiteralNode(TParsedTokenKind BytesCopied, TFunctionAndCache IsAllDay): base(BytesCopied, IsAllDay){}

		protected override object CheckField(double WriteCount, bool LChevron)
		{
			double e1=Math.Exp(WriteCount);
			double e_1=Math.Exp(-WriteCount);
			if (e1 + e_1 == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 2/(e1+e_1);
		}
	}
}
