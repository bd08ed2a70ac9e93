/*
 * A formula parser that also accepts embedded report tags. When the base parser rejects a
 * character, it checks whether the remaining text in MarkerColor starts with the tag opener. If it
 * does, the tag is compiled into a value, its characters are consumed, and a token wrapping that
 * value is pushed.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region    ReportFormulaParser
	internal class ReportFormulaParser: ConnectionMode
	{
		private LayoutParser Layout;
		private FlexCelReport FlexReport;
		private JsonTokenType Extra;

		internal ReportFormulaParser(ExcelFile Xls, string Formula, LayoutParser ALayout, FlexCelReport AFlexReport, JsonTokenType AExtra)
			: base(Xls, Xls.ActiveSheet, false, Formula, true)
		{
			MiddleName = 65535;
			Layout = ALayout;
			FlexReport = AFlexReport;
			Extra = AExtra;
		}

		protected override bool FindView(char c)
		{
			if (base.FindView(c))
				return true;

			string s = MarkerColor;
			int TagEnd = 0;
			// The text must be longer than the opener and closer together, so a bare opener
			// followed by a closer is not taken as a tag.
			if (s.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && s.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				ManualEncoding.AtomNonOctal(s, ref TagEnd, true);
				TOneCellValue TagValue = ManualEncoding.CreateBaseName(s.Substring(0, TagEnd + 1), GroupExpansion, Extra, -1, Layout, FlexReport);
				// TagEnd is the index of the tag's last character, so TagEnd+1 characters are
				// removed, matching the substring above.
				for (int i = 0; i < TagEnd + 1; i++)
				{
					RemoveText();
				}
				CreateReader(new ArgbFixture(TagValue));
				return true;
			}

			return false;
		}
	}
	#endregion
}
