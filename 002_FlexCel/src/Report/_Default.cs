/*
 * Binds a report value to a dataset field and reads that field at evaluation. CheckIsFrozen
 * unquotes the tag, CloseHandle splits it into a dataset name, a column and an optional fallback
 * expression, and the dataset is looked up by name along the ConstantCast chain. The result is a
 * _Default for a column or a special column, a CeilFunction, or a CacheItem when the field cannot
 * be resolved. TraceTest then writes the field value into the CaseStatement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Report {
	internal class _Default: MarshalInfo {
		/// <summary>
		/// Dataset read by TraceTest and returned by DoesNotInherit.
		/// </summary>
		[Borrower]
		private readonly ConstantCast LastRecordType;
		/// <summary>
		/// Column index, or -1 for ReportTag.StrRowCountColumn, -2 for StrRowPosColumn and 0 for
		/// StrFullDs.
		/// </summary>
		private readonly int YammerUserCode;
		/// <summary>
		/// Value from StripXriScheme for StrFullDs references, 0 otherwise; passed to GetSchema and
		/// StoreJob.
		/// </summary>
		private readonly int AllowMutiple;

		/// <summary>
		/// ResultType, not Validators, goes to the base as its third argument; Validators is the
		/// column kept here.
		/// </summary>
		private _Default(string EventTypes, TOneCellValue AdminDistrict, ConstantCast IsSharedKey, int Validators, int ResultType, TValueType KILOMETERS, int ListType)
			: base(EventTypes, KILOMETERS, ResultType) {
			LastRecordType = IsSharedKey;
			YammerUserCode = Validators;
			AllowMutiple = ListType;
		}

		/// <summary>
		/// Searches the direct children of PrefixString.MaximumValue by name, ignoring case, and
		/// returns the first one with non-null Packages; null when nothing matches or either input
		/// is null.
		/// </summary>
		internal static ConstantCast SetUpdated(ConstantCast PrefixString, string ImportFromFile) {
			if (PrefixString == null || PrefixString.MaximumValue == null) return null;
			for (int i = 0; i < PrefixString.MaximumValue.CodeValue1; i++) {
				ConstantCast test = PrefixString.MaximumValue[i];
				if (test != null && test.Packages != null && string.Equals(test.ServerUrl, ImportFromFile, StringComparison.OrdinalIgnoreCase)) {
					return test;
				}
			}
			return null;
		}


		/// <summary>
		/// Cuts the text at the first ReportTag.DbSeparator, then cuts the rest at the first
		/// ReportTag.ParamDelim, after EnsureValid strips any StrDbStart and StrDbEnd markers. With
		/// no separator the whole text is CurrentHeader and the other outputs are null;
		/// ErrMemberNotFound is passed to ThrowException unless FavoriteFlavor is true.
		/// </summary>
		internal static void CloseHandle(TRichString VaryBy, out string CurrentHeader, out string CanTimeout, out TRichString Directories, bool FavoriteFlavor) {
			string RetResult = VaryBy.ToString();
			int StartIndex = 0;

			int FetchAds = RetResult.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			EnsureValid(ReportTag.DbSeparator, ref RetResult, ref FetchAds, ref StartIndex);

			if (FetchAds < 0) {
				if (!FavoriteFlavor) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, RetResult);
				CurrentHeader = RetResult;
				CanTimeout = null;
				Directories = null;
				return;
			}

			CurrentHeader = RetResult.Substring(0, FetchAds);
			string SourceHttpIp = RetResult.Substring(FetchAds + 1);

			int ChunkAPI = SourceHttpIp.IndexOf(ReportTag.ParamDelim);
			EnsureValid(ReportTag.ParamDelim.ToString(), ref SourceHttpIp, ref ChunkAPI, ref StartIndex);

			CanTimeout = ChunkAPI < 0 ? SourceHttpIp: SourceHttpIp.Substring(0, ChunkAPI);
			// Directories is cut from VaryBy rather than from the edited string; StartIndex adds
			// back the marker characters removed, so the offset still lines up.
			Directories = ChunkAPI < 0 ? null : VaryBy.Substring(StartIndex + FetchAds + 1 + ChunkAPI + 1);
		}

		/// <summary>
		/// Applies only when the text starts with StrDbStart. If StrDbEnd followed by the separator
		/// is found past the start, both markers are removed and the separator position is
		/// recomputed. If the text instead ends with StrDbEnd, both markers are stripped and the
		/// position is set to -1. Each case adds both marker lengths to StartIndex.
		/// </summary>
		private static void EnsureValid(string DBPassword, ref string SeatInfoId, ref int ZoomToWindow, ref int StartIndex)
		{
			if (SeatInfoId.StartsWith(ReportTag.StrDbStart))
			{
				int end = SeatInfoId.IndexOf(ReportTag.StrDbEnd + DBPassword, StringComparison.Ordinal);
				if (end > 0)
				{
					SeatInfoId = SeatInfoId.Remove(end, ReportTag.StrDbEnd.Length);
					SeatInfoId = SeatInfoId.Substring(ReportTag.StrDbStart.Length);
					ZoomToWindow = end - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
					StartIndex += (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);
				}
				else if (SeatInfoId.EndsWith(ReportTag.StrDbEnd))
				{
					SeatInfoId = SeatInfoId.Substring(ReportTag.StrDbStart.Length, SeatInfoId.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
					ZoomToWindow = -1;
					StartIndex += (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);
				}
			}
		}

		internal static MarshalInfo CheckIsFrozen(ExcelFile ArgumentCount, FileActions Translator, int BreakToken, TOneCellValue IconSize, TRichString IsSorted, ConstantCast ConnectionType, int IsDelegate, FlexCelReport IsExpired, bool IsShiftMasked) {
			TRichString Exp = FlxUtils.UnQuoteRich(IsSorted, ReportTag.StrQuote);

			string UnParsedArgument = Exp.ToString();
			string Var_Name;
			string CanTimeout;
			TRichString Directories;
			CloseHandle(Exp, out Var_Name, out CanTimeout, out Directories, false);

			// Full-caption references, whether bare or after a '.', go to CeilFunction before any
			// dataset lookup.
			if (string.Equals(CanTimeout, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || CanTimeout.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return new CeilFunction(UnParsedArgument, IconSize, Var_Name, IsDelegate, IsExpired, CanTimeout);

			ConstantCast my = EnableReadAll(ConnectionType, Var_Name);

			bool isRows = string.Equals(CanTimeout, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase);
			// Row-count references skip the error checks below. A missing dataset is first sought
			// with SetUpdated; otherwise it is created through RunObservable and registered with
			// FindBaseEvents.
			if (isRows) { 
				if (my == null || my.Packages == null) {
					my = SetUpdated(ConnectionType, Var_Name);
				}
				if (my == null || my.Packages == null) {
					CustomLanguage Wrapper = IsExpired.RunObservable(Var_Name, UnParsedArgument);
					my = new ConstantCast(LayerActions.OnResponse(IsExpired), Wrapper.AddEntities(ConnectionType, IsExpired.GetRequest, IsExpired.LogsDescr), ConnectionType, new TXlsCellRange(1, 1, 1, 1),  Var_Name, ParserState.StdErrStream,  false, Var_Name, false);
					if (ConnectionType != null) ConnectionType.MaximumValue.FindBaseEvents(my);
				}
				return new _Default(UnParsedArgument, IconSize, my, -1,  IsDelegate, TValueType.DataSet, 0);
			}

			if (my == null || my.Packages == null) {
				// Other references create a missing dataset only when IsShiftMasked is true.
				if (IsShiftMasked) {
					CustomLanguage Wrapper = IsExpired.RunObservable(Var_Name, UnParsedArgument);
					my = new ConstantCast(LayerActions.OnResponse(IsExpired), Wrapper.AddEntities(ConnectionType, IsExpired.GetRequest, IsExpired.LogsDescr), ConnectionType, new TXlsCellRange(1, 1, 1, 1), Var_Name, ParserState.StdErrStream, false, Var_Name, false);
					if (ConnectionType != null) ConnectionType.MaximumValue.FindBaseEvents(my);
				}
			}

			bool isRowPos = string.Equals(CanTimeout, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool isWhere = string.Equals(CanTimeout, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || CanTimeout.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
			int column = -1;
			if (my != null && my.Packages != null) column = my.Packages.PopTail(CanTimeout);
			// An unresolved dataset, or an unknown column other than the row-position and
			// full-dataset names, falls back to the Directories expression. Without one, the
			// matching error is reported: dataset not found, dataset not in range, or column not
			// found.
			if (my == null || my.Packages == null || (column < 0 && !isRowPos && !isWhere)) {
				if (Directories == null) {
					if (my == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Var_Name, UnParsedArgument);
					if (my.Packages == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, UnParsedArgument);

					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, CanTimeout, my.Packages.CurrentExtents);
				}

				// The fallback expression is parsed from BreakToken onward and wrapped in a
				// CacheItem.
				return new CacheItem(UnParsedArgument, IconSize, Js1Exception.Schedule(Js1Exception.BalanceLeftDel(ArgumentCount, Directories, ref BreakToken), ArgumentCount, Translator, BreakToken, ConnectionType, IsExpired), IsDelegate);
			}

			if (isRowPos) return new _Default(UnParsedArgument, IconSize, my, -2, IsDelegate, TValueType.DataSet, 0);
			if (isWhere) return new _Default(UnParsedArgument, IconSize, my, 0, IsDelegate, TValueType.FullDataSet, my.Packages.StripXriScheme(CanTimeout));
			return new _Default(UnParsedArgument, IconSize, my, column, IsDelegate, TValueType.DataSet, 0);
		}

		/// <summary>
		/// Follows LockHandler links from TrimWhiteSpace until a name matches, ignoring case;
		/// returns null at the end of the chain.
		/// </summary>
		private static ConstantCast EnableReadAll(ConstantCast TrimWhiteSpace, string ProviderHelper) {
			ConstantCast result = TrimWhiteSpace;
			while (result != null && !string.Equals(result.ServerUrl, ProviderHelper, StringComparison.OrdinalIgnoreCase)) {
				result = result.LockHandler;
			}
			return result;
		}

		protected override void TraceTest(int IsConstrained, int IsFullTrust, int Asserted, int CtorParams, CaseStatement NamedProperty) {
			int Column = YammerUserCode;
			// Full datasets with a non-negative index, and FullDataSetCaptions, map the index plus
			// NamedProperty.CallbackSwitch through GetSchema; other kinds read the stored index
			// directly.
			if ((YammerUserCode >= 0 && Event3 == TValueType.FullDataSet) || Event3 == TValueType.FullDataSetCaptions)
				Column = LastRecordType.Packages.GetSchema(YammerUserCode + NamedProperty.CallbackSwitch, AllowMutiple);

			object PropValue = LastRecordType.Packages.TestMapReduce(Column);
			string ss = PropValue as string;
			// Carriage returns in string values become spaces, so "a\r\nb" becomes "a \nb".
			if (ss != null && ss.IndexOf('\r') >= 0) PropValue = ss.Replace('\r', ' ');

			// Only full datasets set DoDeleteTask.
			if (Event3 == TValueType.FullDataSet) NamedProperty.DoDeleteTask = LastRecordType.Packages.StoreJob(AllowMutiple);

			NamedProperty.ToolbarTop = PropValue;
			NamedProperty.TakeWhile = Event3;
		}

		internal override ConstantCast DoesNotInherit() {
			return LastRecordType;
		}
	}
}
