/*
 * Holds two values for one page: the contents object number and the paper size. The page
 * dictionary writer reads both.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class BsonConstants
	{
		internal int SaveContext;
		internal TPaperDimensions NestedFamily;

		internal BsonConstants(int DoIndent, TPaperDimensions InnerText)
		{
			SaveContext = DoIndent;
			NestedFamily = InnerText;
		}
	}
}
