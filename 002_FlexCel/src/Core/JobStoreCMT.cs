/*
 * Turns text into a number using chosen decimal and group separators, and falls back to the
 * current culture's separators when those arguments are missing. Evaluate reads any group
 * separator, then any decimal separator, then the value. If any of them is an array, FromSlaveOk
 * sizes a result and each cell is converted on its own. KeyDown1 maps the culture's separators
 * onto the chosen ones, strips group separators, lets StaticMethod remove a sign and percent
 * signs, and parses the rest as a number or a date.
 */
using System;

using FlexCel.Core;
namespace FlexCel.Core
{
	internal sealed class JobStoreCMT: TFunctionToken
	{
		internal JobStoreCMT(int Usings, TParsedTokenKind PaintBrushes, TFunctionAndCache Keyboard)
			: base (Usings, PaintBrushes, Keyboard)
		{
		}

		internal override object Evaluate(TParsedTokenList LogToConsole, TFormulaCellContext ExceptionText, TRangeAggregator Chrome, TEvalState EventHubName, TEvaluationId Channel)
		{
			char decimalSep;
			char groupSep;

			// gSepAr collects per-cell decimal separators and dSepAr collects per-cell group
			// separators; each stays null unless its argument is an array.
			char[,] gSepAr = null;
			char[,] dSepAr = null;
			// True only when the group separator comes from the culture; KeyDown1 then resolves a
			// clash with the decimal separator instead of failing.
			bool isValueModifier = false;

			object gSepErr = null;
			object dSepErr = null;

			// When a separator argument evaluates to an error, its scalar becomes '\0' and the
			// error is kept so it can be returned after the value is read.
			if (FArgCount > 2) 
			{
				if (!AddWhitespace(LogToConsole, ExceptionText, EventHubName, Channel, out groupSep, out dSepAr, out dSepErr))
				{
					dSepAr = null;
					groupSep = '\0';
				}
			}
			else
			{
				groupSep = SetToInvalid(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				isValueModifier = true;
			}

			if (FArgCount > 1) 
			{
				if (!AddWhitespace(LogToConsole, ExceptionText, EventHubName, Channel, out decimalSep, out gSepAr, out gSepErr))
				{
					gSepAr = null;
					decimalSep = '\0';
				}
			}
			else
			{
				decimalSep = SetToInvalid(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			}


			object o = LogToConsole.EvaluateNext(ExceptionText, EventHubName, Channel);
			if (o is TFlxFormulaErrorValue) return o;

			// Separator errors are checked only after the value, so an error in the value wins,
			// and the decimal separator's error is returned before the group separator's.
			if (gSepErr != null) return gSepErr;
			if (dSepErr != null) return dSepErr;

			object[,] res, valArr;
			if (TParsedToken.GetCurFile(o, out valArr) || gSepAr != null || dSepAr != null)
			{
				// Example: a 3x1 value array with a 1x2 decimal separator array gives a 3x2
				// result, and a separator given as a single character is wrapped in a 1x1 array.
				FromSlaveOk(ref valArr, ref gSepAr, ref dSepAr, o, decimalSep, groupSep, out res);

				for (int i = 0; i < res.GetLength(0); i++)
					for (int j = 0; j < res.GetLength(1); j++)
					{
						object arg;
						char gSepCell, dSepCell;
						if (TParsedToken.ProcessLine(ref res, ref valArr, i, j, out arg) &&
							TParsedToken.Recycle(ref res, ref gSepAr, i, j, out gSepCell) &&
							TParsedToken.Recycle(ref res, ref dSepAr, i, j, out dSepCell))
						{
							res[i, j] = KeyDown1(arg, gSepCell, dSepCell, ExceptionText.Dates1904, isValueModifier);
						}
					}

				return (TParsedToken.SetFullName(res));
			}

			return KeyDown1(o, decimalSep, groupSep, ExceptionText.Dates1904, isValueModifier);
		}

		internal static void DropIndex(char[,] IsFiltering, ref int TheProperty, ref int HasAutoIncPK)
		{
			if (TheProperty < 1) TheProperty = 1;
			if (HasAutoIncPK < 1) HasAutoIncPK = 1;
			if (IsFiltering == null) return;

			if (IsFiltering.GetLength(0) > TheProperty) TheProperty = IsFiltering.GetLength(0);
			if (IsFiltering.GetLength(1) > HasAutoIncPK) HasAutoIncPK = IsFiltering.GetLength(1);
		}

		private void FromSlaveOk(ref object[,] OptionTwo, ref char[,] Restore, ref char[,] Stepper, object FormId, char SysInfo, char Unfold, out object[,] Separator)
		{
			TParsedToken.SetName(ref OptionTwo, FormId);
			Unsubscribe(ref Restore, SysInfo);
			Unsubscribe(ref Stepper, Unfold);

			int cols = 1;
			int rows = 1;

			TParsedToken.WriteVariables(OptionTwo, ref rows, ref cols);
			DropIndex(Restore, ref rows, ref cols);
			DropIndex(Stepper, ref rows, ref cols);

			Separator = new object[rows, cols];

		}

		/// <summary>
		/// Reads one separator argument. An error comes back through DoubleProperty with false, an
		/// array fills Restaurants per element, and anything else sets Outputs.
		/// </summary>
		private bool AddWhitespace(TParsedTokenList EndRegex, TFormulaCellContext AsBytes, TEvalState StartTimeUtc, TEvaluationId ActiveDocument, out char Outputs, out char[,] Restaurants, out object DoubleProperty)
		{
			DoubleProperty = null;
			Restaurants = null;
			Outputs = '\0';

			object gSepObj = EndRegex.EvaluateNext(AsBytes, StartTimeUtc, ActiveDocument);
			if (gSepObj is TFlxFormulaErrorValue)
			{
				DoubleProperty = gSepObj;
				return false;
			}
			object[,] gVals;
			if (CheckCount(gSepObj, out Restaurants, out gVals))
			{
				for (int i = 0; i < Restaurants.GetLength(0); i++)
					for (int j = 0; j < Restaurants.GetLength(1); j++)
						Restaurants[i,j] = SetToInvalid(gVals[i,j]);
			}
			else Outputs = SetToInvalid(gSepObj);
			return true;
		}

		internal static void Unsubscribe(ref char[,] AsRegex, char BehaviorTypes)
		{
			if (AsRegex == null)
			{
				AsRegex = new char[1,1];
				AsRegex[0,0] = BehaviorTypes;
			}
		}

		/// <summary>
		/// Only the first character of the value's text counts, so ",." gives ','. A BarCommand or
		/// empty text gives '\0', which KeyDown1 rejects.
		/// </summary>
		private static char SetToInvalid(object Members)
		{
			if (Members is BarCommand) return '\0';
			string s = ReactiveList.ValueToText(Members);
			if (String.IsNullOrEmpty(s)) return '\0';
			return s[0];
		}

		internal static bool CheckCount(object ActiveElements, out char[,] HasSetter, out object[,] NameSuffix)
		{
			NameSuffix = null;
			HasSetter = null;
			NameSuffix = ActiveElements as object[,];
			if (NameSuffix == null) return false;

			HasSetter = new char[NameSuffix.GetLength(0), NameSuffix.GetLength(1)];
			return true;

		}

		private static object KeyDown1(object NoConflicts, char EndDateTime, char XOffset, bool ReadRole, bool Statistics)
		{
			if (XOffset == 0) return TFlxFormulaErrorValue.ErrValue;
			if (EndDateTime == 0) return TFlxFormulaErrorValue.ErrValue;

			// Example: in a culture with group ',' and decimal '.', passing ',' as the decimal
			// separator without a group argument makes both separators ','. Since that equals the
			// culture's group separator, the group separator becomes '.'.
			if (Statistics) //special case, a single char that means both.
			{
				if (EndDateTime == XOffset)
				{
					if (EndDateTime.ToString() == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
					{
						XOffset = SetToInvalid(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
					}
					else
					{
						XOffset = SetToInvalid(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
					}

				}
			}
			if (EndDateTime == XOffset) return TFlxFormulaErrorValue.ErrValue; //since we don't update this when !isValueModifier, we can safely do this here.

			string text = NoConflicts as string;

			if (text != null) 
			{
				text = text.Replace(" ", "");
				// When the chosen separators differ from the culture's, the culture's decimal and
				// group characters in the text are rewritten to the chosen ones before the order
				// check below.
				if (XOffset.ToString()!= System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator && !char.IsNumber(EndDateTime))  //allow thousand separator to be a dot or a comma depending on system config.
				{
					text = text.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, EndDateTime.ToString());
				}
				if (EndDateTime.ToString() != System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
				{
					text = text.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, XOffset.ToString());
				}

				int lastPoint = text.LastIndexOf(XOffset);
				int lastComma = text.LastIndexOf(EndDateTime);

				// In a culture with group ',' and decimal '.', choosing decimal ',' and group '.'
				// lets "1.234,5" pass and become "1234,5". With the same choice, "1,234.5" gives
				// the value error because a group separator follows the last decimal separator.
				if (lastPoint >= 0 && lastComma >= 0  && lastPoint > lastComma) return TFlxFormulaErrorValue.ErrValue;
				text = text.Replace(XOffset.ToString(), ""); //thousand separator.

				bool isMultiline;
				double times = StaticMethod(ref text, out isMultiline);
				// If nothing remains after StaticMethod, a lone sign gives the value error, while
				// empty or percent-only text gives 0.
				if (text.Length == 0) 
				{
					if (isMultiline) return TFlxFormulaErrorValue.ErrValue;
					return 0;
				}

				double val = 0;
				DateTime date;

				// The current culture is cloned to get a writable copy, whose separators are set
				// to the chosen ones for TryParseNumber.
				System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
				ci.NumberFormat.NumberDecimalSeparator = EndDateTime.ToString();
				ci.NumberFormat.CurrencyDecimalSeparator = EndDateTime.ToString();
				ci.NumberFormat.PercentDecimalSeparator = EndDateTime.ToString();

				ci.NumberFormat.NumberGroupSeparator = XOffset.ToString();
				ci.NumberFormat.CurrencyGroupSeparator = XOffset.ToString();
				ci.NumberFormat.PercentGroupSeparator = XOffset.ToString();

				if (BaseType.TryParseNumber(text, ci, out val)) return val * times;
				if (BaseType.TryParseDate(text, ReadRole, out date)) return FlxDateTime.ToOADate(date, ReadRole);

				return TFlxFormulaErrorValue.ErrValue;
			}

			if (NoConflicts is bool) return TFlxFormulaErrorValue.ErrValue;
			if (NoConflicts is DateTime) return FlxDateTime.ToOADate((DateTime)NoConflicts, ReadRole);

			double dval = 0;
			if (TParsedToken.CheckIdle(NoConflicts, out dval, ReadRole)) return dval;

			return TFlxFormulaErrorValue.ErrValue;

		}

		/// <summary>
		/// Strips one leading sign and any percent signs and returns the multiplier they imply:
		/// "-50%" becomes "50" with -0.01, so KeyDown1 returns -0.5. Multiline reports whether a
		/// sign was found.
		/// </summary>
		private static double StaticMethod(ref string CommandLine, out bool Multiline)
		{
			double times = 1;
			Multiline = false;
			int i = 0;
			if (CommandLine.Length > 0) 
			{
				if (CommandLine[0] == '-' || CommandLine[0] == '+') 
				{
					if (CommandLine[0] == '-') times = -times;
					++i;
					Multiline = true;
				}
			}

			int percents = 0;
			while (CommandLine.Length > i && CommandLine[i] == '%') 
			{
				++i;
				++percents;
				if (percents > 1) return 1;
				times /= 100;
			}

			CommandLine = CommandLine.Substring(i);
			int j = 0;
			while (CommandLine.Length > j && CommandLine[CommandLine.Length - 1 - j] == '%') 
			{
				++j;
				times /= 100;
			}
			CommandLine = CommandLine.Substring(0, CommandLine.Length - j);
			if (i + j == 0) return 1;

			return times;

		}
	}
}
