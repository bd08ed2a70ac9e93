/*
 * Finds the 1-based position of a value within a single-row or single-column range or array. With
 * match mode 0 it looks for an exact match; with a non-zero mode it takes the last position before
 * the scan passes the value. TryGetType reads the optional mode, then the range, then the value.
 * When the mode or the value is a matrix, the lookup is evaluated element by element into a result
 * grid. MainTeardown scans worksheet cells and, when xls.Identifier is present, reuses and records
 * earlier results; TestException scans an in-memory array.
 */
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region BecomeShutdown
	internal class BecomeShutdown: CSDemo
	{
		/// <summary>
		/// 255 is the sentinel the NotFound helpers return when no error occurred; the error checks
		/// here compare against it.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal BecomeShutdown(int ownerMask, OAuthProvider optfin, TrampolineSym cei)
			: base(ownerMask, optfin, cei)
		{

		}

		private static object EnsureEditable(object resultObj)
		{
			// Only ErrValue from the mode argument becomes ErrRef; other errors pass through.
			// Callers pass only error values, which the cast requires.
			if ((TFlxFormulaErrorValue)resultObj == TFlxFormulaErrorValue.ErrValue) return TFlxFormulaErrorValue.ErrRef;
			return resultObj;
		}

		internal override object TryGetType(ChangePassword nativeWindow, DoubleOps decimalLength, MisfireHandler appointmentState2, TEvalState asBsonDateTime, CodeTimer asBsonSymbol)
		{
			int width = 1;
			object[,] valueMatrix = null;
			object[,] placeMatrix = null;
			if (OldParameter > 2)
			{
				object placeMatrixO = nativeWindow.Reshow(decimalLength, asBsonDateTime, asBsonSymbol);
				if (placeMatrixO is TFlxFormulaErrorValue) return EnsureEditable(placeMatrixO);
				TFlxFormulaErrorValue placeMatrixErr;
				// A mode that is not a matrix must convert to an int through SetChildByRole, whose
				// error is returned unchanged.
				if (!NotFound.Search(placeMatrixO, out placeMatrix))
				{
					if (!NotFound.SetChildByRole(placeMatrixO, out width, out placeMatrixErr)) return placeMatrixErr;
				}
			}

			TCellRef min;
			TCellRef max;
			object[,] formatOut;
			// TrySend fills either min and max for a cell range or formatOut for an array. The min
			// != null test below lets array input skip the corner check.
			TFlxFormulaErrorValue col = NotFound.TrySend(nativeWindow, decimalLength, asBsonDateTime, asBsonSymbol, out min, out max, out formatOut, TFlxFormulaErrorValue.ErrNA, true);
            if (col != NoError) return col;

			// A range whose two corners differ in UseProperties or Current gives ErrRef.
			if (min != null && (min.UseProperties != max.UseProperties || min.Current != max.Current)) return TFlxFormulaErrorValue.ErrRef;

			object valueMatrixO = nativeWindow.Reshow(decimalLength, asBsonDateTime, asBsonSymbol);
			if (valueMatrixO is TFlxFormulaErrorValue) return valueMatrixO;
			// This element-wise path is taken when the value is a matrix or the mode was a matrix.
			// Both are shaped by AddColumns, and OnScriptError must accept the pair or the result
			// is ErrNA. VariablesNames supplies the grid that the loops fill.
			if (NotFound.Search(valueMatrixO, out valueMatrix) || placeMatrix != null) 
			{
				NotFound.AddColumns(ref placeMatrix, width);
				NotFound.AddColumns(ref valueMatrix, valueMatrixO);
				if (!NotFound.OnScriptError(valueMatrix, placeMatrix))
					return TFlxFormulaErrorValue.ErrNA;

				object[,] ret = NotFound.VariablesNames(valueMatrix, placeMatrix);
				if (formatOut != null)
				{
					for (int r = 0; r < ret.GetLength(0); r++)
						for (int c = 0; c < ret.GetLength(1); c++)
						{
							// An error in the value or mode element becomes that result cell and
							// the loop moves on, so one bad element does not fail the whole grid.
							valueMatrixO = NotFound.ParseTimeSpan(valueMatrix, r, c);
							if (valueMatrixO is TFlxFormulaErrorValue) 
							{
								ret[r, c] = valueMatrixO;
								continue;
							}
							object placeO = NotFound.ParseTimeSpan(placeMatrix, r, c);
							if (placeO is TFlxFormulaErrorValue) 
							{
								ret[r, c] = placeO;
								continue;
							}

							TFlxFormulaErrorValue placeErr;
							if (!NotFound.SetChildByRole(placeO, out width, out placeErr)) 
							{
								ret[r, c] = placeErr;
								continue;
							}

							ret[r, c] = NotFound.BeforeSelf(TestException(formatOut, valueMatrixO, width, decimalLength.TableName), decimalLength.TableName);
						}
				}
				else
				{
					for (int r = 0; r < ret.GetLength(0); r++)
						for (int c = 0; c < ret.GetLength(1); c++)
						{
							valueMatrixO = NotFound.ParseTimeSpan(valueMatrix, r, c);
							if (valueMatrixO is TFlxFormulaErrorValue) 
							{
								ret[r, c] = valueMatrixO;
								continue;
							}
							object placeO = NotFound.ParseTimeSpan(placeMatrix, r, c);
							if (placeO is TFlxFormulaErrorValue) 
							{
								ret[r, c] = placeO;
								continue;
							}

							TFlxFormulaErrorValue placeErr;
							if (!NotFound.SetChildByRole(placeO, out width, out placeErr)) 
							{
								ret[r, c] = placeErr;
								continue;
							}

							ret[r, c] = NotFound.BeforeSelf(MainTeardown(min.UseProperties, min.Current,min.Connection, min.Forwarders, max.Connection, max.Forwarders, valueMatrixO, width, asBsonDateTime, asBsonSymbol, false), decimalLength.TableName);
						}
				}
				return NotFound.CreateFolder(ret);
			}
			else
			{
				// Scalar path: a single lookup against the array or the cell range.
				if (formatOut != null) return TestException(formatOut, valueMatrixO, width, decimalLength.TableName);
				return MainTeardown(min.UseProperties, min.Current,min.Connection, min.Forwarders, max.Connection, max.Forwarders, valueMatrixO, width, asBsonDateTime, asBsonSymbol, false);
			}
		}

		private static bool TestIsEmpty(int before, string name)
		{
			// The cached search in MainTeardown runs for any non-zero mode. For an exact match it
			// runs only when GetRunLength is false for the value text.
			if (before != 0) return true;
			return !NotFound.GetRunLength(name);
		}

		internal static object MainTeardown(ExcelFile xls, int sheetIndex, int toTryIndex, int toTryMin, int toTryMax, int toTryMax2, object valueObj, int beforeArg, TEvalState base2, CodeTimer f2, bool allowExpandOutside)
		{
			int ignored1 = 0;
			int ignored2 = 0;
			// TheActionName adjusts the four coordinates by ref; its first two outputs are not
			// used.
			NotFound.TheActionName(ref ignored1, ref ignored2, ref toTryIndex, ref toTryMin, ref toTryMax, ref toTryMax2);

			// Unless allowExpandOutside is set, the range must be one row or one column. Rows
			// 2..10 in one column pass; a 2×2 block gives ErrNA.
			if (!allowExpandOutside && toTryIndex != toTryMax && toTryMin != toTryMax2) return TFlxFormulaErrorValue.ErrNA;

			// The longer side sets the scan direction, and a tie scans down. For rows 2..10 in
			// column 3, the spans are 8 and 0, so rows 2 to 10 are walked with toTry = 2.
			bool down = toTryMax - toTryIndex >= toTryMax2 - toTryMin;
			int toTry = down ? toTryIndex : toTryMin;
			int max = down ? toTryMax : toTryMax2;
			if (toTry - 1 > max) return TFlxFormulaErrorValue.ErrRef;

			object value = NotFound.BeforeSelf(valueObj, xls.OptionsDates1904);
			string valueStr = valueObj as string;
			bool valueIsEmpty = NotFound.GetRunLength(valueStr);

			int result;
			// A position found through Identifier's SwapPoints is returned directly, made 1-based
			// like the loop results.
			if (xls.Identifier !=null && xls.Identifier.SwapPoints(sheetIndex, toTryIndex, toTryMin, toTryMax, toTryMax2, value, false, out result))
				return result - toTry + 1;

			if (beforeArg != 0 && xls.Identifier != null)
				xls.Identifier.CheckedRead(sheetIndex, toTryIndex, toTryMin, toTryMax, toTryMax2, false);

			int prevVal = toTry;
			int prevIndex = -1;
			int findFrom = toTry;
			// With Identifier present, scanning resumes after the position AppDomainTypes returns.
			// For mode 1 or -1, UnpackTask supplies prevIndex, the fallback answer when the loop
			// finds nothing better.
			if (xls.Identifier != null && TestIsEmpty(beforeArg, valueStr))
			{
				prevVal = xls.Identifier.AppDomainTypes(sheetIndex, toTryIndex, toTryMin, toTryMax, toTryMax2, false, toTry - 1);
				findFrom = prevVal + 1;
                if (beforeArg == -1) xls.Identifier.UnpackTask(sheetIndex, toTryIndex, toTryMin, toTryMax, toTryMax2, false, value, true, out prevIndex);
                else if (beforeArg == 1) xls.Identifier.UnpackTask(sheetIndex, toTryIndex, toTryMin, toTryMax, toTryMax2, false, value, false, out prevIndex);
			}

			int firstMatch = 0;
			for (int i = findFrom; i <= max; i++)
			{
				object ofSheet = down ? xls.Adjust(sheetIndex, i, toTryMin, -1, base2, f2) : xls.Adjust(sheetIndex, toTryIndex, i, -1, base2, f2);
				// Cells that read as null are skipped and never become candidates.
				if (ofSheet == null) continue;
				object toComp = NotFound.BeforeSelf(ofSheet, xls.OptionsDates1904);

				// Cells beyond prevVal are passed to Typical, so later calls can resume after
				// them.
				if (xls.Identifier != null && i > prevVal) 
					xls.Identifier.Typical(sheetIndex, toTryIndex, toTryMin, toTryMax, toTryMax2, false, i, toComp, i, beforeArg != 0);

				TFlxFormulaErrorValue err;
				int compareResult = NotFound.InternList(toComp, value, valueStr, valueIsEmpty, beforeArg == 0, true, out err);
				// Cells that cannot be compared are skipped rather than ending the scan.
				if (err != NoError) continue;

				if (compareResult == 0 && beforeArg == 0) return i - toTry + 1;
				// In a sorted mode, the first cell on the far side of the value ends the scan and
				// the last candidate wins. With candidates at positions 1 and 2 and a passing cell
				// at position 3, the result is 2.
				if ((beforeArg > 0 && compareResult > 0) || (beforeArg < 0 && compareResult < 0)) 
				{
					if (firstMatch > 0) return firstMatch;
					if (prevIndex != -1) return prevIndex - toTry + 1;
					return TFlxFormulaErrorValue.ErrNA;
				}

				firstMatch = i - toTry + 1;
			}

			// If the scan never passed the value, the last candidate is returned only when AsFound
			// accepts its re-read cell against the value.
			if (firstMatch > 0 && beforeArg != 0)
			{
				object ret = down ? xls.Adjust(sheetIndex, toTryIndex + firstMatch - 1, toTryMin, -1, base2, f2) : xls.Adjust(sheetIndex, toTryIndex, toTryMin + firstMatch - 1, -1, base2, f2);
				if (NotFound.AsFound(ret, valueObj)) return firstMatch;
			}

			if (prevIndex != -1) return prevIndex - toTry + 1;
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal static object TestException(object[,] Person, object PrefixString, int LoginLinkText, bool Severity)
		{
			// Only a single-row or single-column array can be searched; anything with more than
			// one row and more than one column gives ErrNA.
			if (Person.GetLength(0) > 1 && Person.GetLength(1) > 1) return TFlxFormulaErrorValue.ErrNA;
			// main picks the dimension to walk. A 1×5 array gives main 1 and walks five columns; a
			// 5×1 or 1×1 array walks rows.
			int main = Person.GetLength(0) <= 1 ? 1 : 0;

			object adjusted = NotFound.BeforeSelf(PrefixString, Severity);

			string prefixStr = PrefixString as string;
			bool IsEmpty = NotFound.GetRunLength(prefixStr);

			for (int i = 0; i < Person.GetLength(main); i++)
			{
				TFlxFormulaErrorValue err;
				int compareResult = (main == 0)? NotFound.InternList(NotFound.BeforeSelf(Person[i, 0], Severity), adjusted, prefixStr, IsEmpty, LoginLinkText == 0, true, out err):
					NotFound.InternList(NotFound.BeforeSelf(Person[0, i], Severity), adjusted, prefixStr, IsEmpty, LoginLinkText == 0, true, out err);

				if (err != NoError) continue;

				if (compareResult == 0 && LoginLinkText == 0) return i + 1;
				if ((LoginLinkText > 0 && compareResult > 0) || (LoginLinkText < 0 && compareResult < 0)) 
				{
					// i is 0-based here, so returning i gives the 1-based position of the previous
					// element.
					if (i > 0) return i;
					return TFlxFormulaErrorValue.ErrNA;
				}
			}

			// When no value passes the target in a sorted lookup, the last element is the answer,
			// provided there is at least one element.
			if (LoginLinkText != 0 && Person.GetLength(main) > 0) return Person.GetLength(main);

			return TFlxFormulaErrorValue.ErrNA;
		}
	}
	#endregion
}
