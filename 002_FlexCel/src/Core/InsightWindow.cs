/*
 * Turns date text into a whole-day serial number in the workbook's 1900 or 1904 date system; text
 * that does not parse as a date gives #VALUE!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class InsightWindow: LineManager
	{
		internal InsightWindow(TParsedTokenKind node, TFunctionAndCache function): base(node, function) { }

		protected override object Substitute14(string s, bool isDate1904)
		{
			if (!BaseType.TryParseDate(s, isDate1904, out DateTime sd))
				return TFlxFormulaErrorValue.ErrValue;
			
			return Math.Floor(FlxDateTime.ToOADate(sd, isDate1904));
		}
	}
}
