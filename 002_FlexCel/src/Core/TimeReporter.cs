/*
 * Unary numeric function returning e raised to the argument via Math.Exp, so 1 gives about
 * 2.71828.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class TimeReporter: TUnaryNumberFunction
	{
		internal TimeReporter(TParsedTokenKind HasConstants,  TFunctionAndCache Business):base(HasConstants, Business){}

		#region Methods
		protected override object MinusKey1(double InfoNode,  bool NodePath)
		{
			return Math.Exp(InfoNode);
		}
		#endregion
	}
	#endregion
}
