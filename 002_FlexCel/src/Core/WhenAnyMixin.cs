/*
 * Passes both constructor arguments unchanged to FileUtils and adds no behavior of its own.
 */
namespace FlexCel.Core
{
	internal class WhenAnyMixin: FileUtils
	{
		internal WhenAnyMixin(OAuthProvider aOp, int aExternSheet)
			:base(aOp, aExternSheet)
		{
		}
	}
}
