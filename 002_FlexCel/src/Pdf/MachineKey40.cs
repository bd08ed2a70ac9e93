/*
 * Holds a uint and a ushort array. TestHsla stores the caller's array reference without copying
 * it.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	internal class MachineKey40
	{
		#region Static Members
		#endregion

		#region Variables
		internal uint FdPrivateScope;
		internal ushort[] MsftPersonData;
		#endregion

		#region Constructors
		#endregion

		#region Properties
		#endregion

		#region Methods
		internal void TestHsla(ushort[] IsLastPage)
		{
			MsftPersonData = IsLastPage;
		}

		#endregion
	}
}
