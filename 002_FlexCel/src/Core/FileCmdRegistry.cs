/*
 * Implements a set of spreadsheet formula functions as token classes that evaluate against a
 * parsed token list. Each Evaluate takes its arguments from aRoute with EvaluateNext, last
 * argument first, and returns any error value it meets straight away. It then works out a number,
 * an array or a cell reference. When aResponse.CurrentSearch is set, several functions combine
 * their arguments cell by cell into an array result instead of returning one scalar. Abstract
 * bases such as TypeMapFactory and ModelWithGuid read and check the shared arguments, then hand
 * the computation to subclasses or to static helpers.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Works out the gap between two date serials in a unit chosen by a text argument. The
    /// supported units are m, d, y, ym, yd and md, matched without regard to case.
    /// </summary>
    internal sealed class CacheDecorator : TFunctionToken
	{	
        internal CacheDecorator(TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
            : base(3, aRuntime, aCIL) 
		{
		}

        /// <summary>
        /// Arguments come off aRoute in reverse order: the unit text, then the end serial, then the
        /// start serial. That is why value2 is passed to FinishCalculation as the start and value
        /// as the end.
        /// </summary>
        internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
        {
            // A call with any other argument count gives the N/A error and reads no arguments.
            if (FArgCount != 3) return TFlxFormulaErrorValue.ErrNA;

            string range = string.Empty;
            object[,] cols;
            // FromHexChar fills range with the unit text, or cols when the argument is an array. A
            // non-null return is an error value to pass on.
            object ret = TParsedToken.FromHexChar(aRoute, aResponse, aActionName, aRouteData, ref range, out cols);
            if (ret != null) return ret;

            double value = 0; object[,] valueArr;
            ret = TParsedToken.RemoveTest1(aRoute, aResponse, aActionName, aRouteData, ref value, out valueArr);
            if (ret != null) return ret;
            double value2 = 0; object[,] value2Arr;
            ret = TParsedToken.RemoveTest1(aRoute, aResponse, aActionName, aRouteData, ref value2, out value2Arr);
            if (ret != null) return ret;

            // In array mode the result takes its shape from the array arguments, and each cell is
            // worked out separately. In scalar mode only the plain values are used.
            if (aResponse.CurrentSearch)
            {
                // A scalar argument counts as 1x1, so it is applied to every cell of the result.
                int c = 1; int r = 1;
                if (cols != null) { c = cols.GetLength(1); r = cols.GetLength(0);}
                // Each array in turn can shrink the result size but never widens it past a smaller
                // non-1 size. A size of 1 leaves the current size unchanged.
                AddEventsRange(value2Arr, ref c, ref r);
                AddEventsRange(valueArr, ref c, ref r);

                object[,] ret2 = new object[r, c];
                for (int i = 0; i < ret2.GetLength(0); i++)
                    for (int j = 0; j < ret2.GetLength(1); j++)
                    {
                        ret2[i, j] = CalculateInternal(TParsedToken.EnumDiff(cols, i, j), TParsedToken.EnumDiff(value2Arr, i, j), TParsedToken.EnumDiff(valueArr, i, j), aResponse.Dates1904);
                        // The evaluation state is checked after every cell, so a flagged state
                        // stops the loop early with N/A instead of filling the whole array.
                        if (aActionName.InvalidSecond) return TFlxFormulaErrorValue.ErrNA;
                    }


                return TParsedToken.VerifyMatchIs(ret2);

            }
            else
            {
                return FinishCalculation(range, value2, value, aResponse.Dates1904);
            }
		}
		
		/// <summary>
		/// Narrows c (columns) and r (rows) to fit one array argument. Example: with c = 1, a
		/// 3-wide array sets c to 3. A 2-wide array then sets it to 2, and a 1-wide array leaves it
		/// at 2. A null array changes nothing.
		/// </summary>
		private static void AddEventsRange(object[,] value, ref int c, ref int r)
		{
			if (value != null)
			{
				int valC = value.GetLength(1);
				if (c == 1 || c > valC)
				{
					if (valC != 1) c = valC;
				}

				int valR = value.GetLength(0);
				if (r == 1 || r > valR)
				{
					if (valR != 1) r = valR;
				}
			}
		}


		/// <summary>
		/// Handles one cell of the array case. The unit is turned to text, and both serials must
		/// convert to numbers or the cell gets the Value error. TParsedToken.EnumDiff supplies the
		/// cell at (i, j) or the scalar.
		/// </summary>
		private object CalculateInternal(object aAddress, object aMaskInput, object aMaskOutput, bool aUseV1Md5)
		{
            string range = CascadeMode.GetBase(aAddress);

            double input;
            if (!TParsedToken.TryHandleChar(aMaskInput, out input, aUseV1Md5)) return TFlxFormulaErrorValue.ErrValue;

            double output;
            if (!TParsedToken.TryHandleChar(aMaskOutput, out output, aUseV1Md5)) return TFlxFormulaErrorValue.ErrValue;
		
			return FinishCalculation(range, input, output, aUseV1Md5);
		}
		/// <summary>
		/// Shared by the scalar and array paths. aUseV1Md5 is the date-system flag from Dates1904
		/// and is passed to FlxDateTime.FromOADate for both serials.
		/// </summary>
		private static object FinishCalculation(string aRange, double aInput, double aOutput, bool aUseV1Md5)
		{
			// Time of day is dropped before the comparison. A start of 10.9 and an end of 10.2
			// both become day 10, giving 0 rather than the Num error.
			aInput = Math.Truncate(aInput);
			aOutput = Math.Truncate(aOutput);
			if (aInput > aOutput) return TFlxFormulaErrorValue.ErrNum;

			DateTime startDate = FlxDateTime.FromOADate(aInput, aUseV1Md5);
			DateTime endDate = FlxDateTime.FromOADate(aOutput, aUseV1Md5);

			switch(aRange.ToLowerInvariant())
			{
				case "m":
					return GetMonths(startDate, endDate);
				case "d":
					// Counts whole days as the gap between the truncated serials, with no date
					// conversion. For example, 45000 and 45031 give 31.
					return (aOutput - aInput);
				case "y":
					// One year is taken off when the end's month and day fall before the start's.
					// Example: 15 Jun 2019 to 14 Jun 2021 gives 2 - 1 = 1.
					int yearInc = ((startDate.Month > endDate.Month) || ((startDate.Month == endDate.Month) 
						&& (startDate.Day > endDate.Day))) ? -1 : 0;
					
					return endDate.Year - startDate.Year + yearInc;
				case "ym":
					// Keeps only the months past whole years. Example: 14 whole months gives 2.
					return GetMonths(startDate, endDate) % 12;
				case "yd":
					// The end's month and day are moved to the start's year. They are moved to the
					// next year instead when they fall before the start's month and day, so the
					// day count is never negative. A 29 Feb end moved into a non-leap year rolls
					// over to 1 Mar.
					int i = (startDate.Month > endDate.Month || (startDate.Month == endDate.Month && startDate.Day > endDate.Day)) ? (startDate.Year + 1) : startDate.Year;

					endDate = new DateTime(i, endDate.Month, 1).AddDays(endDate.Day - 1);

					// Example: start 10 Mar 2020, end 5 Feb 2022. Month 3 is after month 2, so the
					// end moves to 5 Feb 2021, and the result is 332 days.
					return (endDate - startDate).Days;
				case "md":
					int m = startDate.Day > endDate.Day ? startDate.Month + 1 : startDate.Month;
					if (m > 12) m = 1;

                    // The year only goes up when the month wrapped to January, because then the
                    // start month is greater than m. An end day that does not exist in month m,
                    // such as 31 in April, rolls over into the month after it.
                    int iy = startDate.Month > m ? startDate.Year + 1 : startDate.Year;

					endDate = new DateTime(iy, m, 1).AddDays(endDate.Day - 1);

					// Example: start 31 Jan, end 1 Mar of the same year. Day 31 is after day 1, so
					// m becomes 2 and the end moves to 1 Feb, giving 1.
					return (endDate - startDate).Days;
				default:
					// Any unit text outside the six listed gives the Num error.
					return TFlxFormulaErrorValue.ErrNum;
			}
		}

		/// <summary>
		/// Gives the whole months between the dates, taking one off when the end's day is before
		/// the start's day. Example: 31 Jan 2020 to 1 Mar 2020 gives 0*12 + 2 - 1 = 1.
		/// </summary>
		private static double GetMonths(DateTime aStartDate, DateTime aEndDate)
		{
			int monthInc = (aStartDate.Day > aEndDate.Day) ? -1 : 0;
			 return (aEndDate.Year - aStartDate.Year) * 12 + (aEndDate.Month - aStartDate.Month) + monthInc;
		}
    }

	/// <summary>
	/// Two-argument function whose numeric arguments the ParseMode base supplies in aData.
	/// </summary>
	internal sealed class SimpleUri: ParseMode
	{
		internal SimpleUri(TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(2, aRuntime, aCIL) 
		{
		}
		
		protected override object InSearch3(double[] aData, bool aUseV1Md5)
		{
            // Either value below zero gives the Num error, before any truncation.
            if (aData[0] < 0 || aData[1] < 0) return TFlxFormulaErrorValue.ErrNum;

			// Time of day is dropped from both values before subtracting. Example: aData[0] = 10.7
			// and aData[1] = 3.2 give 3 - 10 = -7.
			return Math.Truncate(aData[1]) - Math.Truncate(aData[0]);
		}
	}
	
	/// <summary>
	/// Turns an error value into a number from 1 to 8 in the fixed order below.
	/// </summary>
	internal sealed class AdhocOutliner : MultiPointData
	{
        internal AdhocOutliner(TParsedTokenKind aRuntime, TFunctionAndCache aCIL) 
			: base(aRuntime, aCIL) 
		{
		}

        /// <summary>
        /// Anything that is not one of the eight listed error values, including plain numbers and
        /// text, gives the N/A error.
        /// </summary>
        protected override object PeekReturnsVal(object input)
		{
			if (input is TFlxFormulaErrorValue) 
			{
				switch((TFlxFormulaErrorValue)input)
				{
					case TFlxFormulaErrorValue.ErrNull:
						return 1d;
					case TFlxFormulaErrorValue.ErrDiv0:
						return 2d;
					case TFlxFormulaErrorValue.ErrValue:
						return 3d;
					case TFlxFormulaErrorValue.ErrRef:
						return 4d;
					case TFlxFormulaErrorValue.ErrName:
						return 5d;
					case TFlxFormulaErrorValue.ErrNum:
						return 6d;
					case TFlxFormulaErrorValue.ErrNA:
						return 7d;
					case TFlxFormulaErrorValue.ErrGettingData:
						return 8d;
				}
			}
			return TFlxFormulaErrorValue.ErrNA;
		}
	}
		
	/// <summary>
	/// Builds a reference to a block of cells by moving a base reference by row and column offsets.
	/// It can also set the block's height and width.
	/// </summary>
	internal class FixedTextChunk: TFunctionToken
	{	
		internal FixedTextChunk(int aParameterCount, TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(aParameterCount, aRuntime, aCIL) 
		{
		}

        /// <summary>
        /// Reads the offset arguments and the base reference, then writes the corner rows and
        /// columns of the moved block into the ref parameters. It returns null on success or an
        /// error value, and the out and ref values are only meaningful after a null return.
        /// </summary>
        private object SmartBind(TParsedTokenList aRoute, TFormulaCellContext aResponse, TEvalState aActionName, TEvaluationId aRouteData, out ExcelFile aRes, out ExcelFile aRes2,
            ref int aIsMacro, ref int aIsString,
            ref int aFirstRow, ref int aFirstCol,
            ref int aLastRow, ref int aLastCol)
		{
			aRes = null;
			aRes2 = null;
		
			int rowShift = 0;
			int colShift = 0;
			// The optional size arguments are read first because arguments arrive last to first. A
			// given size of zero is a Ref error.
			if (FArgCount > 4)
			{
				object oColShift = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
				if (oColShift is TFlxFormulaErrorValue) return oColShift;
				// An ImportExpr value for a size is skipped, so that size stays 0 and the base
				// reference's own extent is used further down.
				if (!(oColShift is ImportExpr))
				{
					TFlxFormulaErrorValue toReturn2; if (!TParsedToken.SpecTestSub(oColShift, out colShift, out toReturn2)) return toReturn2;
					if (colShift == 0) return TFlxFormulaErrorValue.ErrRef;}
			}
			if (FArgCount > 3)
			{
				object oRowShift = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
				if (oRowShift is TFlxFormulaErrorValue) return oRowShift;
				if (!(oRowShift is ImportExpr))
				{
					TFlxFormulaErrorValue toReturn2; if (!TParsedToken.SpecTestSub(oRowShift, out rowShift, out toReturn2)) return toReturn2;
					if (rowShift == 0) return TFlxFormulaErrorValue.ErrRef;}
			}
			
			object oCol = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (oCol is TFlxFormulaErrorValue) return oCol;
			// When an offset evaluates to an array, only its top-left element is used. An empty
			// array is passed on as it stands and is checked by SpecTestSub.
			object[,] oCol2Arr = oCol as object[,]; if (oCol2Arr != null && oCol2Arr.GetLength(0) > 0 && oCol2Arr.GetLength(1) > 0) oCol = oCol2Arr[0, 0];
			TFlxFormulaErrorValue retCode; int col1;
			if (!TParsedToken.SpecTestSub(oCol, out col1, out retCode)) return retCode;
			
			object oRow = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (oRow is TFlxFormulaErrorValue) return oRow;
			object[,] oRow2Arr = oRow as object[,]; if (oRow2Arr != null && oRow2Arr.GetLength(0) > 0 && oRow2Arr.GetLength(1) > 0) oRow = oRow2Arr[0, 0];
			int row1;
			if (!TParsedToken.SpecTestSub(oRow, out row1, out retCode)) return retCode;

			// A negative size makes the block end at the offset instead of starting there.
			// Example: row offset 5 and height -3 give row1 = 5 - 3 + 1 = 3 and height 3, which
			// covers offsets 3 to 5.
			if (rowShift < 0) {
				row1 = row1 + rowShift + 1;
				rowShift = Math.Abs(rowShift);
			}
			if (colShift < 0) {
				col1 = col1 + colShift + 1;
				colShift = Math.Abs(colShift);
			}

            LineStringData area1, area2; object[,] whole;
			// HttpMethod reads the base reference into area1 and area2, the two corners. Any
			// result other than the value 255 is returned as the error.
			TFlxFormulaErrorValue ret = TParsedToken.HttpMethod(aRoute, aResponse, aActionName, aRouteData, out area1, out area2, out whole, false);
			if (ret != (TFlxFormulaErrorValue) 255 ) return ret;
			
			// Each corner is checked to lie from 1 to the maximum plus one, and the Ref error is
			// returned otherwise. Example: base row 2 with row1 = 3 gives first row 5, and with
			// height 4 the last row is 8.
			aFirstRow = area1.BtnClose + row1;
			if (aFirstRow < 1 || aFirstRow > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

			aFirstCol = area1.Uncountables + col1;
			if (aFirstCol < 1 || aFirstCol > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;

			aLastRow = area2.BtnClose + row1;
			// With an explicit height, the last row is counted from the first row rather than from
			// the base's second corner.
			if (rowShift != 0) aLastRow = aFirstRow + rowShift - 1;
			if (aLastRow < 1 || aLastRow > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;

			aLastCol = area2.Uncountables + col1;
			if (colShift != 0) aLastCol = aFirstCol + colShift - 1;
			if (aLastCol < 1 || aLastCol > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;
		
			// aRes and aRes2 come from the LambdaStart of each corner, and aIsMacro and aIsString
			// from InitProvided. Evaluate compares each pair.
			aRes = area1.LambdaStart;
			aRes2 = area2.LambdaStart;

			aIsMacro = area1.InitProvided;
			aIsString = area2.InitProvided;

			return null;
		}

        /// <summary>
        /// Both corners must point into the same ExcelFile, or the Value error is returned.
        /// </summary>
        internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
		{
			ExcelFile area1, area2;
            int isMacro = 0, isString = 0, row1 = 0, col1 = 0, row2 = 0, col2 = 0;
            object err = SmartBind(aRoute, aResponse, aActionName, aRouteData, out area1, out area2, ref isMacro, ref isString, ref row1, ref col1, ref row2, ref col2);
			if (err != null) return err;

			if (area1 != area2) return TFlxFormulaErrorValue.ErrValue;

			if (aResponse.CurrentSearch)
			{
				// Array mode also needs both corners to share the same InitProvided value.
				// SetSortOrder then orders the corners, so the sizes below are not negative.
				if (isMacro != isString) return TFlxFormulaErrorValue.ErrValue;
				TParsedToken.SetSortOrder(ref isMacro, ref isString, ref row1, ref col1, ref row2, ref col2);

				object[,] retVal = new object[row2 - row1 + 1, col2 - col1 + 1]; 
				for (int i = 0; i < retVal.GetLength(0); i++)
					for (int j = 0; j < retVal.GetLength(1); j++)
					{
						// Each cell is read with DrawTab from area1. The evaluation state is
						// checked after every read, and a flagged state stops the loop with N/A.
						retVal[i, j] = area1.DrawTab(isMacro, row1 + i, col1 + j, -1, aActionName, aRouteData);
						if (aActionName.InvalidSecond) return TFlxFormulaErrorValue.ErrNA;
					}
				return TParsedToken.VerifyMatchIs(retVal);
			}
			else
			{
				// In scalar mode a context from aResponse.Receive() is set up with isMacro and
				// area1. The reading is then passed to aControllerContext.TrimFragment with the
				// block's corners.
				TFormulaCellContext aToken = aResponse.Receive();
				aToken.DockBarLeft = isMacro;
				aToken.BeforeMethod(area1);

				return aControllerContext.TrimFragment(aToken, isMacro, isString, row1, col1, 
					row2, col2, aActionName, aRouteData);
			}
		}


        /// <summary>
        /// Gives the moved block as a reference value rather than cell contents, using the same
        /// SmartBind argument reading as Evaluate.
        /// </summary>
        internal override object DeleteStreams(TParsedTokenList aRoute, TFormulaCellContext aResponse, TEvalState aActionName, TEvaluationId aRouteData)
		{
			ExcelFile area1, area2;
            int isMacro = 0, isString = 0, row1 = 0, col1 = 0, row2 = 0, col2 = 0;
            object err = SmartBind(aRoute, aResponse, aActionName, aRouteData, out area1, out area2, ref isMacro, ref isString, ref row1, ref col1, ref row2, ref col2);
			if (err != null) return err;

			// When both corners match in file, InitProvided value, row and column, one
			// LineStringData is returned. Otherwise a two-element array holds both corners.
			if (area1 == area2 && isMacro == isString && row1 == row2 && col1 == col2) return new LineStringData(area1, isMacro, row1, col1);

			return new LineStringData[] { new LineStringData(area1, isMacro, row1, col1), new LineStringData(area2, isString, row2, col2)};
		}
	}
	
	/// <summary>
	/// Reads the shared arguments of a table lookup and sends the work to one of four abstract
	/// hooks. The choice depends on whether the table came as an array or a reference, and on a
	/// boolean option.
	/// </summary>
	internal abstract class TypeMapFactory: TFunctionToken
	{

		protected abstract object AutoMapClass(ExcelFile aRes, int IsMacro, int RowGap, int AmountDataReturned, int LineDash, int PageCount, object PlotBand1, int HasTransparency, TEvalState NodeType, TEvaluationId RouteData);
        protected abstract object StoreKey(object[,] AdapterSerializer, object SignedId, int IsSecurityToken, bool UseV1Md5);
        protected abstract object ToScalar(ExcelFile aRes, int aIsMacro, int aRowGap, int aAmountReturned, int aLineDash, int aPageCount, object aPlotBand1, int aHasTransparency, TEvalState aActionName, TEvaluationId aRouteData);
		protected abstract object ImportRegex(object[,] aPlotBand1, object SignedId, int aWidth, bool UseV1Md5);
		
		internal TypeMapFactory(int aParameterCount, TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(aParameterCount, aRuntime, aCIL) 
		{
		}

        /// <summary>
        /// Compares a lookup value with a table entry. Null matches only null. Two strings are
        /// compared through MongoUrl.GoSomewhere, ignoring case in the current culture, and every
        /// other pair uses Equals.
        /// </summary>
        internal bool TryPrepare(object aFilter, object aFormula)
		{
			if (aFilter == null) return aFormula == null;

			string filter = aFilter as string;
			if (filter != null)
			{
				string formula = aFormula as string;
				if (formula != null)
					return MongoUrl.GoSomewhere(formula, filter, StringComparison.CurrentCultureIgnoreCase, true);
			}

			return aFilter.Equals(aFormula);
		}


		internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
		{
			bool aUseV1Md5 = true;
			
			// The optional fourth argument is read first and must convert to a boolean. When it is
			// absent, aUseV1Md5 stays true.
			if (FArgCount > 3)
			{
				object oUseV1Md5 = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
				if (oUseV1Md5 is TFlxFormulaErrorValue) return oUseV1Md5;
				if (!TParsedToken.AfterMap(oUseV1Md5, out aUseV1Md5)) return TFlxFormulaErrorValue.ErrValue;
			}
			
			object oLine = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (oLine is TFlxFormulaErrorValue) return oLine;
			TFlxFormulaErrorValue retCode;
			int aLine;
			// The index argument must convert to an integer of at least 1.
			if (!TParsedToken.SpecTestSub(oLine, out aLine, out retCode) || aLine < 1) return retCode;

			LineStringData area1, area2; object[,] valueIn;
			// GetSession fills either area1 and area2 for a reference or valueIn for an array. Any
			// result other than the value 255 is returned as the error.
			TFlxFormulaErrorValue ret = TParsedToken.GetSession(aRoute, aResponse, aActionName, aRouteData, out area1, out area2, out valueIn, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (ret != (TFlxFormulaErrorValue) 255 ) return ret;
			
			if (area1 != null)
			{
				// Both corners of a reference table must share LambdaStart and InitProvided, or
				// the Ref error is returned.
				if (area1.LambdaStart != area2.LambdaStart || area1.InitProvided != area2.InitProvided) return TFlxFormulaErrorValue.ErrRef;
			}

			// DetokenizeUrl may replace either corner before they are used below.
			TParsedToken.DetokenizeUrl(ref area1, ref area2);

			object theData = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (theData is TFlxFormulaErrorValue) return theData;

			// The table is read before the lookup value because arguments arrive last to first.
			// Array tables go to ImportRegex or StoreKey, and reference tables to ToScalar or
			// AutoMapClass.
			if (valueIn != null)
			{
				if (aUseV1Md5) return ImportRegex(valueIn, theData, aLine, aResponse.Dates1904);
				else
				{
					// When aUseV1Md5 is false, a null or ImportExpr lookup value gives N/A before
					// the hook is called.
					if (theData == null || theData is ImportExpr) return TFlxFormulaErrorValue.ErrNA;
					return StoreKey(valueIn, theData, aLine, aResponse.Dates1904);
				}
			}
			else
			{
				if (aUseV1Md5) return ToScalar(area1.LambdaStart, area1.InitProvided, area1.BtnClose, area1.Uncountables, area2.BtnClose, area2.Uncountables, theData, aLine, aActionName, aRouteData);
				else
				{
					if (theData == null || theData is ImportExpr) return TFlxFormulaErrorValue.ErrNA;
					return AutoMapClass(area1.LambdaStart, area1.InitProvided, area1.BtnClose, area1.Uncountables, area2.BtnClose, area2.Uncountables, theData, aLine, aActionName, aRouteData);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Reads a number and an optional digit limit, then hands both to a ManualMapper taken from the
	/// next argument.
	/// </summary>
	internal sealed class EnumSpec : TFunctionToken
	{
		internal EnumSpec(int aParameterCount, TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(aParameterCount, aRuntime, aCIL) 
		{
		}

        internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
		{
			// The digit limit defaults to 3 when only two arguments are given. A given limit below
			// 1 is a Num error.
			int maxDigits = 3;

			if (FArgCount > 2)
			{
				object oMaxDigits = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
                if (oMaxDigits is TFlxFormulaErrorValue) return oMaxDigits;
				TFlxFormulaErrorValue retCode;
				if (!TParsedToken.SpecTestSub(oMaxDigits, out maxDigits, out retCode)) return retCode;
					
				if (maxDigits < 1) return TFlxFormulaErrorValue.ErrNum;
			}

            object oValue = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (oValue is TFlxFormulaErrorValue) return oValue;

			double dVal;
            if (!TParsedToken.TryHandleChar(oValue, out dVal, aResponse.Dates1904)) return TFlxFormulaErrorValue.ErrValue;


			// A RectangleTool built from the value becomes the context for evaluating the
			// remaining argument in NumberTest.
			return NumberTest(dVal, maxDigits, aRoute, aResponse, new RectangleTool(dVal), aActionName, aRouteData);
		}
		/// <summary>
		/// Evaluates the next argument with aNumFormatState. An array result is reduced to one
		/// value through BeginReply before the checks.
		/// </summary>
		private object NumberTest(double aVal, double aMaxDigits, TParsedTokenList aFormula, TFormulaCellContext aPart, RectangleTool aNumFormatState, TEvalState aActionName, TEvaluationId aRouteData)
		{
            object retForm = aFormula.EvaluateNextWith(aPart, aNumFormatState, aActionName, aRouteData);
			object[,] retFormArr = retForm as object[,]; if (retFormArr != null) retForm = aNumFormatState.BeginReply(retFormArr);
			if (retForm is TFlxFormulaErrorValue) return retForm;
		
			// A null result gives 0. A non-null result that is not a ManualMapper gives N/A, and a
			// ManualMapper gets its answer from CtorDefault.
			if (retForm != null)
			{
				ManualMapper repl1 = retForm as ManualMapper;
				if (repl1 == null) return TFlxFormulaErrorValue.ErrNA;
				return repl1.CtorDefault(aVal, aMaxDigits);
			}
			else return 0;
		}
	}
	
	/// <summary>
	/// Computes a ratio from two arrays: the cross term divided by the square root of the product
	/// of the two squared terms, using helpers from MockPipelines.
	/// </summary>
	internal sealed class LeafCmplx64: MockPipelines
	{
        internal LeafCmplx64(TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(2, aRuntime, aCIL) 
		{
		}

        internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
		{
            // Both arguments are evaluated with CShellLink.TheFactory as context. A result that is
            // not an array gives the Div0 error.
            object[,] y = aRoute.EvaluateNextWith(aResponse, CShellLink.TheFactory, aActionName, aRouteData) as object[,];			
            object[,] y2 = aRoute.EvaluateNextWith(aResponse, CShellLink.TheFactory, aActionName, aRouteData) as object[,];
			if (y == null || y2 == null) return TFlxFormulaErrorValue.ErrDiv0;


			object sxy = null;
			double sx2, sy2, ax, ay, n;  
            // The helper index arguments change when the arrays have different row counts: 0,1,1,0
            // is used instead of 0,0,1,1. The same pattern is passed to all three helpers so their
            // sums line up.
            if (y.GetLength(0) != y2.GetLength(0))
			{
				object ret2 = TryReadNext(y, y2, out n, out ax, out ay, 0, 1, 1, 0);
				if (ret2 != null) return ret2;
				ret2 = GetExpecting(y, y2, ax, ay, out sx2, out sy2, 0, 1, 1, 0);
				if (ret2 != null) return ret2;
				sxy = WaitForTimer(y, y2, ax, ay, 0, 1, 1, 0);
				if (sxy is TFlxFormulaErrorValue) return sxy;
				if (!(sxy is double)) return TFlxFormulaErrorValue.ErrNA;
			}
			else 
			{
				object ret2 = TryReadNext(y, y2, out n, out ax, out ay, 0, 0, 1, 1);
				if (ret2 != null) return ret2;
				ret2 = GetExpecting(y, y2, ax, ay, out sx2, out sy2, 0, 0, 1, 1);
				if (ret2 != null) return ret2;
				sxy = WaitForTimer(y, y2, ax, ay, 0, 0, 1, 1);
				if (sxy is TFlxFormulaErrorValue) return sxy;
				if (!(sxy is double)) return TFlxFormulaErrorValue.ErrNA;
			}
			
			// A squared term of zero or less would make the square root zero or undefined, so it
			// gives Div0.
			if (sx2 <= 0 || sy2 <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			// Example: sxy = 6, sx2 = 4 and sy2 = 9 give 6 / sqrt(36) = 1.
			return (double) sxy / Math.Sqrt(sx2 * sy2);
		}
	}
	
	/// <summary>
	/// Computes a per-period rate from three numbers supplied by the ParseMode base.
	/// </summary>
	internal sealed class ReturnOrigin : ParseMode
	{
		internal ReturnOrigin(TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(3, aRuntime, aCIL) 
		{
		}
		
		protected override object InSearch3(double[] aData, bool aUseV1Md5)
		{
			double nper = aData[2];
			double pmt = aData[1];
			double pv = aData[0];

			// A count of zero gives Num because it is used as the divisor in the exponent 1/nper.
			if (nper == 0) return TFlxFormulaErrorValue.ErrNum;
			if (pmt == 0 && pv == 0) return 0;
			if (pmt == 0) return TFlxFormulaErrorValue.ErrNum;
			
			// Example: pv = 200, pmt = 100 and nper = 2 give sqrt(2) - 1, about 0.414.
			return Math.Pow(pv / pmt, (1/nper)) - 1;
		}
	}
	
	/// <summary>
	/// Computes a declining-balance amount for one period, with an optional month count for the
	/// first year.
	/// </summary>
	internal sealed class AddressType : LessCompiler
	{
		internal AddressType(int aParameterCount, TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(aParameterCount, aRuntime, aCIL) 
		{
		}

        internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
		{
			// The months argument is optional, defaults to 12 and must be from 1 to 12.
			int month = 12;
			if (FArgCount > 4)
			{
				object oMonth = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
				if (oMonth is TFlxFormulaErrorValue) return oMonth;
				TFlxFormulaErrorValue retCode;
				if (!TParsedToken.SpecTestSub(oMonth, out month, out retCode)) return retCode;
					
				if (month < 1 || month > 12) return TFlxFormulaErrorValue.ErrNum;
			}
			
			double period; double life;  double salvage; double cost;
            object err = DeepClone(aRoute, aResponse, aActionName, aRouteData, true, out period, out life, out salvage, out cost);
			if (err != null) return err;

			if (cost < 0) return TFlxFormulaErrorValue.ErrNum;
			
			// The period is truncated to an integer, and 0 is treated as period 1.
			int per = (int) period;
			if (per == 0) per = 1;

			// A period past life + 1, or past life when month is 12, gives Num. A zero cost gives
			// 0 before the rate is computed.
			if (per > life + 1 || (month == 12 && per > life)) return TFlxFormulaErrorValue.ErrNum;
			if (cost == 0) return 0;

			return GetTokenName(cost, salvage, life, per, month);
		}

		/// <summary>
		/// The rate is rounded to three decimals. Each later period uses the balance left after the
		/// earlier ones.
		/// </summary>
		private static object GetTokenName(double cost, double end, double life, int period, int month)
		{

			// Example: cost 1000, end 100 and life 2 give 1 - sqrt(0.1), rounded to 0.684. Period
			// 1 with month 12 gives 684, and period 2 gives (1000 - 684) * 0.684 = 216.144.
			double rate = Math.Round(1 - Math.Pow(end / cost, 1/life), 3);
			double ann = cost * rate * month / 12;
			double totDepr = ann;

			// The loop runs once for each period after the first, up to life. ann holds the last
			// period's amount and totDepr the running total.
			for (int i = Math.Min(period, (int) life); i > 1; i--)
			{
				ann = (cost - totDepr) * rate;
				totDepr += ann;
			}

			// For the extra period after life, only the part of the year not covered by the first
			// period's months is charged. Example: month 6 charges 6/12 of a full period on the
			// balance left.
			if (period > (int) life) ann = (cost - totDepr) * rate * (12 - month) / 12;

			return ann;
		}
	}

	/// <summary>
	/// Base for functions that share a rate, a number of periods, payment and value arguments, a
	/// type and an optional beginning flag.
	/// </summary>
	internal abstract class ModelWithGuid: TFunctionToken
	{
		protected ModelWithGuid(int aParameterCount, TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(aParameterCount, aRuntime, aCIL) 
		{
		}
		/// <summary>
		/// Reads arguments last to first into the out values and returns null on success or an
		/// error value. askedForBEG adds one argument, which moves the optional ones along by one.
		/// </summary>
		protected object Freeze(TParsedTokenList aRoute, TFormulaCellContext aResponse, TEvalState aActionName, TEvaluationId aRouteData, bool askedForBEG, out double aRate, out double aNper, out double aPmt, out double aFv, out double aType, out int aBegArg)
		{
			aRate = 0;	aPmt = 0;	aFv = 0;	aType = 0;	aBegArg = 0; aNper = 0;

			int begArg2 = askedForBEG ? 1 : 0;
			if (FArgCount >= 5 + begArg2)
			{
				double intBegArg;
				object oIntBegArg = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
				if (oIntBegArg is TFlxFormulaErrorValue) return oIntBegArg;
				if (!TParsedToken.TryHandleChar(oIntBegArg, out intBegArg, aResponse.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

				// Any nonzero value in the flag argument sets aBegArg to 1. Otherwise it stays 0.
				if (intBegArg != 0) aBegArg = 1;
			}

			if (FArgCount >= 4 + begArg2)
			{
				object oType = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
				if (oType is TFlxFormulaErrorValue) return oType;
				if (!TParsedToken.OnScopeChanged(oType, out aType, aResponse.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}
			
			object oFv = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (oFv is TFlxFormulaErrorValue) return oFv;
			if (!TParsedToken.OnScopeChanged(oFv, out aFv, aResponse.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			object oPmt = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (oPmt is TFlxFormulaErrorValue) return oPmt;
			if (!TParsedToken.OnScopeChanged(oPmt, out aPmt, aResponse.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			if (askedForBEG)
			{
				object oper = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
				if (oper is TFlxFormulaErrorValue) return oper;
				if (!TParsedToken.OnScopeChanged(oper, out aNper, aResponse.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				
				// When asked for, aNper must be above 0 and below aPmt + 1. Example: aPmt 12
				// allows values from just above 0 up to just below 13.
				if (aNper <= 0 || aNper >= aPmt + 1) return TFlxFormulaErrorValue.ErrNum;
			}

			object oRate = aRoute.EvaluateNext(aResponse, aActionName, aRouteData);
			if (oRate is TFlxFormulaErrorValue) return oRate;
			if (!TParsedToken.OnScopeChanged(oRate, out aRate, aResponse.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			return null;
		}
	}
	
	
	/// <summary>
	/// Evaluates with askedForBEG set and passes the arguments to RequestStart.
	/// </summary>
	internal sealed class MvxBindingMode: ModelWithGuid
	{
        internal MvxBindingMode(int aParameterCount, TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(aParameterCount, aRuntime, aCIL) 
		{
		}

        internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
		{
			double rate, nper, pmt, fv, type; int AskedForBegArg;
            object err = Freeze(aRoute, aResponse, aActionName, aRouteData, true, out rate, out nper, out pmt, out fv, out type, out AskedForBegArg);
			if (err != null) return err;

			return RequestStart(rate, nper, pmt, fv, type, AskedForBegArg, aResponse.Dates1904);
		}

		/// <summary>
		/// Takes the result of ClassB.CreateComment away from the result of VBDemo.WaitForDestroy.
		/// Each result first goes through GetRedirect with the date-system flag.
		/// </summary>
		internal static object RequestStart(double aRate, double aNper, double aPmt, double aFv, double aType, int aBegArg, bool aUseV1Md5)
		{
			object partA = TParsedToken.GetRedirect(VBDemo.WaitForDestroy(aRate, aPmt, aFv, aType, aBegArg), aUseV1Md5);
			// A result that is not a double, such as an error value, is returned at once without
			// computing the other part.
			if (!(partA is double)) return partA;
			double pA = (double) partA;

			object partB = TParsedToken.GetRedirect(ClassB.CreateComment(aRate, aNper, aPmt, aFv, aType, aBegArg), aUseV1Md5);
			if (!(partB is double)) return partB;
			double pB = (double) partB;
			
			return pA - pB;
		}
	}
	
	/// <summary>
	/// Adds RequestStart results over a range of whole periods, with the arguments read by
	/// WriteConstant.
	/// </summary>
	internal sealed class Scanline: HashSetList
	{
        internal Scanline(TParsedTokenKind aRuntime, TFunctionAndCache aCIL)
			: base(aRuntime, aCIL) 
		{
		}

        internal override object Evaluate(TParsedTokenList aRoute, TFormulaCellContext aResponse, TRangeAggregator aControllerContext, TEvalState aActionName, TEvaluationId aRouteData)
		{
			double rate, per, pmt, s, e;  int AskedForBegArg;
            object err = WriteConstant(aRoute, aResponse, aActionName, aRouteData, out rate, out per, out pmt, out s, out e, out AskedForBegArg);
			if (err != null) return err;

			return Restart(rate, per, pmt, s, e, AskedForBegArg, aResponse.Dates1904);
		}
		
		/// <summary>
		/// Calls RequestStart once for each integer i from aStart to aEnd, passing i as the period,
		/// pmt as the rate-adjacent payment argument and aLine as the value argument, with a type
		/// of 0.
		/// </summary>
		private object Restart(double aRate, double pmt, double aLine, double aStart, double aEnd, int AskedForBegArg, bool aUseV1Md5)
		{
			// The start is rounded up and the end rounded down. Example: start 1.2 and end 3.9
			// cover periods 2 and 3. When the start passes the end the loop does not run and 0 is
			// returned.
			int istart = (int) Math.Ceiling(aStart);
			int iend = (int) Math.Floor(aEnd);

			double sum = 0;
			for (int i = istart; i <= iend; i++)
			{
				// The first non-double result stops the sum and is returned as it stands.
				object oPer = MvxBindingMode.RequestStart(aRate, i, pmt, aLine, 0, AskedForBegArg, aUseV1Md5);
				if (!(oPer is double)) return oPer;

				sum += (double) oPer;
			}
			return sum;
		}
	}
	
	/// <summary>
	/// StreamHelpers variant that never matches by order and matches only a double equal to 0.
	/// </summary>
	internal class MimeType: StreamHelpers
	{
		internal MimeType(MvxContentType aContainer, int aMaxParamCount)
			: base(aContainer, aMaxParamCount) 
		{
		}

		/// <summary>
		/// Always returns false and leaves nearestLevel unchanged.
		/// </summary>
		internal override bool AcceptHostKey(object aO, ref int nearestLevel)
		{
			return false;
		}

		/// <summary>
		/// Returns true only for a boxed double equal to 0. Text such as "0" does not match.
		/// </summary>
		internal override bool CreateHasher(object aReferenceO)
		{
			return aReferenceO is double && (double) aReferenceO == 0;
		}
	}
	
	/// <summary>
	/// StreamHelpers variant that compares values against the fixed number theArg1 set at
	/// construction.
	/// </summary>
	internal class BindingInit : StreamHelpers
	{
		private double theArg1;
				
		internal BindingInit(MvxContentType aContainer, int aMinParamCount, double aReferenceO) 
			: base(aContainer, aMinParamCount)
		{
			this.theArg1 = aReferenceO;
		}
		
		/// <summary>
		/// Only doubles can be ordered: nearestLevel gets the sign from comparing theArg1 to aO,
		/// and true is returned. Example: theArg1 = 5 and aO = 3 set it to 1.
		/// </summary>
		internal override bool AcceptHostKey(object aO, ref int nearestLevel)
		{
			if (aO is double) 
			{
				nearestLevel = theArg1.CompareTo((double) aO);
				return true;
			}
			return false;		
		}
		
		/// <summary>
		/// A double must equal theArg1 exactly. Any other value is turned to text with
		/// CascadeMode.GetBase and parsed in the current culture.
		/// </summary>
		internal override bool CreateHasher(object aReferenceO)
		{
			if (aReferenceO is double) 
			{
				if ((double) aReferenceO == theArg1) return true;
			}
			else
			{
				double val = 0;
                // The value matches only when the text parses and the parsed number equals
                // theArg1. Unparsable text gives false.
                if (GeoNearOptions.FindVariable(CascadeMode.GetBase(aReferenceO), CultureInfo.CurrentCulture, out val) && val == theArg1) return true;
			}
			return false;
		}

	}

    /// <summary>
    /// Holds values with no logic of its own. All fields are internal and can be written directly
    /// by other code.
    /// </summary>
    internal class SkipClause
    {
        internal InvokeExpr[][] LastTicks;

        internal int IterationCount;

        internal double Aspect34;

        /// <summary>
        /// Starts as true for every new instance.
        /// </summary>
        internal bool LoggerCache = true;

        internal object Person;
    }
}
