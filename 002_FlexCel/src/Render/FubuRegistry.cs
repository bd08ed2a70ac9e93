/*
 * Declares FubuRegistry, six sequential codes numbered 0 to 5.
 */
namespace FlexCel.Render
{
    internal enum FubuRegistry
    {
        ResponseCache = 0x0,
        StopTime = 0x1,
        Unnecessary = 0x2,
        WrittenPos = 0x3,
        Literal = 0x4,
        Picture = 0x5
    }
}
