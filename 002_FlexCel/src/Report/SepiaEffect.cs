/*
 * Holds the image position settings for a cell. AddHeader splits the tag's parameter text into up
 * to four values: a vertical alignment word, a horizontal alignment word and two expressions that
 * are parsed into cell values. Values that are not given keep their defaults. The private
 * constructor bundles them into an AttrRegRel, and CtorNullStore assigns it to the request's
 * VarName before the base evaluation.
 */
using System;

namespace FlexCel.Report
{
	#region ReportCopy X

	internal class SepiaEffect : Endpoint
	{
		internal AttrRegRel TheBinder;

		private SepiaEffect(string Downloadurl, TOneCellValue OffLabel, MergeResult MyAddress, ConditionType ChannelType, TOneCellValue IsSingleLine, TOneCellValue ParentFolder) : base(Downloadurl, TValueType.ImgPos, -1)
		{
			TheBinder = new AttrRegRel(MyAddress, ChannelType, IsSingleLine, ParentFolder);
		}

		internal static SepiaEffect AddHeader(FlexCel.Core.ExcelFile EffectiveName, Enable XrdsAutoAnswer, SeatUnassigned OnDeserialized, FlexCelReport KeyRemapMode, TOneCellValue SpaFacial, FlexCel.Core.TRichString Studio, FlexCel.Core.TRichString EnableRunAs)
		{
			MergeResult AssetId = MergeResult.MonoPowered;
			ConditionType VimBuffer = ConditionType.SZARRAY;
			TOneCellValue StatusType = null;
			TOneCellValue SkipUpdate = null;

			// Slot 0 holds the vertical alignment, slot 1 the horizontal alignment, and slots 2
			// and 3 the expressions; slots left null keep the defaults above.
			FlexCel.Core.TRichString[] ActionData = new FlexCel.Core.TRichString[4];
			DefaultImpl.ReadObjectId(Studio, EnableRunAs, ActionData, true);

			if (ActionData[0] != null) AssetId = CreateChange(ActionData[0].ToString());
			if (ActionData[1] != null) VimBuffer = ParseName(ActionData[1].ToString());

			// Each expression has its own counter that starts at -1, is updated by reference in
			// TestSetAliases and is then passed to NameConflict.
			int UserId = -1;
			int ResultString = -1;
			if (ActionData[2] != null)
				StatusType = DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(EffectiveName, ActionData[2], ref UserId), EffectiveName, XrdsAutoAnswer, UserId, OnDeserialized, KeyRemapMode);
			if (ActionData[3] != null)
				SkipUpdate = DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(EffectiveName, ActionData[3], ref ResultString), EffectiveName, XrdsAutoAnswer, ResultString, OnDeserialized, KeyRemapMode);

			return new SepiaEffect(Studio.ToString(), SpaFacial, AssetId, VimBuffer, StatusType, SkipUpdate);
		}

		private static MergeResult CreateChange(string PrimaryAddress)
		{
			// Empty or whitespace-only text means the default. Trimming is used only for this
			// emptiness test; the comparisons below use the text as given, ignoring case.
			if (PrimaryAddress == null || PrimaryAddress.Trim().Length == 0) return MergeResult.MonoPowered;
			// Top, center and bottom map to three distinct values. Any other word raises
			// ErrInvalidImgPosParameter, which lists the three accepted words.
			if (string.Equals(PrimaryAddress, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return MergeResult.CodeView;
			if (string.Equals(PrimaryAddress, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return MergeResult.BottomFiller;
			if (string.Equals(PrimaryAddress, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return MergeResult.Resouces;
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidImgPosParameter, PrimaryAddress, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return MergeResult.MonoPowered;
		}

		private static ConditionType ParseName(string Resident)
		{
			if (Resident == null || Resident.Trim().Length == 0) return ConditionType.SZARRAY;
			// The horizontal list reuses the center word, so that word is valid in either slot.
			if (string.Equals(Resident, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return ConditionType.NdProperty;
			if (string.Equals(Resident, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return ConditionType.AppsReadonly;
			if (string.Equals(Resident, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return ConditionType.FindArticles;
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidImgPosParameter, Resident, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return ConditionType.SZARRAY;
		}

		protected override void CtorNullStore(int StopOnEof, int FooDependency, int ShellVersion, int MaxLocal, FieldGetter Remote)
		{
			Remote.VarName = TheBinder;
			base.CtorNullStore(StopOnEof, FooDependency, ShellVersion, MaxLocal, Remote);
		}

	}
	#endregion
}
