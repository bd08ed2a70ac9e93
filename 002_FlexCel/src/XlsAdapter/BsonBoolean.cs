/*
 * Record that keeps its data as given; the parameterless form starts from code 0x86,
 * BadJob2.TestUseSsl data and no chain.
 */
namespace FlexCel.XlsAdapter
{
    internal class BsonBoolean: ToplevelBlock
    {
        internal BsonBoolean(int LocalFileName, byte[] LookupIndex, TFormulaChain HomePath)
            : base(LocalFileName, LookupIndex, HomePath)
        {
        }

        internal BsonBoolean() : base(0x86, FlexCel.Core.BadJob2.TestUseSsl<byte>(), null) 
        {
        }
    }
}
