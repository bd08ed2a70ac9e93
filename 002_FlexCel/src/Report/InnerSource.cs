/*
 * Implements a switch tag: a switch expression followed by case/result pairs and an optional
 * trailing default result. CollectStats compiles these into a TextAnchorTree array in which only a
 * default entry lacks a case expression. Per cell, OnClicked evaluates the switch value and
 * returns the result of the first entry whose case compares equal, or the default. TraceTest then
 * evaluates that result into the state, or writes #N/A when nothing matched.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region InnerSource

	internal class InnerSource: MarshalInfo
	{
		/// <summary>
		/// Compare treats any error reported by GetSetter other than this value as a mismatch.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		readonly TOneCellValue switchExpression;

		readonly TextAnchorTree[] CaseList;
		/// <summary>
		/// Both sides of a comparison convert dates with this workbook setting.
		/// </summary>
		readonly bool Dates1904;

		internal InnerSource(string source, TOneCellValue formulaBarValue, TOneCellValue switchExpression, TextAnchorTree[] CaseList, 
			bool Dates1904):
			base(source, TValueType.SWITCH, -1)
		{
			this.switchExpression = switchExpression;
			this.CaseList = CaseList;
			this.Dates1904 = Dates1904;	
		}

		internal static InnerSource CollectStats(ExcelFile Workbook, FileActions CurPtr, int ptg, ConstantCast VariableCast, FlexCelReport report, TOneCellValue formulaBarValue, 
			TRichString tokenstr, TRichString parameters)
		{
			List<TRichString> args = new List<TRichString>();
			Js1Exception.CreateComplete(tokenstr, parameters, args);
			if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs,  tokenstr.ToString());

			// The argument count picks the layout. With 6 args (switch, c1, r1, c2, r2, d) there
			// are 3 entries, the last a default taking args[5]. With 5 args there are 2 pairs and
			// no default. With 4 args the second entry is a default taking args[3].
			TextAnchorTree[] CaseList = new TextAnchorTree[args.Count / 2];
			for (int i = 0; i < CaseList.Length; i++)
			{
				int j = 1 + i * 2;
				// A pair exists only when a result argument follows the case argument; otherwise
				// args[j] is the default result.
				if (j < args.Count - 1)
				{
					CaseList[i].InnerList = args[j].ToString();
					CaseList[i].TfPos2 = new GetFreshStats(args[j].ToString(),Workbook, VariableCast, report, CurPtr);
					j++;

				}
				else
					CaseList[i].InnerList = "(default)";

				// Each result restarts from the tag's ptg.
				int SwitchToken = ptg;
				CaseList[i].SiteUrl = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(Workbook, args[j], ref SwitchToken), Workbook, CurPtr, SwitchToken, VariableCast, report);
			}

			int initptg = ptg;
			TOneCellValue switchExpression = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(Workbook, args[0], ref initptg), Workbook, CurPtr, initptg, VariableCast, report);

			return new InnerSource(tokenstr.ToString(), formulaBarValue, switchExpression, CaseList, Workbook.OptionsDates1904);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (switchExpression != null) switchExpression.Dispose();
					if (CaseList != null)
					{
						for (int i = 0; i < CaseList.Length; i++)
						{
							if (CaseList[i].SiteUrl != null) CaseList[i].SiteUrl.Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void TraceTest(int row, int col, int rowOffset, int colOffset, CaseStatement state)
		{
			base.TraceTest(row, col, rowOffset, colOffset, state);

			TOneCellValue data = OnClicked(row, col, rowOffset, colOffset, state.ShowNextEvent, state.CallbackSwitch);
			if (data == null)
				state.ToolbarTop = TFlxFormulaErrorValue.ErrNA;
			else
				data.LoadModules(row, col, rowOffset, colOffset, state);
		}


		internal override TOneCellValue OnClicked(int row, int col, int rowOffset, int colOffset, FlexCel.Core.GuyWithService debug,
			int value)
		{
			CaseStatement st = new CaseStatement(debug);
			switchExpression.LoadModules(row, col, rowOffset, colOffset, st);

			for(int i = 0; i < CaseList.Length; i++)
			{
				// Entries are tested in order, so the first equal case wins; a default can only be
				// the last entry and matches anything.
				if (this.CaseList[i].TfPos2 == null ||
					Compare(st.ToolbarTop, this.CaseList[i].TfPos2.StateUpdated(row, col, rowOffset, colOffset, debug, value)))
				{
					if (debug != null) debug.DispatchCommit("(switch)" + JsonException.IdentityTest1(st.ToolbarTop) + " = " + CaseList[i].InnerList, true);
					return this.CaseList[i].SiteUrl;
				}
			}

			// No case matched and there is no default; TraceTest turns this into #N/A.
			return null;
		}

		bool Compare(object switchvalue, object casevalue)
		{
			TFlxFormulaErrorValue err;
			int order = CountComparer.GetSetter(TExcelTypes.ConvertToAllowedObject(switchvalue, this.Dates1904),
				TExcelTypes.ConvertToAllowedObject(casevalue, this.Dates1904),
				out err);
			// A reported comparison error counts as not equal instead of propagating.
			if (err != NoError) return false;

			return order == 0;

		}
	}

	#endregion

}
