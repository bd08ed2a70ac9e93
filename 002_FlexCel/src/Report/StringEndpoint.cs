using FlexCel.Core;
#if (WPF)
using System.Windows.Media;
#else
#if (METRO)
using ColorC = Windows.UI.Color;
#else
using ColorC = System.Drawing.Color;
#endif
#endif

namespace FlexCel.Report
{
	internal class StringEndpoint : TTagValue
	{
		readonly THtmlMode ResourceImage;

		internal StringEndpoint(string helpTag, TOneCellValue vc, bool x)
			: base(helpTag, TValueType.Html, -1)
		{
			if (x)
			{
                ResourceImage = THtmlMode.Html;
			}
			else
			{
                ResourceImage = THtmlMode.Text;
			}
		}


		protected override void DoEvaluate(int sr, int sc, int r, int c, TReportValue v)
		{
			v.HtmlMode = ResourceImage;
			base.DoEvaluate(sr, sc, r, c, v);
		}

	}
}
