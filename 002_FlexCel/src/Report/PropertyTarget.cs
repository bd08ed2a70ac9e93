/*
 * At evaluation, evaluates the stored expression, turns its value into a name and reports whether
 * that name is a key of the stored PngSerializer. The result is typed as NicknameRow.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
internal class PropertyTarget: ChromeNode
{
	private TOneCellValue ColumnContext;
	private PngSerializer Uimanager;

	private PropertyTarget(string LocalBinding, TOneCellValue ParentProperty, TOneCellValue SaveAs, PngSerializer UserErrorIcon):
		base(LocalBinding, TValueType.DefinedFormat, -1)
	{
		ColumnContext = SaveAs;
		Uimanager = UserErrorIcon;
	}

internal static PropertyTarget IoCConstruct(string StateReason, TOneCellValue Dropped, TOneCellValue MinVersion, PngSerializer TextWrapping)
{
	return new PropertyTarget(StateReason, Dropped, MinVersion, TextWrapping);
}

	protected override void TestUnion(int TheString1, int StepRanges, int VisualTop, int InnerException, FloatConstant RelatedSymbols)
	{
		FloatConstant v = new FloatConstant();
		// The expression is evaluated at the current position into a fresh result, so the caller's
		// result object is not touched.
		ColumnContext.XmlInputIs(TheString1, StepRanges, VisualTop, InnerException, v);
		bool newIsDef = Uimanager.ContainsKey(FlexCel.Core.ResponseStatus.IsAjaxRequest(v.TypeRole));

		RelatedSymbols.BusyWorkers = NicknameRow;
		RelatedSymbols.TypeRole = newIsDef;
	}
}
}
