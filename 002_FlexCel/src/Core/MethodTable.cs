/*
 * Converts text to a number using given decimal and group separators, or the current culture's
 * when those arguments are omitted. Arguments are popped in reverse: the group separator comes
 * first, then the decimal separator, then the value. If any of the three is an array, the result
 * is an array sized to the largest dimensions, and ExtractOrderBy converts each cell with its own
 * separators.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class MethodTable : TFunctionToken
	{
		internal MethodTable(int IsProbingOnly, TParsedTokenKind IsStaticCache, TFunctionAndCache CursorId)
			: base(IsProbingOnly, IsStaticCache, CursorId)
		{
		}

		internal override object Evaluate(TParsedTokenList MultipleEntry, TFormulaCellContext ReadingMode, TRangeAggregator IsFixedSize, TEvalState SpecialFolders, TEvaluationId FileSummaries)
		{
			char cDecSep;
			char[,] ItemBulk = null;

			char cGroupSep;
			char[,] DeviceScale = null;
			// Set only when the group separator is omitted. ExtractOrderBy then swaps a clashing
			// group separator for the culture's other one instead of failing.
			bool bNameArgumentAnywhere = false;

			object oDecSep = null;
			object oGroupSep = null;

			// A failing separator argument becomes '\0', which ExtractOrderBy rejects with
			// #VALUE!. Its error object is kept and returned later.
			if (FArgCount > 2)
			{
				if (!ParentChain(MultipleEntry, ReadingMode, SpecialFolders, FileSummaries, out cGroupSep, out DeviceScale, out oGroupSep))
				{
					DeviceScale = null;
					cGroupSep = '\0';
				}
			}
			else
			{
				cGroupSep = AsObservable(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				bNameArgumentAnywhere = true;
			}

			if (FArgCount > 1)
			{
				if (!ParentChain(MultipleEntry, ReadingMode, SpecialFolders, FileSummaries, out cDecSep, out ItemBulk, out oDecSep))
				{
					ItemBulk = null;
					cDecSep = '\0';
				}
			}
			else
			{
				cDecSep = AsObservable(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			}

			object obj = MultipleEntry.EvaluateNext(ReadingMode, SpecialFolders, FileSummaries);
			if (obj is TFlxFormulaErrorValue) return obj;
            // The value is read before separator errors are returned, so every argument is
            // consumed. The value's own error wins, then the decimal separator's, then the group
            // separator's.
            if (oDecSep != null) return oDecSep;
            if (oGroupSep != null) return oGroupSep;

            object[,] Result;
			object[,] oObj;

			// The array path is taken when the value or either separator is an array. A scalar
			// separator is used for every cell.
			if (TParsedToken.TestPrimary(obj, out oObj) || ItemBulk != null || DeviceScale != null)
			{
				ReadFieldType(ref oObj, ref ItemBulk, ref DeviceScale, obj, cDecSep, cGroupSep, out Result);

				for (int row = 0; row < Result.GetLength(0); row++)
				{
					for (int col = 0; col < Result.GetLength(1); col++)
					{
						object o;
						char cThisDecSep;
						char cThisGroupSep;
						// A cell is converted only when the value lookup and both separator
						// lookups return true.
						if (TParsedToken.ReturnNode(ref Result, ref oObj, row, col, out o) && 
							TParsedToken.MapCreator(ref Result, ref ItemBulk, row, col, out cThisDecSep) &&
							TParsedToken.MapCreator(ref Result, ref DeviceScale, row, col, out cThisGroupSep))
						{
							Result[row, col] = ExtractOrderBy(o, cThisDecSep, cThisGroupSep, ReadingMode.Dates1904, bNameArgumentAnywhere);
						}
					}
				}

				return TParsedToken.SetFullName(Result);
			}

			return ExtractOrderBy(obj, cDecSep, cGroupSep, ReadingMode.Dates1904, bNameArgumentAnywhere);
		}

		/// <summary>
		/// Raises the counts to at least 1 and at least the array's size. For example, counts of
		/// 1x3 with a 2x1 array become 2x3.
		/// </summary>
		internal static void ChangeData(char[,] ColorProvider, ref int DataMore, ref int DirectionValue)
		{
			if (DataMore < 1) DataMore = 1;
			if (DirectionValue < 1) DirectionValue = 1;

			if (ColorProvider == null) return;

			if (ColorProvider.GetLength(0) > DataMore) DataMore = ColorProvider.GetLength(0);
			if (ColorProvider.GetLength(1) > DirectionValue) DirectionValue = ColorProvider.GetLength(1);
		}

		/// <summary>
		/// A null separator array becomes a 1x1 array holding the scalar separator. Result then
		/// takes the largest row and column counts of the value and both separator arrays.
		/// </summary>
		private void ReadFieldType(ref object[,] DonorFlag, ref char[,] HasFields0, ref char[,] HasFields1, object ConvCode, char cDecSep, char cGroupSep,
			out object[,] Result)
		{
			TParsedToken.SetName(ref DonorFlag, ConvCode);
			ReadCol(ref HasFields0, cDecSep);
			ReadCol(ref HasFields1, cGroupSep);

			int nRows = 1;
			int nCols = 1;
			TParsedToken.GetMethod(DonorFlag, ref nRows, ref nCols);
			ChangeData(HasFields0, ref nRows, ref nCols);
			ChangeData(HasFields1, ref nRows, ref nCols);

			Result = new object[nRows, nCols];
		}

		/// <summary>
		/// Reads one separator argument. An error value returns false and is handed back through
		/// CompletionTime. An array fills CloseInput with each element's first character, and any
		/// other value sets Issued.
		/// </summary>
		private bool ParentChain(TParsedTokenList AppliesTo, TFormulaCellContext ExpandedIcon, TEvalState Decimal2, TEvaluationId Plugin, out char Issued, out char[,] CloseInput, out object CompletionTime)
		{
			CompletionTime = null;
			CloseInput = null;
			Issued = '\0';

			object oSep = AppliesTo.EvaluateNext(ExpandedIcon, Decimal2, Plugin);
			if (oSep is TFlxFormulaErrorValue)
			{
				CompletionTime = oSep;
				return false;
			}

			object[,] oObj;
			if (CreateWikiPage(oSep, out CloseInput, out oObj))
			{
				for (int row = 0; row < CloseInput.GetLength(0); row++)
				{
					for (int col = 0; col < CloseInput.GetLength(1); col++)
					{
						CloseInput[row, col] = AsObservable(oObj[row, col]);
					}
				}
			}
			else
			{
				Issued = AsObservable(oSep);
			}

			return true;
		}

		internal static void ReadCol(ref char[,] PauseRequested, char Comparison)
		{
			if (PauseRequested == null)
			{
				PauseRequested = new char[1, 1];
				PauseRequested[0, 0] = Comparison;
			}
		}

		/// <summary>
		/// Gives the first character of the value's text. DatabaseOpener values and empty text give
		/// '\0'.
		/// </summary>
		private static char AsObservable(object JoinExpression)
		{
			if (JoinExpression is DatabaseOpener) return '\0';
			string s = ReactiveList.ValueToText(JoinExpression);
			if (string.IsNullOrEmpty(s)) return '\0';

			return s[0];
		}

		/// <summary>
		/// Returns true only for a 2D object array, paired with an unfilled char array of the same
		/// size.
		/// </summary>
		internal static bool CreateWikiPage(object OpenRecent, out char[,] TwitterSearch, out object[,] IsNewSlot)
		{
			IsNewSlot = null;
			TwitterSearch = null;

			IsNewSlot = OpenRecent as object[,];
			if (IsNewSlot == null) return false;
			TwitterSearch = new char[IsNewSlot.GetLength(0), IsNewSlot.GetLength(1)];

			return true;
		}

		/// <summary>
		/// Text has its spaces removed and is checked, then stripped of group separators and
		/// percent signs. It is parsed as a number with the given separators, or as a date if that
		/// fails. A DateTime gives its serial number, a bool gives #VALUE!, and other values go
		/// through TryHandleChar.
		/// </summary>
		private static object ExtractOrderBy(object MyLookup, char CurrentResults, char CellEditor, bool TheBool1, bool OriginalString)
		{
			if (CellEditor == '\0') return TFlxFormulaErrorValue.ErrValue;
			if (CurrentResults == '\0') return TFlxFormulaErrorValue.ErrValue;
			
			// The new group separator is the culture's decimal separator if the clash is with the
			// culture's group separator. Otherwise it is the culture's group separator.
			if (OriginalString && CurrentResults == CellEditor)
			{
				if(CurrentResults.ToString() == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
				{
					CellEditor = AsObservable(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else
				{
					CellEditor = AsObservable(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				}
			}

			if (CurrentResults == CellEditor) return TFlxFormulaErrorValue.ErrValue;

			string s = MyLookup as string;
			if (s != null)
			{
				s = s.Replace(" ", "");
				if (CellEditor.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
					&& !Char.IsNumber(CurrentResults))
				{
					//Set decimal sep.
					s = s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, CurrentResults.ToString());
				}

				if (CurrentResults.ToString() != System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
				{
					s = s.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, CellEditor.ToString());
				}

				// Example: "1.234,5" with decimal ',' and group '.', under a culture using '.' for
				// decimals and ',' for groups. Neither replacement above applies. The last '.'
				// (index 1) comes before the last ',' (index 5), so the check passes, and removing
				// '.' leaves "1234,5", which parses as 1234.5.
				int CellEditorIndex = s.LastIndexOf(CellEditor);
				int CurrentResultsIndex = s.LastIndexOf(CurrentResults);

				if (CellEditorIndex >= 0 && CurrentResultsIndex >= 0)
				{
					if (CellEditorIndex > CurrentResultsIndex) return TFlxFormulaErrorValue.ErrValue;
				}
				s = s.Replace(CellEditor.ToString(), "");


				// Text left empty, such as "" or "-", yields 0.
				double Percent = CreateTraceLog(ref s);
				if (s.Length == 0) return 0;

                double d = 0;
                // CurrentCulture may be read-only, so a clone takes the given separators for
                // number, currency and percent formats.
                CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                ci.NumberFormat.NumberDecimalSeparator = CurrentResults.ToString();
                ci.NumberFormat.CurrencyDecimalSeparator = CurrentResults.ToString();
                ci.NumberFormat.PercentDecimalSeparator = CurrentResults.ToString();

                ci.NumberFormat.NumberGroupSeparator = CellEditor.ToString();
                ci.NumberFormat.CurrencyGroupSeparator = CellEditor.ToString();
                ci.NumberFormat.PercentGroupSeparator = CellEditor.ToString();

                if (BaseType.RestartProcess(s, ci, out d))
                    return d * Percent;

                if (BaseType.Diamond(s, TheBool1, out DateTime dt))
                    return FlxDateTime.ToOADate(dt, TheBool1);
                return TFlxFormulaErrorValue.ErrValue;
			}
			else if (MyLookup is bool)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (MyLookup is DateTime)
			{
				return FlxDateTime.ToOADate((DateTime)MyLookup, TheBool1);
			}
			
			double dObj = 0;
			if (TParsedToken.TryHandleChar(MyLookup, out dObj, TheBool1)) return dObj;
			
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Strips an optional leading sign, at most one percent sign after it, and any trailing
		/// percent signs. It returns the multiplier: -1 for a minus sign, divided by 100 for each
		/// percent sign. For example, "-%50" gives -0.01 and leaves "50", and "12.5%" gives 0.01
		/// and leaves "12.5". A second leading percent sign returns 1 without changing the text.
		/// </summary>
		private static double CreateTraceLog(ref string TargetPort)
		{
			double nPercent = 1;

			int iOffset = 0;
			if (TargetPort.Length > 0)
			{
				if (TargetPort[0] == '-' || TargetPort[0] == '+')
				{
					if (TargetPort[0] == '-') nPercent = -nPercent;
					iOffset++;
				}
			}

			int nPercentCount = 0;
			while (iOffset < TargetPort.Length && TargetPort[iOffset] == '%')
			{
				iOffset++;
				nPercentCount++;
				if (nPercentCount > 1) return 1;
				nPercent /= 100;
			}
			TargetPort = TargetPort.Substring(iOffset);

			int iEndOffset = 0;
			while (TargetPort.Length > 0 && TargetPort[TargetPort.Length - 1 - iEndOffset] == '%')
			{
				iEndOffset++;
				nPercent /= 100;
			}
			TargetPort = TargetPort.Substring(0, TargetPort.Length - iEndOffset);

			if (iOffset + iEndOffset == 0) return 1;
			return nPercent;
		}
	}
}
