/*
 * Struct grouping a string with an OwinResponse and a TOneCellValue; in a default instance the
 * string is null.
 */
namespace FlexCel.Report
{
#pragma warning disable 436
    internal struct HandlerImpl
    {
        public string Response;
        public OwinResponse OutputValues;
        public TOneCellValue ForceCmd;
    }
#pragma warning restore 436
}
