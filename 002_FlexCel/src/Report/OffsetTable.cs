/*
 * Pairs a VirtualDataTableState with an int in public mutable fields that the constructor sets.
 * Copies of the struct share the same state object.
 */
namespace FlexCel.Report
{
    internal struct OffsetTable
    {
        public VirtualDataTableState OldProxy;

        public int RequestMessage;

        public OffsetTable(VirtualDataTableState state, int value)
        {
            OldProxy = state;
            RequestMessage = value;
        }
    }
}
