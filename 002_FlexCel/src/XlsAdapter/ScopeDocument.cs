/*
 * Bundles an XML reader, a parent PdbException and a prefix string so they travel as one value;
 * the constructor only stores them.
 */
using System.Xml;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct ScopeDocument
	{
        internal XmlReader StopOnEof;
        internal PdbException UpperBounds;
        internal string FHasSEH;

        internal ScopeDocument(XmlReader aReader, PdbException aParent, string aPrefix)
        {
            StopOnEof = aReader;
            UpperBounds = aParent;
            FHasSEH = aPrefix;
        }
    }
}
