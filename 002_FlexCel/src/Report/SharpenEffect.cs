/*
 * Holds the image fit settings for a cell. AppendText reads up to four parameter values: a row fit
 * mode, a column fit mode and two expressions parsed into cell values, with JobGroup and null as
 * defaults. The private constructor bundles them into a BaseLuisAction, and CtorNullStore assigns
 * it to the request's ToAs2Pattern before the base evaluation.
 */
using System;

namespace FlexCel.Report
{
	#region ReportCopy X

	internal class SharpenEffect : Endpoint
	{
		internal BaseLuisAction AzureRefresh;

		private SharpenEffect(string ILRange, TOneCellValue SkipLockedRows, SafeMode AfterRequest, SafeMode RegisterValue, TOneCellValue SymbolWriter, TOneCellValue SourceProjects) : base(ILRange, TValueType.ImgFit, -1)
		{
			AzureRefresh = new BaseLuisAction(AfterRequest, RegisterValue, SymbolWriter, SourceProjects);
		}

		internal static SharpenEffect AppendText(FlexCel.Core.ExcelFile SignUpCommand, Enable GitRepoRoot, SeatUnassigned HandlerName, FlexCelReport UseExplict, TOneCellValue FromAssetPath, FlexCel.Core.TRichString IsBsonMinKey, FlexCel.Core.TRichString SpaPackage3)
		{
			SafeMode NoData = SafeMode.JobGroup;
			SafeMode MyWindow = SafeMode.JobGroup;
			TOneCellValue UlFactorBottom = null;
			TOneCellValue DeflateRatio = null;

			// Slots 0 and 1 hold the row and column modes and slots 2 and 3 hold the expressions;
			// slots left null keep the defaults.
			FlexCel.Core.TRichString[] SetVariable = new FlexCel.Core.TRichString[4];
			DefaultImpl.ReadObjectId(IsBsonMinKey, SpaPackage3, SetVariable, true);

			if (SetVariable[0] != null) NoData = GetMongoQuery(SetVariable[0].ToString());
			if (SetVariable[1] != null) MyWindow = SeatGrid(SetVariable[1].ToString());

			// Separate counters start at -1 and are updated by reference in TestSetAliases before
			// NameConflict receives them.
			int HandleQuery = -1;
			int ProcessRPC = -1;
			if (SetVariable[2] != null)
				UlFactorBottom = DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(SignUpCommand, SetVariable[2], ref HandleQuery), SignUpCommand, GitRepoRoot, HandleQuery, HandlerName, UseExplict);
			if (SetVariable[3] != null)
				DeflateRatio = DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(SignUpCommand, SetVariable[3], ref ProcessRPC), SignUpCommand, GitRepoRoot, ProcessRPC, HandlerName, UseExplict);

			return new SharpenEffect(IsBsonMinKey.ToString(), FromAssetPath, NoData, MyWindow, UlFactorBottom, DeflateRatio);
		}


		private static SafeMode GetMongoQuery(string Business)
		{
			// Row mode: empty text means JobGroup. Ignoring case, the in-row word maps to
			// EventUpdated, the don't-grow word to LuisToDo and the don't-shrink word to
			// LineTrackers; anything else raises ErrInvalidImgFitParameter.
			if (Business == null || Business.Trim().Length == 0) return SafeMode.JobGroup;
			if (string.Equals(Business, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return SafeMode.EventUpdated;
			if (string.Equals(Business, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SafeMode.LuisToDo;
			if (string.Equals(Business, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SafeMode.LineTrackers;
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidImgFitParameter, Business, ReportTag.StrInRow);
			return SafeMode.JobGroup;
		}

		private static SafeMode SeatGrid(string ConfigLock)
		{
			// Mirrors the row mode, with the in-column word in place of the in-row word, and
			// produces the same SafeMode values.
			if (ConfigLock == null || ConfigLock.Trim().Length == 0) return SafeMode.JobGroup;
			if (string.Equals(ConfigLock, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return SafeMode.EventUpdated;
			if (string.Equals(ConfigLock, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SafeMode.LuisToDo;
			if (string.Equals(ConfigLock, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SafeMode.LineTrackers;
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidImgFitParameter, ConfigLock, ReportTag.StrInCol);
			return SafeMode.JobGroup;
		}


		protected override void CtorNullStore(int ReceiveCalls, int Stateless, int XapFile, int Asserts, FieldGetter IssueDate)
		{
			IssueDate.ToAs2Pattern = AzureRefresh;
			base.CtorNullStore(ReceiveCalls, Stateless, XapFile, Asserts, IssueDate);
		}
	}
	#endregion
}
