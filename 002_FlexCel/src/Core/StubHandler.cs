/*
 * Converts a value, usually text, to a number using an optional decimal separator and an optional
 * group separator, working cell by cell when any of them is an array. Arguments come off the
 * evaluator last first: the group separator, then the decimal separator, then the value, so the
 * order of EvaluateNext calls in Evaluate must stay as it is. Missing separators fall back to the
 * current culture's. ConvertToNumber does the work for each value: it maps culture marks to the
 * chosen separators, strips group marks, pulls out sign and percent signs with ExtractMultiplier,
 * and parses the rest as a number, or else as a date.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class StubHandler: TFunctionToken
	{
		internal StubHandler(int argCount, TParsedTokenKind node, TFunctionAndCache function): base(argCount, node, function) { }

		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext workbook, TRangeAggregator range, TEvalState source, TEvaluationId watcher)
		{
			char decimalSeparator;
			char groupSeparator;
			char[,] decimalSeparators = null;
			char[,] groupSeparators = null;
			bool doAccept = false;

			object decimalError = null;
			object groupError = null;

			// doAccept is set only when no group separator is given; it lets ConvertToNumber move
			// a default group separator that clashes with the decimal one.
			if (FArgCount > 2)
			{
				if (!EvaluateSeparator(evaluator, workbook, source, watcher, out groupSeparator, out groupSeparators, out groupError)) 
				{
					groupSeparators = null;
					groupSeparator = '\0';
				}
			}
			else
			{
				groupSeparator = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				doAccept = true;
			}

			if (FArgCount > 1)
			{
				if (!EvaluateSeparator(evaluator, workbook, source, watcher, out decimalSeparator, out decimalSeparators, out decimalError))
				{
					decimalSeparators = null;
					decimalSeparator = '\0';
				}
			}
			else
			{
				decimalSeparator = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			}

			// Separator errors are held rather than returned at once, so an error in the value
			// wins, then one in the decimal separator, then one in the group separator.
			object exp = evaluator.EvaluateNext(workbook, source, watcher);
			if (exp is TFlxFormulaErrorValue) return exp;
			if (decimalError != null) return decimalError;
			if (groupError != null) return groupError;

			object[,] arrObj;
			// If any of the three is an array, the result is an array, and scalars are wrapped as
			// 1x1 arrays so every cell is handled the same way.
			if (TParsedToken.IsBaseProperty(exp, out arrObj) || decimalSeparators != null || groupSeparators != null)
			{
				object[,] ret;
				PrepareArrays(ref arrObj, ref decimalSeparators, ref groupSeparators, exp, decimalSeparator, groupSeparator, out ret);

				for (int row = 0; row < ret.GetLength(0); row++)
				{ 
					for (int col = 0; col < ret.GetLength(1); col++)
					{
						// ConvertToNumber is called for a cell only when the value and both
						// separators all yield an entry at that position.
						if (TParsedToken.TestSaveClass(ref ret, ref arrObj, row, col,  out object v) && TParsedToken.DoCreate(ref ret, ref decimalSeparators, row, col, out char dec) && TParsedToken.DoCreate(ref ret, ref groupSeparators, row, col, out char grp))
						{
							ret[row, col] = ConvertToNumber(v, dec, grp, workbook.Dates1904, doAccept);
						}
					}
				}
				return TParsedToken.SetFullName(ret);
			}

			return ConvertToNumber(exp, decimalSeparator, groupSeparator, workbook.Dates1904, doAccept);
		}

		/// <summary>
		/// Raises both counts to at least 1 and to the array's dimensions; a null array applies
		/// only the minimum. For a 2x3 array and counts of 1 and 1, they become 2 and 3.
		/// </summary>
		internal static void ExpandPath(char[,] arr, ref int maxRows, ref int maxColumns)
		{
			if (maxRows < 1) maxRows = 1;
			if (maxColumns < 1) maxColumns = 1;
			if (arr == null) return;

			if (arr.GetLength(0) > maxRows) maxRows = arr.GetLength(0);
			if (arr.GetLength(1) > maxColumns) maxColumns = arr.GetLength(1);
		}

		private void PrepareArrays(ref object[,] obj, ref char[,] decimalSeparators, ref char[,] groupSeparators, object exp, char decimalSeparator, char groupSeparator, out object[,] ret)
		{
			TParsedToken.SetName(ref obj, exp);

			ResetColor(ref decimalSeparators, decimalSeparator);
			ResetColor(ref groupSeparators, groupSeparator);

			int maxRows = 1;
			int maxColumns = 1;

			// ExpandPath gets maxColumns as its row count, so that local holds the first
			// dimension, and ret is allocated with it first to match the arrays' shape.
			TParsedToken.CreateCache(obj, ref maxColumns, ref maxRows);
			ExpandPath(decimalSeparators, ref maxColumns, ref maxRows);
			ExpandPath(groupSeparators, ref maxColumns, ref maxRows);

			ret = new object[maxColumns, maxRows];
		}

		/// <summary>
		/// Reads the next argument as a separator. An error is stored in decimalError and false is
		/// returned. A scalar gives its first character, and an array gives a char array of the
		/// same shape holding each element's first character. The out names speak of decimals, but
		/// the method serves the group separator too.
		/// </summary>
		private bool EvaluateSeparator(TParsedTokenList evaluator, TFormulaCellContext workbook, TEvalState source, TEvaluationId watcher, out char decimalSeparator, out char[,] decimalSeparators,
			out object decimalError)
		{
			decimalError = null;
			decimalSeparators = null;
			decimalSeparator = '\0';

			object exp = evaluator.EvaluateNext(workbook, source, watcher);
			if (exp is TFlxFormulaErrorValue)
			{
				decimalError = exp;
				return false;
			}

			if (!CreateAssembly(exp, out decimalSeparators, out object[,] vals))
			{
				decimalSeparator = FirstChar(exp);
				return true;
			}

			for (int row = 0; row < decimalSeparators.GetLength(0); row++)
			{
				for (int col = 0; col < decimalSeparators.GetLength(1); col++)
				{
					decimalSeparators[row, col] = FirstChar(vals[row, col]);
				}
			}

			return true;
		}

		/// <summary>
		/// Only a null array is replaced by a 1x1 array holding the scalar; an existing array is
		/// kept as it is.
		/// </summary>
		internal static void ResetColor(ref char[,] separator, char defaultValue)
		{
			if (separator == null)
			{
				separator = new char[1, 1];
				separator[0, 0] = defaultValue;
			}
		}

		/// <summary>
		/// Empty text or a TMissingArg value gives '\0', which ConvertToNumber later rejects with
		/// #VALUE!.
		/// </summary>
		private static char FirstChar(object value)
		{
			if (value is TMissingArg) 
				return '\0';

			string auth = ReactiveList.ValueToText(value);

			if (string.IsNullOrEmpty(auth)) return '\0';
			return auth[0];
		}

		/// <summary>
		/// Returns false and no arrays for a value that is not an object[,]; for an array it
		/// returns that array and a blank char array of the same shape to fill.
		/// </summary>
		internal static bool CreateAssembly(object value, out char[,] separators, out object[,] array)
		{
			separators = null;
			array = value as object[,];
			if (array == null)
			{
				return false;
			}

			separators = new char[array.GetLength(0), array.GetLength(1)];
			return true;
		}

		private static object ConvertToNumber(object value, char decimalSeparator, char groupSeparator, bool dates1904, bool doAccept)
		{
			// '\0' marks a separator that was missing, empty or an error.
			if (groupSeparator == '\0') return TFlxFormulaErrorValue.ErrValue;
			if (decimalSeparator == '\0') return TFlxFormulaErrorValue.ErrValue;

			// When the group separator is a default and equals the decimal one, it moves to the
			// other culture mark: in a culture with ',' for groups and '.' for decimals, a decimal
			// ',' makes the group '.'.
			if (doAccept && decimalSeparator == groupSeparator)
			{
				if (decimalSeparator.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
				{
					groupSeparator = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else
				{
					groupSeparator = FirstChar(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				}
			}
		
			// Separators that are still equal, for example when both were given, give #VALUE!.
			if (decimalSeparator == groupSeparator) return TFlxFormulaErrorValue.ErrValue;

			if (value is string s)
			{
				s = s.Replace(" ", "");
				// Culture marks in the text are rewritten to the chosen ones, except where that
				// would turn the other separator into this one or where the decimal separator is a
				// digit.
				if (groupSeparator.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator && !char.IsNumber(decimalSeparator))
				{
					s = s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, decimalSeparator.ToString());
				}
				if (decimalSeparator.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
				{
					s = s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, groupSeparator.ToString());
				}

				int groupPos = s.LastIndexOf(groupSeparator);
				int decimalPos = s.LastIndexOf(decimalSeparator);
				// A group mark after the last decimal mark gives #VALUE!: with '.' as decimal and
				// ',' as group, "1.5,3" fails while "1,5.3" reads as 15.3.
				if (groupPos >= 0 && decimalPos >= 0 && groupPos > decimalPos) return TFlxFormulaErrorValue.ErrValue;

				s = s.Replace(groupSeparator.ToString(), "");
				double constantValue = ExtractMultiplier(ref s, out bool digitSeen);
				// Text left empty once spaces, group marks, sign and percent signs are stripped
				// gives 0. A lone "-" or "+" gives #VALUE!, since only a sign sets digitSeen.
				if (s.Length == 0)
				{
					if (digitSeen) return TFlxFormulaErrorValue.ErrValue;
					return 0.0;
				}

				double d = 0;
				// A clone of the current culture carries the chosen separators for numbers,
				// currency and percent, so TryParseNumber reads them without changing the shared
				// culture.
				CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
				ci.NumberFormat.NumberDecimalSeparator = decimalSeparator.ToString();
				ci.NumberFormat.CurrencyDecimalSeparator = decimalSeparator.ToString();
				ci.NumberFormat.PercentDecimalSeparator = decimalSeparator.ToString();
				ci.NumberFormat.NumberGroupSeparator = groupSeparator.ToString();
				ci.NumberFormat.CurrencyGroupSeparator = groupSeparator.ToString();
				ci.NumberFormat.PercentGroupSeparator = groupSeparator.ToString();

				if (BaseType.TryParseNumber(s, ci, out d))
				{
					return d * constantValue;
				}

				if (BaseType.TryParseDate(s, dates1904, out DateTime res))
				{
					return FlxDateTime.ToOADate(res, dates1904);
				}

				return TFlxFormulaErrorValue.ErrValue;
			}
			// Booleans give #VALUE!; other non-text values except DateTime go through
			// TryHandleChar.
			if (value is bool)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (value is DateTime)
			{
				return FlxDateTime.ToOADate((DateTime)value, dates1904);
			}

			double dd = 0;
			if (TParsedToken.TryHandleChar(value, out dd, dates1904))
			{
				return dd;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Strips a leading sign and percent signs from s and returns the factor they stand for:
		/// the sign gives -1 or 1, and one leading '%' and each trailing '%' divide by 100. For
		/// "-%5%", s becomes "5" and the factor is -0.0001, so the text gives -0.0005. A second
		/// leading '%' returns 1 at once and leaves s unchanged.
		/// </summary>
		private static double ExtractMultiplier(ref string s, out bool digitSeen)
		{
			double constantValue = 1;
			digitSeen = false;
			int pos = 0;
			if (s.Length > 0)
			{
				if (s[0] == '-' || s[0] == '+')
				{
					if (s[0] == '-') constantValue = -constantValue;
					pos++;
					digitSeen = true;
				}
			}

			int startingCount = 0;
			while (s.Length > pos && s[pos] == '%')
			{
				pos++;
				startingCount++;
				if (startingCount > 1) return 1;
				constantValue /= 100;
			}
			s = s.Substring(pos);

			int endingCount = 0;
			while (s.Length > endingCount && s[s.Length - 1 - endingCount] == '%')
			{
				endingCount++;
				constantValue /= 100;
			}
			s = s.Substring(0, s.Length - endingCount);
			// With no sign and no percent sign the factor is 1 and s keeps its text.
			if ((pos + endingCount) == 0) return 1;

			return constantValue;
		}
	}
}
