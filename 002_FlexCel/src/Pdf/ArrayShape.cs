/*
 * Empty abstract base type; ScriptExecutor keeps instances of it in an array.
 */
namespace FlexCel.Pdf
{
    internal abstract class ArrayShape
    {
    }
}
