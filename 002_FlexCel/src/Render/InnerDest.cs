/*
 * Three-member internal enumeration, implicitly numbered zero, one and two by position.
 */
namespace FlexCel.Render
{
    internal enum InnerDest
    {
        ClusterDnsCmd,
        TablePrefix,
        ParentBlock
    }
}
