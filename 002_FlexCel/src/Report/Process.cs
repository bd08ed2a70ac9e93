using System;
using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class Process: CSharpParser
{
	internal ViewModel2 FirstPrimitive;
	
	private Process(string LastDocument, TOneCellValue ObjectCount, MvxBinding Decimal1, MvxBinding NumberUpdated, TOneCellValue RawValues, TOneCellValue ZipCode): base(LastDocument, TValueType.ImgFit, -1) 
	{
		FirstPrimitive = new ViewModel2(Decimal1, NumberUpdated, RawValues, ZipCode);
	}

internal static Process UnscheduleJobs(ExcelFile RequestFormat, HomeEndpoint AddComments, CookieValue PrivateSetter, FlexCelReport IntoVariable, TOneCellValue CloseAll, TRichString IsForwardRef, TRichString IntProperty3)
{
	MvxBinding ETag4 = MvxBinding.ReturnCode;
	MvxBinding StreamsV162 = MvxBinding.ReturnCode;
	TOneCellValue IsBefore = null;
	TOneCellValue IntComponent = null;
	TRichString[] PrimInt162 = new TRichString[4];
	DbiModuleInfo.GetChunkName(IsForwardRef, IntProperty3, PrimInt162, true);
	if (PrimInt162[0] != null) ETag4 = Constantify(PrimInt162[0].ToString());

	if (PrimInt162[1] != null) StreamsV162 = CountSnapshot(PrimInt162[1].ToString());

	int LayoutDirection = -1;
	int LineHeight = -1;
	if (PrimInt162[2] != null) IsBefore = DbiModuleInfo.Test3655Case4(DbiModuleInfo.FromNewFormat(RequestFormat, PrimInt162[2], ref LayoutDirection), RequestFormat, AddComments, LayoutDirection, PrivateSetter, IntoVariable);

	if (PrimInt162[3] != null) IntComponent = DbiModuleInfo.Test3655Case4(DbiModuleInfo.FromNewFormat(RequestFormat, PrimInt162[3], ref LineHeight), RequestFormat, AddComments, LineHeight, PrivateSetter, IntoVariable);

	return new Process(IsForwardRef.ToString(), CloseAll, ETag4, StreamsV162, IsBefore, IntComponent);
}

private static MvxBinding Constantify(string IsMono)
{
	if (IsMono == null || IsMono.Trim().Length == 0) return MvxBinding.ReturnCode;
	if (string.Equals(IsMono, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return MvxBinding.TheAddress;

	if (string.Equals(IsMono, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return MvxBinding.CreateAlways;

	if (string.Equals(IsMono, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return MvxBinding.LastTag;


	FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, new object[] { IsMono, ReportTag.StrInRow });
	return MvxBinding.ReturnCode;
}

private static MvxBinding CountSnapshot(string TableEndpoint)
{
	if (TableEndpoint == null || TableEndpoint.Trim().Length == 0) return MvxBinding.ReturnCode;
	if (string.Equals(TableEndpoint, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return MvxBinding.TheAddress;

	if (string.Equals(TableEndpoint, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return MvxBinding.CreateAlways;

	if (string.Equals(TableEndpoint, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return MvxBinding.LastTag;


	FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, new object[] { TableEndpoint, ReportTag.StrInCol });
	return MvxBinding.ReturnCode;
}
protected override void ForWriter(int OptionalValue, int SystemCore, int CounterName, int Weights, AdoOptions SomeOtherParam)
{
	SomeOtherParam.AllStreams = FirstPrimitive;
	base.ForWriter(OptionalValue, SystemCore, CounterName, Weights, SomeOtherParam);
}
}
}
