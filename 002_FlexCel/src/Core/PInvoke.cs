/*
 * Unary numeric function that rounds down to the next integer with Math.Floor, so 2.7 gives 2 and
 * -2.3 gives -3.
 */
using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class PInvoke: TUnaryNumberFunction
	{
		internal PInvoke(TParsedTokenKind GetObject,  TFunctionAndCache HasExtraInfo):base(GetObject, HasExtraInfo){}

		#region Methods
		protected override object MinusKey1(double SubSelectFields,  bool IsFound)
		{
			return Math.Floor(SubSelectFields);
		}
		#endregion
	}
	#endregion
}
