/*
 * Names four int-backed values numbered 0 to 3, from UInteger to PossibleTypes.
 */
namespace FlexCel.Pdf
{
    internal enum AXmlElement : int
    {
        UInteger,
        NotStarted,
        LowerBounds,
        PossibleTypes
    }
}
