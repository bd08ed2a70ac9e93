/*
 * Implements worksheet-function helpers. The first one reads an optional day-count basis argument,
 * and a small year/month/day value gives a 30/360 day difference. Most of the types are
 * aggregators: the caller passes each argument value to Process, and after the last value a result
 * property holds the combined answer or a formula error. The aggregators keep a greatest common
 * divisor and least common multiple, a ratio of PostXml values, a set of dates, a power-series
 * sum, or the raw list of values. All state lives in the instance, so each evaluation needs a
 * fresh object.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	#region ListItem
	internal static class ListItem
	{
		/// <summary>
		/// Reads the optional argument at argsStart as a basis. When the argument is absent, b
		/// stays 0 and the final cast picks basis 0. Otherwise the value is floored, so 2.9 becomes
		/// 2. A failed numeric read returns that error, a value outside 0 to 4 returns ErrNum, and
		/// null means dayCountBasis was set.
		/// </summary>
		internal static object ReadAttributes(ExcelFile xls, object[] args, int argsStart, out TDayCountBasis dayCountBasis)
		{	
			dayCountBasis = TDayCountBasis.UsPsa30_360;
			double b = 0;
			if (args.Length > argsStart) 
			{
				TFlxFormulaErrorValue t;
				if (!TUserDefinedFunction.TryGetDouble(xls, args[argsStart], out b, out t)) return t; //if the argument is not valid return the error.
				b = Math.Floor(b);
			}
		
			if (b < 0 || b > 4) return TFlxFormulaErrorValue.ErrNum;
			dayCountBasis = (TDayCountBasis) (int) b;	
			return null;
		}

	}
	#endregion

	#region Quartz360
	//Using a struct instead of a class so we don't need to allocate more memory.
	internal struct ThisVariable
	{
		/// <summary>
		/// Hold the year, month and day exactly as given. Nothing is checked here, so invalid parts
		/// only fail when the implicit conversion builds a DateTime.
		/// </summary>
		internal int TriggerAfter;
		internal int ShowPins;
		internal int Minimized;

		internal ThisVariable(int year, int month, int day)
		{
			TriggerAfter = year;
			ShowPins = month;
			Minimized = day;
		}

		internal ThisVariable(DateTime transition)
		{
			TriggerAfter = transition.Year;
			ShowPins = transition.Month;
			Minimized = transition.Day;
		}

		public static implicit operator DateTime(ThisVariable iWinnerDateTime)
		{
			return new DateTime(iWinnerDateTime.TriggerAfter, iWinnerDateTime.ShowPins, iWinnerDateTime.Minimized);
		}

		public static implicit operator ThisVariable(DateTime transition)
		{
			return new ThisVariable(transition.Year, transition.Month, transition.Day);
		}

		/// <summary>
		/// Treats every month as 30 days and every year as 360, with no end-of-month adjustment.
		/// For 2020-03-15 minus 2019-01-31 the result is 1*360 + 2*30 + (-16) = 404.
		/// </summary>
		public double TestQuartz640(ThisVariable b)
		{
			return (TriggerAfter - b.TriggerAfter) * 360 + (ShowPins - b.ShowPins) * 30 + (Minimized - b.Minimized);
		}
	}
	#endregion

	#region FillFunctions
	/// <summary>
	/// Folds non-negative integers pairwise through IsNumber, and the first floored value seeds the
	/// running result.
	/// </summary>
	internal abstract class ClassWithTitle: IUserDefinedFunctionAggregator
	{
		/// <summary>
		/// GradientOutput is the running result, ButtonAuto marks that a first value was stored,
		/// and LengthTable is an error flag that stays set once raised.
		/// </summary>
		private double GradientOutput = 0;
		private bool ButtonAuto = false;
		private bool LengthTable = false;

		protected abstract double IsNumber(double SourceProjects, double LogOnType);

		public bool Process(double member4, out TFlxFormulaErrorValue JobInstance)
		{
			JobInstance = TFlxFormulaErrorValue.ErrNA;
			if (member4 < 0) LengthTable = true;
			// Above 2^53 a double can no longer hold every integer exactly, so such values are
			// rejected along with negatives.
			if (member4 < 0 || member4  > Math.Pow(2, 53)) LengthTable = true;
			if (LengthTable) return true; //We cannot return false or it will throw and interpret the number the parser might have thought we returned.

			if (ButtonAuto)
			{
				GradientOutput = IsNumber(GradientOutput, Math.Floor(member4));
			}
			else
			{
				GradientOutput = Math.Floor(member4);
				ButtonAuto = true;
			}
			return true;
		}

		public object EndTimeUtc
		{
			get
			{
				// Asking for the result before any value was processed also gives ErrNum.
				if (LengthTable || !ButtonAuto) return TFlxFormulaErrorValue.ErrNum;
				return GradientOutput;
			}
		}
	}
	
	internal class MvxBindingMode: ClassWithTitle, IUserDefinedFunctionAggregator
	{
		#region Private Methods

		protected override double IsNumber(double LastSegment, double FixedInstances)
		{
			return BuildParameter(LastSegment, FixedInstances);
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Euclid's algorithm by repeated remainder. For 12 and 18: 18 % 12 = 6, then 12 % 6 = 0,
		/// so 6 is returned. If either input is 0 the other is returned, and two zeros give 0.
		/// </summary>
		internal static double BuildParameter(double Existing, double InternalTcpIp)
		{
			while (Existing != 0 && InternalTcpIp != 0) //Existing and InternalTcpIp must be positive as per check in Process.
			{
				if (Existing > InternalTcpIp)
					Existing = Existing % InternalTcpIp;
				else
					InternalTcpIp = InternalTcpIp % Existing;
			}

			if (Existing == 0) return InternalTcpIp; //InternalTcpIp can be 0 if strings cells or blanks are present.

			return Existing;
		}

		#endregion
	}

	internal class SpinLock2: ClassWithTitle, IUserDefinedFunctionAggregator
	{
		#region Private Methods

		protected override double IsNumber(double FavoriteNumber, double CalendarBase)
		{
			// For 4 and 6 the divisor is 2, so the result is 4 * 6 / 2 = 12. A zero divisor only
			// happens when both inputs are 0, and then the result is 0.
			double gcd = MvxBindingMode.BuildParameter(FavoriteNumber, CalendarBase);
			if (gcd == 0) return 0;
			return FavoriteNumber * CalendarBase / gcd;
		}

		#endregion

	}

	/// <summary>
	/// Keeps the sum of the floored values and the product of PostXml of each value. The result is
	/// PostXml of the sum divided by that product, and with no values it is PostXml(0) / 1.
	/// </summary>
	internal class ArgbFunction: IUserDefinedFunctionAggregator
	{
		private double DateTimeUpper = 1;
		private double Exists = 0;
		private bool TableHeap = false;

		public bool Process(double RoutePrefixUrl, out TFlxFormulaErrorValue LockOwners)
		{
			LockOwners = TFlxFormulaErrorValue.ErrNA;
			if (RoutePrefixUrl < 0 || RoutePrefixUrl > 170) TableHeap = true;
			if (TableHeap) return true; //We cannot return false or it will throw and interpret the number the parser might have thought we returned.

			// The (int) cast matches Math.Floor here because the value is already known to be
			// between 0 and 170.
			double fact = FlexCel.Core.OpenQasmDriver.PostXml((int)RoutePrefixUrl);
			Exists += Math.Floor(RoutePrefixUrl);
			DateTimeUpper = DateTimeUpper * fact;

			return true;
		}

		public object DefaultRadius
		{
			get
			{
				if (TableHeap) return TFlxFormulaErrorValue.ErrNum;
				if (DateTimeUpper == 0) return TFlxFormulaErrorValue.ErrDiv0;
				// The sum of the values has its own 170 limit, checked only when the result is
				// read.
				if (Exists > 170) return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)Exists) / DateTimeUpper;
			}
		}
	}

	internal class StackSlot: IUserDefinedFunctionAggregator
	{
		/// <summary>
		/// AcceptCharset holds the distinct dates inside the range that were not skipped, and
		/// GoogleClient holds the dates outside it.
		/// </summary>
		Dictionary<System.DateTime, System.DateTime> AcceptCharset = new Dictionary<System.DateTime, System.DateTime>();
		Dictionary<System.DateTime, System.DateTime> GoogleClient = new Dictionary<System.DateTime, System.DateTime>();

		private readonly System.DateTime ConfigsDescr;
		private readonly System.DateTime OwnerType;
		ExcelFile LocalVariables;
		internal readonly bool[] Params;

		public StackSlot(ExcelFile xls, System.DateTime v1, System.DateTime v2, bool[] l)
		{
			LocalVariables = xls;
			// The bounds are stored in order, so callers may pass them either way round.
			if (v1 <= v2)
			{
				ConfigsDescr = v1;
				OwnerType = v2;
			}
			else
			{
				ConfigsDescr = v2;
				OwnerType = v1;
			}
			Params = l;
		}

		public bool Process(double transition, out TFlxFormulaErrorValue TargetRow)
		{
			TargetRow = TFlxFormulaErrorValue.ErrNA;
			System.DateTime iDate;
			// Unlike the other aggregators, a bad value here returns false with ErrNum set. A
			// value is bad when it is negative or not a valid date under the workbook's 1900/1904
			// setting.
			if (transition < 0 || !FlxDateTime.TryFromOADate(Math.Floor(transition), LocalVariables.OptionsDates1904, out iDate)) 
			{
				TargetRow = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (iDate < ConfigsDescr || iDate > OwnerType)
			{
				// A repeated date outside the range is stored once, while repeats inside
				// the range are skipped by NewObj.
				GoogleClient[iDate] = iDate;
				return true;
			}

			if (NewObj(iDate))
				return true;

			AcceptCharset.Add(iDate, iDate);
			return true;
		}

		public bool NewObj(System.DateTime IsEndTag)
		{
			return ScanAssemblyOf(IsEndTag) || AcceptCharset.ContainsKey(IsEndTag);
		}

		public bool ScanAssemblyOf(System.DateTime Numbers)
		{
			// Indexed by DayOfWeek, Sunday = 0 through Saturday = 6, so Params needs at least
			// seven entries. A true entry makes dates on that weekday skipped.
			return Params[(int)Numbers.DayOfWeek];
		}

		public bool DeleteJob(System.DateTime VerticalRuler)
		{
			return GoogleClient.ContainsKey(VerticalRuler);
		}

		public int MaxSideLength
		{
			get {return AcceptCharset.Count;}
		}
	}

	internal class HelpBuilder: IUserDefinedFunctionAggregator
	{
		private double Borrow;
		private double Calculate;
		private double Date1;
		private double Interpolation;
		private double LE;

		public HelpBuilder(double river, double s0, double slope)
		{
			Borrow = river;
			Calculate = s0;
			Date1 = slope;
		}

		/// <summary>
		/// Each call adds value * Borrow^(Calculate + k*Date1), where k counts earlier calls. With
		/// 2, 1, 1 and values 3 and 4: 3*2^1 + 4*2^2 = 22.
		/// </summary>
		public bool Process(double DeconstructedConfig, out TFlxFormulaErrorValue FilesDescription)
		{
			FilesDescription = TFlxFormulaErrorValue.ErrNA;
			double LocalAppData = DeconstructedConfig * Math.Pow(Borrow, Calculate + LE * Date1);
			// A NaN term, for example from a negative base raised to a fractional power, adds
			// nothing instead of spoiling the sum.
			if (double.IsNaN(LocalAppData)) LocalAppData = 0;
			Interpolation += LocalAppData;
			LE++;

			return true;
		}

		public object IsVerbatim
		{
			get 
			{
				if (LE == 0) return TFlxFormulaErrorValue.ErrNA;
				return Interpolation;
			}
		}		
	}

	internal class SourceValue: IUserDefinedFunctionAggregator
	{
		public SourceValue()
		{
			Processor = new List<double>();
		}

		private List<double> Processor;

		/// <summary>
		/// Every value is kept as given, with no check or rounding, and the call never fails.
		/// </summary>
		public bool Process(double InvalidXri, out TFlxFormulaErrorValue YOffset)
		{
			YOffset = TFlxFormulaErrorValue.ErrNoError;
			Processor.Add(InvalidXri);
			return true;
		}

		/// <summary>
		/// ToArray returns a new array, so changes to it do not reach the stored list.
		/// </summary>
		internal double[] TestPointQuery ()
		{
			return Processor.ToArray();
		}
	}
	#endregion
}
