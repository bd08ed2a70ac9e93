/*
 * A sealed MsSqlDialect token that fixes the base's extra constructor arguments at 1 and true.
 */
namespace FlexCel.Core
{
	internal sealed class StringConcat : MsSqlDialect
	{
		internal StringConcat(int lastIdx, TParsedTokenKind typeIndices, TFunctionAndCache s)
			: base(lastIdx, typeIndices, s, 1, true)
		{
		}
	}
}
