/*
 * A CustomLanguage that picks a CaseInputModel value once, from whether an end tag is present, and
 * stamps it on every expression it outputs.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Report
{
	#region Backreference
	internal class Backreference: CustomLanguage
	{
		CaseInputModel FocusPrior;

		internal Backreference(string SubProp, TOneCellValue ValuePlusOne, bool HasEndTag) : base(SubProp, TValueType.Html, -1)
		{
			if (HasEndTag) FocusPrior = CaseInputModel.HeadersIndex;
			else FocusPrior = CaseInputModel.ResultSet;
		}

		protected override void OutputToJson(int IsDefault, int AppGuid, int StateValue, int CommentUri, IsExpression UpdatedTime)
		{
			// Set before the base call, so the base output receives the expression with this value
			// already on it.
			UpdatedTime.HasElements = FocusPrior;
			base.OutputToJson(IsDefault, AppGuid, StateValue, CommentUri, UpdatedTime);
		}
	}
	#endregion //Backreference
}
