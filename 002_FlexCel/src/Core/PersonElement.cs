/*
 * Evaluates the sine of one number taken in radians, passing it straight to Math.Sin without error
 * checks.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class PersonElement : TUnaryNumberFunction
	{
		internal PersonElement(TParsedTokenKind DoubleProperty, TFunctionAndCache IsOpen):base(DoubleProperty, IsOpen){}

		protected override object MinusKey1(double OmitRootObject, bool NewReference)
		{
			return Math.Sin(OmitRootObject);
		}
	
	}
	#endregion
}
