/*
 * Declares Attendee with codes 1 and 2, so the default 0 has no name.
 */
namespace FlexCel.XlsAdapter
{
    internal enum Attendee
    {
        Ckfinite = 0x1,
        DumpResponse = 0x2
    }
}
