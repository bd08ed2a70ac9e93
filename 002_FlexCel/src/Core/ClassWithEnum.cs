/*
 * A ParamModel whose InsertAfter returns the text that follows the span of the given position and
 * length.
 */
namespace FlexCel.Core
{
	#region Nested

	internal sealed class ClassWithEnum : ParamModel
	{
		internal ClassWithEnum(int ordinal, TParsedTokenKind node, TFunctionAndCache info)
			: base(ordinal, node, info)
		{
		}

		internal override string InsertAfter(string text, int position, int length)
		{
			return text.Substring(checked(position + length));
		}
	}
	#endregion

}
