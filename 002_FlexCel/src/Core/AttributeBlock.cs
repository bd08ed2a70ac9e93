/*
 * Two-argument numeric function whose CommitAll passes the second parameter slot first and the
 * first slot second to TParsedToken.StartPeek, and returns that result unchanged.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class AttributeBlock: EntityProperty
	{
		internal AttributeBlock(TParsedTokenKind ReadCookies,  TFunctionAndCache WindowTitle):base(2, ReadCookies, WindowTitle){}

		#region Methods
		protected override object CommitAll(double[] svalue,  bool HasAppDebugModule)
		{
			return TParsedToken.StartPeek(svalue[1], svalue[0]);	
		}
		#endregion
	}
	#endregion
}
