/*
 * Bundles an XmlReader, an OAuthHybrid value and a string, so the three can be passed around
 * together as one struct value.
 */
using System.Xml;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal struct ManyRegSym
    {
        internal XmlReader ActiveEdges;
        internal OAuthHybrid DiskFull;
        internal string LogsEnv;

        internal ManyRegSym(XmlReader LoginCommand, OAuthHybrid ColumnName, string CollectionType)
        {
            ActiveEdges = LoginCommand;
            DiskFull = ColumnName;
            LogsEnv = CollectionType;
        }
    }
}
