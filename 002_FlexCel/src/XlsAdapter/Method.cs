/*
 * Named codes with explicit values from 1 to 224, listed out of numeric order; the declaration
 * order has no effect on any value.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal enum Method
    {
        Cres2 = 1,
        Linked = 9,
        CompileTasks = 5,
        QueriedType = 133,
        TextLayer = 125,
        NextInSEL = 37,
        NameBytes = 85,
        SassOption = 10,
        OriginalAssets = 47,
        IpDescr = 49,
        FirstQpcValue = 30,
        SelectionMode = 6,
        ColumnWidths = 4,
        SubFactories = 24,
        Required2 = 3,
        LastMouseClick = 65,
        DataScopeUris = 8,
        BitwiseAndRole = 29,
        General = 7,
        HTRIGHT = 61,
        OrderingRole = 62,
        TooFarBack = 224,
        Replies = 66,
        TitleBar = 140,
    }
}
