/*
 * Tokenizes a formula and recognizes embedded report tags, turning each tag into a single token
 * that wraps its compiled cell value.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class Expando : CopyInput
	{
		[Borrower]
		readonly Sprite sprite;
		[Borrower] 
		readonly FlexCelReport report;
		[Borrower] 
		readonly CInt32Id cellIndex;


		internal Expando(ExcelFile xls, string expression, Sprite t, FlexCelReport flexCelReport, CInt32Id index)
			: base(xls, xls.ActiveSheet, false, expression, true)
		{
			LineItems = 65535;
			sprite = t;
			report = flexCelReport;
			cellIndex = index;
		}

		protected override bool HandleEsc(char pc)
		{
			if (base.HandleEsc(pc)) return true;

			string token = StreamId; 
			int o = 0;

			// Token text must start with the open tag and be longer than both tags together. The
			// tag up to offset o is compiled, its o+1 characters are consumed, and one
			// SkillUserState token is pushed in their place.
			if (token.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && token.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				TextboxHelper.CreateForIL(token, ref o, true);
				TOneCellValue val = TextboxHelper.AtomHat1(token.Substring(0, o + 1), TheArguments, cellIndex, -1, sprite, report);
				for (int i = 0; i < o + 1; i++) CopyValues();
				SetDependency(new SkillUserState(val));
				return true;
			}

			return false;
		}
	}
}
