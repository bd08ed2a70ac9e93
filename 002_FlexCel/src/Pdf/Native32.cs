/*
 * Pairs a page's content object id with its paper size; both are read when the page dictionary is
 * written.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class Native32
    {
        internal int SystemFilename;

        internal TPaperDimensions StateStack;

        internal Native32(int contentsId, TPaperDimensions paperDimensions)
        {
            SystemFilename = contentsId;

            StateStack = paperDimensions;
        }
    }
}
