/*
 * A formula function taking no arguments (the base gets a count of 0); its evaluation ignores
 * every parameter and returns boxed boolean true.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// This function implements the TRUE function.
	/// </summary>
	internal sealed class Charge: CSDemo
	{
		internal Charge(OAuthProvider valueFunc, TrampolineSym endToken): base(0, valueFunc, endToken) 
		{
		}

		#region IFlxFunction Members

		internal override object TryGetType(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5)
		{
			return true;
		}

		#endregion
	}
}
