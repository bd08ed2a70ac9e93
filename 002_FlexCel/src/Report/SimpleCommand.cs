/*
 * Four constants from zero to three; the default value zero is Invalid.
 */
namespace FlexCel.Report
{
    internal enum SimpleCommand
    {
        Invalid = 0,
        FirstEvent = 1,
        Reader2 = 2,
        VerFEMajor = 3,
    }
}
