/*
 * Passes both constructor arguments unchanged to FileUtils and adds no behavior of its own.
 */
namespace FlexCel.Core
{
	internal class AFunctionMeta: FileUtils
    {
		internal AFunctionMeta(OAuthProvider aOp, int aExternSheet)
			:base(aOp, aExternSheet)
		{
		}
	}
}
