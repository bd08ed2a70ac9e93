using System.Drawing;
using FlexCel.Core;
#if (MONOTOUCH)
	using Color = System.Drawing.Color;
#endif

namespace FlexCel.Report
{
	internal class IssueMarker: FuncBuilder
	{
		private MyResources HtmlMode;
		internal IssueMarker(string TagText, TOneCellValue DefaultValue, bool Enabled): base(TagText, TValueType.Html, -1)
		{
			if (Enabled) this.HtmlMode = MyResources.ShowHelpDescr;
			else this.HtmlMode = MyResources.Navigation;
		}


		protected override void MyMethod(int Row, int Col, int RowOffset, int ColOffset, XmlFoldStart Value)
		{
			Value.QueryClause = HtmlMode;
			base.MyMethod(Row, Col, RowOffset, ColOffset, Value);
		}
	}
}
