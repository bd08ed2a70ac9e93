/*
 * Pairs a cell range with the screen rectangle where it is drawn.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class DestChild
	{
        internal TUIRectangle Objmodel;
        internal TXlsCellRange TypeParameter;

	    public  DestChild(TXlsCellRange Height, TUIRectangle HomePath)
	    {
            Objmodel = HomePath;
            TypeParameter = Height;
		}
	}
}
