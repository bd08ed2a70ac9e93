/*
 * Compiles one formula text against a workbook once, then evaluates it repeatedly at different
 * positions. The constructor makes sure the text starts with the start-formula token and parses
 * it. It keeps the compiled form in Program and a single reusable evaluation context, tied to the
 * active sheet, in SubBaseExpression. TestAsObjectId and ExecuteInLock overwrite all six position
 * fields of that shared context before each evaluation, so each call sees only its own arguments.
 * TestEqual walks the compiled statements looking for a nested one whose result holds a DataSet
 * value.
 */
using System;


namespace FlexCel.Report
{
	internal class BitSet
	{
		#region Variables
		private FlexCel.Core.NancyModule Program;
		private FlexCel.Core.Country SubBaseExpression;

		#endregion

		#region Initialization and Finalization
		internal BitSet(string WinFormsComponent, FlexCel.Core.ExcelFile DocumentRoot, IndexBased FunctionsName, FlexCelReport CurrentTurn3, CsrfFixture CreditCode)
		{
			// Prepends the start-formula token only when it is missing, so text given with or
			// without it compiles the same; a null text is passed on unchanged.
			if (WinFormsComponent != null && !WinFormsComponent.StartsWith(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmStartFormula), StringComparison.Ordinal))
			{
				WinFormsComponent = FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmStartFormula) + WinFormsComponent;
			}
			ModelDto2 vParser = new ModelDto2(DocumentRoot, WinFormsComponent, FunctionsName, CurrentTurn3, CreditCode);

			// This one context is reused by every evaluation; its position fields start at zero
			// and are overwritten on each call.
			SubBaseExpression = new FlexCel.Core.Country(DocumentRoot, DocumentRoot.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			// The parser runs here, before RouteCache hands back the compiled form that is stored
			// in Program.
			vParser.OnPostHalt();
			Program = vParser.RouteCache();
		}
		#endregion

		#region Miscelaneous
		internal bool TestAsObjectId(int ApplyBAmount, int RowTotal, int InvitationId, int RepTypeContext, FlexCel.Core.Model5 PrinterSetting, int InputError)
		{
			SubBaseExpression.Symwriter = ApplyBAmount;
			SubBaseExpression.UseProperties = RowTotal;
			SubBaseExpression.AllowOverflow = InvitationId;
			SubBaseExpression.Annotations = RepTypeContext;
			SubBaseExpression.ViewCache = PrinterSetting;
			SubBaseExpression.Coordinates = InputError;
			// Convert.ToBoolean treats a numeric result as true when it is nonzero; a result it
			// cannot convert makes this call throw.
			return Convert.ToBoolean(Program.GenCodeUnboxed(SubBaseExpression, new FlexCel.Core.OAuthTools(), default(FlexCel.Core.CoreTick)), System.Globalization.CultureInfo.CurrentCulture);
		}

		internal object ExecuteInLock(int InheritedListClone, int Dummy, int SortChoice, int IgnoreSingular, FlexCel.Core.Model5 DisplayGbName, int WikiRelativeUnit)
		{
			SubBaseExpression.Symwriter = InheritedListClone;
			SubBaseExpression.UseProperties = Dummy;
			SubBaseExpression.AllowOverflow = SortChoice;
			SubBaseExpression.Annotations = IgnoreSingular;
			SubBaseExpression.Coordinates = WikiRelativeUnit;
			SubBaseExpression.ViewCache = DisplayGbName;
			return Program.GenCodeUnboxed(SubBaseExpression, new FlexCel.Core.OAuthTools(), default(FlexCel.Core.CoreTick));
		}

		internal TOneCellValue TestEqual()
		{
			// CreateRule returns a marker that the finally block passes back to IsRelativeUrl, so
			// Program is restored even when a nested evaluation throws.
			int iSplit = Program.CreateRule();
			try
			{
				Program.ToCSharp();
				while (!Program.ReadMeta())
				{
					object oNode = Program.OnMoveCaret();
					StubConnection stmt = oNode as StubConnection;
					if (stmt != null)
					{
						// Each nested statement is evaluated and its values scanned. The first
						// result containing a DataSet value is returned whole; null means no
						// statement produced one.
						TOneCellValue oRange = stmt.ExecuteAsync();
						for (int iIndex = 0; iIndex < oRange.GlobalSettings; iIndex++)
						{
							if (oRange[iIndex].ColonAssign == TValueType.DataSet)
							{
								return oRange;
							}
						}
					}
				}
			}
			finally
			{
				Program.IsRelativeUrl(iSplit);
			}
			return null;
		}
		#endregion
	}
}
