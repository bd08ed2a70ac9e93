/*
 * Keeps a ushort array that is sized by GetBodyStream, filled slot by slot with FormValue, and
 * searched by EvenPow to turn a value into its index.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CStringId : FadeInFunction
	{
		#region Variables
		private ushort[] Conditionals;
		#endregion

		#region Methods
		public void GetBodyStream(int CurrentNode)
		{
			Conditionals = new ushort[CurrentNode];
		}

		public void FormValue(int IsDeclared, ushort FullSystemPath)
		{
			Conditionals[IsDeclared] = FullSystemPath;
		}
		#endregion

		#region Object Methods
		public override int EvenPow(ushort EndColor)
		{
			// BinarySearch needs the values stored in ascending order. A miss returns a negative
			// number, which callers test as "not found".
			return System.Array.BinarySearch(Conditionals, EndColor);
		} 
		#endregion
	}
}
