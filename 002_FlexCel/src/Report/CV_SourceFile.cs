using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class CV_SourceFile: CSharpParser
{
	internal TFormatRangeList SeatsInfo;

	internal CV_SourceFile(string TraceOutput, TOneCellValue HasNestedTypes, TFormatRangeList RawValue): base(TraceOutput, TValueType.DeleteRange, -1)
	{
		SeatsInfo = RawValue;
	}

protected override void ForWriter(int Methods, int AmountChanged, int IdProperty, int DeltaSinceLast, AdoOptions BufferedEvents)
{
	if (BufferedEvents.TooBig != null)
	{
		BufferedEvents.TooBig.CompileResults(SeatsInfo);
	}
	base.ForWriter(Methods, AmountChanged, IdProperty, DeltaSinceLast, BufferedEvents);
}
}
}
