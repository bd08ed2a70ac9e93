/*
 * Counts the numeric cells of a range or an array and returns the count as an ArraySeq_ulong,
 * using one shared instance. ResetColor first looks in the workbook's Enterprise cache under a key
 * built from the bounds and the evaluation state. It scans the range only on a miss and stores the
 * new count under the same key. GetFakeUser combines two partial counts, and DoMouseDown counts
 * doubles in an array.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class MemberInfoDto: TRangeAggregator
	{
		internal static readonly MemberInfoDto StateHasItems = new MemberInfoDto();

		#region ResetColor
		internal override object ResetColor(TFormulaCellContext DialogWindow, string LocaleId, int NavigationArgs, int IsAdmin, int ScriptContext, int ApplicationItem, int AssemblyHelper, int ProductNameEntry, TEvalState RgbValue, TEvaluationId SettingsPath)
		{
			SendRunnerPage(ref NavigationArgs, ref IsAdmin, ref ScriptContext, ref ApplicationItem, ref AssemblyHelper, ref ProductNameEntry);

			ArraySeq_ulong p;
			// The key holds the bounds after SendRunnerPage plus RgbValue, so the lookup here and
			// the AddHtml store at the end use the same key.
			BamlRecordType viewPageCount = new BamlRecordType(NavigationArgs, IsAdmin, ScriptContext, ApplicationItem, AssemblyHelper, ProductNameEntry, RgbValue) { };
			if (DialogWindow.Workbook.Enterprise.MissingMemeber(AppBase.MdHasSecurity, viewPageCount, out p)) return p;

			long num = 0;

			for (int c = NavigationArgs; c <= IsAdmin; c++)
			{
				int rows = DialogWindow.Workbook.GetRowCount(c);
				for (int r = ScriptContext; r <= ApplicationItem; r++)
				{
					if (r > rows) break;
					if (RgbValue.BracketRegex && DialogWindow.Workbook.GetRowHidden(c, r)) continue; 
					for (int n = DialogWindow.Workbook.ColToIndex(c, r, ProductNameEntry); n > 0; n--)
					{
						int col = DialogWindow.Workbook.ColFromIndex(c, r, n);
						if (col > ProductNameEntry) continue;
						if (col == 0) continue;

						if (col < AssemblyHelper) break;
						
						TCellType type;
						TFlxFormulaErrorValue error;
						
						DialogWindow.Workbook.Adjust(c, r, col, n, RgbValue, SettingsPath, out type, out error);

						// An error cell is skipped only when FormattedText is set. Otherwise it
						// goes on to the checks below with whatever type Adjust reported.
						if (error != TFlxFormulaErrorValue.Err)
						{
							if (RgbValue.FormattedText) continue;
						}
						// With ProductVersion set, any cell that reaches here makes the result
						// #N/A, and nothing is cached.
						if (RgbValue.ProductVersion) return TFlxFormulaErrorValue.ErrNA;
						if (type == TCellType.Number)
						{
							num++;
						}
					}
				}
			}

			// Example: cells holding 4, a text and 2.5 give num 2, which is passed as the second
			// constructor argument.
			ArraySeq_ulong ret = new ArraySeq_ulong(0, num);

			DialogWindow.Workbook.Enterprise.AddHtml(AppBase.MdHasSecurity, viewPageCount, ret);
			return ret;
		}

		#endregion

		#region GetFakeUser
		internal override object GetFakeUser(object ServiceProvider, object MethodName, bool ViaArgument)
		{
			if (ServiceProvider is TFlxFormulaErrorValue) return ServiceProvider;
			if (MethodName is TFlxFormulaErrorValue) return MethodName;

			ArraySeq_ulong val = ServiceProvider as ArraySeq_ulong;
			ArraySeq_ulong w = MethodName as ArraySeq_ulong;

			// A null side yields the other side unchanged, while a non-null side of another type
			// yields #VALUE!.
			if (val == null) 
			{
				if (ServiceProvider == null) return w;
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (w == null) 
			{
				if (MethodName == null) return val;
				return TFlxFormulaErrorValue.ErrValue;
			}
			return val.TestOneSecond(w);
		}

		#endregion

		#region DoMouseDown
		internal override object DoMouseDown(object[,] NullValueErrors)
		{
			// Each double adds one to Gen0Size; other entries, bools included, are not counted.
			ArraySeq_ulong ret = new ArraySeq_ulong(0, 0);
			for (int r = 0; r < NullValueErrors.GetLength(0); r++)
			{
				for (int c = 0; c < NullValueErrors.GetLength(1); c++)
				{
					if (NullValueErrors[r, c] is double)
					{
						ret.Gen0Size++;
					}
				}
			}
			return ret;
		}
		#endregion
	}
}
