using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class StringAuto: CSharpParser
{
	internal StringAuto(string IsReadOnly, TOneCellValue Cached): base(IsReadOnly, TValueType.VPageBreak, -1)
    {
	}
protected override void ForWriter(int GameObject, int MojePrezime, int IsConnected, int JoinConditions, AdoOptions IsTraceEnabled)
{
	if (IsTraceEnabled.LastPublished != null)
	{
	    IsTraceEnabled.LastPublished.GetLines4(MojePrezime + 1 + JoinConditions, true);
	}
	base.ForWriter(GameObject, MojePrezime, IsConnected, JoinConditions, IsTraceEnabled);
}
}
}
