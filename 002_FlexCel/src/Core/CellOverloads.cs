/*
 * Implements spreadsheet date, time and cell-information functions as sealed token classes. Each
 * evaluation returns a number, text, bool, error value or 2D result array. Date functions turn
 * serial numbers into DateTime through FlxDateTime.FromOADate and back through ToOADate, and they
 * honor the workbook's 1904 date flag. The classes deriving from TFunctionToken pull their own
 * arguments from the token list, reading the last spreadsheet argument first, so the order of the
 * EvaluateNext calls in each Evaluate must match that order. The information functions share
 * InfoFunction, which applies a per-value check to a scalar or to each element of an array
 * argument.
 */
using System;
using System.IO;

namespace FlexCel.Core
{
	#region Month
	/// <summary>
	/// Returns the month, 1 to 12, of a date serial number.
	/// </summary>
	internal sealed class Month: TUnaryNumberFunction
	{
		#region Constructors
		internal Month(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion
	
		#region Methods
		/// <summary>
		/// The serial is converted with the workbook's 1904 setting before the month is taken. The
		/// result is boxed as a double so that IsNumber and TYPE see it as a number.
		/// </summary>
		protected override object MinusKey1(double value, bool date1904)
		{
			return (double)FlxDateTime.FromOADate(value, date1904).Month;
		}

		#endregion
	}
	#endregion

	#region Year
	/// <summary>
	/// Returns the calendar year of a date serial number, boxed as a double.
	/// </summary>
	internal sealed class Year: TUnaryNumberFunction
	{
		#region Constructors
		internal Year(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion
	
		#region Methods
		protected override object MinusKey1(double value, bool date1904)
		{
			return (double)FlxDateTime.FromOADate(value, date1904).Year;
		}
		#endregion
	}
	#endregion

	#region Time
	/// <summary>
	/// TIME(hour, minute, second) builds a time of day as a fraction of one day. The three numbers
	/// arrive in args with the second at index 0 and the hour at index 2.
	/// </summary>
	internal sealed class Time: PersonalInfo
	{
		#region Constructors
		internal Time(TParsedTokenKind function, TFunctionAndCache tokenData): base(3, function, tokenData)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each argument must convert to an int through ApplyInputType, otherwise the result is
		/// #NUM! and the specific error placed in err is not used.
		/// </summary>
		protected override object BinaryFold(double[] args, bool date1904)
		{
			TFlxFormulaErrorValue err;
			int iSecond;
			if (!TParsedToken.ApplyInputType(args[0], out iSecond, out err))
			{
				return TFlxFormulaErrorValue.ErrNum;
			}

			int iMinute;
			if (!TParsedToken.ApplyInputType(args[1], out iMinute, out err))
			{
				return TFlxFormulaErrorValue.ErrNum;
			}

			int iHour;
			if (!TParsedToken.ApplyInputType(args[2], out iHour, out err))
			{
				return TFlxFormulaErrorValue.ErrNum;
			}


			// Overflowing seconds carry into minutes, overflowing minutes carry into hours, and
			// the hour wraps at 24. For hour 23, minute 59, second 90: 90/60 adds 1 minute, making
			// 60, which adds 1 hour to reach 24, so the result is 00:00:30.
			DateTime dt = new DateTime(1, 1, 1, 
				(iHour + (iMinute + iSecond/60)/60) % 24, 
				(iMinute + iSecond/60) % 60,
				(iSecond % 60));

			// Only the fractional part of the serial is kept, so the fixed date in year 1 does not
			// show in the result.
			double doubleTime = FlxDateTime.ToOADate(dt, false, false);
			return doubleTime - Math.Floor(doubleTime);
		}
		#endregion
	}
	#endregion

	#region TimeValue
	/// <summary>
	/// TIMEVALUE parses text and returns only its time of day, as a fraction of one day.
	/// </summary>
	internal sealed class TimeValue: ModuleWriter
	{
		#region Constructors
		internal TimeValue(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object NthFrom(string strTime, bool date1904)
		{
			DateTime dt;
			// Text that TryParseDate rejects gives #VALUE!. Any date part is removed by the
			// subtraction below, so text that carries both a date and 18:00 gives 0.75.
			if (!BaseType.TryParseDate(strTime, date1904, out dt)) return TFlxFormulaErrorValue.ErrValue;
			double doubleTime = FlxDateTime.ToOADate(dt, date1904, false);
			return doubleTime - Math.Floor(doubleTime);
		}
		#endregion
	}
	#endregion

	#region Hour
	/// <summary>
	/// Returns the hour, 0 to 23, of a serial number, boxed as a double.
	/// </summary>
	internal sealed class Hour: TUnaryNumberFunction
	{
		#region Constructors
		internal Hour(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion
	
		#region Methods
		protected override object MinusKey1(double value, bool date1904)
		{
			return (double)FlxDateTime.FromOADate(value, date1904).Hour;
		}
		#endregion
	}
	#endregion

	#region Minute
	/// <summary>
	/// Returns the minute, 0 to 59, of a serial number, boxed as a double.
	/// </summary>
	internal sealed class Minute: TUnaryNumberFunction
	{
		#region Constructors
		internal Minute(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion
	
		#region Methods
		protected override object MinusKey1(double value, bool date1904)
		{
			return (double)FlxDateTime.FromOADate(value, date1904).Minute;
		}
		#endregion
	}
	#endregion

	#region Time Functions
	#region Now
	/// <summary>
	/// NOW takes no arguments and returns the local current date and time as a full serial number,
	/// in the workbook's date system.
	/// </summary>
	internal sealed class Now: TFunctionToken
	{
		#region Constructors
		internal Now(TParsedTokenKind function, TFunctionAndCache tokenData): base(0, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			return FlxDateTime.ToOADate(DateTime.Now, context.Dates1904);
		}
		#endregion
	}
	#endregion

	#region Today
	/// <summary>
	/// Same as Now, but floored so the time of day is dropped.
	/// </summary>
	internal sealed class Today: TFunctionToken
	{
		#region Constructors
		internal Today(TParsedTokenKind function, TFunctionAndCache tokenData): base(0, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			return Math.Floor(FlxDateTime.ToOADate(DateTime.Now, context.Dates1904));
		}
		#endregion
	}
	#endregion

	#region Weekday
	/// <summary>
	/// WEEKDAY(serial, [return_type]). With two arguments, args[0] holds the return type and
	/// args[1] holds the date, because args run from the last argument to the first.
	/// </summary>
	internal sealed class Weekday: PersonalInfo
	{
		#region Constructors
		internal Weekday(int paramCount, TParsedTokenKind function, TFunctionAndCache tokenData): base(paramCount, function, tokenData)
		{
		}
		#endregion
	
		#region Methods
		protected override object BinaryFold(double[] args, bool date1904)
		{
			int returnType = 1;
			double value = args[0];
			if (args.Length > 1)
			{
				// The return type is rounded, so 2.4 acts as 2. Anything outside 1 to 3 gives
				// #NUM!.
				returnType = (int)Math.Round(args[0]);
				if (returnType < 1 || returnType > 3) return TFlxFormulaErrorValue.ErrNum;
				value = args[1];
			}

			return GetWeekday(returnType, value, date1904);
		}

		/// <summary>
		/// Maps the .NET DayOfWeek value, where Sunday is 0, to three numbering schemes. Type 1
		/// counts Sunday 1 through Saturday 7, type 2 counts Monday 1 through Sunday 7, and type 3
		/// counts Monday 0 through Sunday 6. For a Sunday, types 1, 2 and 3 give 1, 7 and 6.
		/// </summary>
		private static object GetWeekday(int returnType, double value, bool date1904)
		{
			DateTime dt = FlxDateTime.FromOADate(value, date1904);
			switch (returnType)
			{
				case 1:
					return (int)dt.DayOfWeek + 1d;
				case 2:
					double mondayBased = (int)dt.DayOfWeek;
					if (mondayBased == 0) return 7d;
					return mondayBased;
				case 3:
					double zeroBased = (int)dt.DayOfWeek;
					if (zeroBased == 0) return 6d;
					return zeroBased - 1d;
				default:
					return TFlxFormulaErrorValue.ErrNum;
			}
		}
		#endregion
	}
	#endregion

	#region Days360
	/// <summary>
	/// DAYS360(start, end, [method]) counts the days between two dates with every month counted as
	/// 30 days. It uses the US rules unless the method argument converts to true.
	/// </summary>
	internal sealed class Days360: TFunctionToken
	{
		#region Constructors
		internal Days360(int paramCount, TParsedTokenKind function, TFunctionAndCache tokenData): base(paramCount, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			// Arguments are read last first: the optional method, then the end date, then the
			// start date. Reordering these calls would pair the values with the wrong arguments.
			bool european = false;
			if (FArgCount > 2)
			{
				object method = formula.EvaluateNext(context, calcState, calcStack);
				if (method is TFlxFormulaErrorValue) return method;
				// A method value that UpdateSeats cannot turn into a bool gives #VALUE!.
				if (!TParsedToken.UpdateSeats(method, out european)) return TFlxFormulaErrorValue.ErrValue;
			}

			object endValue = GetDate(formula, context, calcState, calcStack);
			if (endValue is TFlxFormulaErrorValue) return endValue;
			DateTime endDate = (DateTime)endValue;

			object startValue = GetDate(formula, context, calcState, calcStack);
			if (startValue is TFlxFormulaErrorValue) return startValue;
			DateTime startDate = (DateTime)startValue;

			// Counts whole calendar months between the two dates. Jan 2023 to Mar 2024 gives 2 +
			// 12 = 14.
			int months = endDate.Month - startDate.Month + 12 * (endDate.Year - startDate.Year);
			int endDay = endDate.Day;
			int startDay = startDate.Day;

			// A start day of 31 counts as 30 under both methods. Under the US method, the last day
			// of February (the 29th, or the 28th in a non-leap year) also counts as 30. From Feb
			// 28 2023 to Mar 31 2023, the US method gives 30 + 30 - 30 = 30 and the European
			// method gives 30 + 30 - 28 = 32.
			if (startDay > 30) startDay = 30;
			if (!european && startDate.Month == 2)
			{
				if (startDate.Day == 29 || (startDate.Day == 28 && !DateTime.IsLeapYear(startDate.Year))) startDay = 30;
			}

			// An end day of 31 always becomes 30 under the European method. Under the US method it
			// does so only when the adjusted start day is already 30, so Jan 15 to Mar 31 stays at
			// 2*30 + 31 - 15 = 76.
			if (endDay > 30)
			{
				if (!european)
				{
					if (startDay >= 30) endDay = 30;
				}
				else endDay = 30;
			}

			return months * 30 + endDay - startDay;
		}

		/// <summary>
		/// Reads the next argument as a DateTime. Text goes through TryParseDate, and anything else
		/// must convert to a serial through Whitespace. Errors pass through unchanged and failed
		/// conversions give #VALUE!. Callers check for TFlxFormulaErrorValue before they unbox the
		/// result.
		/// </summary>
		private static object GetDate(TParsedTokenList formula, TFormulaCellContext context, TEvalState calcState, TEvaluationId calcStack)
		{
			object v = formula.EvaluateNext(context, calcState, calcStack);
			if (v is TFlxFormulaErrorValue) return v;

			string strDate = v as string;
			if (strDate != null)
			{
				DateTime ret;
				if (!BaseType.TryParseDate(strDate, context.Dates1904, out ret)) return TFlxFormulaErrorValue.ErrValue;
				return ret;
			}

			double doubleDate;
			if (!TParsedToken.Whitespace(v, out doubleDate, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			return FlxDateTime.FromOADate(doubleDate, context.Dates1904);
		}
		#endregion
	}
	#endregion

	#region DateDif
	/// <summary>
	/// DATEDIF(start, end, unit) returns whole years, months or days between two dates. When
	/// context.CurrentSearch is set, it evaluates element-wise over array arguments.
	/// </summary>
	internal sealed class DateDif: TFunctionToken
	{
		#region Constructors
		internal DateDif(TParsedTokenKind function, TFunctionAndCache tokenData): base(3, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			// Any other argument count gives #N/A.
			if (FArgCount != 3) return TFlxFormulaErrorValue.ErrNA;

			string units = string.Empty;
			object[,] unitsArray;
			// The unit is read first, then the end date, then the start date. Each helper returns
			// an error object to stop evaluation, or null to go on. The array outputs are used
			// only in the CurrentSearch branch.
			object err = TParsedToken.EndClearPages(formula, context, calcState, calcStack, ref units, out unitsArray);
			if (err != null) return err;

			double endDate = 0;
			object[,] endDateArray;
			err = TParsedToken.Without(formula, context, calcState, calcStack, ref endDate, out endDateArray);
			if (err != null) return err;

			double startDate = 0;
			object[,] startDateArray;
			err = TParsedToken.Without(formula, context, calcState, calcStack, ref startDate, out startDateArray);
			if (err != null) return err;

			//Array support
			if (context.CurrentSearch)
			{
				// The result shape starts at the unit array's shape, or at 1x1, and the date
				// arrays then narrow it.
				int columns = 1;
				int rows = 1;
				if (unitsArray != null)
				{
					columns = unitsArray.GetLength(1);
					rows = unitsArray.GetLength(0);
				}
				GetArraySize(startDateArray, ref columns, ref rows);
				GetArraySize(endDateArray, ref columns, ref rows);

				object[,] ret = new object[rows, columns];

				for (int i = 0; i < ret.GetLength(0); i++)
				{
					for (int j = 0; j < ret.GetLength(1); j++)
					{
						ret[i, j] = DateDifFromObjects(TParsedToken.EnumDiff(unitsArray, i, j), TParsedToken.EnumDiff(startDateArray, i, j), TParsedToken.EnumDiff(endDateArray, i, j), context.Dates1904);

						// Evaluation stops with #N/A as soon as calcState.StateDef is set, leaving
						// the rest of ret unfilled.
						if (calcState.StateDef) return TFlxFormulaErrorValue.ErrNA;
					}
				}

				return TParsedToken.SetFullName(ret);
			}
			return DateDifAux(units, startDate, endDate, context.Dates1904);
		}

		/// <summary>
		/// Narrows the result shape to the smallest dimension other than 1 seen so far. A null
		/// array or a dimension of 1 leaves it unchanged. Starting from 1 column, a 3-column array
		/// sets 3, a 2-column array then sets 2, and a later 1-column array keeps 2.
		/// </summary>
		private static void GetArraySize(object[,] values, ref int columns, ref int rows)
		{
			if (values != null)
			{
				int valuesColumns = values.GetLength(1);
				if (columns == 1 || columns > valuesColumns)
					if (valuesColumns != 1) columns = valuesColumns;
				int valuesRows = values.GetLength(0);
				if (rows == 1 || rows > valuesRows)
					if (valuesRows != 1) rows = valuesRows;
			}
		}

		/// <summary>
		/// Converts one element of each array: the unit becomes text, and the dates become serials
		/// through TryHandleChar. A date that cannot be converted gives #VALUE!.
		/// </summary>
		private object DateDifFromObjects(object oUnits, object oStartDate, object oEndDate, bool date1904)
		{
			string units = ReactiveList.ValueToText(oUnits);
			double v1;
			if (!TParsedToken.TryHandleChar(oStartDate, out v1, date1904)) return TFlxFormulaErrorValue.ErrValue;
			double v2;
			if (!TParsedToken.TryHandleChar(oEndDate, out v2, date1904)) return TFlxFormulaErrorValue.ErrValue;

			return DateDifAux(units, v1, v2, date1904);
		}

		/// <summary>
		/// Both serials are truncated, so any time of day is ignored, and a start later than the
		/// end gives #NUM!. The unit is matched without regard to case, and an unknown unit gives
		/// #NUM!.
		/// </summary>
		private static object DateDifAux(string units, double v1, double v2, bool date1904)
		{
			v1 = Math.Truncate(v1);
			v2 = Math.Truncate(v2);

			if (v1 > v2) return TFlxFormulaErrorValue.ErrNum;

			DateTime dtV1 = FlxDateTime.FromOADate(v1, date1904);
			DateTime dtV2 = FlxDateTime.FromOADate(v2, date1904);

			switch (units.ToLowerInvariant())
			{
				case "m":
					return TotalMonths(dtV1, dtV2);
				case "d":
					// "d" is the plain difference of the truncated serials.
					return v2 - v1;
				case "y":
					// "y" leaves the switch to use the year count computed after it.
					break;
				case "ym":
					// "ym" is the full months left over after whole years, so 14 months gives 2.
					return TotalMonths(dtV1, dtV2) % 12;
				case "yd":
					// The end month and day are moved into the first anniversary year that is not
					// before the start date, and the days up to that point are counted. From Dec
					// 15 to Jan 10 of the next year, this gives 26. A Feb 29 end moved into a year
					// that lacks it rolls over to Mar 1.
					DateTime dtV2a = dtV1.Month > dtV2.Month
						||(dtV1.Month == dtV2.Month && dtV1.Day > dtV2.Day)? 
						new DateTime(dtV1.Year +1, dtV2.Month, 1).AddDays(dtV2.Day - 1):
						new DateTime(dtV1.Year, dtV2.Month, 1).AddDays(dtV2.Day - 1);
					return (dtV2a - dtV1).Days;
				case "md":
					// The end day is placed in the start month, or in the month after it when the
					// end day falls earlier in the month, wrapping from December to January of the
					// next year. Day values past the end of that month carry into the month after
					// it.
					int nextMonth = dtV1.Day > dtV2.Day? dtV1.Month+1 : dtV1.Month;
					// December wraps to January, and the check below adds a year. From Dec 20 to
					// Jan 5, the end day lands on Jan 5 of the next year, giving 16. From Jan 31
					// to Mar 1, it lands on Feb 1, giving 1.
					if (nextMonth > 12) nextMonth = 1;
					DateTime dtV2b = dtV1.Month > nextMonth?
						new DateTime(dtV1.Year + 1, nextMonth, 1).AddDays(dtV2.Day - 1):
						new DateTime(dtV1.Year, nextMonth, 1).AddDays(dtV2.Day - 1);
					return (dtV2b - dtV1).Days;
				default:
					return TFlxFormulaErrorValue.ErrNum;
			}
			// One year is taken off when the end's month and day fall before the start's in the
			// calendar. Mar 10 2020 to Mar 9 2023 gives 3 - 1 = 2.
			int yearadj = dtV1.Month > dtV2.Month || (dtV1.Month == dtV2.Month && dtV1.Day > dtV2.Day)? -1: 0;
			return dtV2.Year - dtV1.Year + yearadj;
		}

		/// <summary>
		/// Counts full months, taking one off when the end day is smaller than the start day. Jan
		/// 31 to Mar 1 gives 2 - 1 = 1, and Jan 15 to Mar 15 gives 2.
		/// </summary>
		private static double TotalMonths(DateTime date1, DateTime date2)
		{
			int yearadj = date1.Day > date2.Day? -1: 0;
			return (date2.Year - date1.Year)*12 + (date2.Month - date1.Month) + yearadj;
		}
		#endregion
	}
	#endregion
	#endregion

	#region Information Functions
	#region IsBlank
	/// <summary>
	/// Returns true only when the evaluated argument is a TMissingArg. Any other value, errors
	/// included, gives false.
	/// </summary>
	internal class IsBlank: TFunctionToken
	{
		#region Constructors
		internal IsBlank(TParsedTokenKind function, TFunctionAndCache tokenData): base(1, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			return formula.EvaluateNext(context, calcState, calcStack) is TMissingArg;
		}
		#endregion
	}
	#endregion

	#region InfoFunction
	/// <summary>
	/// Base for the one-argument information functions. Subclasses supply only CheckValue.
	/// </summary>
	internal abstract class InfoFunction: TFunctionToken
	{
		#region Constructors
		protected InfoFunction(TParsedTokenKind function, TFunctionAndCache tokenData): base(1, function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected abstract object CheckValue(object value);

		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			object v = formula.EvaluateNext(context, calcState, calcStack);
			object[,] results;
			object[,] values;
			// When RegisterSkills succeeds, CheckValue runs on each element of values and fills
			// results, which is returned through SetFullName. Otherwise the single value is
			// checked directly. Errors reach CheckValue as ordinary values, which is how the error
			// tests see them.
			if (TParsedToken.RegisterSkills(v, out results, out values))
			{
				for (int i = 0; i < results.GetLength(0); i++)
				{
					for (int j = 0; j < results.GetLength(1); j++)
					{
						results[i, j] = CheckValue(values[i, j]);
					}
				}
				return TParsedToken.SetFullName(results);
			}
			return CheckValue(v);
		}
		#endregion
	}
	#endregion

	#region ErrorType
	internal sealed class ErrorType: InfoFunction
	{
		#region Constructors
		internal ErrorType(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			// Error codes follow the fixed order of the spreadsheet ERROR.TYPE function, from 1
			// for #NULL! to 14 for #CALC!. A value that is not an error yields #N/A.
			if (value is TFlxFormulaErrorValue)
			{
				switch ((TFlxFormulaErrorValue)value)
				{
					case TFlxFormulaErrorValue.ErrNull: return 1d;
					case TFlxFormulaErrorValue.ErrDiv0: return 2d;
					case TFlxFormulaErrorValue.ErrValue: return 3d;
					case TFlxFormulaErrorValue.ErrRef: return 4d;
					case TFlxFormulaErrorValue.ErrName: return 5d;
					case TFlxFormulaErrorValue.ErrNum: return 6d;
					case TFlxFormulaErrorValue.ErrNA: return 7d;
					case TFlxFormulaErrorValue.ErrGettingData: return 8d;
					case TFlxFormulaErrorValue.ErrCalc: return 14d;
					case TFlxFormulaErrorValue.ErrSpill: return 9d;
					case TFlxFormulaErrorValue.ErrField: return 13d;
				}
			}
			// Errors with no case above fall through to here, the same as non-error values.
			return TFlxFormulaErrorValue.ErrNA;
		}
		#endregion
	}
	#endregion

	#region IsErr
	/// <summary>
	/// True for every error value except #N/A. IsError also counts #N/A, and IsNA counts only #N/A.
	/// </summary>
	internal sealed class IsErr: InfoFunction
	{
		#region Constructors
		internal IsErr(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			return value is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)value != TFlxFormulaErrorValue.ErrNA;
		}
		#endregion
	}
	#endregion

	#region IsError
	/// <summary>
	/// True for any error value, #N/A included.
	/// </summary>
	internal sealed class IsError: InfoFunction
	{
		#region Constructors
		internal IsError(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			return value is TFlxFormulaErrorValue;
		}
		#endregion
	}
	#endregion

	#region IsLogical
	/// <summary>
	/// Only a boxed bool counts, so the numbers 0 and 1 give false.
	/// </summary>
	internal sealed class IsLogical: InfoFunction
	{
		#region Constructors
		internal IsLogical(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			return value is bool;
		}
		#endregion
	}
	#endregion

	#region IsNA
	/// <summary>
	/// True only for the #N/A error.
	/// </summary>
	internal sealed class IsNA: InfoFunction
	{
		#region Constructors
		internal IsNA(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			return value is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrNA;
		}
		#endregion
	}
	#endregion

	#region IsNonText
	/// <summary>
	/// The value first goes through ReadFile with false. Anything that is not a string afterwards
	/// gives true, errors and null included.
	/// </summary>
	internal sealed class IsNonText: InfoFunction
	{
		#region Constructors
		internal IsNonText(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			return !(TParsedToken.ReadFile(value, false) is string);
		}
		#endregion
	}
	#endregion

	#region IsNumber
	/// <summary>
	/// Numbers are boxed as double, so only a double after ReadFile counts.
	/// </summary>
	internal sealed class IsNumber: InfoFunction
	{
		#region Constructors
		internal IsNumber(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			return TParsedToken.ReadFile(value, false) is double;
		}
		#endregion
	}
	#endregion

	#region IsRef
	/// <summary>
	/// Reads its argument with TestMonthShift. The result is then checked for a single TCellRef or
	/// a TCellRef array.
	/// </summary>
	internal sealed class IsRef: TFunctionToken
	{
		#region Constructors
		internal IsRef(TParsedTokenKind function, TFunctionAndCache tokenData): base(1, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			object v = formula.TestMonthShift(context, calcState, calcStack);
			TCellRef[] range = v as TCellRef[];
			if (range != null)
			{
				// A range whose two ends differ in Defaulto or FireMethod gives false.
				if (range[0].Defaulto != range[1].Defaulto || range[0].FireMethod != range[1].FireMethod) return false;
			}
			return v is TCellRef || range != null;
		}
		#endregion
	}
	#endregion

	#region IsFormula
	/// <summary>
	/// Returns true for a cell that holds a formula. A range whose two ends share Defaulto and
	/// FireMethod gives an array of results, and any other argument gives #NAME?.
	/// </summary>
	internal sealed class IsFormula: TFunctionToken
	{
		#region Constructors
		internal IsFormula(TParsedTokenKind function, TFunctionAndCache tokenData): base(1, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			object v = formula.TestMonthShift(context, calcState, calcStack);
			TCellRef cell = v as TCellRef;
			if (cell != null) return IsFormulaCell(cell, calcState, calcStack);

			TCellRef[] range = v as TCellRef[];
			if (range != null && range.Length == 2 && range[0].Defaulto == range[1].Defaulto && range[0].FireMethod == range[1].FireMethod)
			{
				int sheet1 = range[0].FireMethod;
				int sheet2 = range[1].FireMethod;
				int row1 = range[0].GetterRole;
				int row2 = range[1].GetterRole;
				int col1 = range[0].Scrollable;
				int col2 = range[1].Scrollable;
				// SendRunnerPage receives the corners by ref, and the values it leaves size the
				// result. The loops rely on row1 <= row2 and col1 <= col2 after that call.
				TParsedToken.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);

				object[,] ret = new object[row2 - row1 + 1, col2 - col1 + 1];
				// A single TCellRef is reused and moved cell by cell. Each check reads it at once,
				// and no result keeps a reference to it.
				TCellRef current = new TCellRef(range[0].Defaulto, sheet1, 0, 0);
				for (int r = row1; r <= row2; r++)
				{
					for (int c = col1; c <= col2; c++)
					{
						current.GetterRole = r;
						current.Scrollable = c;
						ret[r - row1, c - col1] = IsFormulaCell(current, calcState, calcStack);
					}
				}
				return ret;
			}
			return TFlxFormulaErrorValue.ErrName;
		}

		/// <summary>
		/// A cell counts as a formula when Adjust on its Defaulto returns a TFormula. A null
		/// Defaulto gives false.
		/// </summary>
		private static object IsFormulaCell(TCellRef cell, TEvalState calcState, TEvaluationId calcStack)
		{
			if (cell.Defaulto == null) return false;
			return cell.Defaulto.Adjust(cell.FireMethod, cell.GetterRole, cell.Scrollable, -1, calcState, calcStack) is TFormula;
		}
		#endregion
	}
	#endregion

	#region FormulaText
	/// <summary>
	/// Returns the formula's Text for a cell, or an array of texts for a same-sheet range. A cell
	/// without a formula gives #N/A, and a non-reference argument gives #VALUE!.
	/// </summary>
	internal sealed class FormulaText: TFunctionToken
	{
		#region Constructors
		internal FormulaText(TParsedTokenKind function, TFunctionAndCache tokenData): base(1, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			object v = formula.TestMonthShift(context, calcState, calcStack);
			TCellRef cell = v as TCellRef;
			if (cell != null) return GetFormulaText(cell, calcState, calcStack);

			TCellRef[] range = v as TCellRef[];
			if (range != null && range.Length == 2 && range[0].Defaulto == range[1].Defaulto && range[0].FireMethod == range[1].FireMethod)
			{
				int sheet1 = range[0].FireMethod;
				int sheet2 = range[1].FireMethod;
				int row1 = range[0].GetterRole;
				int row2 = range[1].GetterRole;
				int col1 = range[0].Scrollable;
				int col2 = range[1].Scrollable;
				TParsedToken.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);

				object[,] ret = new object[row2 - row1 + 1, col2 - col1 + 1];
				TCellRef current = new TCellRef(range[0].Defaulto, sheet1, 0, 0);
				for (int r = row1; r <= row2; r++)
				{
					for (int c = col1; c <= col2; c++)
					{
						current.GetterRole = r;
						current.Scrollable = c;
						ret[r - row1, c - col1] = GetFormulaText(current, calcState, calcStack);
					}
				}
				return ret;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		private static object GetFormulaText(TCellRef cell, TEvalState calcState, TEvaluationId calcStack)
		{
			if (cell.Defaulto == null) return TFlxFormulaErrorValue.ErrNA;
			TFormula fmla = cell.Defaulto.Adjust(cell.FireMethod, cell.GetterRole, cell.Scrollable, -1, calcState, calcStack) as TFormula;
			if (fmla == null) return TFlxFormulaErrorValue.ErrNA;
			return fmla.Text;
		}
		#endregion
	}
	#endregion

	#region IsText
	/// <summary>
	/// True only when the value is a string after ReadFile.
	/// </summary>
	internal sealed class IsText: InfoFunction
	{
		#region Constructors
		internal IsText(TParsedTokenKind function, TFunctionAndCache tokenData): base(function, tokenData)
		{
		}
		#endregion

		#region Methods
		protected override object CheckValue(object value)
		{
			return TParsedToken.ReadFile(value, false) is string;
		}
		#endregion
	}
	#endregion

	#region TypeOfValue
	/// <summary>
	/// Returns the TYPE code: 1 for a number or an empty value, 2 for text, 4 for a logical, 64 for
	/// an array, and 128 for a ScriptBundle. Anything else, including errors, gives 16.
	/// </summary>
	internal sealed class TypeOfValue: TFunctionToken
	{
		#region Constructors
		internal TypeOfValue(TParsedTokenKind function, TFunctionAndCache tokenData): base(1, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			object value;
			try
			{
				object v = formula.EvaluateNext(context, calcState, calcStack);
				if (v is ScriptBundle) return 128;
				if (v is Array) return 64;
				value = TParsedToken.ReadFile(v, false);
			}
			catch (Exception)
			{
				// An exception while evaluating or reading the argument also gives 16.
				return 16;
			}

			// Null counts as a number, so an empty value gives 1.
			if (value is double || value == null) return 1;
			if (value is string) return 2;
			if (value is bool) return 4;
			return 16;
		}
		#endregion
	}
	#endregion

	#region NA
	/// <summary>
	/// Takes no arguments and always returns #N/A.
	/// </summary>
	internal sealed class NA: TFunctionToken
	{
		#region Constructors
		internal NA(TParsedTokenKind function, TFunctionAndCache tokenData): base(0, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
		#endregion
	}
	#endregion

	#region Cell
	/// <summary>
	/// CELL(info_type, reference) reports one property of the top-left cell of the reference. The
	/// info type is matched in lower case against the English keyword and its localized spellings.
	/// </summary>
	internal sealed class Cell: TFunctionToken
	{
		/// <summary>
		/// Sentinel compared with the value Listen returns. Any other value is returned as the
		/// function's error.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		#region Constructors
		internal Cell(int paramCount, TParsedTokenKind function, TFunctionAndCache tokenData): base(paramCount, function, tokenData)
		{
		}
		#endregion

		#region Methods
		internal override object Evaluate(TParsedTokenList formula, TFormulaCellContext context, TRangeAggregator functionData, TEvalState calcState, TEvaluationId calcStack)
		{
			// At least two arguments are needed; fewer gives #N/A.
			if (FArgCount < 2) return TFlxFormulaErrorValue.ErrNA;

			TCellRef first = null;
			TCellRef last = null;
			object[,] values = null;
			// The reference is read before the info text, which matches the last-argument-first
			// order. first and last are its corners, and only first is reported on.
			TFlxFormulaErrorValue err = TParsedToken.Listen(formula, context, calcState, calcStack, out first, out last, out values, false);
			if (err != NoError) return err;
			if (first == null) return TFlxFormulaErrorValue.ErrValue;
			// Both corners must share Defaulto and FireMethod, and Serializer must accept the
			// FireMethod, otherwise the result is #VALUE!.
			if (first.Defaulto != last.Defaulto || first.FireMethod != last.FireMethod || !TParsedToken.Serializer(first.FireMethod, 1, 1)) return TFlxFormulaErrorValue.ErrValue;

			object infoValue = formula.EvaluateNext(context, calcState, calcStack);
			if (infoValue is TFlxFormulaErrorValue) return infoValue;

			string infoType = ReactiveList.ValueToText(infoValue);
			if (infoType == null) return TFlxFormulaErrorValue.ErrValue;
			// ToLower uses the current culture's casing rules before the keywords are matched.
			infoType = infoType.ToLower();

			switch (infoType)
			{
				// Row and column results are returned as doubles, taken from GetterRole and
				// Scrollable.
				case "row":
				case "fila":
				case "redak":
				case "řádek":
				case "række":
				case "rij":
				case "rivi":
				case "ligne":
				case "zeile":
				case "sor":
				case "riga":
				case "жол":
				case "rad":
				case "wiersz":
				case "lin":
				case "строка":
				case "riadok":
				case "vrstica":
				case "sat":
				case "рядок":
					return (double)first.GetterRole;

				case "col":
				case "columna":
				case "stupac":
				case "sloupec":
				case "kolonne":
				case "kolom":
				case "sarake":
				case "colonne":
				case "spalte":
				case "oszlop":
				case "баған":
				case "kol":
				case "kolumna":
				case "столбец":
				case "stĺpec":
				case "sto":
				case "süt":
				case "стовпець":
					return (double)first.Scrollable;

				case "address":
				case "dirección":
				case "adresa":
				case "odkaz":
				case "adresse":
				case "adres":
				case "osoite":
				case "enderezo":
				case "cím":
				case "indirizzo":
				case "мекенжай":
				case "endereço":
				case "адрес":
				case "direccion":
				case "adress":
				case "адреса":
					// The address is absolute. A bracketed ProgramStart prefix is added only when
					// the reference is in another workbook and ProgramStart is set. The sheet name
					// is added when the workbook or the sheet differs from the calling cell's.
					// R1C1 or A1 style follows the calling workbook's option.
					string sheetPrefix = string.Empty;
					if (context.Workbook != first.Defaulto && first.ProgramStart != null)
					{
						sheetPrefix += TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen).ToString() + first.ProgramStart + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose).ToString();
					}
					if (context.Workbook != first.Defaulto || context.Sheet != first.FireMethod)
					{
						sheetPrefix += first.Defaulto.GetSheetName(first.FireMethod);
					}
					TCellAddress address = new TCellAddress(sheetPrefix, first.GetterRole, first.Scrollable, true, true);
					if (context.Workbook.OptionsR1C1) return address.CellRefR1C1(first.GetterRole, first.Scrollable);
					return address.CellRef;

				case "contents":
				case "contenido":
				case "sadržaj":
				case "obsah":
				case "indhold":
				case "inhoud":
				case "sisältö":
				case "contenu":
				case "contidos":
				case "inhalt":
				case "tartalom":
				case "contenuto":
				case "мазмұны":
				case "innhold":
				case "zawartość":
				case "conteúdo":
				case "содержимое":
				case "innehåll":
				case "içerik":
				case "вміст":
					// Returns whatever Adjust yields for the cell, without conversion.
					return first.Defaulto.Adjust(first.FireMethod, first.GetterRole, first.Scrollable, -1, calcState, calcStack);

				case "type":
				case "tipo":
				case "vrsta":
				case "typ":
				case "værditype":
				case "tyyppi":
				case "típus":
				case "түр":
				case "종류":
				case "verditype":
				case "тип":
				case "tür":
					// Gives "b" for an empty cell and "l" for plain or rich text. Anything else,
					// including numbers, bools and errors, gives "v".
					object contents = first.Defaulto.Adjust(first.FireMethod, first.GetterRole, first.Scrollable, -1, calcState, calcStack);
					if (contents == null) return "b";
					if (contents is string || contents is TRichString) return "l";
					return "v";

				case "protect":
				case "proteger":
				case "zaštiti":
				case "zámek":
				case "beskyt":
				case "bescherming":
				case "suojaus":
				case "protege":
				case "protexer":
				case "schutz":
				case "védett":
				case "proteggi":
				case "қорғаныс":
				case "beskytt":
				case "ochrona":
				case "защита":
				case "chrániť":
				case "skydd":
				case "koruma":
				case "захист":
					// Returns 1 when the cell's format is Locked, else 0.
					int protectXF = first.Defaulto.GetCellFormat(first.FireMethod, first.GetterRole, first.Scrollable);
					if (first.Defaulto.GetFormat(protectXF).Locked) return 1;
					return 0;

				case "prefix":
				case "prefijo":
				case "prefiks":
				case "foranstillet":
				case "voorvoegsel":
				case "etuliite":
				case "prefixe":
				case "prefixo":
				case "präfix":
				case "előtag":
				case "prefisso":
				case "префикс":
				case "vloženýznak":
				case "önek":
				case "префікс":
					// Only text cells get a prefix, chosen by horizontal alignment: ^ for
					// centered, " for right, \ for fill, and ' otherwise. Any other content gives
					// an empty string.
					int prefixXF = first.Defaulto.GetCellFormat(first.FireMethod, first.GetterRole, first.Scrollable);
					object cellValue = first.Defaulto.Adjust(first.FireMethod, first.GetterRole, first.Scrollable, -1, calcState, calcStack);
					TFlxFormat fmt = first.Defaulto.GetFormat(prefixXF);
					if (cellValue is string || cellValue is TRichString)
					{
						switch (fmt.HAlignment)
						{
							case THFlxAlignment.center:
							case THFlxAlignment.center_across_selection:
								return "^";
							case THFlxAlignment.right:
								return "\"";
							case THFlxAlignment.fill:
								return "\\";
							default:
								return "'";
						}
					}
					return string.Empty;

				case "width":
				case "ancho":
				case "širina":
				case "šířka":
				case "bredde":
				case "breedte":
				case "leveys":
				case "largeur":
				case "largura":
				case "breite":
				case "széles":
				case "larghezza":
				case "ені":
				case "szerokość":
				case "ширина":
				case "šírka":
				case "bredd":
				case "genişlik":
				case "довжина":
					// The width from GetColWidth is divided by 256, reduced by 0.75, rounded with
					// Math.Round's default to-even rule, and clamped at 0. A width of 2560 gives
					// 10 - 0.75 = 9.25, so 9.
					double width = Math.Round(first.Defaulto.GetColWidth(first.FireMethod, first.Scrollable, true) / 256d - 0.75);
					if (width < 0) return 0;
					return width;

				case "filename":
				case "nombrearchivo":
				case "naziv.datoteke":
				case "názevsouboru":
				case "filnavn":
				case "bestandsnaam":
				case "tiedostonnimi":
				case "nomfichier":
				case "nomeficheiro":
				case "dateiname":
				case "filenév":
				case "nomefile":
				case "файлатауы":
				case "nazwa_pliku":
				case "nome.arquivo":
				case "nome.ficheiro":
				case "имяфайла":
				case "názovsúboru":
				case "filnamn":
				case "dosyaadi":
				case "ім`я_файлу":
					// The result is the file name in brackets followed by the sheet name.
					// Path.GetFileName strips directories, and a null file name gives "[]" before
					// the sheet name.
					string fileName = first.Defaulto.ActiveFileName;
					if (fileName == null) fileName = "";
					return "[" + Path.GetFileName(fileName) + "]" + first.Defaulto.GetSheetName(first.FireMethod);

				default:
					// An unknown info type gives #VALUE!.
					return TFlxFormulaErrorValue.ErrValue;
			}
		}
		#endregion
	}
	#endregion
	#endregion

}
