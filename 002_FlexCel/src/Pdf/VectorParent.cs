/*
 * Maps a ushort to an index through sorted ranges. Each range adds the value's offset from the
 * range start to its base value, and values outside every range give -1.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class VectorParent : FadeInFunction
	{
		#region Variables
		private LeaseDuration[] Subscribed;
		#endregion

		#region Methods
		public void TriggerInvoke(int UrlReferrer)
		{
			Subscribed = new LeaseDuration[UrlReferrer];
		}
		#endregion

		#region Object Methods
		public override int EvenPow(ushort Defines)
		{
			LeaseDuration _cr = new LeaseDuration(Defines, Defines, 0);
			// Subscribed must be filled with ReadFieldRVA in ascending, non-overlapping order for
			// the search to work.
			int j = System.Array.BinarySearch(Subscribed, _cr, DropDownButton.OAKLEY768);
			if (j < 0) return -1;
			// Example: range 65..90 with base 10 maps 67 to 10 + 67 - 65 = 12.
			return Subscribed[j].HasNull + Defines - Subscribed[j].ArrayAccess;
		}
		#endregion

		internal void ReadFieldRVA(int LastEventId, ushort TopExpression, ushort ParameterType, ushort CalculatedSize)
		{
			Subscribed[LastEventId] = new LeaseDuration(TopExpression, ParameterType, CalculatedSize);
		}
	}
}
