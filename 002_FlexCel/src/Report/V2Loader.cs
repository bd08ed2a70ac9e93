/*
 * Declares V2Loader, three sequential codes numbered 0 to 2.
 */
namespace FlexCel.Report
{
    internal enum V2Loader
    {
        SslStream = 0x0,
        DwSize = 0x1,
        Localhost = 0x2
    }
}
