/*
 * Derives a size factor and an offset divisor from a font's subscript or superscript flag; normal
 * text gets a factor of 1 and no offset.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	#region HttpMethod
	internal struct HttpMethod
	{
		internal double CallerFilePath;
		internal double NewBsonBoolean;

		internal HttpMethod(TFlxFontStyles FontStyle)
		{
			// Subscript is tested first, so it wins when both flags are set.
			if ((FontStyle & TFlxFontStyles.Subscript) != 0)
			{
                CallerFilePath = 2d / 3;
				NewBsonBoolean = 8;
				return;
			}

			if ((FontStyle & TFlxFontStyles.Superscript) != 0)
			{
                CallerFilePath = 2d / 3;
				NewBsonBoolean = -1.5;
				return;
			}

			CallerFilePath = 1;
			NewBsonBoolean = 0;
		}


		internal double RecoverJobs(AttrManyRegSym s, TUIFont Font)
		{
			if (NewBsonBoolean != 0)
			{
				// The offset is the Height that s.ShortName returns for "Mg" in Font, divided by
				// the divisor. A height of 12 gives 1.5 for subscript and -8 for superscript.
				return s.ShortName("Mg", Font).Height / NewBsonBoolean;
			}
			return 0;
		}
	}
    #endregion
}
