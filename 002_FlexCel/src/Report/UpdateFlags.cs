/*
 * Answers, once at construction, whether a name or dataset.field reference is known to the report,
 * then returns that stored boolean each time the node is evaluated. The optional second argument
 * chooses between global and local lookup, defaulting to global. A plain name is checked against
 * the row index's Layout and three report tables. A reference containing ReportTag.DbSeparator is
 * split into dataset and field. The dataset is then found either through the report or by walking
 * the chain of UpdateResult objects.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class UpdateFlags: ProcSym32 
	{
		private readonly bool defined; 

		internal UpdateFlags(TOneCellValue conValue, TRichString funName, TRichString funArgs, UIRequestTools rowIndex, FlexCelReport report, UpdateResult cds)
			: base(funName.ToString(), TValueType.Defined, -1) 
		{
			List<TRichString> arguments = new List<TRichString>();
			string string0 = funName.ToString();
			ActionManager.IsAltGr(funName, funArgs, arguments);
			// One or two arguments are required. A second argument other than StrDefinedLocal or
			// StrDefinedGlobal throws ErrInvalidDefinedGlobal.
			if (arguments.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, string0);
			if (arguments.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, string0);

			bool global = true;
			if (arguments.Count >= 2)
			{
				string def = FlexCel.Core.ExplainPlan.ResolveForIL(arguments[1]);
				if (string.Equals(def, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) global = true;
				else if (string.Equals(def, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) global = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, def, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			defined = GetStreamHead(FlexCel.Core.ExplainPlan.ResolveForIL(arguments[0]), global, rowIndex, report, cds);
		}

		protected override void ToLineRange(int funLinea, int funColumna, int errorLinea, int errorColumna, RootModule rm)
		{
			rm.Misuse = NeedsRelayout;
			rm.ObjectDef = defined;
		}

		private static bool GetStreamHead(string argRef, bool globals, UIRequestTools rowIndex, FlexCelReport report, UpdateResult cds)
		{
			// Without DbSeparator the reference is a bare name. Text from ParamDelim onward is
			// dropped before lookup, and the result is true if any of the four tables holds the
			// name.
			if (argRef.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
			{
				string s1 = argRef;
				int kp = s1.IndexOf(ReportTag.ParamDelim);
				string s2 = kp < 0 ? s1 : s1.Substring(0, kp);

				QueryOrdering lostTables = null;
				if (report != null) lostTables = report.ResultsBox;

				ImportFixture localTables = null; 
				if (report != null) localTables = report.REGION;

				AboutEndpoint configTable = null; 
				if (report != null) configTable = report.UpgradedProxy;

				if (rowIndex.Layout != null && rowIndex.Layout.ContainsKey(s2)) return true;
				if (localTables != null && localTables.ContainsKey(s2)) return true;
				if (lostTables != null && lostTables.ContainsKey(s2)) return true;
				if (configTable != null && configTable.ContainsKey(s2)) return true;

				return false;
			}

			return CreateLines(argRef, globals, cds, report);
		}
		
		#region Defined
		private static bool CreateLines(string argRef, bool globals, UpdateResult CDS, FlexCelReport da)
		{
			UpdateResult cds = CDS;

			// The split is at the last separator, so everything before it, separators included, is
			// the dataset name.
			int iDsField = argRef.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (iDsField < 0) return false;

			string ds = argRef.Substring(0, iDsField);
			string fieldName = argRef.Substring(iDsField + 1);
			
			int kp = fieldName.IndexOf(ReportTag.ParamDelim);
			string s2 = kp < 0 ? fieldName : fieldName.Substring(0, kp);

			int column=-1;
			if (globals)
			{
				AccountStrings ids = SearchDataSource(ds, da);
				if (ids == null) return false;

				column = ids.FunctionToken.GetColumn(s2);
			}
			else 
			{
				while (cds != null && !string.Equals(cds.OriginalEvent, ds, StringComparison.OrdinalIgnoreCase)) cds = cds.Desription;
				if (cds == null || cds.JobStore == null) return false;

				column = cds.JobStore.SetEndLocation(s2);
			}

			// Special field names count as defined whatever the column lookup gave, but only once
			// the dataset itself was found above.
			if (string.Equals(s2, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
			if (s2.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;

			if (string.Equals(s2, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
			if (s2.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

			if (string.Equals(s2, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(s2, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;

			// A negative column means the field is not in the dataset.
			return column >= 0;
		}

		private static AccountStrings SearchDataSource(string argRef, FlexCelReport da)
		{
			if (da == null) return null;
			return da.GetForeignKeys(argRef);
		}

		#endregion Defined
	}
}
