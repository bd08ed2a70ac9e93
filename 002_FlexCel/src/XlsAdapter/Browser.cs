/*
 * Subclass of JsonConvert that adds no members and passes its three constructor arguments to the
 * base constructor.
 */
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    internal class Browser : JsonConvert 
    {
        internal Browser(int BigNumber, byte[] SmtpUserName, PencilTool KeyVals)
            : base(BigNumber, SmtpUserName, KeyVals)
        {
        }

    }
}
