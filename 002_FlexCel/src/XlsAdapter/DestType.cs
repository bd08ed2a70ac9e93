/*
 * Pairs a string with an AadGroupMember in a plain value type; the constructor just stores both
 * arguments.
 */
#nullable disable
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal struct DestType
    {
        public string DefaultRadius;
        public AadGroupMember ElementNames;
        public DestType(string BaseIdentifier, AadGroupMember InReceive)
        {
            DefaultRadius = BaseIdentifier;
            ElementNames = InReceive;
        }
    }
}
