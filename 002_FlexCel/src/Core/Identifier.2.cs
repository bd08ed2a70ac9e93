/*
 * Holds a struct of four flags and two integer counters; AssignHash returns a starting instance
 * with Velocity and OutputPolicy true and every other field false or zero.
 */
namespace FlexCel.Core
{
	#region Identifier
	internal struct Identifier
	{
		internal bool Velocity;
		internal bool Unescape;
		internal bool AccountNumber;
		internal bool OutputPolicy;
		internal int FManaged;
		internal int CookieName;

		static internal Identifier AssignHash()
		{
			Identifier CurrentGroup = new Identifier();
			CurrentGroup.Velocity = true;
			CurrentGroup.Unescape = false;
			CurrentGroup.AccountNumber = false;
			CurrentGroup.OutputPolicy = true;
			CurrentGroup.FManaged = 0;
			CurrentGroup.CookieName = 0;
			return CurrentGroup;
		}
	}
	#endregion
}
