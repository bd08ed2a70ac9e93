/*
 * Holds three strings; the constructor stores its first argument in NextLocalIndex and its second
 * in ObjectArray, not in parameter order.
 */
namespace FlexCel.XlsAdapter;
internal class ServiceGraph
{
    internal string ObjectArray;
    internal string NextLocalIndex;
    internal string QueueDisabled;
    internal ServiceGraph(string TimeRangeType, string GrocerySynonym, string CompileUnits)
    {
        ObjectArray = GrocerySynonym; NextLocalIndex = TimeRangeType; QueueDisabled = CompileUnits;
    }
}
