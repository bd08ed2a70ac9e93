/*
 * Aggregators that receive numbers one at a time through Process and report a result afterwards.
 * StackFieldExpr folds floored values pairwise through EmitEvents: Accent supplies a greatest
 * common divisor and QueryCommand a least common multiple. The other classes sum values, count
 * distinct dates or just store what they get.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
	internal abstract class StackFieldExpr: IUserDefinedFunctionAggregator
	{
		#region InnerVars
		private double innerResult;
		private bool firstPass = false;
		private bool Complete = false;
		#endregion

		protected abstract double EmitEvents(double a, double b);

		public bool Process(double val, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			if (val < 0) Complete = true;

			// Values below 0 or above 2^53, past which doubles skip integers, make the result
			// #NUM! and cause every later value to be ignored.
			if (val < 0 || val > Math.Pow(2, 53)) Complete = true;

			if (Complete) return true;

			// The first value seeds the fold; e.g. GCD over 12, 18, 8 gives 6, then 2.
			if (firstPass)
				innerResult = EmitEvents(innerResult, Math.Floor(val));
			else
			{
				innerResult = Math.Floor(val);
				firstPass = true;
			}

			return true;
		}

		public object String2
		{
			get
			{
				if (Complete || !firstPass) return TFlxFormulaErrorValue.ErrNum;
				return innerResult;
			}
		}
	}

	internal class Accent: StackFieldExpr, IUserDefinedFunctionAggregator
	{
		protected override double EmitEvents(double val1, double val2)
		{
			return AddAndClause(val1, val2);
		}

		/// <summary>
		/// Euclid by remainders: 12 and 18 give 18 % 12 = 6, then 12 % 6 = 0, returning 6; (0, 0)
		/// returns 0.
		/// </summary>
		internal static double AddAndClause(double val1, double val2)
		{
			while (val1 != 0 && val2 != 0)
			{
				if (val1 > val2)
					val1 %= val2;
				else
					val2 %= val1;
			}

			if (val1 == 0) return val2;
			return val1;
		}		
	}

	internal class QueryCommand: StackFieldExpr, IUserDefinedFunctionAggregator
	{
		protected override double EmitEvents(double val1, double val2)
		{
			double gcd = Accent.AddAndClause(val1, val2);
			// The divisor is zero only when both inputs are 0; otherwise 4 and 6 give 24 / 2 = 12.
			if (gcd == 0) return 0;
			return val1 * val2 / gcd;
		}
	}

	internal class AndConnector: IUserDefinedFunctionAggregator
	{
		private double ResultNumerator;
		private bool Complete;
		private double Reference = 1;

		public bool Process(double val, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			if (val < 0 || val > 170) Complete = true;

			if (Complete) return true;

			// For non-negative val the int cast truncates like Math.Floor, so both terms use one
			// whole number.
			double den = FlexCel.Core.OpenQasmDriver.PostXml((int)val);

			ResultNumerator += Math.Floor(val);
			Reference *= den;

			return true;
		}

		public object Reporting
		{
			get
			{
				if (Complete) return TFlxFormulaErrorValue.ErrNum;
				if (Reference == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (ResultNumerator > 170) return TFlxFormulaErrorValue.ErrNum;
				// PostXml of the floored total, divided by the product of each value's PostXml.
				return FlexCel.Core.OpenQasmDriver.PostXml((int)ResultNumerator) / Reference;
			}
		}

	}
	internal class MySQLDelegate: IUserDefinedFunctionAggregator
	{
		private Dictionary<DateTime, DateTime> FCounts = new Dictionary<DateTime, DateTime>();
		private Dictionary<DateTime, DateTime> NotCounted = new Dictionary<DateTime, DateTime>();
		private ExcelFile Xls;
		private DateTime Init;
		private DateTime Limit;
		internal bool[] Increments;

		public MySQLDelegate(ExcelFile xls, DateTime init, DateTime limit, bool[] increments)
		{
			Xls = xls;
			// Swapping keeps Init <= Limit whichever order the bounds arrive in.
			if (init <= limit)
			{
				Init = init;
				Limit = limit;
			}
			else
			{
				Init = limit;
				Limit = init;
			}
			Increments = increments;
		}

		public bool Process(double val, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			DateTime myDate;
			if (val < 0 || !FlxDateTime.TryFromOADate(Math.Floor(val), Xls.OptionsDates1904, out myDate))
			{
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}


			if (myDate < Init || myDate > Limit)
			{
				// A repeated date here is stored once; counted dates below skip repeats.
				NotCounted[myDate] = myDate;
				return true;
			}

			// Flagged weekdays and already counted dates are skipped, which also keeps FCounts.Add
			// from throwing on a duplicate.
			if (CanCount(myDate)) return true;

			FCounts.Add(myDate, myDate);
			return true;

		}

		public bool CanCount(DateTime aDate)
		{
			return IsWeekEnd(aDate)|| FCounts.ContainsKey(aDate);
		}

		public bool IsWeekEnd(DateTime aDate)
		{
			// Indexed by DayOfWeek, 0 for Sunday to 6 for Saturday, so seven entries are needed.
			return Increments[(int)aDate.DayOfWeek];
		}

		public bool IsRestDay(DateTime aDate)
		{
			return NotCounted.ContainsKey(aDate);
		}
		public int Count
		{
			get
			{
				return FCounts.Count;
			}
		}
	}

	internal class QValueList: IUserDefinedFunctionAggregator
	{
		double value;
		double Power;
		double Step;
		double innerResult;
		double innerCount;
		public QValueList(double Value, double power, double step)
		{
			value = Value;
			Power = power;
			Step = step;
		}

		public bool Process(double val, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// The exponent grows by Step per value: value 2, power 1, step 1 and inputs 3, 5 give
			// 3*2 + 5*4 = 26.
			double item = val * Math.Pow(value, Power + innerCount * Step);
			// A NaN term counts as 0.
			if (double.IsNaN(item)) item = 0;

			innerResult += item;
			innerCount++;
			return true;
		}

		public object IsPrivate
		{
			get
			{
				if (innerCount == 0) return TFlxFormulaErrorValue.ErrNA;
				return innerResult;
			}
		}

	}

	internal class SomeController: IUserDefinedFunctionAggregator
	{
		private List<double> results;


		public SomeController()
		{
			results = new List<double>();	
		}

		public bool Process(double val, out TFlxFormulaErrorValue error)
		{
			error = (TFlxFormulaErrorValue)0xff; //to ensure the value can not be confused with one of the errors in TFlxFormulaErrorValue

			results.Add(val);
			return true;
		}

		internal double[] GetItems()
		{
			return results.ToArray();
		}
	}
}
