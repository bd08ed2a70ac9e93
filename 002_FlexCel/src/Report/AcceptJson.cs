/*
 * Holds a few settings whose constructor sets the defaults; SyntaxErrors stays zero, and
 * merged-cell autofit starts as OnLastCell.
 */
namespace FlexCel.Report
{
	internal class AcceptJson
	{
		internal CV_prmode NewSegments;
		internal double SecondEvent;
		internal int SyntaxErrors;
		internal bool ParamType;
		internal FlexCel.Core.TAutofitMerged Hseparator2;
		
		internal AcceptJson()
		{
			NewSegments = CV_prmode.CommentParser ;
			SecondEvent = 1; 
			ParamType = true;
			Hseparator2 = FlexCel.Core. TAutofitMerged.OnLastCell;
		}
		
	}
}
