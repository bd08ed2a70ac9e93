/*
 * Aggregators that take numbers one at a time through Process and give a single result from a
 * property. A base class floors each value and merges it into a running total through an abstract
 * step, and the subclass shown merges by least common multiple. Another class keeps a sum and a
 * product of PostXml terms, ConfigA counts distinct in-range dates, another sums value-weighted
 * powers, and the last stores the values as given. A small year-month-day struct converts
 * implicitly to and from DateTime and measures differences on a grid of 30-day months.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591



namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Holds a date as year, month and day so it can be compared on a 360-day calendar; converting
	/// invalid parts back to a DateTime throws.
	/// </summary>
	internal struct UriUtil
	{
		internal int SassOption;
		internal int Ident;
		internal int SeqEnum;

		internal UriUtil(int HoistedThis, int RotateCCW, int PaddingTop)
		{
			this.SassOption = HoistedThis;
			this.Ident = RotateCCW;
			this.SeqEnum = PaddingTop;
		}

		internal UriUtil(DateTime TabIndex)
		{
			this.SassOption = TabIndex.Year;
			this.Ident = TabIndex.Month;
			this.SeqEnum = TabIndex.Day;
		}

		public static implicit operator DateTime(UriUtil SqlDbType)
		{
			return new DateTime(SqlDbType.SassOption, SqlDbType.Ident, SqlDbType.SeqEnum);
		}
			
		public static implicit operator UriUtil(DateTime TabIndex)
		{
			return new UriUtil(TabIndex.Year, TabIndex.Month, TabIndex.Day);
		}

		/// <summary>
		/// Counts every month as 30 days and every year as 360, so 2021-03-15 minus 2020-01-10
		/// gives 360 + 60 + 5 = 425; day 31 is not clamped, and the result is negative when the
		/// argument is later.
		/// </summary>
		public double NeedsId(UriUtil Balance)
		{
			return (this.SassOption - Balance.SassOption) * 360 + (this.Ident - Balance.Ident) * 30 + (this.SeqEnum - Balance.SeqEnum);
		}
	}

    internal abstract class DestinationBar : IUserDefinedFunctionAggregator
	{
		private double ScheduleField;
		private bool Md5HashRef;
		private bool StringField3;

		/// <summary>
		/// A negative value or one above 2^53 sets the error flag for good, and later values are
		/// then ignored; the first good value seeds the total and each later one is merged through
		/// UpdateDataFrom. It always returns true and leaves the out code at ErrNA.
		/// </summary>
		public bool Process(double RequestedBy, out TFlxFormulaErrorValue FilterChain)
		{
			FilterChain = TFlxFormulaErrorValue.ErrNA;

			if (RequestedBy < 0) StringField3 = true;

			if (RequestedBy < 0  || RequestedBy > Math.Pow(2, 53))
			{
				StringField3 = true;
			}

			if (StringField3) return true;

			if (this.Md5HashRef)
				this.ScheduleField = UpdateDataFrom(ScheduleField, Math.Floor(RequestedBy));
			else
			{
				ScheduleField = Math.Floor(RequestedBy);
				this.Md5HashRef = true;
			}
			return true;
		}

		protected abstract double UpdateDataFrom(double IsConstrained, double DefaultPoint);


		public object TypeAttr
		{
			get
			{
				// ErrNum also covers an input with no values, since nothing was ever stored.
				if (StringField3 || !Md5HashRef) return TFlxFormulaErrorValue.ErrNum;

				return this.ScheduleField;
			}
		}
	}
	
	
	internal class PluginFixture : DestinationBar, IUserDefinedFunctionAggregator
	{
		protected override double UpdateDataFrom(double WriteWindow, double XriResolver)
		{
			// Least common multiple as a*b/gcd, so 4 and 6 give 24/2 = 12.
			double div = GcdAccumulator.Gcd(WriteWindow, XriResolver);
			// A zero gcd yields 0 instead of a division by zero.
			if (div == 0) return 0;

			return WriteWindow * XriResolver / div;
		}
	}


	internal class ObjectMaths : IUserDefinedFunctionAggregator
	{
		double GetCache;
		bool Protocol;
		double TheFubuRequest = 1;


		public bool Process(double ParentFolder, out TFlxFormulaErrorValue TokenAccessKey)
		{
			TokenAccessKey = TFlxFormulaErrorValue.ErrNA;

			// The flag is never cleared, so once a value outside 0..170 arrives, all later values
			// are skipped and the result is ErrNum.
			if (ParentFolder < 0 || ParentFolder > 170) Protocol = true;

			if (Protocol) return true;

			// The cast truncates toward zero, which matches the floor added to the sum because
			// negative values are already rejected.
			double cb = FlexCel.Core.OpenQasmDriver.PostXml((int)ParentFolder);
			GetCache += Math.Floor(ParentFolder);
			TheFubuRequest *= cb;
			return true;
		}

		public object IsVariadic
		{
			get
			{
				if (Protocol) return TFlxFormulaErrorValue.ErrNum;
				// A zero product gives ErrDiv0 before the sum is checked, and the sum must stay at
				// 170 or below for its term to be computed.
				if (TheFubuRequest == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (GetCache > 170) return TFlxFormulaErrorValue.ErrNum;

				// Ratio of the sum's term to the product of each value's term; for 2 and 3 it is
				// 5! / (2! * 3!).
				return FlexCel.Core.OpenQasmDriver.PostXml((int)this.GetCache) / TheFubuRequest;
			}
		}
	}

	/// <summary>
	/// Counts distinct dates within a range, leaving out the weekdays flagged in the boolean array;
	/// dates outside the range are kept apart so FindLoops can report them.
	/// </summary>
	internal class ConfigA : IUserDefinedFunctionAggregator
	{
		private ExcelFile DebugFlags;
        DateTime ForkedReader, Include;
		internal bool[] OtherCount;
		Dictionary<DateTime, DateTime> ConfigMember = new Dictionary<DateTime, DateTime>();
		Dictionary<DateTime, DateTime> LeftMargins = new Dictionary<DateTime, DateTime>();

		/// <summary>
		/// The bounds are swapped if given in reverse, so the range is always ordered. The flag
		/// array is indexed by DayOfWeek, with Sunday at 0, and needs seven entries.
		/// </summary>
		public ConfigA(ExcelFile WordWrap, DateTime BlargPlus3, DateTime ValueString, bool[] DockItem)
		{
			this.DebugFlags = WordWrap;
			if (BlargPlus3 <= ValueString)
			{
				ForkedReader = BlargPlus3;
				Include = ValueString;
			}
			else
			{
				ForkedReader = ValueString;
				Include = BlargPlus3;
			}
			OtherCount = DockItem;
		}

        /// <summary>
        /// Calculates a new value based on WholeSalePrice.
        /// </summary>
        /// <param name="WholeSalePrice">The next value (or null if there are no more values).</param>
        /// <param name="PublicAccess">A code indicating an error. txeErrNA for no error.</param>
        /// <returns>True if successful, false if an error has ocurred in the function.</returns>
        public bool Process(double WholeSalePrice, out TFlxFormulaErrorValue PublicAccess)
		{
			PublicAccess = TFlxFormulaErrorValue.ErrNA;
			DateTime eventDate;
			// Values are floored to whole days and converted with the workbook's 1904 date
			// setting; a negative or unconvertible serial returns false with ErrNum.
			if (WholeSalePrice < 0|| !FlxDateTime.TryFromOADate(Math.Floor(WholeSalePrice), DebugFlags.OptionsDates1904, out eventDate))
			{
				PublicAccess = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			// Both bounds are inclusive.
			if (eventDate < ForkedReader || eventDate > Include) //OutOfRange
			{
				LeftMargins[eventDate] = eventDate;
				return true;
			}

			// Flagged weekdays and repeated dates are dropped, so each date is counted at most
			// once.
			if (EventProcessed(eventDate)) return true;

			ConfigMember.Add(eventDate, eventDate);

			return true;
		}

        public bool EventProcessed(DateTime BreakToken)
		{
			return CodeFor(BreakToken) || ConfigMember.ContainsKey(BreakToken);
		}

        public bool CodeFor(DateTime AsBsonArray)
		{
            return OtherCount[(int)AsBsonArray.DayOfWeek];
		}

        public bool FindLoops(DateTime BodyHandler)
		{
			return LeftMargins.ContainsKey(BodyHandler);
		}


		/// <summary>
		/// Number of distinct dates that were accepted.
		/// </summary>
		public int RequestEmail
		{
			get
			{
				return ConfigMember.Count;
			}
		}
	}

	internal class ProjectedList : IUserDefinedFunctionAggregator
	{
		double IGNORE;
		double FnDo1;
		double UnitTest;
		double MyBase;
		double StreamsStream;

		public ProjectedList(double IsDeleted, double TypeToValidate, double TryBlock)
		{
			IGNORE = IsDeleted;
			FnDo1 = TypeToValidate;
			UnitTest = TryBlock;
		}

		public bool Process(double IsNoMangle, out TFlxFormulaErrorValue Association)
		{
			Association = TFlxFormulaErrorValue.ErrNA;
			// The i-th value, counting from 0, is multiplied by x^(n + i*m), so with x=2, n=1, m=1
			// the values a and b give 2a + 4b.
			double r = IsNoMangle * Math.Pow(IGNORE, FnDo1 + StreamsStream * UnitTest);
			// A NaN term, such as a negative base raised to a fractional power, adds 0 to the sum.
			if (double.IsNaN(r)) r = 0;
            MyBase += r;
            StreamsStream++;

			return true;
		}

		public object StatsPeriodSec
		{
			get
			{
				// With no values the result is ErrNA rather than 0.
				if (StreamsStream == 0) return TFlxFormulaErrorValue.ErrNA;
				return this.MyBase;
			}
		}
	}

	/// <summary>
	/// Gathers every value unchanged, in arrival order, and reports no error.
	/// </summary>
	internal class ExceptionInfo : IUserDefinedFunctionAggregator
	{
		private List<double> DumpRequest2;

		public ExceptionInfo()
		{
			DumpRequest2 = new List<double>();
		}

		public bool Process(double OldState, out TFlxFormulaErrorValue CursorID) //Do not use flag
		{
			CursorID = TFlxFormulaErrorValue.ErrNoError;
			DumpRequest2.Add(OldState);
			return true;
		}

		/// <summary>
		/// ToArray returns a new array, so callers can change it without affecting the stored list.
		/// </summary>
		internal double[] ConsoleOutTest()
		{
			return DumpRequest2.ToArray();
		}
	}
}
