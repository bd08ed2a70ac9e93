namespace FlexCel.Core
{
	/// <summary>
	/// Adds nothing to FileUtils; separate type keeps type checks distinct.
	/// </summary>
	internal class Intent: FileUtils
	{
		internal Intent(OAuthProvider aOp, int aExternSheet)
			:base(aOp, aExternSheet)
		{
		}

	}
}
