/*
 * Declares an internal enumeration with four members, valued 0 to 3 in declaration order.
 */
namespace FlexCel.Report
{
    internal enum CV_modifier
    {
        FirstStatement,
        IsInType,
        ChunkDirty,
        TryCast
    }
}
