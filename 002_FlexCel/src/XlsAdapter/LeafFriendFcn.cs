/*
 * Holds a GoogleConsumer reference, exposes its palette only while that reference is set, and
 * clamps color indices.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LeafFriendFcn
	{
		internal IFlexCelPalette SimpleProperty 
		{
			get 
			{
				if (Launch != null) return Launch.IncludeNdc;
				return null;
			}
		}
	
		#region Privates
		[Borrower]
		internal GoogleConsumer Launch;
		#endregion
		#region Miscellaneous
		
        internal LeafFriendFcn(GoogleConsumer aXls) : base()
		{
			this.Launch = aXls;
		}

		internal ushort CreateVim(int ColorIndex)
		{
			// Negative indices and indices above the count become 0; an index equal to
			// PropertyList is kept.
			if (ColorIndex < 0 || ColorIndex > Launch.SchedName.PropertyList)
			{
				ColorIndex = 0;
			}
			return (ushort)ColorIndex;
		}

		#endregion

	}
}
