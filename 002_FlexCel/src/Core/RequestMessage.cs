/*
 * Returns the absolute value of its single numeric argument through Math.Abs, so -2.5 gives 2.5
 * and no input becomes an error.
 */
using System;

namespace FlexCel.Core
{
	#region RequestMessage
	/// <summary>
	/// A call to an ABS function.
	/// </summary>
	internal sealed class RequestMessage: TUnaryNumberFunction
	{
        internal RequestMessage(TParsedTokenKind KeysAsStrings, TFunctionAndCache TheString2)
            : base(KeysAsStrings, TheString2)
		{
		}

		protected override object MinusKey1(double FieldName, bool NavigateUri)
		{
			return Math.Abs(FieldName);
		}
	}
	#endregion
}
