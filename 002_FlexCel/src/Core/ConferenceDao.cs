/*
 * Internal enumeration with seven members explicitly numbered zero to six.
 */
namespace FlexCel.Core
{
    internal enum ConferenceDao
    {
        SourceId = 0,
        CodeGen = 1,
        BitNot = 2,
        BitwiseMask = 3,
        DarkRed = 4,
        HeaderName = 5,
        TheEncoders = 6
    }
}
