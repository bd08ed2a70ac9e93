/*
 * Holds a data table state together with an integer index, both given at construction.
 */
namespace FlexCel.Report
{
	internal struct CustomAssert
	{
		public VirtualDataTableState SnPdata;
		public int RequireSsl;

		public CustomAssert(VirtualDataTableState state, int index)
		{
			SnPdata = state;
			RequireSsl = index;
		}
	}
}
