/*
 * An AuthController subclass that adds nothing; its constructor only forwards the integer to the
 * base.
 */
namespace FlexCel.Core
{
	internal class Gender: AuthController
	{
		#region Constructors
		internal Gender(int Issued):base(Issued){}
		#endregion
	}
}
