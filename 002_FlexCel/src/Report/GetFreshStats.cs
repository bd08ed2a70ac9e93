/*
 * Compiles a formula string once and evaluates it repeatedly against one reusable Selector.
 * RunGateCount and StateUpdated overwrite the Selector's position fields on each call and then
 * evaluate. RunGateCount reduces the result to a bool, while StateUpdated returns it raw.
 * CreateHmac scans the compiled tokens for a TextSegment whose value contains a DataSet entry.
 */
namespace FlexCel.Report{
	using System;
	using System.Globalization;
	using FlexCel.Core;

	class GetFreshStats
	{
		private readonly FlexCel.Core.SetChannel tokens;
		private readonly FlexCel.Core.Selector formulaCell;

		internal GetFreshStats(string strTokens, ExcelFile xls, ConstantCast flags, FlexCelReport FRng, FileActions FormulaExpression)
		{
			// Text lacking the start-of-formula token gets it prepended; null is passed on
			// unchanged.
			if (strTokens != null && !strTokens.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal)) strTokens = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + strTokens;
			ToolBarImage fmla = new ToolBarImage(xls, strTokens, flags, FRng, FormulaExpression);

			formulaCell = new FlexCel.Core.Selector(xls, xls.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
            formulaCell.Readers = true;
			
			fmla.ScenarioSetup();
			tokens = fmla.OutputXml();
		}

		
		internal bool RunGateCount(int startRow, int rangeRows, int rangeCols, int startCol, GuyWithService col, int sheet)
		{
			formulaCell.Indentation = startRow;
			formulaCell.SubFactories = rangeRows;
			formulaCell.QnaMsgEvent = rangeCols;
			formulaCell.Amount = startCol;
			formulaCell.TxtServer  = col;
			formulaCell.Printer  = sheet;

			bool ret;
			object res = tokens.TestBinaryRead(formulaCell, new SQLiteCommand(), default(SimpleObject));
			// A bool extracted by IsValType is returned directly. Errors, doubles and null count
			// as false. Anything else goes through Convert.ToBoolean, so for example the text
			// "True" gives true.
			if (FlxUtils.IsValType(res, out ret)) return ret;
			if (res is TFlxFormulaErrorValue || res is double || res == null) return false;
			return Convert.ToBoolean(res, CultureInfo.CurrentCulture);
		}

		[return: Alias("TFormulaValue")]
		internal object StateUpdated(int startRow, int rangeRows, int rangeCols, int startCol, GuyWithService col, int sheet)
		{
			formulaCell.Indentation = startRow;
			formulaCell.SubFactories = rangeRows;
			formulaCell.QnaMsgEvent = rangeCols;
			formulaCell.Amount = startCol;
			formulaCell.Printer  = sheet;
			formulaCell.TxtServer = col;
			return tokens.TestBinaryRead(formulaCell, new SQLiteCommand(), default(SimpleObject));
		}

		
		internal TOneCellValue CreateHmac()
		{
			// The stream position is restored in finally, so a scan, even one that returns early,
			// leaves later evaluations unaffected.
			int oldPosition = tokens.GetStreamHead();

			try
			{
				tokens.BlockCopyChars();

				while(!tokens.TestOfTypeC())
				{
					TextSegment t = tokens.GetShared() as TextSegment;
					// Tokens that are not TextSegment are skipped.
					if (t == null) continue;
					TOneCellValue res = t.GetIndex();
					for (int i = 0; i < res.CurrentIndent; i++)
					{
						// The first value that has any DataSet entry is returned whole; null after
						// the loop means none was found.
						if (res[i].Event3 == TValueType.DataSet) return res;
					}
				}
			}
			finally
			{
				tokens.SetFontFamily(oldPosition);
			}

			return null;
		}
	}
}
