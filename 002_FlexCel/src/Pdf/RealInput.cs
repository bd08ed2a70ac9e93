/*
 * Empty internal class with no fields, methods or base type.
 */
namespace FlexCel.Pdf
{
    internal class RealInput
    {
    }
}
