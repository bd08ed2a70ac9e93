/*
 * Holds a page's contents object id together with its paper dimensions.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Flags64
	{
		internal Flags64(int contentsId, TPaperDimensions paperSize)
		{
			ShowHelpEnv = contentsId;
			Hierarchy = paperSize;
		}

		internal TPaperDimensions Hierarchy;

		internal int ShowHelpEnv;
	}
}
