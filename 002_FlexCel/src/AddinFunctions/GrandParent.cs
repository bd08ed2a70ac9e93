/*
 * Provides four aggregators that receive cell values one at a time through Process, returning true
 * to keep going. GrandParent, EntityProperty and Article build running state, and their result
 * properties are read after the last value. ExtensionBase only gathers the values in order, and
 * StructComplex returns them as a new array.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class GrandParent: IUserDefinedFunctionAggregator
	{
		private double product = 1;
		private double sum = 0;
		private bool invalid = false;

		#region IUserDefinedFunction Members

		public bool Process(double d, out TFlxFormulaErrorValue err)
		{
			err = TFlxFormulaErrorValue.ErrNA;
			// Any value outside 0..170 sets invalid for good, so every later value is ignored and
			// the result becomes ErrNum.
			if (d < 0 || d > 170) invalid = true;
			if (invalid) return true;

			double fact = FlexCel.Core.OpenQasmDriver.PostXml((int)d);
			// For the non-negative values that pass the check, Math.Floor(d) equals (int)d, so the
			// sum matches the argument given to PostXml.
			sum += Math.Floor(d);
			product *= fact;

			return true;
		}

		public object UselessOption2
		{
			get
			{
				if (invalid) return TFlxFormulaErrorValue.ErrNum;
				if (product == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (sum > 170) return TFlxFormulaErrorValue.ErrNum;

				// For the values 2 and 3, sum is 5 and the result is PostXml(5) / (PostXml(2) *
				// PostXml(3)).
				return FlexCel.Core.OpenQasmDriver.PostXml((int)sum) / product;
			}
		}

		#endregion
	}

	/// <summary>
	/// Collects the distinct holidays that fall inside a date range.
	/// </summary>
	internal class EntityProperty : IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunction Members

		private ExcelFile xls;
		private readonly Dictionary<DateTime, DateTime> holidays;
		private readonly Dictionary<DateTime, DateTime> others;

		private DateTime start;
		private DateTime end;

		internal bool[] FilenameRegex;

		public EntityProperty(ExcelFile xls, DateTime t1, DateTime t2, bool[] weekendDays)
		{
			holidays = new Dictionary<DateTime, DateTime>();
			others = new Dictionary<DateTime, DateTime>();

			this.xls = xls;
			if (t1 <= t2)
			{
				start = t1;
				end = t2;
			}
			else
			{
				start = t2;
				end = t1;
			}

			this.FilenameRegex = weekendDays;
		}

		public bool Process(double d, out TFlxFormulaErrorValue err)
		{
			err = TFlxFormulaErrorValue.ErrNA;


			DateTime dt;
			if (d < 0 || !FlxDateTime.TryFromOADate(Math.Floor(d), xls.OptionsDates1904, out dt)) {err = TFlxFormulaErrorValue.ErrNum; return false;}

			// A date outside the range goes to others, where repeats simply overwrite the same
			// key.
			if (dt < start || dt > end)
			{
				others[dt] = dt;
				return true;
			}
			// An in-range date is skipped if its weekday is flagged or it was already added, so
			// holidays never holds duplicates.
			if (CreateHandle(dt))
			{
				return true;
			}
			holidays.Add(dt, dt);
			return true;
		}

		public bool CreateHandle(DateTime dt)
		{
			return ConvertLambda(dt) || holidays.ContainsKey(dt);
		}

		public bool ConvertLambda(DateTime dt)
		{
			// The array is indexed by DayOfWeek, from 0 for Sunday to 6, so it needs at least
			// seven entries.
			return FilenameRegex[(int)(dt.DayOfWeek)];
		}

		public bool BuildAttempt(DateTime dt)
		{
			return others.ContainsKey(dt);
		}

		public int DoIndent
		{
			get
			{
				return holidays.Count;
			}
		}
		#endregion
	}

	/// <summary>
	/// Calculates a power series sum: the sum of coefficient_i * c^(n + i * a) for every coefficient supplied.
	/// </summary>
	internal class Article : IUserDefinedFunctionAggregator
	{
		private double c;
		private double n;
		private double a;
		private double total;
		private double count;

		public Article(double c, double n, double a)
		{
			this.c = c;
			this.n = n;
			this.a = a;
		}

		public bool Process(double d, out TFlxFormulaErrorValue err)
		{
			err = TFlxFormulaErrorValue.ErrNA;

			// count is the index of the current coefficient. For c=2, n=1, a=1 and the values 3
			// and 4, the total is 3*2^1 + 4*2^2 = 22.
			double val = d * Math.Pow(c, n + count * a);

			// A NaN term adds nothing, but it still takes up an index in the series.
			if (double.IsNaN(val)) val = 0;
			total += val;
			count++;
			return true;
		}

		public object ADouble
		{
			get
			{
				// With no values processed the result is ErrNA, not zero.
				if (count == 0) return TFlxFormulaErrorValue.ErrNA;
				return total;
			}
		}

	}

	internal class ExtensionBase : IUserDefinedFunctionAggregator
	{
		private const TFlxFormulaErrorValue NoError = TFlxFormulaErrorValue.ErrNoError;

		private List<double> values;
		public ExtensionBase()
		{
			values = new List<double>();
		}

		public bool Process(double d, out TFlxFormulaErrorValue err)
		{
			err = NoError;
			values.Add(d);
			return true;
		}

		internal double[] StructComplex()
		{
			return values.ToArray();
		}
	}
}
