/*
 * Returns an element, a row, a column or a whole block, taken either from an array or from one of
 * a list of cell ranges. The choice is made by a row number, an optional column number and an
 * optional range number. TryGetType returns values. GetSetting3 passes true for resultNotArray, so
 * reference input yields TCellRef or TCellRef[] results and array input gives ErrRef. GetInstance
 * reads the arguments and spreads array-valued numbers into a grid, and FormatObject resolves each
 * single pair. A zero number selects a whole row or column.
 */
using System;

using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region CloseFn
	internal class CloseFn: CSDemo
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal CloseFn(int ownerMask, OAuthProvider optfin, TrampolineSym cei)
			: base(ownerMask, optfin, cei)
		{

		}

		internal override object TryGetType(ChangePassword nativeWindow, DoubleOps decimalLength, MisfireHandler appointmentState2, TEvalState asBsonDateTime, CodeTimer asBsonSymbol)
		{
			return GetInstance(nativeWindow, decimalLength, appointmentState2, asBsonDateTime, ref asBsonSymbol, false);
		}

		internal override object GetSetting3(ChangePassword paramValue, DoubleOps jobTask2, TEvalState frameFactoryCreator, CodeTimer goo)
		{
			return GetInstance(paramValue, jobTask2, PossibleMatch.FIsParam, frameFactoryCreator, ref goo, true);
		}

		[return:Alias("TFormulaValue")]
		private object GetInstance(ChangePassword nativeWindow, DoubleOps decimalLength, MisfireHandler appointmentState2, TEvalState asBsonDateTime, ref CodeTimer asBsonSymbol, bool resultNotArray)
		{
			int width = 1;
			// The range number is read first, then the column number, then the row number, each
			// only when the argument count reaches it.
			if (OldParameter > 3)
			{
				object widthO = nativeWindow.Reshow(decimalLength, asBsonDateTime, asBsonSymbol);
				if (widthO is TFlxFormulaErrorValue) return widthO;
				TFlxFormulaErrorValue widthErr;
				if (!NotFound.GetSomeList(widthO, out width, out widthErr)) return widthErr;
			}

			// An omitted column number is carried as a FoodTypeInfo, which TestPlaceObj turns into
			// -1.
			object[,] place = new object[,] {{FoodTypeInfo.BlockCaret}};
			if (OldParameter > 2)
			{
				object placeO = nativeWindow.Reshow(decimalLength, asBsonDateTime, asBsonSymbol);
				if (placeO is TFlxFormulaErrorValue) return placeO;
				place = GetTargetUrl(placeO);
			}

			object valueO = nativeWindow.Reshow(decimalLength, asBsonDateTime, asBsonSymbol);
			if (valueO is TFlxFormulaErrorValue) return valueO;
			object[,] value = GetTargetUrl(valueO);

			ParserService formats=null;
			object[,] formatOut=null;
			// TestIsNumber yields either formats, a list of cell ranges, or formatOut, an array.
			// FormatObject chooses its branch by whether formatOut is null.
			TFlxFormulaErrorValue numberErr = NotFound.TestIsNumber(nativeWindow, decimalLength, asBsonDateTime, asBsonSymbol, out formats, out formatOut, TFlxFormulaErrorValue.ErrRef, true, true, true);
			if (numberErr != NoError) return numberErr;

			// Numbers broadcast across the grid. A 3×1 row-number array with a 1×2 column-number
			// array gives a 3×2 grid, where cell (r,c) pairs value[r,0] with place[0,c].
			int rows = Math.Max(place.GetLength(0), value.GetLength(0));
			int cols = Math.Max(place.GetLength(1), value.GetLength(1));
			if (rows == 1 && cols == 1) return FormatObject(decimalLength, appointmentState2, asBsonDateTime, asBsonSymbol, resultNotArray, formatOut, width, value[0, 0], place[0,0], formats, false);

			object[,] ret = new object[rows, cols];
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
				{
					int rValue = value.GetLength(0) == 1 ? 0 : r;
					int cValue = value.GetLength(1) == 1 ? 0 : c;
					int rPlace = place.GetLength(0) == 1 ? 0 : r;
					int cPlace = place.GetLength(1) == 1 ? 0 : c;

					// A dimension that is neither 1 nor as long as the grid leaves the extra cells
					// as ErrNA. For example, a 2×1 input and a 3×1 input give ErrNA in row 3.
					if (rValue >= value.GetLength(0) || cValue >= value.GetLength(1) || rPlace >= place.GetLength(0) || cPlace >= place.GetLength(1))
						ret[r, c] = TFlxFormulaErrorValue.ErrNA;
					else
						ret[r,c] = FormatObject(decimalLength, appointmentState2, asBsonDateTime, asBsonSymbol, resultNotArray, formatOut, width, value[rValue, cValue], place[rPlace, cPlace], formats, true);
				}
			return NotFound.CreateFolder(ret);
		}

		private object[,] GetTargetUrl(object patternProvider)
		{
			object[,] ret = patternProvider as object[,];
			if (ret == null)
			{
				ret = new object[1, 1];
				ret[0, 0] = patternProvider;
			}
			return ret;
		}

		[return:Alias("TFormulaValue")]
		private object FormatObject(DoubleOps decimalLength, MisfireHandler appointmentState2, TEvalState asBsonDateTime, CodeTimer asBsonSymbol, bool resultNotArray, object[,] formatOut, int width, object valueObj, object placeObj, ParserService formats, bool ignorePlaceErrors)
		{
			int valuePos;
			TFlxFormulaErrorValue valueErr = TestPlaceObj(valueObj, out valuePos);
			if (valueErr != NoError) return valueErr;

			int place;
			TFlxFormulaErrorValue placeErr = TestPlaceObj(placeObj, out place);
			if (placeErr != NoError) return placeErr;

			// With fewer than 3 arguments, the single number may select a column instead; the
			// shape decides this below.
			bool defaultPlace = OldParameter < 3;

			if (ignorePlaceErrors)
			{
				// Inside a broadcast grid, zero and negative numbers are raised to 1, so an
				// element never expands into a whole row or column.
				if (valuePos <= 0) valuePos = 1;
				if (place <= 0) place = 1;
			}


			if (formatOut != null)
			{
				// An array has no range number and cannot yield a reference, so either request
				// gives ErrRef.
				if (width != 1 || resultNotArray) return TFlxFormulaErrorValue.ErrRef;
				if (defaultPlace || (ignorePlaceErrors && place < 0))
				{
					// Default column on an array with several columns: a single row treats the
					// number as a column, so {10,20,30} with 2 gives 20. A taller block takes
					// column 0 (the whole row), or column 1 inside a grid. A single-column array
					// uses column 1.
					if (formatOut.GetLength(1) != 1)
					{
						if (formatOut.GetLength(0) == 1)
						{
							place = valuePos;
							valuePos = 1;
						}
						else
							place = ignorePlaceErrors ? 1 : 0;

					}
					else
						place = 1;
				}

				if (valuePos < 0) valuePos = 0;
				if (place < 0) place = 0;
				// Zero means whole. Both zero returns the array; row 0 returns column place
				// through GetRuleSet; column 0 returns row valuePos through ToHexString.
				if (valuePos == 0) 
				{
					if (place == 0) return formatOut;
					return GetRuleSet(formatOut, place);
				}
				if (place == 0) return ToHexString(formatOut, valuePos);

				if (valuePos > formatOut.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
				if (place > formatOut.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
				return formatOut[valuePos - 1, place - 1];
			}
			else
			{
				if (width < 1 || width > formats.OldNode) return TFlxFormulaErrorValue.ErrRef;
				// The list is addressed from its end: with OldNode 3, range number 1 reads
				// formats[2].
				width = formats.OldNode - width;
				TCellRef min=formats[width][0];
				TCellRef max=formats[width][1];

				if (min.UseProperties != max.UseProperties || min.Current != max.Current) return TFlxFormulaErrorValue.ErrRef;
				
				if (defaultPlace)
				{
					// Default column on a range spanning several columns: the range must be a
					// single row with a non-negative number, which then selects the column.
					// Otherwise the result is ErrRef.
					if (min.Forwarders != max.Forwarders)
					{
						if (min.Connection != max.Connection || valuePos < 0) return TFlxFormulaErrorValue.ErrRef;
						place = valuePos;
						valuePos = 1;
					}
					else
						place = 1;

				}

				if (valuePos < 0) valuePos = 0;
				if (valuePos > max.Connection - min.Connection + 1) return TFlxFormulaErrorValue.ErrRef;
				if (place > max.Forwarders - min.Forwarders + 1) return TFlxFormulaErrorValue.ErrRef;

				// When both numbers are positive, one cell is chosen. It is returned as a TCellRef
				// when resultNotArray is set, otherwise read with Adjust.
				if (valuePos > 0 && place > 0)
				{
					int down = min.Connection + valuePos - 1;
					int over = min.Forwarders + place - 1;
					if (resultNotArray) return new TCellRef(min.UseProperties, min.Current, down, over);
					return min.UseProperties.Adjust(min.Current, down, over, -1, asBsonDateTime, asBsonSymbol);
				}
				else if (valuePos > 0)
				{
					// With only a row given, min and max are narrowed to that row across all the
					// range's columns; the column-only case below works the same way.
					int down = min.Connection + valuePos - 1;
					min.Connection = down;
					max.Connection = down;
				}
				else if (place > 0)
				{
					int over = min.Forwarders + place - 1;
					min.Forwarders = over;
					max.Forwarders = over;
				}

				// In reference mode, the two corners are returned as an array; otherwise
				// PeekUpperChar reads the narrowed block.
				if (resultNotArray) return new TCellRef[] {min, max};

				return appointmentState2.PeekUpperChar(decimalLength, min.UseGrouping, min.Current, max.Current, min.Connection, min.Forwarders, max.Connection, max.Forwarders, asBsonDateTime, asBsonSymbol);
			}
		}


		private TFlxFormulaErrorValue TestPlaceObj(object placeObj, out int place)
		{
			place = -1;
			// Any FoodTypeInfo counts as no number and leaves -1; an error value is passed back
			// unchanged.
			if (placeObj is FoodTypeInfo) return NoError;
			if (placeObj is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)placeObj;
			TFlxFormulaErrorValue placeErr;
			if (!NotFound.GetSomeList(placeObj, out place, out placeErr)) return placeErr;

			return NoError;
		}

		private object ToHexString(object[,] bnNegate, int width)
		{
			// Copies the 1-based row width into a 1×n array; callers pass only positive numbers.
			if (width > bnNegate.GetLength(0)) return TFlxFormulaErrorValue.ErrRef;
			object[,] ret = new object[1, bnNegate.GetLength(1)];
			for (int c = 0; c < ret.GetLength(1); c++)
				ret[0,c] = bnNegate[(width - 1), c];
			
			return ret;
		}

		private object GetRuleSet(object[,] regexControl, int place)
		{
			// Copies the 1-based column place into an n×1 array.
			if (place > regexControl.GetLength(1)) return TFlxFormulaErrorValue.ErrRef;
			object[,] ret = new object[regexControl.GetLength(0), 1];
			for (int r = 0; r < ret.GetLength(0); r++)
				ret[r,0] = regexControl[r, (place - 1)];

			return ret;
		}
	}
	#endregion

}
