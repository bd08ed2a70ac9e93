/*
 * A ParamModel whose InsertAfter keeps only the text before the position, ignoring the length.
 */
namespace FlexCel.Core
{
	#region Nested

	internal sealed class OAuthHybrid : ParamModel
	{
		internal OAuthHybrid(int ordinal, TParsedTokenKind node, TFunctionAndCache info)
			: base(ordinal, node, info)
		{
		}

		internal override string InsertAfter(string text, int position, int length)
		{
			return text.Substring(0, position);
		}
	}
	#endregion

}
