/*
 * Unary numeric function returning Math.Sign as a double: -1 for negative input, 0 for zero, 1 for
 * positive.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class ProxyGenerator: TUnaryNumberFunction
	{
		internal ProxyGenerator(TParsedTokenKind Label,  TFunctionAndCache Verbose):base(Label, Verbose){}

		#region Methods
		protected override object MinusKey1(double WhereRight,  bool ScriptConnection)
		{
			return (double)Math.Sign(WhereRight);
		}
		#endregion
	}
	#endregion
}
