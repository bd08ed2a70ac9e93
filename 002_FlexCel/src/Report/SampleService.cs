/*
 * Resolves a dataset-and-column reference and reads that field for the current row. CountDown
 * strips quotes and splits the text at the dataset separator and the parameter delimiter. It finds
 * the dataset through the LockHandler chain or the nested list, builds one when allowed, and
 * returns a SampleService, LookupGroup or XshdRegexType depending on the column. ProcessStream
 * fetches the value through the dataset's OptionIndex, replacing carriage returns with spaces.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	//returns a raw field without formatting.
	internal class SampleService: Model3
	{
		People DataSet;
		int ColNumber;

		private SampleService(string Expression, TOneCellValue ParentValue, People Ds, int offset, int RowCount, TValueType ValueType): base(Expression, ValueType, RowCount)
		{
			DataSet = Ds;
			ColNumber = offset;
		}

		internal static People AsFile(People Ds, string DataSetName)
		{
			if (Ds == null || Ds.IsOneInteger == null) return null;

			// Matches names ignoring case and skips entries without OptionIndex. Returns null when
			// Ds or its list is missing or nothing matches.
			for (int i = 0; i < Ds.IsOneInteger.HasOutput ; i++)
			{
				People cds = Ds.IsOneInteger[i];
				if (cds == null || cds.OptionIndex == null) continue;

				if(string.Equals(cds.PrecedingQuery, DataSetName , StringComparison.CurrentCultureIgnoreCase)) return cds;
			}

			return null;
		}

		internal static void SerializeList(TRichString ImgDelete, out string Append, out string StoreValue, out TRichString WebMethod, bool TempNext)
		{
			string fn = ImgDelete.ToString();
			int DelimPos = fn.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

			// Without a separator the whole text is the dataset name, and ErrMemberNotFound is
			// thrown unless TempNext allows this.
			if (DelimPos < 0)
			{
				if (!TempNext) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, fn);
				Append = fn;
				StoreValue = null;
				WebMethod = null;
				return;
			}

			// The part before the separator is the dataset, and the part after it is the column up
			// to the first parameter delimiter. Anything past that delimiter comes back as rich
			// text cut from the original ImgDelete.
			Append = fn.Substring(0, DelimPos);
			string ColName = fn.Substring(DelimPos + 1);
			int posFn = ColName.IndexOf(ReportTag.ParamDelim);

			StoreValue = posFn < 0 ? ColName : ColName.Substring(0, posFn);
			WebMethod = posFn < 0 ? null : ImgDelete.Substring(DelimPos + 1 + posFn + 1);
		}

		internal static Model3 CountDown(ExcelFile ResetMask, UnquoteReader RemoveScopes, int ExtentHeight, TOneCellValue RunningCount, TRichString Ops, People PlayFull, int TaskType, FlexCelReport ReportDataLock, bool RequestLimit)
		{
			TRichString ColName = (TRichString)UserBlendOps.Delete2((string)Ops, ReportTag.StrQuote);

			string Expression = ColName.ToString();
			string Append, StoreValue;
			TRichString WebMethod;
			SerializeList(ColName, out Append, out StoreValue, out WebMethod, false);

			// The full-captions column is handed to LookupGroup without any dataset lookup.
			if (string.Equals(StoreValue, ReportTag.StrFullDsCaptions , StringComparison.OrdinalIgnoreCase))
				return new LookupGroup(Expression, RunningCount, Append, TaskType, ReportDataLock);


			People Ds = UpdateAll(PlayFull, Append);
			if (string.Equals(StoreValue, ReportTag.StrRowCountColumn , StringComparison.OrdinalIgnoreCase))
			{
				// For the row-count column, the nested list is tried next. As a last resort a new
				// People over range 1,1,1,1 is built and passed to TurnOffLogging on PlayFull's
				// list.
				if (Ds == null || Ds.OptionIndex == null) Ds = AsFile(PlayFull, Append);
				if (Ds == null || Ds.OptionIndex == null)
				{
					ViewModel2 ctx = ReportDataLock.JTokenReader(Append, Expression);
					Ds = new People(LeafCmplx64.ExecuteAction(ReportDataLock), ctx.Test2x2x1(PlayFull, ReportDataLock.ByRefSym, ReportDataLock.ImportedTypes), PlayFull, new TXlsCellRange(1, 1, 1, 1), Append, Authorize.TheEncoding, false, Append, false);
					PlayFull.IsOneInteger.TurnOffLogging(Ds);
				}
				// ProcessStream hands column index -1 to PerformEnter unchanged.
				return new SampleService(Expression, RunningCount, Ds, -1, TaskType, TValueType.DataSet);
			}

			// Only when RequestLimit is set can an unknown dataset be created for ordinary
			// columns.
			if ((Ds == null || Ds.OptionIndex == null) && RequestLimit)
			{
				ViewModel2 ctx = ReportDataLock.JTokenReader(Append, Expression);
				Ds = new People(LeafCmplx64.ExecuteAction(ReportDataLock), ctx.Test2x2x1(PlayFull, ReportDataLock.ByRefSym, ReportDataLock.ImportedTypes), PlayFull, new TXlsCellRange(1, 1, 1, 1), Append, Authorize.TheEncoding, false, Append, false);
				if (PlayFull != null) PlayFull.IsOneInteger.TurnOffLogging(Ds);
			}

			bool CountColumn0 = string.Equals(StoreValue, ReportTag.StrRowPosColumn , StringComparison.OrdinalIgnoreCase);
			bool FullCols = string.Equals(StoreValue, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

			int col = -1;
			if (Ds != null && Ds.OptionIndex != null) col = Ds.OptionIndex.IsLoadAddress(StoreValue);

			// When the dataset or column cannot be resolved, a trailing parameter turns the
			// reference into an XshdRegexType wrapping that parameter's parsed expression. Without
			// a parameter, the most specific error is thrown.
			if (Ds == null || Ds.OptionIndex == null || (col < 0 && !CountColumn0 && !FullCols))
			{
				if (WebMethod == null)
				{
					if (Ds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Append, Expression);
					if (Ds.OptionIndex == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, Expression);
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, StoreValue, Ds.OptionIndex.Allocation);
				}

				return new XshdRegexType(Expression, RunningCount, AddFilesTo7Zip.TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(ResetMask, WebMethod, ref ExtentHeight), ResetMask, RemoveScopes, ExtentHeight, PlayFull, ReportDataLock), TaskType);
			}

			// Row position is encoded as column -2, and the full dataset uses column 0 with the
			// FullDataSet tag.
			if (CountColumn0) return new SampleService(Expression, RunningCount, Ds, -2, TaskType, TValueType.DataSet);
			if (FullCols) return new SampleService(Expression, RunningCount, Ds, 0, TaskType, TValueType.FullDataSet);


			return new SampleService(Expression, RunningCount, Ds, col, TaskType, TValueType.DataSet);
		}

		private static People UpdateAll(People Ds, string DataSetName)
		{
			People Result = Ds;
			// Walks outward through LockHandler until a name matches ignoring case, and returns
			// null at the end of the chain.
			while (Result != null && !string.Equals(Result.PrecedingQuery, DataSetName, StringComparison.CurrentCultureIgnoreCase))
			{
				Result = Result.LockHandler;
			}
			return Result;
		}

		protected override void ProcessStream(int PurgingStore, int EndTimeOfDay, int TestContext, int StateReason, FieldRVATable ItemType)
		{
			//BE AWARE: Do not modify variables (context, count, etc.) as they will affect other areas!
			//Also work on copies of mutable objects, as they can be updated (DataTables!) if the dataset is updated inside the group.

			int rw = ColNumber;

			// For FullDataSet with a non-negative column, or for FullDataSetCaptions, the index is
			// HasActions of ColNumber plus GitBinPath; column 0 with GitBinPath 3 calls
			// HasActions(3). Other values, including -1 and -2, are used directly.
			if ((ColNumber >= 0 && CacheEntries == TValueType.FullDataSet) || CacheEntries == TValueType.FullDataSetCaptions)
			{
				rw = DataSet.OptionIndex.HasActions(ColNumber + ItemType.GitBinPath);
			}

			object ob = DataSet.OptionIndex.PerformEnter(rw);
			string s;
			// For example, a CR LF pair becomes a space followed by the line feed.
			if ((s = ob as string) != null && s.IndexOf('\r') >= 0) ob = s.Replace('\r',' ');

			// Only full-dataset values also publish SourceLevel on the node.
			if (CacheEntries == TValueType.FullDataSet) ItemType.INTERFACE = DataSet.OptionIndex.SourceLevel;
			ItemType.Initobj = ob;
			ItemType.ParentFactory = CacheEntries;
		}

		internal override People ReadPosMap()
		{
			return DataSet;
		}
	}
}
