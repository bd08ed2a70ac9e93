/*
 * Answers whether a name is defined, working the answer out once in the constructor and returning
 * the stored bool from TestUnion. The constructor accepts one or two arguments; the second must be
 * the global or local keyword, and global is the default. GetHeaderBytes looks up names without a
 * separator in four dictionaries, one on the logger and three on the report. Names with a
 * separator go to GetEndRegion, which resolves the data set through the report (global) or through
 * the enclosing MiniObject chain (local).
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
internal class LeafBClass: ChromeNode
{
	/// <summary>
	/// Computed only at construction; TestUnion returns it unchanged.
	/// </summary>
	private bool Loaded;

	internal LeafBClass(TOneCellValue TriggerFlags, TRichString RChevronToken, TRichString LocationImage, DebugLogger PaddingLeft, FlexCelReport WebMethod, MiniObject GrandChild):
		base(RChevronToken.ToString(), TValueType.Defined, -1)
	{
		List<TRichString> trss = new List<TRichString>();

		string name = RChevronToken.ToString();
		PutUserData.GlobalIsAlias(RChevronToken, LocationImage, trss);
		// Exactly one or two arguments are accepted.
		if (trss.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, name);
		if (trss.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, name);

		bool global = true;
		if (trss.Count >= 2)
		{
			string globalText = FlexCel.Core.ResponseStatus.IsAjaxRequest(trss[1]);
			if (String.Equals(globalText, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) global = true;
			else if (String.Equals(globalText, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) global = false;
			else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, globalText, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
		}

		// The first argument is turned into text before the lookup.
		Loaded = GetHeaderBytes(FlexCel.Core.ResponseStatus.IsAjaxRequest(trss[0]), global, PaddingLeft, WebMethod, GrandChild);
	}

	protected override void TestUnion(int ObjectName, int ReduceFunction, int ActiveElements, int SimpleVersion, FloatConstant PublishedDate)
	{
		PublishedDate.BusyWorkers = NicknameRow;
		PublishedDate.TypeRole = Loaded;
	}

	private static bool GetHeaderBytes(string TenantName, bool MethodName, DebugLogger Permissions, FlexCelReport Downloadurl, MiniObject TrackingCommit)
	{
		//Names without a data source.
		if (TenantName.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
		{
			string source = TenantName;
			int pardel = source.IndexOf(ReportTag.ParamDelim);
			// Any parameter text after ParamDelim is ignored for the lookup.
			string memberName = pardel < 0 ? source : source.Substring(0, pardel);

			// The three report collections are consulted only when a report is given. Permissions
			// must be non-null because KeyboardId is read without a check.
			BasicTagger uninitP = null;
			if (Downloadurl != null) uninitP = Downloadurl.NoRecurVar;
			RejectOrder uninit = null;
			if (Downloadurl != null) uninit = Downloadurl.FieldMarshal;
			QueryCommand funcColl = null;
			if (Downloadurl != null) funcColl = Downloadurl.Components;

			if (Permissions.KeyboardId != null && Permissions.KeyboardId.ContainsKey(memberName)) return true;
			if (uninit != null && uninit.ContainsKey(memberName)) return true;
			if (uninitP != null && uninitP.ContainsKey(memberName)) return true;
			if (funcColl != null && funcColl.ContainsKey(memberName)) return true;
			return false;
		}
		return GetEndRegion(TenantName, MethodName, TrackingCommit, Downloadurl);
	}

	private static bool GetEndRegion(string ExternToken, bool IsEmptyTag, MiniObject PreRequestHook, FlexCelReport ActionName)
	{
		MiniObject root = PreRequestHook;
		// LastIndexOf keeps earlier separators in the data set name, so "a<sep>b<sep>c" yields
		// data set "a<sep>b" and column "c".
		int endIx = ExternToken.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

		if (endIx < 0) return false;
		string ds = ExternToken.Substring(0, endIx);
		string col = ExternToken.Substring(endIx + 1);
		int posI = col.IndexOf(ReportTag.ParamDelim);
		string colName = posI < 0 ? col : col.Substring(0, posI);

		int colIx = -1;

		// Global lookup asks the report for the data set by name; local lookup uses the nearest
		// enclosing data set with that name.
		if (IsEmptyTag)
		{
			ModelObject2 sds = IsNotNull(ds, ActionName);
			if (sds == null) return false;
			colIx = sds.InnerFormat.GetColumn(colName);
		}
		else
		{
			while (root != null && !String.Equals(root.TriggerKey, ds, StringComparison.CurrentCultureIgnoreCase))
				root = root.ValueOne;

			if (root == null || root.HandlerEnd == null) return false;
			colIx = root.HandlerEnd.CreateIsFalse(colName);
		}


		// The special column names count as defined once the data set was found, because a missing
		// data set already returned false.
		if (String.Equals(colName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
		if (String.Equals(colName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
		if (String.Equals(colName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
		if (String.Equals(colName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

		return colIx >= 0;
	}

	/// <summary>
	/// A null report yields null, which makes GetEndRegion return false.
	/// </summary>
	private static ModelObject2 IsNotNull(string ExtraData, FlexCelReport MoveLayerDown)
	{
		if (MoveLayerDown == null) return null;
		return MoveLayerDown.WithUsingScope(ExtraData);
	}

}
}
