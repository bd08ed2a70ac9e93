/*
 * Pairs a table state with an integer position in a single value.
 */
namespace FlexCel.Report
{
	internal struct ImplicitCast
	{
		public VirtualDataTableState CssUrlRegex;
		public ImplicitCast(VirtualDataTableState aState, int aPosition)
		{
			CssUrlRegex = aState;
			Postion = aPosition;
		}

		public int Postion;
	}
}
