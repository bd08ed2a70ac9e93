/*
 * Turns a dataset-and-column reference into a report model. GetEpochRecord splits the text at the
 * dataset separator and the parameter delimiter. GetMsgTypeId then resolves the dataset, first
 * among the current dataset and its Callstack ancestors, and for row counts also among the
 * children of the current dataset. It can create and register a dataset that is out of scope. The
 * column name selects a captions model, a row count, a row position, the full dataset or a column
 * index. When the column cannot be resolved but trailing text exists, that text is compiled as an
 * expression instead. ToSubdomain reads the chosen column from the dataset's table.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// Process  FIELD (<dataset>;<parameter>[;<aggreage function>[;<resticted search>]])
	/// </summary>
	internal class RareFields: SpecialModel
	{
		private SsaVariable NsIsDefault;
		/// <summary>
		/// Column index in the table; -1 marks row count, -2 row position, and 0 is used with the
		/// full-dataset type.
		/// </summary>
		private int Locked;

		private RareFields(string fieldName, TOneCellValue markersOff, SsaVariable ds, int columnNo, int allRowsThatFitOnePage, TValueType dataType): base(fieldName, dataType, allRowsThatFitOnePage)
		{
			NsIsDefault = ds;
			Locked = columnNo;
		}

		internal static SsaVariable Dictionary1(SsaVariable rootDS, string child)
		{
			// Searches only the direct children of rootDS, matching names case-insensitively under
			// the current culture and skipping children without a table; returns null if nothing
			// matches.
			if (rootDS == null || rootDS.ContentVisible == null) return null;
			for (int i = 0; i < rootDS.ContentVisible.KeyUpdates; i ++)
			{
				SsaVariable ds = rootDS.ContentVisible[i];
				if (ds != null && ds.ExplainEndKey != null && String.Equals(ds.JsonConvert, child, StringComparison.CurrentCultureIgnoreCase)) return ds;
			}
			return null;
		}

		internal static void GetEpochRecord(TRichString exp, out string dataSetName, out string name3, out TRichString aggFunc, bool defaultAgg)
		{
			string dataSExp = exp.ToString();
			// Without the separator, the text must be a bare dataset name, allowed only when
			// defaultAgg is true; otherwise ErrMemberNotFound is raised.
			int pInd = dataSExp.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (pInd < 0)
			{
				if (!defaultAgg)
					FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, dataSExp);

				dataSetName = dataSExp;
				name3 = null;
				aggFunc = null;
				return;
			}

			dataSetName = dataSExp.Substring(0, pInd);
			string childColName = dataSExp.Substring(pInd + 1);
			int pind2 = childColName.IndexOf(ReportTag.ParamDelim);
			name3 = pind2 < 0 ? childColName : childColName.Substring(0, pind2);
			// aggFunc is cut from the rich string, not the plain text. If the separator is at
			// index 6 and the delimiter at index 5 of the remainder, aggFunc starts at 6 + 1 + 5 +
			// 1 = 13.
			aggFunc = pind2 < 0 ? null : exp.Substring(pInd + 1 + pind2 + 1);
		}

		internal static SpecialModel GetMsgTypeId(ExcelFile xls, RouteAttribute Shifts, int endRow, TOneCellValue join1, TRichString exp, SsaVariable Ds, int allRowsThatFitOnePage, FlexCelReport fr, bool allowDataSetsOutOfScope)
		{
			TRichString aggFunc = (TRichString)FlexCel.Core.PrepareFlags.ResolveRVA((string)exp, ReportTag.StrQuote);
			// unresolved keeps the resolved text for use as the model's name and in error
			// messages.
			string unresolved = aggFunc.ToString();
			
			string dataSetName;
			string name3;

			GetEpochRecord(aggFunc, out dataSetName, out name3, out aggFunc, false);

			// The captions case returns before any dataset lookup, because HeadersCache finds its
			// dataset itself through the report.
			if (String.Equals(name3, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return new HeadersCache(unresolved, join1, dataSetName, allRowsThatFitOnePage, fr);
			
			SsaVariable cds = AddBreakOrigin(Ds, dataSetName);
			if (String.Equals(name3, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
				// For a row count the dataset is looked up among the ancestors, then among the
				// children, and is finally created and registered under Ds.
				if (cds == null || cds.ExplainEndKey == null) 
					cds = Dictionary1(Ds, dataSetName);

				if (cds == null || cds.ExplainEndKey == null) 
				{
					ChaserCaughtUp ls = fr.SetTypeface(dataSetName, unresolved);
					cds = new SsaVariable(ColorFunction.AddIndexer(fr), ls.ToMongoUrl(Ds, fr.HeadOfTf, fr.ListLock), Ds, new TXlsCellRange(1, 1, 1, 1), dataSetName, DisposeHandler.RecursionLimit, false, dataSetName, false);
					Ds.ContentVisible.GetLeaseState(cds);
				}

				return new RareFields(unresolved, join1, cds, - 1, allRowsThatFitOnePage, TValueType.DataSet);
			}
			if (cds == null || cds.ExplainEndKey == null)
			{
				//On a format we can't just assume the default formatting works.
				if (allowDataSetsOutOfScope)
				{
					ChaserCaughtUp ls = fr.SetTypeface(dataSetName, unresolved);
					cds = new SsaVariable(ColorFunction.AddIndexer(fr), ls.ToMongoUrl(Ds, fr.HeadOfTf, fr.ListLock), Ds, new TXlsCellRange(1, 1, 1, 1), dataSetName, DisposeHandler.RecursionLimit, false, dataSetName, false);
					if (Ds != null) Ds.ContentVisible.GetLeaseState(cds);
				}
			}

            bool colIsRowPos = String.Equals(name3, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool colIsFullDs = String.Equals(name3, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

			int colNo = -1;
			if (cds != null && cds.ExplainEndKey != null)
				colNo = cds.ExplainEndKey.ToTuplePairs(name3);
			// The fallback applies when the dataset has no table or the name is neither a column
			// nor a special name. With no trailing text, the most specific of three errors is
			// raised.
			if (cds == null || cds.ExplainEndKey == null || (colNo < 0 && !colIsRowPos && !colIsFullDs))
			{
				//Returns the parameter itself.
				if (aggFunc == null) 
				{
					if (cds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, unresolved);
					if (cds.ExplainEndKey == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, unresolved);
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, name3, cds.ExplainEndKey.OnExpression);
				}
				
				// The trailing text is compiled starting at endRow and wrapped in an Interface
				// model instead of a column model.
				int endString = endRow;					
			
				return new Interface(unresolved, join1, UserSource.Decompile(UserSource.ToMont(xls, aggFunc, ref endString), xls, Shifts, endString, Ds, fr), allRowsThatFitOnePage);
			}

			if (colIsRowPos)
			{
				return new RareFields(unresolved, join1, cds, -2, allRowsThatFitOnePage, TValueType.DataSet);			
			}
			
			if (colIsFullDs)
			{
				return new RareFields(unresolved, join1, cds, 0, allRowsThatFitOnePage, TValueType.FullDataSet);
			}
			
			return new RareFields(unresolved, join1, cds, colNo, allRowsThatFitOnePage, TValueType.DataSet);			
		}

		private static SsaVariable AddBreakOrigin(SsaVariable ItemId, string Jobdatamap)
		{
			SsaVariable current;
			for (current = ItemId; 
				current != null && !String.Equals(current.JsonConvert, Jobdatamap, StringComparison.CurrentCultureIgnoreCase); 
				current = current.Callstack) {}

			return current;
		}

		protected override void ToSubdomain(int ClientId, int ExitToken, int ErrorContext, int ExampleUrl, Controller1 StringB)
		{
			int colNo = Locked; 
			// && binds tighter than ||, so this reads (Locked >= 0 and FullDataSet) or
			// FullDataSetCaptions. With Locked 0 and IsAtLineBegin 3, the column comes from
			// IfDefault(3).
			if (Locked >= 0 && Ignored == TValueType.FullDataSet || Ignored == TValueType.FullDataSetCaptions)
			{
				colNo = NsIsDefault.ExplainEndKey.IfDefault(Locked + StringB.IsAtLineBegin);
			}

			object res = NsIsDefault.ExplainEndKey.DetectFileType(colNo);

			string s = res as string;
			if (s != null && s.IndexOf('\r') >= 0)
				res = s.Replace('\r', ' '); //always must be a single line.

			// Only the full-dataset case reports SourceLevel through GenDelimeters.
			if (Ignored == TValueType.FullDataSet)
				StringB.GenDelimeters = NsIsDefault.ExplainEndKey.SourceLevel;
			StringB.TheSettings = res;
			StringB.ErrorType = Ignored;
		}

		internal override SsaVariable ReadXml()
		{
			return NsIsDefault;
		}
	}
}
