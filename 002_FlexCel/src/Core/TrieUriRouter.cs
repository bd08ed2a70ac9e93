/*
 * Tangent of the argument in radians through Math.Tan; for example, pi/4 gives about 1.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class TrieUriRouter:TUnaryNumberFunction
	{
		internal TrieUriRouter(TParsedTokenKind Parameter1, TFunctionAndCache Substrings):base(Parameter1, Substrings){}
		
		protected override object MinusKey1(double Test, bool Test2)
		{
			return Math.Tan(Test);
		}
	}
}
