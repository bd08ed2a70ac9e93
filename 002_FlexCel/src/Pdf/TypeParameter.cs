/*
 * Adds no members: it passes its three arguments to the DynamicDrop base and declares
 * IPdfTeardownTagger and IPdfTagger.
 */
using FlexCel.Core;

namespace FlexCel.Pdf 
{
    internal class TypeParameter : DynamicDrop, IPdfTeardownTagger, IPdfTagger
    {
        #region Constructors
        public TypeParameter(LeafVFTPath aCos, ChunkedCons aDocument, ScriptResult aData) : 
        base(aCos, aDocument, aData)
        {
        }
        #endregion
	}
}
