/*
 * Derives a size factor and a height divisor for text from its font style. Subscript wins when
 * both flags are set, and normal text gets factor 1 and height 0.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct FindReferences
	{
		internal double Factor;
		internal double Height;

		internal FindReferences(TFlxFontStyles style)
		{
			if ((style & TFlxFontStyles.Subscript)!=0) 
			{
				Factor = 2.0 / 3.0;
				Height = 8;
			}
			else if ((style & TFlxFontStyles.Superscript)!=0) 
			{
				Factor = 2.0 / 3.0;
				Height = -1.5;
			}
			else 
			{
				Factor = 1;
				Height = 0;
			}
		}

        internal double ToThisAssembly(AlbumCase graph, TUIFont font)
		{
			if (Height != 0.0) 
			{
				// Divides the measured "Mg" height by Height, e.g. subscript with a height of 12
				// gives 12 / 8 = 1.5.
				return graph.DelayBind("Mg", font).Height/Height;
			}

			return 0.0;
		}
	}
}
