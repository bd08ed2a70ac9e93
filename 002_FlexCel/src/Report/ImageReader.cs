/*
 * Evaluates one formula-style expression against the workbook and can search its parsed items for
 * a dataset-typed value. The constructor turns the text into a GeneralItemDto through GeoJson and
 * builds a single AssemblyList that every later evaluation reuses. ThenHasSingle and AddNewLayer
 * overwrite the same six fields of that shared AssemblyList and evaluate through FetchOptions;
 * ThenHasSingle also converts the result to a bool. TestMaxKey walks the stored item's entries
 * between BeginPutBlock and OnCommit, and returns the first TOneCellValue that holds a DataSet
 * entry.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ImageReader
	{
		private readonly GeneralItemDto CheckResolvingFKPK;
		private readonly AssemblyList VoteInTranslation;
		
		internal ImageReader(string PredicateText, ExcelFile TrackMenuOn, ExpandoAddress GroupByTable, FlexCelReport PreferencesString, AnnualCalendar HeaderStatus)
		{
			// Adds the start-formula token when the text lacks it, so "A1+1" is parsed as that
			// token followed by "A1+1". Null text is passed on unchanged.
			if (PredicateText != null && !PredicateText.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
				PredicateText = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + PredicateText;

			GeoJson foCheckType = new GeoJson(TrackMenuOn, PredicateText, GroupByTable, PreferencesString, HeaderStatus);
			// Built once on the active sheet with zeroed positions; each evaluation call
			// overwrites these fields before use.
			VoteInTranslation = new AssemblyList(TrackMenuOn, TrackMenuOn.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			// The query runs before OtherMethod reads the parsed item.
			foCheckType.PerformQuery();
			CheckResolvingFKPK = foCheckType.OtherMethod();
		}

		internal bool ThenHasSingle(int CheckNotAssignedAvoidNull, int AllowCompile, int FunctionPointer, int HandleContext, ImportsClause LoopPos, int TrackPos)
		{
			VoteInTranslation.DbMutex = CheckNotAssignedAvoidNull;
			VoteInTranslation.FMSILModule = AllowCompile;
			VoteInTranslation.TypeGen = FunctionPointer;
			VoteInTranslation.Registries = HandleContext;
			VoteInTranslation.Field1 = LoopPos;
			VoteInTranslation.TheBehavior = TrackPos;

			// Convert.ToBoolean uses the current culture. A string result such as "True" converts,
			// and a value that cannot convert throws.
			return Convert.ToBoolean(CheckResolvingFKPK.FetchOptions(VoteInTranslation, new CecilLoader(), new DestObject()), CultureInfo.CurrentCulture);
		}

		internal object AddNewLayer(int OleChar, int FileName, int LogicOperator, int HaveChanged, ImportsClause DLQStr, int ReadCount)
		{
			VoteInTranslation.DbMutex = OleChar;
			VoteInTranslation.FMSILModule = FileName;
			VoteInTranslation.TypeGen = LogicOperator;
			VoteInTranslation.Registries = HaveChanged;
			VoteInTranslation.TheBehavior = ReadCount;
			VoteInTranslation.Field1 = DLQStr;

			return CheckResolvingFKPK.FetchOptions(VoteInTranslation, new CecilLoader(), new DestObject());
		}

		internal TOneCellValue TestMaxKey()
		{
			// The value from Partition goes back to OnCommit in the finally block, so that call
			// runs on early return and on exceptions too.
			int hash = CheckResolvingFKPK.Partition();
			try
			{
				CheckResolvingFKPK.BeginPutBlock();

				// Entries that are not UnassignSeat are skipped. The loop ends when InitAttributes
				// reports true.
				while (!CheckResolvingFKPK.InitAttributes())
				{
					UnassignSeat qAttrManager = CheckResolvingFKPK.TestGetMore() as UnassignSeat;
					if (qAttrManager != null)
					{
						TOneCellValue references = qAttrManager.InspectPackage();
						// Returns the whole collection as soon as any entry is of type DataSet. If
						// no entry matches, the method returns null.
						for (int iAppr = 0; iAppr < references.Expiry; iAppr++)
							if (references[iAppr].DoNothing == TValueType.DataSet)
								return references;
					}
				}
			}
			finally
			{
				CheckResolvingFKPK.OnCommit(hash);
			}
			return null;
		}



	}
}
