using System;
using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class AnchorSegment: CSharpParser
{
	internal WriterChoice InEqualityRole;

	private AnchorSegment(string OhlohUser, TOneCellValue CustomMapper, ItemToMapDto AssertMessage, TAutofitType DebugMessages, TOneCellValue IsWarning, TOneCellValue TopFrames) : base(OhlohUser, TValueType.ImgPos, -1)
	{
		InEqualityRole = new WriterChoice(AssertMessage, DebugMessages, IsWarning, TopFrames);
	}

internal static AnchorSegment OnPreRender(ExcelFile VerifiedEmail, HomeEndpoint IsCheckable, CookieValue LabelWidth, FlexCelReport IsUnmanaged, TOneCellValue Restore, TRichString FilterChain, TRichString LockTime)
{
	ItemToMapDto IsStruct2 = ItemToMapDto.UnknownBang;
	TAutofitType PutPos2 = TAutofitType.CorrId;
	TOneCellValue IsCommaOrDot = null;
	TOneCellValue IsInByRef = null;
	TRichString[] IsCStyle = new TRichString[4];
	DbiModuleInfo.GetChunkName(FilterChain, LockTime, IsCStyle, true);
	if (IsCStyle[0] != null) IsStruct2 = ArrayDecimal(IsCStyle[0].ToString());

	if (IsCStyle[1] != null) PutPos2 = ParseBlobEntry(IsCStyle[1].ToString());

	int IsClass2 = -1;
	int IsPrivate2 = -1;
	if (IsCStyle[2] != null) IsCommaOrDot = DbiModuleInfo.Test3655Case4(DbiModuleInfo.FromNewFormat(VerifiedEmail, IsCStyle[2], ref IsClass2), VerifiedEmail, IsCheckable, IsClass2, LabelWidth, IsUnmanaged);

	if (IsCStyle[3] != null) IsInByRef = DbiModuleInfo.Test3655Case4(DbiModuleInfo.FromNewFormat(VerifiedEmail, IsCStyle[3], ref IsPrivate2), VerifiedEmail, IsCheckable, IsPrivate2, LabelWidth, IsUnmanaged);

	return new AnchorSegment(FilterChain.ToString(), Restore, IsStruct2, PutPos2, IsCommaOrDot, IsInByRef);
}
private static ItemToMapDto ArrayDecimal(string Locale)
{
	if (Locale == null || Locale.Trim().Length == 0) return ItemToMapDto.UnknownBang;
	if (string.Equals(Locale, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return ItemToMapDto.StreamSettings;

	if (string.Equals(Locale, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return ItemToMapDto.YyToken;

	if (string.Equals(Locale, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return ItemToMapDto.LineManager;


	FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, new object[] { Locale, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom });
	return ItemToMapDto.UnknownBang;
}

private static TAutofitType ParseBlobEntry(string StartColumn)
{
	if (StartColumn == null || StartColumn.Trim().Length == 0) return TAutofitType.CorrId;
	if (string.Equals(StartColumn, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return TAutofitType.NoAccessors;

	if (string.Equals(StartColumn, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return TAutofitType.Pinvoke;

	if (string.Equals(StartColumn, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return TAutofitType.HalfBlock;

	FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, new object[] { StartColumn, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight });
	return TAutofitType.CorrId;
}
protected override void ForWriter(int PageSize, int GuidValue, int DateTimeUtc, int Variables, AdoOptions Conferences)
{
	Conferences.Folders = InEqualityRole;
	base.ForWriter(PageSize, GuidValue, DateTimeUtc, Variables, Conferences);
}
}
}
