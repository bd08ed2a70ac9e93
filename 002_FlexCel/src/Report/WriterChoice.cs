using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class WriterChoice
{
	internal ItemToMapDto ClientSecret;
	internal TAutofitType PreserveSig;
	internal TOneCellValue AsyncTagger;
	internal TOneCellValue StartTagExpr;
	internal WriterChoice(ItemToMapDto Patterns, TAutofitType ChildPopup, TOneCellValue IsAbsolute, TOneCellValue LeaseStatus)
	{
		ClientSecret = Patterns;
		PreserveSig = ChildPopup;
		AsyncTagger = IsAbsolute;
		StartTagExpr = LeaseStatus;
	}
internal static double ParsePath(ExcelFile DownloadedPath, TOneCellValue DigitsValue)
{
	return ViewModel2.CreateTextMap(DownloadedPath, DigitsValue);
}

}
}
