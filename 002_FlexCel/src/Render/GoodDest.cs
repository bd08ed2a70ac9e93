/*
 * Holds three flags and a point array in one value, with the flags set together by its
 * constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct GoodDest
	{
	    internal bool DefinesDescr;
        internal bool TotalCommits ;
		internal bool SetColor;
		internal TPointF[] UnknownOption;

		internal GoodDest(bool OverloadedData, bool Relatives, bool CorArrayValue)
		{
            DefinesDescr = OverloadedData;
			TotalCommits  = Relatives; 
			SetColor = CorArrayValue;
			// Left null here, so code reading UnknownOption must allow for null.
			UnknownOption = null;
		}
	}
}
