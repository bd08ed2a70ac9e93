/*
 * Holds an index, written as the page's Contents reference, and the paper dimensions used for its
 * MediaBox.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ModuleReader
    {
        internal int VOLATILE;
		internal TPaperDimensions Certificate;

        internal ModuleReader( int index, TPaperDimensions mediaBox)
        {
            VOLATILE = index;
			Certificate = mediaBox;
        }
    }


}
