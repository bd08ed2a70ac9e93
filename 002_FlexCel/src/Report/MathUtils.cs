/*
 * Tags its value type as Html and, on each evaluation, writes one of two TFConsts values, picked
 * by Enabled at construction, into ProtectionNone before the base class runs.
 */
using FlexCel.Core;
namespace FlexCel.Report
{
	internal class MathUtils: SearchPanel
	{
		private readonly TFConsts HtmlMode;

		internal MathUtils(string TagText, TOneCellValue aCellValue, bool Enabled): base(TagText, TValueType.Html, -1)
		{
			if (Enabled)
				HtmlMode = TFConsts.TheObject;
			else HtmlMode = TFConsts.NormalCaret;
		}

		protected override void IsNullOrZero(int RowAbs, int ColAbs, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			Result.ProtectionNone = HtmlMode;
			base.IsNullOrZero(RowAbs, ColAbs, RowOfs, ColOfs, Result);
		}

	}
}
