/*
 * Names two int-backed values: Certificate is 0 and Plugins is 1.
 */
namespace FlexCel.Pdf
{
    internal enum HttpEncoder : int
    {
        Certificate,
        Plugins
    }
}
