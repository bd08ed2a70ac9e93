using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class CurvesDialog: CSharpParser
{
internal CurvesDialog(string DataContext, TOneCellValue Pathname): base(DataContext, TValueType.ImgDelete, -1)
{
}
protected override void ForWriter(int InternalHttpIp, int TimeDefault, int HasChildren, int IsRemoveOn, AdoOptions IsStaticCall)
{
	IsStaticCall.PlusAssign = true;
	base.ForWriter(InternalHttpIp, TimeDefault, HasChildren, IsRemoveOn, IsStaticCall);
}
}
}
