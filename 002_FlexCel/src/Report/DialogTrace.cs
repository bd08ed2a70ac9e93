/*
 * Compiles an expression string once and reuses it to test or compute the expression at different
 * cells. The constructor adds the formula-start token when it is missing, parses the text and
 * keeps one shared Product. ScrollToLine and WriteHeaders overwrite that Product's position fields
 * on every call before evaluating, so calls on one instance must not overlap. EnterMode scans the
 * compiled tokens for a wrapped value that holds a data-set item.
 */
using System;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// A condition based on the value of a cell. This refers to the value of a given cell.
	/// </summary>
	internal class DialogTrace
    {
		readonly TimerData calc;
        readonly Product helper;

		#region Constructors
		internal DialogTrace(string expression, FlexCel.Core.ExcelFile xls, PullOperation computeEngine, FlexCelReport processor, SetterBinder messageType)
		{
			// "A1>0" becomes the formula-start token followed by "A1>0"; text that already starts
			// with the token is kept, and null passes through unchanged.
			if (expression != null && !expression.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal)) expression = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + expression;
			NewFolding builder = new NewFolding(xls, expression, computeEngine, processor, messageType);
            this.helper = new Product(xls, xls.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
            this.helper.ReturnType = true;
            builder.DeleteIfExists();
			this.calc = builder.ForbiddenIfNot();
		}

		#endregion

		#region Methods

		internal bool ScrollToLine(int row, int col, int rowDelta, int colDelta, ProcessEntry32 format, int LoadRules)
		{
            helper.Ensures = row;
            helper.PostActions = col;
            helper.Opcast = rowDelta;
            helper.ItemProperty = colDelta;
            helper.TagList = format;
            helper.AddToCatalog = LoadRules;

			bool val;
			object ret = calc.SanitizeValue(helper, new SettingsModule(), default(CV_SourceFile));
			// Booleans are returned directly, while errors, numbers and null all count as false,
			// so a numeric 1 gives false. Any other value goes through Convert.ToBoolean, which
			// throws for text other than True or False.
			if (FlxUtils.IsValType(ret, out val)) return val;
			if (ret is TFlxFormulaErrorValue || ret is double || ret == null) return false;

			return Convert.ToBoolean(ret, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Uses the same setup as ScrollToLine but returns the raw result, which may be an error
		/// value or null.
		/// </summary>
		[return: Alias("TFormulaValue")]
		internal object WriteHeaders(int row, int col, int rowDelta, int colDelta, ProcessEntry32 format, int LoadRules)
		{
            helper.Ensures = row;
            helper.PostActions = col;
            helper.Opcast = rowDelta;
            helper.ItemProperty = colDelta;
            helper.AddToCatalog = LoadRules;
            helper.TagList = format;


			return calc.SanitizeValue(helper, new SettingsModule(), default(CV_SourceFile));
		}

		/// <summary>
		/// Gets the value if this value is of type DataSet, or null if not.
		/// </summary>
		internal TOneCellValue EnterMode()
		{
			// The token position is saved here and restored in the finally block, so an early
			// return leaves the compiled expression ready for the next evaluation.
			int position = calc.ItemStar3();
			try
			{
				calc.Test2793();
				while (!calc.Tokenize())
				{
					AsyncContext loopPoint = calc.AddFolder() as AsyncContext;
					if (loopPoint != null)
					{
						TOneCellValue dataSet = loopPoint.GetCartById();
						// Returns the first wrapped value that has any DataSet item; when none has
						// one, the method returns null.
						for (int i = 0; i < dataSet.IsReference; i =checked (i + 1))
						{
							if (dataSet[i].LockSlim == TValueType.DataSet)
							{
								return dataSet;
							}
						}
					}
				}
			}
			finally
			{
				calc.Remove2(position);
			}
			
			return null;
		}
		#endregion
	}


}
