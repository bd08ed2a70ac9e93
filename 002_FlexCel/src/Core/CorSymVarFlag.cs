/*
 * A value-type record of three strings and one MockLayout, without behaviour.
 */
namespace FlexCel.Core
{
    internal struct CorSymVarFlag
    {
        public string DatabaseOpener;
        public string LiteralInteger;
        public string ThisAssembly;
        public MockLayout Incoming;
    }
}
