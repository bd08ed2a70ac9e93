/*
 * Maps the item at position 0 to a stored ushort array. FormatJson sizes the table and
 * GetModifiers fills one slot at a time.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Manifest : OAuthStrings
	{
		#region Variables
		private ushort[][] SignOutFunc;
		#endregion


		#region Constructors
		#endregion

		#region Properties
		#endregion
		#region Methods
		internal void FormatJson(int MemberNames)
		{
			SignOutFunc = new ushort[MemberNames][];
		}

		internal void GetModifiers(int GameObject, ushort[] ElementNames)
		{
			SignOutFunc[GameObject] = ElementNames;
		}
		#endregion

		#region Object Methods
		public override bool Present(ZoomTool Mutator, PartialFilter UseConfigLocal, int ErrorMessages, NewLineFinder ILOffset, ushort SystemTitle)
		{
			int TokenValue = GroupName.EvenPow(Mutator.WriteDateTime(0));
			if (TokenValue < 0 || TokenValue >= SignOutFunc.Length) return false;
			// The whole array at the looked-up index goes to EvenHourDate for position 0. An
			// unfilled slot passes null.
			Mutator.EvenHourDate(0, SignOutFunc[TokenValue]);
			return true;
		}

		#endregion
	}
}
