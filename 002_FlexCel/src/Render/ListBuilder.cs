/*
 * Four render options numbered 0 to 3; TheArguments is the default.
 */
namespace FlexCel.Render
{
    internal enum ListBuilder
    {
        TheArguments = 0,
        ScrollInfo = 1,
        ThrowOnStop = 2,
        RequestToken = 3
    }
}
