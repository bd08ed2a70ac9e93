/*
 * Builds a node that yields a cell reference for a report tag taking one to three arguments. The
 * constructor picks one of three forms. With one or three arguments it is a named range, with
 * optional TRUE/FALSE relative flags. With two it is a fixed row and column offset. When any
 * argument holds a ReportTag.StrOpen marker, the arguments are kept as compiled values, evaluated
 * per cell and then routed the same way by count. ToLineRange combines the chosen form with the
 * offsets of the cell being filled. Installer only stamps a mode chosen from a soft-error flag
 * onto the result before base evaluation.
 */
using System;

#region Using directives

using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Render;
using System.Security;
using System.Diagnostics.CodeAnalysis;

#endregion Using directives

namespace FlexCel.Report
{
	internal class MySmtpClient: ProcSym32 
	{
		private readonly int rowOffset;
		private readonly int colOffset;
		private readonly TCellAddress[] namesCellAs;
		private readonly string argName;
		private readonly bool rowRelative;
		private readonly bool colRelative;
		private readonly TOneCellValue[] argFuns;

		internal MySmtpClient(ExcelFile xls, UIRequestTools rowIndex, UpdateResult cds, FlexCelReport report, TOneCellValue funDataVal, string tokenName, List<TRichString> arguments)
			: base(tokenName, TValueType.Ref, -1)
		{
			// The argument count is checked first, so every later branch can index arguments[0]
			// and at most arguments[2].
			if (arguments.Count <= 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tokenName);

			if (arguments.Count > 3)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tokenName);

			rowOffset = 0;
			colOffset = 0;

			namesCellAs = null;
			argName = string.Empty;

			// When a tag sits inside the arguments, nothing can be resolved yet, so compiled
			// values are kept and the literal fields stay at their defaults.
			if (HasDataField(arguments))
			{
				argFuns = GetTypeInfo(xls, rowIndex, cds, report, arguments);
				return;
			}
			else
			{
				if (arguments.Count == 1 || arguments.Count == 3)
				{
					argName = FlexCel.Core.ExplainPlan.ResolveForIL(arguments[0]);

					// There is one slot per sheet plus slot 0, indexed by each name's
					// NameSheetIndex. Every matching name fills its own slot, so a name defined on
					// several sheets keeps a separate top-left cell for each.
					namesCellAs = new TCellAddress[xls.SheetCount + 1];
					bool found = false;
					for (int i = 1; i <= xls.NamedRangeCount; i++)
					{
						TXlsNamedRange nr = xls.GetNamedRange(i);
						if (string.Equals(argName, nr.Name, StringComparison.OrdinalIgnoreCase))
						{
							namesCellAs[nr.NameSheetIndex] = new TCellAddress(xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
							found = true;
						}
					}

					if (!found) 
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, argName);

					if (arguments.Count == 3)
					{
						string s1 = FlexCel.Core.ExplainPlan.ResolveForIL(arguments[1]);
						// Each flag must be the TRUE or FALSE token text, otherwise ConvertToBool
						// throws.
						rowRelative = ConvertToBool(s1);

						string s2 = FlexCel.Core.ExplainPlan.ResolveForIL(arguments[2]);
						colRelative = ConvertToBool(s2);
					}
				}
			}

			if (arguments.Count == 2)
			{
				double rDouble = 0;
				if (!FlexCel.Core.ActionCallBase.ConvertToArray(FlexCel.Core.ExplainPlan.ResolveForIL(arguments[0]).Trim(), CultureInfo.InvariantCulture, out rDouble))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.ExplainPlan.ResolveForIL(arguments[0]));

				// Offsets are floored, not truncated, so "-1.5" gives -2 and "2.9" gives 2.
				rowOffset = (int)Math.Floor(rDouble);

				double cDouble = 0;
				if (!FlexCel.Core.ActionCallBase.ConvertToArray(FlexCel.Core.ExplainPlan.ResolveForIL(arguments[1]).Trim(), CultureInfo.InvariantCulture, out cDouble))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.ExplainPlan.ResolveForIL(arguments[1]));

				colOffset = (int)Math.Floor(cDouble);
			}
		}

		TOneCellValue[] GetTypeInfo(ExcelFile xls, UIRequestTools rowIndex, UpdateResult cds, FlexCelReport report, List<TRichString> arguments)
		{
			TOneCellValue[] funs = new TOneCellValue[arguments.Count];
			for (int i = 0; i < arguments.Count; i++)
			{
				int parenLev = -1;
				funs[i] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(xls, arguments[i], ref parenLev), xls, rowIndex, parenLev, cds, report);
			}

			return funs;
		}

		private static bool HasDataField(List<TRichString> arguments)
		{
			for (int i = 0; i < arguments.Count; i++)
				if (arguments[i].Value.Contains(ReportTag.StrOpen))
					return true;

			return false;
		}

		protected override void ToLineRange(int funLinea, int funColumna, int rowOffSet, int colOffSet, RootModule package)
		{
			package.Misuse = NeedsRelayout;
			if (argFuns != null)
			{
				ToConst(funLinea, funColumna, rowOffSet, colOffSet, package);
				return;
			}

			TCellAddress cell;
			if (namesCellAs == null)
			{
				// In the literal offset form, with funLinea 4, rowOffSet 2 and rowOffset -1, the
				// row is 4 + 2 - 1 + 1 = 6. Columns follow the same sum.
				cell = new TCellAddress(funLinea + rowOffSet + rowOffset + 1, funColumna + colOffSet + colOffset + 1);
			}
			else 
			{
				// The active sheet's own definition of the name wins and slot 0 is the fallback.
				// If both are empty, it throws.
				TCellAddress ns = namesCellAs[package.WriteDouble.ActiveSheet] ?? namesCellAs[0];
				if (ns == null) 
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, argName);
				}

                string sh = string.Empty;
				// The sheet prefix is left empty when the name lives on the sheet being written,
				// which gives a plain local reference.
				if (!string.Equals(ns.Sheet, package.WriteDouble.SheetName, StringComparison.OrdinalIgnoreCase)) sh = ns.Sheet;

				// A relative flag drops the current offset. A name at row 10 with rowOffSet 3
				// gives row 13 when rowRelative is false and row 10 when it is true.
				int r = rowRelative ? 0: rowOffSet;
				int c = colRelative ? 0: colOffSet;

				cell = new TCellAddress(sh, r + ns.Row, c + ns.Col, rowRelative, colRelative);
			}

			package.ObjectDef = cell.CellRef;
		}

		private void ToConst(int funLinea, int funColumna, int rowOffSet, int colOffSet, RootModule ci)
		{
			// Compiled arguments are routed by the same count rule as the constructor: one or
			// three mean a named range, and two mean offsets.
			if (argFuns.Length == 1 || argFuns.Length == 3)
			{
				EmitEquality(argFuns, funLinea, funColumna, rowOffSet, colOffSet, ci);
				return;
			}

			HasDefinition(funLinea, funColumna, rowOffSet, colOffSet, ci);
		}


#region ToCond
		private void HasDefinition(int funLinea, int funColumna, int rowOffSet, int colOffSet, RootModule ci)
		{
			int fun1 = GetOffset(argFuns[0], funLinea, funColumna, rowOffSet, colOffSet, ci);
			int fun2 = GetOffset(argFuns[1], funLinea, funColumna, rowOffSet, colOffSet, ci);
			ci.ObjectDef = new TCellAddress(funLinea + rowOffSet + fun1 + 1, funColumna + colOffSet + fun2 + 1);
		}

		private static int GetOffset(TOneCellValue fun, int funLinea, int funColumna, int rowOffSet, int colOffSet, RootModule parent)
		{
			// A fresh RootModule sharing the parent's StressTest receives the inner result, so
			// evaluating the argument leaves the caller's ObjectDef untouched.
			RootModule ci = new RootModule(parent.StressTest);
			fun.LessOrEqual(funLinea, funColumna, rowOffSet, colOffSet, ci);

			double d;
			// A numeric result is used as it is. Anything else is trimmed and parsed with the
			// invariant culture, so " 3 " becomes 3 and "abc" throws ErrInvalidRefTag2.
			if (ci.ObjectDef is double)
			{
				d = (double)ci.ObjectDef;
			}
			else
			{
				string s = FlexCel.Core.ExplainPlan.ResolveForIL(ci.ObjectDef).Trim();
				if (!FlexCel.Core.ActionCallBase.ConvertToArray(s, CultureInfo.InvariantCulture, out d))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.ExplainPlan.ResolveForIL(s));
			}

			return (int)Math.Floor(d);
		}

		private static void EmitEquality(TOneCellValue[] conds, int funLinea, int funColumna, int rowOffSet, int colOffSet, RootModule result)
		{
			RootModule ci = new RootModule(result.StressTest);
			conds[0].LessOrEqual(funLinea, funColumna, rowOffSet, colOffSet, ci);

			// The lookup tries the active sheet first and then sheet index 0, so an entry found on
			// the active sheet hides a same-named one at index 0.
			TXlsNamedRange nr = result.WriteDouble.GetNamedRange(FlexCel.Core.ExplainPlan.ResolveForIL(ci.ObjectDef), -1, result.WriteDouble.ActiveSheet);
			if (nr == null) nr = result.WriteDouble.GetNamedRange(FlexCel.Core.ExplainPlan.ResolveForIL(ci.ObjectDef), -1, 0);
			if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FlexCel.Core.ExplainPlan.ResolveForIL(ci.ObjectDef));

			bool rowRel = false;
			bool colRel = false;
			if (conds.Length == 3)
			{
				rowRel = HasControl(conds[1], funLinea, funColumna, rowOffSet, colOffSet, result);
				colRel = HasControl(conds[2], funLinea, funColumna, rowOffSet, colOffSet, result);
			}

			TCellAddress cell = new TCellAddress(result.WriteDouble.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);

			string sh = string.Empty;
			if (!string.Equals(cell.Sheet, result.WriteDouble.SheetName, StringComparison.OrdinalIgnoreCase))
				sh = cell.Sheet;

			int r = rowRel ? 0 : rowOffSet;
			int c = colRel ? 0 : colOffSet;

			result.ObjectDef = new TCellAddress(sh, r + cell.Row, c + cell.Col, rowRel, colRel);
		}


		private static bool HasControl(TOneCellValue cond, int funLinea, int funcolumna, int rowOffSet, int colOffSet, RootModule parent)
		{
			RootModule ci = new RootModule(parent.StressTest);
			cond.LessOrEqual(funLinea, funcolumna, rowOffSet, colOffSet, ci);
			return ConvertToBool(FlexCel.Core.ExplainPlan.ResolveForIL(ci.ObjectDef));
		}

		private static bool ConvertToBool(string cadTF)
		{
			// The comparison is on trimmed text and ignores case, so " true " gives true. Text
			// matching neither token throws ErrInvalidRefTag3, which names both tokens.
			if (string.Equals(cadTF.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
			    return true;
			
			if (!string.Equals(cadTF.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
			    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, cadTF, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

			return false;
		}
#endregion ToCond

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			// Base disposal sits in finally, so it still runs if disposing a compiled argument
			// throws.
			try
			{
				if (disposing && argFuns != null)
				{
					for (int i = 0; i < argFuns.Length; i++)
						if (argFuns[i] != null) argFuns[i].Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion
	}      
	
	internal class Installer: ProcSym32
	{
		private readonly NoneClass calcMode;

		internal Installer(string fName, TOneCellValue value, bool softError): base(fName, TValueType.Html, -1)
		{
			// softError selects NoneClass.StreamLock, otherwise NoneClass.Minimized. ToLineRange
			// copies it into HasWidth before the base evaluation runs.
			if (!softError) calcMode = NoneClass.Minimized;
			else calcMode = NoneClass.StreamLock;
		}

		protected override void ToLineRange(int funLinea, int funColumna, int errorLinea, int errorColumna, RootModule rm)
		{
			rm.HasWidth = calcMode;
			base.ToLineRange(funLinea, funColumna, errorLinea, errorColumna, rm);
		}
	}
}
