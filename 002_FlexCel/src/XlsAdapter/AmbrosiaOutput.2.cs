/*
 * Declares AmbrosiaOutput, three sequential codes numbered 0 to 2.
 */
namespace FlexCel.XlsAdapter
{
    internal enum AmbrosiaOutput
    {
        ReqStream = 0x0,
        Policies = 0x1,
        ComImport = 0x2
    }
}
