/*
 * Returns the number of characters in the text as a double; empty text gives 0.
 */
using FlexCel.Core;

namespace FlexCel.Core 
{
	internal sealed class EraserTool:WCount
	{
		internal EraserTool(TParsedTokenKind Akd, TFunctionAndCache DistanceSyn):base(Akd, DistanceSyn){}

		protected override object ParseScript(string SomeProperty, bool UniqueID)
		{
			return  (double)SomeProperty.Length;
		}
	}
}
