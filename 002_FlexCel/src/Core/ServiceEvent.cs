/*
 * Declares seven values from 0 to 6, and Required32Bit, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum ServiceEvent
    {
        Required32Bit = 0,
        FileName = 1,
        Finished = 2,
        LineBegin = 3,
        TokenCookieKey = 4,
        EnumValue = 5,
        StartupStub = 6
    }
}
