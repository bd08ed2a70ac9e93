/*
 * Declares FlushFn, whose only member, Medium, equals the default value 0.
 */
namespace FlexCel.Render
{
    internal enum FlushFn
    {
        Medium = 0x0
    }
}
