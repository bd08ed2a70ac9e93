/*
 * Compiles an expression that may contain report tags and evaluates it over a cell range. The
 * constructor adds the start-formula token when it is missing and parses through Expando, so tags
 * become value tokens; one evaluation context is created and reused. NthFrom and AsNamespaced
 * overwrite that shared context before each evaluation. ModulusTest scans the parsed tokens for a
 * tag whose value holds a data set.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;
	using System;

	internal class FakeScheduler
	{
		private readonly BookSearchItem parsedFormula;
		private readonly CaseLabel evalData;

		internal FakeScheduler(string expression, ExcelFile xls, Sprite t, FlexCelReport flexCelReport, CInt32Id cIndex)
		{
			if (expression != null && !expression.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
				expression = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + expression;
			
			Expando tokenizer = new Expando(xls, expression, t, flexCelReport, cIndex);
			evalData = new CaseLabel(xls, xls.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			tokenizer.ListContinuous();
			parsedFormula = tokenizer.LazyEnumerable();
		}

		internal bool NthFrom(int left, int top, int right, int bottom, OrderDtoString ltrt, int sheetIndex)
		{
			evalData.DLeftToRight = left;
			evalData.EmptyTypes = top;
			evalData.GssymStream = right;
			evalData.IsAbstract = bottom;
			evalData.RequestPathKey = ltrt;
			evalData.HwndParent = sheetIndex;
			
			return Convert.ToBoolean(parsedFormula.Route3(evalData, new TAutofitType(), new ToDoCommonUtil()), System.Globalization.CultureInfo.CurrentCulture);
		}

		[return: AtomicLong("TFormulaValue")]
		internal object AsNamespaced(int left, int top, int right, int bottom, OrderDtoString ltrt, int sheetIndex)
		{
			evalData.DLeftToRight = left;
			evalData.EmptyTypes = top;
			evalData.GssymStream = right;
			evalData.IsAbstract = bottom;
			evalData.HwndParent = sheetIndex;
			evalData.RequestPathKey = ltrt;
			
			return parsedFormula.Route3(evalData, new TAutofitType(), new ToDoCommonUtil());
		}

		internal TOneCellValue ModulusTest()
		{
			// The token position is saved here and restored in finally, so the scan leaves the
			// formula ready for later evaluation whether it returns early or throws.
			int i = parsedFormula.Forward2();
			try
			{
				parsedFormula.StringAndNull();
				while (!parsedFormula.IndexedCall())
				{
					SkillUserState value = parsedFormula.AddAlias() as SkillUserState;
					if (value != null)
					{
						TOneCellValue val = value.IsNotSet();
						
						for (int i2 = 0; i2 < val.EventName; i2++)
						{
							// Returns the whole wrapped value as soon as any of its entries is a
							// data set; returns null when no tag has one.
							if (val[i2].AzureAccess == TValueType.DataSet) return val;
						}
					}
				}
			}
			finally
			{
				parsedFormula.AssignTest(i);
			}

			return null;
		}
	}
}
