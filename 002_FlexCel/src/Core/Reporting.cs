/*
 * Date functions over serial day numbers that honour the workbook's 1904 date setting: a weekday
 * number under three numbering schemes, the gap between two dates in a chosen unit with
 * element-wise array support, and a week number of the year. Serials are turned into DateTime
 * values by FlxDateTime.FromOADate before any calendar work.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Reporting: EntityProperty
	{
		#region Interface
		internal Reporting(int ParamCount, TParsedTokenKind Token, TFunctionAndCache Definition):
			base(ParamCount, Token, Definition)
		{
		}

		protected override object CommitAll(double[] Parameters, bool Dates1904)
		{
			int Type = 1;
			double Date = Parameters[0];
			// With two parameters, the first is the numbering type and the second is the date;
			// with one, that value is the date and type 1 is used.
			if (Parameters.Length > 1)
			{
				// The type is rounded, so 2.4 acts as 2; checked conversion throws for values
				// beyond int range, and anything outside 1 to 3 gives #NUM!.
				Type = checked((int)Math.Round(Parameters[0]));
				if (Type < 1 || Type > 3)
					return TFlxFormulaErrorValue.ErrNum;
				Date = Parameters[1];
			}

			return GetWeekDay(Type, Date, Dates1904);
		}
		#endregion

		#region Implementation
		private static object GetWeekDay(int ReturnType, double DateValue, bool Dates1904)
		{
			DateTime dt = FlxDateTime.FromOADate(DateValue, Dates1904);
			// For a Wednesday (DayOfWeek 3), type 1 gives 4, type 2 gives 3 and type 3 gives 2.
			switch(ReturnType)
			{
				case 1:
				{
                    return ((int)dt.DayOfWeek) + 1d; //1=Sunday, ..., 7=Saturday
				}

				case 2:
				{
					double Result = (int)dt.DayOfWeek;
					if (Result == 0) return 7d;

					//1-Monday, ..., 7=Sunday
                    return Result;
				}

				case 3:
				{
					double Result = (int)dt.DayOfWeek;
					if (Result == 0) return 6d;

					//0-Monday, ..., 6=Sunday
                    return Result - 1;
				}
			}


			return TFlxFormulaErrorValue.ErrNum;
		}
		#endregion

	}

	internal sealed class Notify: TFunctionToken
	{
		#region Interface
		internal Notify(TParsedTokenKind Token, TFunctionAndCache Definition):
			base(3, Token, Definition)
		{
		}

		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
		{
			if (FArgCount != 3) return TFlxFormulaErrorValue.ErrNA;

			string Parameter = string.Empty;
			object[,] arrParameter;
			// Arguments are read in this order: unit, then end date, then start date. Each reader
			// returns a non-null object on error, and that object is passed back at once.
			object objErrorParameter = TParsedToken.EndClearPages(Tokens, Info, State, Stack, ref Parameter, out arrParameter);
			if (objErrorParameter != null) return objErrorParameter;

			double dateEnd = 0;
			object[,] arrDateEnd;
			object objErrorDateEnd = TParsedToken.GetToDoIntent(Tokens, Info, State, Stack, ref dateEnd, out arrDateEnd);
			if (objErrorDateEnd != null) return objErrorDateEnd;

			double dateStart = 0;
			object[,] arrDateStart;
			object objErrorDateStart = TParsedToken.GetToDoIntent(Tokens, Info, State, Stack, ref dateStart, out arrDateStart);
			if (objErrorDateStart != null) return objErrorDateStart;

			// In array mode, each argument may be a scalar or an array, and the output size is
			// settled from all three.
			if (Info.CurrentSearch) //Return array
			{
                int expCols = 1;
                int expRows = 1;
				if (arrParameter != null) 
				{
					expCols = arrParameter.GetLength(1);
					expRows = arrParameter.GetLength(0);
				}
				
				// The unit's size is taken first, so a 1 by 1 starting size adapts to the first
				// real array size it meets.
				Directive(arrDateStart, ref expCols, ref expRows);
				Directive(arrDateEnd, ref expCols, ref expRows);

				object[,] objResult = new object[expRows, expCols];
				for (int i = 0; i < objResult.GetLength(0); i = checked(i + 1))
					for (int j = 0; j < objResult.GetLength(1); j = checked(j + 1))
					{
						objResult[i,j] = CalcItem(TParsedToken.EnumDiff(arrParameter, i,j), TParsedToken.EnumDiff(arrDateStart, i,j), TParsedToken.EnumDiff(arrDateEnd, i,j), Info.Dates1904);
						// A StateDef flag set while computing any item aborts the whole array with
						// #N/A.
						if (State.StateDef) return TFlxFormulaErrorValue.ErrNA;
					}
				
				return TParsedToken.SetFullName(objResult);
			}

			return DateDif(Parameter, dateStart, dateEnd, Info.Dates1904);
		}

		/// <summary>
		/// Replaces a dimension with the array's size when the current size is 1 or larger,
		/// ignoring arrays of size 1 there: rows 3 then 2 give 2, while rows 3 then 1 keep 3.
		/// </summary>
		private static void Directive(object[,] Arr, ref int Cols, ref int Rows)
		{
			if (Arr != null)
			{
				int tmp= Arr.GetLength(1);
				if (Cols == 1 || Cols > tmp)
					if (tmp != 1) Cols = tmp;

				tmp= Arr.GetLength(0);
				if (Rows == 1 || Rows > tmp)
					if (tmp != 1) Rows = tmp;
			}
		}

		private object CalcItem(object Unit, object StartValue, object EndValue, bool Dates1904)
		{
			string sParameter = ReactiveList.ValueToText(Unit);
			
			double dateStart;
			// A date that TryHandleChar cannot convert makes only this item #VALUE!, while other
			// items still compute.
			if (!TParsedToken.TryHandleChar(StartValue, out dateStart, Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double dateEnd;
			if (!TParsedToken.TryHandleChar(EndValue, out dateEnd, Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			return DateDif(sParameter, dateStart, dateEnd, Dates1904);
		}

        private static object DateDif(string Unit, double StartValue, double EndValue, bool Dates1904)
        {
            // Fractions of a day are dropped first, so times never affect the result; a start
            // after the end gives #NUM!.
            StartValue = Math.Truncate(StartValue);
            EndValue = Math.Truncate(EndValue);
            if (StartValue > EndValue) return TFlxFormulaErrorValue.ErrNum;
            DateTime dateStart = FlxDateTime.FromOADate(StartValue, Dates1904);
            DateTime dateEnd = FlxDateTime.FromOADate(EndValue, Dates1904);

            // Case is ignored, and an unknown unit gives #NUM!.
            switch (Unit.ToLowerInvariant())
            {
                case "m": return MonthsBetween(dateStart, dateEnd);
                case "d": return EndValue - StartValue;
                // Whole years are the year difference, less one when the end's month and day fall
                // before the start's: start month 5 day 10 and end month 5 day 9, three years
                // later, give 2.
                case "y": return checked(dateEnd.Year - dateStart.Year + (dateStart.Month > dateEnd.Month || dateStart.Month == dateEnd.Month && dateStart.Day > dateEnd.Day ? -1 : 0));
                // Months left over after whole years.
                case "ym": return MonthsBetween(dateStart, dateEnd) % 12;
                case "yd":
                    {
                        bool Result = dateStart.Month > dateEnd.Month || dateStart.Month == dateEnd.Month && dateStart.Day > dateEnd.Day;
                        // The end's month and day move into the start's year, or into the next
                        // year when they come earlier, and the day gap is counted. Building from
                        // day 1 with AddDays rolls a February 29 in a non-leap year over to March
                        // 1 instead of throwing.
                        dateEnd = new DateTime(checked(dateStart.Year + (Result ? 1 : 0)), dateEnd.Month, 1).AddDays(dateEnd.Day - 1);
                        return (dateEnd - dateStart).Days;
                    }
                case "md":
                    {
                        // The end's day is placed in the start's month, or the next month when it
                        // is earlier, with December wrapping to January of the next year: start
                        // day 31 and end day 1 land on day 1 of the next month, one day later.
                        int Result = dateStart.Day > dateEnd.Day ? checked(dateStart.Month + 1) : dateStart.Month;
                        if (Result > 12) Result = 1;
                        int year = dateStart.Month > Result ? checked(dateStart.Year + 1) : dateStart.Year;
                        dateEnd = new DateTime(year, Result, 1).AddDays(dateEnd.Day - 1);
                        return (dateEnd - dateStart).Days;
                    }
            }
            return TFlxFormulaErrorValue.ErrNum;
        }

        private static double MonthsBetween(DateTime StartDate, DateTime EndDate)
		{
			// Whole months: an end day earlier than the start day removes one, so month 1 day 15
			// to month 4 day 10 of the same year gives 2.
			int months= StartDate.Day > EndDate.Day ? -1 : 0;
			return checked((EndDate.Year - StartDate.Year) * 12 + (EndDate.Month - StartDate.Month) + months);
		}
		#endregion
	}

    internal sealed class MachineKey45 : TUnaryNumberFunction
    {
        #region Interface
        internal MachineKey45(TParsedTokenKind Token, TFunctionAndCache Definition) :
            base(Token, Definition)
        {
        }
        #endregion

        #region Implementation
        protected override object MinusKey1(double Value, bool Dates1904)
        {
            // Negative serials give #NUM!.
            if (Value < 0) return TFlxFormulaErrorValue.ErrNum;

            DateTime dt = FlxDateTime.FromOADate(Value, Dates1904);
            return IsoWeekNum(dt);
        }

        private object IsoWeekNum(DateTime Date)
        {
            // Moves back to day 1 and then to month 1, giving the first day of the date's year;
            // dateEnd is that year's last day.
            DateTime dateStart = Date.AddDays(0 - Date.Day + 1).AddMonths(0 - Date.Month + 1);
            DateTime dateEnd = dateStart.AddYears(1).AddDays(-1);

            // The offset is indexed by the first day's DayOfWeek, with Sunday as 0: a year
            // starting on Monday adds 7, so that day is week 1, and one starting on Friday adds 4,
            // so its first days give 0.
            int[] m_DayWeek = { 6, 7, 8, 9, 10, 4, 5 }; 
            int result = checked(Date.Subtract(dateStart).Days + m_DayWeek[(int)dateStart.DayOfWeek]) / 7;
            switch (result)
            {
                // Week 0 belongs to the previous year, so the count is redone for that year's last
                // day.
                case 0: return IsoWeekNum(dateStart.AddDays(-1));
                case 53:
                    // Week 53 becomes week 1 when the year's last day falls on Sunday through
                    // Wednesday, which is DayOfWeek below 4.
                    if ((int)dateEnd.DayOfWeek < 4) return 1;
                    return result;
                default: return result;
            }
        }
        #endregion
    }
}
