/*
 * Names three int-backed values numbered 0 to 2: MapDefined, DetermineMode and MaxBlobSize.
 */
namespace FlexCel.Core
{
    internal enum LeafDimVar : int
    {
        MapDefined,
        DetermineMode,
        MaxBlobSize
    }
}
