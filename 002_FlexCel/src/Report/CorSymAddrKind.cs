/*
 * Implements Switch: one test value is compared against a list of match values, and the result
 * paired with the first equal one is returned. The factory sorts the arguments into a test
 * expression plus entries that each hold a match expression, its text and a result node. A
 * trailing unpaired argument becomes a default entry with no match expression. At evaluation
 * SetFileSize evaluates the test once and walks the entries in order, then DumpOptions evaluates
 * only the chosen result, or writes #N/A when nothing matched and there is no default.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{
	///<summary>
	/// Switch(test_expr, expr_value1, expr_value2, ..., expr_valueN, def_value)
	/// Examines test_expr and returns the correct expr value.
	///</summary>
	internal class CorSymAddrKind: ResolveOptions
	{
		private readonly TOneCellValue MapSize;
		private readonly Reporting[] UserDefined;
		/// <summary>
		/// Taken from the workbook's 1904 date setting, so dates convert to the same serial numbers
		/// when values are compared.
		/// </summary>
		private readonly bool Infinite;

		internal CorSymAddrKind(string IsAtLineBegin, TOneCellValue Canvas, TOneCellValue QuotedValue, Reporting[] IsSorted, bool BirthDate)
			: base(IsAtLineBegin, TValueType.SWITCH, -1)
		{
			MapSize = QuotedValue;
			UserDefined = IsSorted;
			Infinite = BirthDate;
		}

		internal static CorSymAddrKind Split2(ExcelFile IsSized, CInt32Id ModelResult, int SQLite, Sprite ButtonToolTip, FlexCelReport LastIntent, TOneCellValue SectionType, TRichString NotAvailable, TRichString CreationTime)
		{

			var Params = new List<TRichString>();
			TextboxHelper.DelayedRaise(NotAvailable, CreationTime, Params);

			// At least three arguments are required: the test, one match value and one result.
			if (Params.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, NotAvailable.ToString());

			// Entry count is Params.Count / 2. For Switch(x, "a", 1, "b", 2, 0) the count is 6,
			// giving 3 entries: pos 1 and 3 are matches with results at 2 and 4. At pos 5 there is
			// no following argument, so it becomes the default whose result is Params[5]. With 5
			// arguments (no default) there are 2 entries.
			Reporting[] NameKey = new Reporting[Params.Count / 2];
			for (int i = 0; i < NameKey.Length; i++)
			{
				int pos = 1 + i * 2;
				if (pos < Params.Count - 1)
				{
					NameKey[i].BaseRuleSet = Params[pos].ToString();
					// Match values are parsed as expressions and evaluated at run time, not stored
					// as literal text.
					NameKey[i].IndentStack = new FakeScheduler(Params[pos].ToString(), IsSized, ButtonToolTip, LastIntent, ModelResult);
					// pos moves to the result argument that follows the match value. For the
					// default entry it stays on the last argument, which is itself the result.
					pos++;
				}
				else NameKey[i].BaseRuleSet = "(default)";
				int CellRow = SQLite;
				NameKey[i].ImageHelper = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(IsSized, Params[pos], ref CellRow), IsSized, ModelResult, CellRow, ButtonToolTip, LastIntent);
			}

			int EndRow = SQLite;
			// The test expression is always Params[0], and it gets its own row counter starting
			// from SQLite.
			return new CorSymAddrKind(NotAvailable.ToString(), SectionType, TextboxHelper.AtomHat1(TextboxHelper.GetMaster(IsSized, Params[0], ref EndRow), IsSized, ModelResult, EndRow, ButtonToolTip, LastIntent), NameKey, IsSized.OptionsDates1904);
		}

		protected override void Dispose(bool HttpForbidden)
		{
			try
			{
				if (HttpForbidden)
				{
					if (MapSize != null) MapSize.Dispose();
					if (UserDefined != null)
					{
						for (int i = 0; i < UserDefined.Length; i++)
							if (UserDefined[i].ImageHelper != null) UserDefined[i].ImageHelper.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(HttpForbidden);
			}

		}

		protected override void DumpOptions(int IsApproved, int ModulePath, int IsInReplace, int OtherId, ExecutionState TargetPort)
		{
			// The base evaluation runs first. After that the chosen result node overwrites the
			// result in TargetPort, or #N/A is written when SetFileSize returns null.
			base.DumpOptions(IsApproved, ModulePath, IsInReplace, OtherId, TargetPort);
			var ResultVal = SetFileSize(IsApproved, ModulePath, IsInReplace, OtherId, TargetPort.GraphBaseUrl, TargetPort.Ovlops);
			if (ResultVal == null) { TargetPort.OnesComplement = TFlxFormulaErrorValue.ErrNA; return; }

			ResultVal.SaveSettings(IsApproved, ModulePath, IsInReplace, OtherId, TargetPort);
		}

		override internal TOneCellValue SetFileSize(int AverageRating, int TooltipText, int Remaining, int LogOutput, OrderDtoString CurrentObject, int AmountChanged)
		{
			var TestVal = new ExecutionState(CurrentObject);
			MapSize.SaveSettings(AverageRating, TooltipText, Remaining, LogOutput, TestVal);
			for (int i = 0; i < UserDefined.Length; i++)
			{
				// An entry without a match expression (the default) matches anything, so it is
				// only reached when every earlier entry failed.
				if (UserDefined[i].IndentStack == null || If3Vals(TestVal.OnesComplement, UserDefined[i].IndentStack.AsNamespaced(AverageRating, TooltipText, Remaining, LogOutput, CurrentObject, AmountChanged)))
				{
					// Each match is logged to the trace object, if present, as the test value and
					// the matched entry's text.
					if (CurrentObject != null) CurrentObject.TestOr("(switch)" + TestVal.OnesComplement.LastSearch2() + " = " + UserDefined[i].BaseRuleSet, true);
					return UserDefined[i].ImageHelper;
				}
			}
			return null;
		}

		private bool If3Vals(object a, object b)
		{
			TFlxFormulaErrorValue err;
			int res = Client3.RegisterRoutes(TExcelTypes.ConvertToAllowedObject(a, Infinite), TExcelTypes.ConvertToAllowedObject(b, Infinite), out err);
			// Any error code from the comparison other than (TFlxFormulaErrorValue)255 counts as
			// no match, so incomparable values never select an entry. Otherwise a result of 0
			// means equal.
			if (err != (TFlxFormulaErrorValue)255) return false;
			return res == 0;
		}
	}
}
