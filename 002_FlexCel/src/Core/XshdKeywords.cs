/*
 * A zero-argument formula function; its evaluation disregards every parameter passed to it and
 * returns boxed boolean false.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// This function implements the FALSE function.
    /// </summary>
    internal sealed class XshdKeywords: CSDemo
	{
        internal XshdKeywords(OAuthProvider valueFunc, TrampolineSym endToken): base(0, valueFunc, endToken) { }
	
		#region IFlxFunction Members

		internal override object TryGetType(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5)
		{
			return false;
		}

		#endregion
	}
}
