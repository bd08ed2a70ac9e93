/*
 * Implements Ifs: condition and value arguments come in pairs, and the value of the first true
 * condition is returned, or #N/A when none is true. The factory compiles each condition and builds
 * its value node. SetFileSize tests the conditions in order and logs the winner. DumpOptions
 * evaluates only the value that was chosen.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Ifs(condition1, value1, condition2, value2...conditionN, valueN)
	/// Returns the value for the first condition that is true, or #N/A if none is.
	/// </summary>
	internal class Type1Point3 : ResolveOptions
	{
		private readonly Reporting[] Seconds;

		internal Type1Point3(string ReplayFrom, TOneCellValue MaximumItems, Reporting[] AlsoInPath)
			: base(ReplayFrom, TValueType.IFS, -1)
		{
			Seconds = AlsoInPath;
		}

		internal static Type1Point3 ProcessEntry(ExcelFile Subtract, CInt32Id CommitCalled, int OhlohProject, Sprite DateType, FlexCelReport ZipCode, TOneCellValue DBPassword, TRichString HasNext, TRichString AutoCrop)
		{

			var Params = new List<TRichString>();
			TextboxHelper.DelayedRaise(HasNext, AutoCrop, Params);

			// At least one pair is required, and an odd count is rejected, so every condition has
			// a value.
			if (Params.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, HasNext.ToString());
			if ((Params.Count % 2) != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, HasNext.ToString());

			Reporting[] NameKey = new Reporting[Params.Count / 2];
			// Pair i takes its condition from argument 2i and its value from 2i+1. Ifs(a, "x", b,
			// "y") makes two entries: (a, "x") and (b, "y").
			for (int i = 0; i < NameKey.Length; i++)
			{
				NameKey[i].BaseRuleSet = Params[i * 2].ToString();
				NameKey[i].IndentStack = new FakeScheduler(Params[i * 2].ToString(), Subtract, DateType, ZipCode, CommitCalled);
				// Each value starts from the same row, so a row written while resolving one pair
				// does not shift the next.
				int CellRow = OhlohProject;
				NameKey[i].ImageHelper = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(Subtract, Params[i * 2 + 1], ref CellRow), Subtract, CommitCalled, CellRow, DateType, ZipCode);
			}
			return new Type1Point3(HasNext.ToString(), DBPassword, NameKey);
		}

		protected override void Dispose(bool Layout)
		{
			try
			{
				if (Layout && Seconds != null)
				{
					for (int i = 0; i < Seconds.Length; i++)
						if (Seconds[i].ImageHelper != null) Seconds[i].ImageHelper.Dispose();
				}
			}
			finally
			{
				base.Dispose(Layout);
			}
		}

		protected override void DumpOptions(int Trigger, int QueryUrl, int ExcludedDates, int ImportAction, ExecutionState ChildRules)
		{
			// The base evaluation runs first. A null from SetFileSize then gives #N/A; otherwise
			// the chosen value is evaluated into ChildRules.
			base.DumpOptions(Trigger, QueryUrl, ExcludedDates, ImportAction, ChildRules);
			var ResultVal = SetFileSize(Trigger, QueryUrl, ExcludedDates, ImportAction, ChildRules.GraphBaseUrl, ChildRules.Ovlops);
			if (ResultVal == null) { ChildRules.OnesComplement = TFlxFormulaErrorValue.ErrNA; return; }

			ResultVal.SaveSettings(Trigger, QueryUrl, ExcludedDates, ImportAction, ChildRules);
		}

		override internal TOneCellValue SetFileSize(int CursorID, int SortFly, int WebRootUrl, int RememberMeText, OrderDtoString PingWindow, int ShippingCode)
		{
			// Conditions are tested in order and evaluation stops at the first true one, so later
			// conditions are not evaluated.
			for (int i = 0; i < Seconds.Length; i++)
			{
				if (Seconds[i].IndentStack.NthFrom(CursorID, SortFly, WebRootUrl, RememberMeText, PingWindow, ShippingCode))
				{
					// The winning condition's text is logged as true when a trace object is
					// present.
					if (PingWindow != null) PingWindow.TestOr(Seconds[i].BaseRuleSet, true);
					return Seconds[i].ImageHelper;
				}
			}
			return null;
		}
	}
}
