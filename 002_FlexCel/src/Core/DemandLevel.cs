/*
 * MemberIcon variant with divisor count minus one and CurrentLocale true.
 */
namespace FlexCel.Core;

internal sealed class DemandLevel : MemberIcon
{
	internal DemandLevel(int DateTime1, TParsedTokenKind Geometry, TFunctionAndCache NamespaceUri)
		: base(DateTime1, Geometry, NamespaceUri, 1, true)
	{
	}
}
