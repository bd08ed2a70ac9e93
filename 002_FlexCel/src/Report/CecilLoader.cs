/*
 * Parses an include tag into a CecilLoader that holds a SkillEvent for the included content plus
 * flags for copying rows and columns. WhenAny evaluates the three required arguments and asks
 * report.OnGetInclude for the include data. If the handler supplies none, it falls back to
 * SkillEvent.ShouldBeOfType. It then validates the static/dynamic and copy keywords. TraceTest
 * hands the SkillEvent, wrapped in a NoOpJob with the cell position, to state.Deactivated, and
 * Dispose releases it.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Include

	internal class CecilLoader: MarshalInfo
	{
		internal SkillEvent RecklessCommitAdd;
		readonly bool CopyRows;
		readonly bool CopyCols;

		internal CecilLoader(string tagstr, TOneCellValue formulaBarValue, SkillEvent reportIncludeFile, bool copyRows, 
			bool copyCols):
			base(tagstr, TValueType.Include, -1)
		{
			this.RecklessCommitAdd = reportIncludeFile;
			this.CopyRows = copyRows;
			this.CopyCols = copyCols;
		}

		internal static CecilLoader WhenAny(ExcelFile Workbook, FileActions CurPtr, ConstantCast VariableCast, FlexCelReport report, TOneCellValue formulaBarValue, TRichString tokenstr, TRichString include)
		{
			// args[0] is the include name given to GetIncludeEventArgs, args[1] and args[2] feed
			// the SkillEvent, and args[3] and args[4] are optional keywords left null when absent.
			TRichString[] args = new TRichString[5];
			Js1Exception.NotJson1(tokenstr, include, args, true);

			// Each mandatory argument is evaluated in a fresh CaseStatement and replaced by the
			// text of its result, formatted with the current culture.
			for (int i = 0; i < 3; i++)
			{
				if (args[i] == null)
					FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + (i).ToString(CultureInfo.InvariantCulture) + "]");

				TOneCellValue argValue = Js1Exception.Schedule(args[i].ToString(), Workbook, CurPtr, -1, VariableCast, report);
				if (argValue != null)
				{
					CaseStatement argState = new CaseStatement(); 
					argValue.LoadModules(0, 0, 0, 0, argState); 
					if (argState != null)
						args[i] = new TRichString(Convert.ToString(argState.ToolbarTop, CultureInfo.CurrentCulture));
				}
			}

			GetIncludeEventArgs data = new GetIncludeEventArgs(Workbook, args[0].ToString(), null);
			report.OnGetInclude(data);
			// With no handler data, ShouldBeOfType produces it from the event args; with handler
			// data, FileName is cleared.
			if (data.IncludeData == null)
			{
				data.IncludeData = SkillEvent.ShouldBeOfType(data, Workbook);
			}
			else
			{
				data.FileName = string.Empty;
			}

			string incStaticStr = args[3] == null? string.Empty : args[3].ToString(CultureInfo.InvariantCulture);
			bool incStatic = string.Equals(incStaticStr, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty keyword means dynamic; any word other than the static or dynamic keyword
			// (case ignored) leaves both flags false and throws.
			bool incDynamic = incStaticStr.Length == 0 || 
				string.Equals(incStaticStr, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);

			if (!incStatic && !incDynamic)
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, incStaticStr, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			string copyRowsColsStr = args[4] == null ? string.Empty : args[4].ToString(CultureInfo.InvariantCulture);
			bool copyRows = string.Equals(copyRowsColsStr, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool copyCols = string.Equals(copyRowsColsStr, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool copyRowsCols = string.Equals(copyRowsColsStr, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			// Empty copies neither; the rows-and-cols keyword sets both flags through the ORs
			// below; other text throws.
			if (copyRowsColsStr.Length > 0 && !copyRows && !copyCols && !copyRowsCols)
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, copyRowsColsStr, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);



			return new CecilLoader(tokenstr.ToString(), formulaBarValue, 
				new SkillEvent(data.IncludeData, args[1].ToString(), Js1Exception.CreateTwo(args[2].ToString(), tokenstr.ToString()), VariableCast, include.ToString(), report.BsonType + 1,
				report.SetupWatchers(), data.FileName, incStatic, report), copyRows | copyRowsCols, copyCols | copyRowsCols);
		}


		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (RecklessCommitAdd != null) RecklessCommitAdd.Dispose();
					// Nulled so a second Dispose call does not dispose the SkillEvent again.
					RecklessCommitAdd = null;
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
			// The job is queued only when state.Deactivated exists, and it receives the row and
			// column each plus one, with the copy flags.
			if (state.Deactivated != null) state.Deactivated.GetEnumNameMap(new NoOpJob(RecklessCommitAdd, row + 1, col + 1, CopyRows, CopyCols));
		}
	}
	#endregion

}
