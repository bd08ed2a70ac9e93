/*
 * Declares Model7, four int-backed codes numbered 0 to 3.
 */
namespace FlexCel.Render
{
    internal enum Model7 : int
    {
        CommandLine = 0x0,
        Csharp3 = 0x1,
        IdNumber = 0x2,
        InlineI = 0x3
    }
}
