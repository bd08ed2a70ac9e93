/*
 * Three-member internal enumeration, implicitly numbered zero to two by position.
 */
namespace FlexCel.Report
{
    internal enum LeafReal64
    {
        CachePosition,
        NoContent204,
        StagedEvents
    }
}
