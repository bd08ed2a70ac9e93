/*
 * Three named values, zero to two; the default value is ForceNewLine.
 */
namespace FlexCel.Render
{
    internal enum UriElement
    {
        ForceNewLine = 0,
        ParentFactory = 1,
        Operators = 2,
    }
}
