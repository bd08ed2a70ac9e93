#pragma warning disable 1591
using System;
using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class TreeNode: PropertyNode
{
    private HomeEndpoint VerticalOffset;
    private CookieValue Locator;
    private FlexCelReport Adorner;

    internal TreeNode(ExcelFile SpriteList, string IsUserDefined, CookieValue RewriteHtml, FlexCelReport CommandType, HomeEndpoint CommandNames)
            : base(SpriteList, SpriteList.ActiveSheet, false, IsUserDefined, true)
        {
            Starving = 65535;
            Locator = RewriteHtml;
            Adorner = CommandType;
            VerticalOffset = CommandNames;
        }

	protected override bool GetBundles(char IDoWork)
	{
		if (base.GetBundles(IDoWork)) return true;
		int OldLine = LineCount;
		
		ToScalarList();

		string NamespaceName = this.NamespaceName;
		int PosOfSecondBrace = 0;
		if (NamespaceName.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && NamespaceName.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
		{
			DbiModuleInfo.ProcessLine(NamespaceName, ref PosOfSecondBrace, true);

			TOneCellValue RangeList = DbiModuleInfo.Test3655Case4(NamespaceName.Substring(0, (PosOfSecondBrace + 1)), LastWritten, VerticalOffset, -1, Locator, Adorner);
			for (int i = 0; i < (PosOfSecondBrace + 1); i++)
			{
				HasLineInfo();
			}

			AfterStart(new StringSegment(RangeList));
			return true;
		}
        ConvertTypeAs(OldLine);

		return false;
	}

}
}
