/*
 * Wraps a JobWrapper with one read-only int property taken from DoInsert(0); the constructor
 * forwards its three arguments to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TypeSerializer : JobWrapper
    {
        internal TypeSerializer(int IndentLevel, byte[] TildeToken, PortsHelper NamespaceUri)
            :
            base(IndentLevel, TildeToken, NamespaceUri)
        {
        }
        
        internal int AnotherInt
        {
        get{return DoInsert(0);}
        }
        
    }

}
