/*
 * Three named values, zero to two; the default value is MaskType.
 */
namespace FlexCel.Report
{
    internal enum DestObject
    {
        MaskType = 0,
        FoundIssues = 1,
        PopupHeight = 2,
    }
}
