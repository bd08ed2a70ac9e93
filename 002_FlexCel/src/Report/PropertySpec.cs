/*
 * Pairs a VirtualDataTableState with an int; the constructor assigns both fields together.
 */
#pragma warning disable 1591

namespace FlexCel.Report
{
	internal struct PropertySpec
	{
		public VirtualDataTableState Unlimited;
		public int Invisible;

		public PropertySpec(VirtualDataTableState state, int value)
		{
			Unlimited = state;
			Invisible = value;
		}
	}
}
