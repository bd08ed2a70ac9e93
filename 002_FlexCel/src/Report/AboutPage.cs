/*
 * Bundles two reference fields and two cell values set once by the constructor, and offers a
 * static helper that passes a workbook and a cell value to SignInDialog.UpdateSearch and returns
 * its double.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class AboutPage
	{
		internal SecondClass DateRange;
        internal SampleDialog ETagKey;

		internal TOneCellValue MaskExprClass;
		internal TOneCellValue LazyGrid;

        internal AboutPage(SecondClass MaxLines, SampleDialog HasBeenStopped, TOneCellValue NIndexesWas, TOneCellValue OpenIdChannel)
		{
			this.DateRange = MaxLines;
			this.ETagKey = HasBeenStopped;
			this.MaskExprClass = NIndexesWas;
            this.LazyGrid = OpenIdChannel;
		}

        internal static double NestedTypes(ExcelFile ExitFlag, TOneCellValue Complex)
		{
			return SignInDialog.UpdateSearch(ExitFlag, Complex);
		}
	}
}
