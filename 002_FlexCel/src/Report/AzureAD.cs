/*
 * Internal enumeration of three members valued zero, one and two.
 */
namespace FlexCel.Report
{
    internal enum AzureAD
    {
        PartitionAt = 0,
        MissingType = 1,
        ArgNamesCache = 2,
    }
}
