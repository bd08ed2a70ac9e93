/*
 * Names four consecutive integer values, 0 to 3, in a small enum.
 */
namespace FlexCel.Report
{
    internal enum DocumentType
    {
        ClientType = 0,
        DefaultHost = 1,
        AXSchemaOrg = 2,
        PopReceipt = 3
    }
}
