/*
 * Aggregators that take one number per Process call and give a result afterwards. TypeRankPair
 * floors each accepted value and folds it into a running value through an abstract two-argument
 * step. Heartbeat fills that step with Euclid's remainder algorithm for the greatest common
 * divisor, and RequestFixture derives the least common multiple from it. DatabaseHelper sorts
 * serial dates into in-range and out-of-range sets, JobDataMap sums each value times a power that
 * grows with its position, and BundleConfig keeps every value in arrival order.
 */
using System; using System.Collections.Generic; 
using FlexCel.Core; 
 
namespace FlexCel.AddinFunctions 
{ 
	using System.Diagnostics; 
	internal abstract class TypeRankPair : IUserDefinedFunctionAggregator 
	{ 
		/// <summary>
		/// Running result. It is meaningful only once DataFlowTasks is set, because the first
		/// accepted value seeds it instead of being combined.
		/// </summary>
		double FnDo14; 
		bool DataFlowTasks; 
		/// <summary>
		/// Sticky error flag. Once a negative value or one above 2^53 arrives (past 2^53 doubles no
		/// longer hold every integer exactly), later values are ignored and FileNames reports
		/// ErrNum.
		/// </summary>
		bool OneByteOpCode; 
		protected abstract double IsEvaluator(double TotalIndexSize, double UseXmlEncoding); 
		/// <summary>
		/// Every path returns true and leaves Trigger at ErrNA; bad input is recorded for FileNames
		/// instead of failing the call.
		/// </summary>
		public bool Process(double Arbiters, out TFlxFormulaErrorValue Trigger) 
		{ 
			Trigger = TFlxFormulaErrorValue.ErrNA; 
			if (Arbiters < 0) OneByteOpCode = true; 
			if (Arbiters < 0 || Arbiters > Math.Pow(2, 53)) OneByteOpCode = true; 
			if (OneByteOpCode) return true; 
 
			// Combining needs two operands, so the first value is stored as is. For example, with
			// Heartbeat, 12 then 18 gives 12 and then the step of 12 and 18, which is 6.
			if (DataFlowTasks) 
				FnDo14 = IsEvaluator(FnDo14, Math.Floor(Arbiters)); 
			else 
			{ 
				FnDo14 = Math.Floor(Arbiters); 
				DataFlowTasks = true; 
			} 
			return true; 
		} 
		public object FileNames 
		{ 
			get 
			{ 
				// An empty input also yields ErrNum rather than zero.
				if (OneByteOpCode || !DataFlowTasks) return TFlxFormulaErrorValue.ErrNum; 
				return FnDo14; 
			} 
		} 
	} 
	internal class Heartbeat: TypeRankPair 
	{ 
		protected override double IsEvaluator(double BTreeMatches, double InsertColumns) 
		{ 
			return FormatTypeName(BTreeMatches, InsertColumns); 
		} 
		internal static double FormatTypeName(double Domain, double MidName) 
		{ 
			// Repeatedly replaces the larger operand by its remainder until one is zero. For
			// example, 12 and 18: 18%12 = 6, then 12%6 = 0, so 6 is returned. If either input
			// starts at zero, the other is returned unchanged.
			while (Domain != 0 && MidName != 0) 
			{ 
				if (Domain > MidName) Domain %= MidName; 
				else MidName %= Domain; 
			} 
			if (Domain == 0) return MidName; 
			return Domain; 
		} 
	} 
 
	internal class RequestFixture: TypeRankPair 
	{ 
		protected override double IsEvaluator(double ContentToShow, double StepExpression) 
		{ 
			// Uses a*b/gcd. For example, 4 and 6 have divisor 2, giving 24/2 = 12. The divisor is
			// zero only when both inputs are zero, and the result is then 0.
			double IndexFromName = Heartbeat.FormatTypeName(ContentToShow, StepExpression); 
			if (IndexFromName == 0) return 0; 
			return ContentToShow * StepExpression / IndexFromName; 
		} 
	} 
 
	/// <summary>
	/// Turns serial numbers into whole-day dates. Distinct in-range dates on allowed weekdays go to
	/// Selected, and out-of-range dates go to CoreOutput.
	/// </summary>
	internal class DatabaseHelper : IUserDefinedFunctionAggregator 
	{ 
		ExcelFile ExpectedPath; 
 
		DateTime AsOfDateTime; 
		DateTime BannerStyle; 
		Dictionary<DateTime, DateTime> Selected = new Dictionary<DateTime, DateTime>(); 
		Dictionary<DateTime, DateTime> CoreOutput = new Dictionary<DateTime, DateTime>(); 
		/// <summary>
		/// Indexed by DayOfWeek with Sunday as 0, so it needs seven entries; a true entry makes
		/// dates on that weekday be skipped.
		/// </summary>
		internal bool[] MaxBackoff; 
		public DatabaseHelper(ExcelFile xls, DateTime StartDate, DateTime EndDate, bool[] DaysOfWeek) 
		{ 
			ExpectedPath = xls; 
			// Bounds given in reverse are swapped, so the range test in Process always sees start
			// <= end.
			if (StartDate <= EndDate) 
			{ 
				AsOfDateTime = StartDate; 
				BannerStyle = EndDate; 
			} 
			else 
			{ 
				AsOfDateTime = EndDate; 
				BannerStyle = StartDate; 
			} 
			this.MaxBackoff = DaysOfWeek; 
		} 
 
		public bool Process(double FloatGlobalId, out TFlxFormulaErrorValue AcceptEncoding) 
		{ 
			AcceptEncoding = TFlxFormulaErrorValue.ErrNA; 
			DateTime VersionIntroduced; 
			// Floor drops the time-of-day fraction. Negative or unconvertible serials report
			// ErrNum and make Process return false.
			if (FloatGlobalId < 0 || !FlxDateTime.TryFromOADate(Math.Floor(FloatGlobalId), ExpectedPath.OptionsDates1904, out VersionIntroduced)) 
			{ 
				AcceptEncoding = TFlxFormulaErrorValue.ErrNum; 
				return false; 
			} 
 
			if (VersionIntroduced < AsOfDateTime || VersionIntroduced > BannerStyle) 
			{ 
				// Uses indexer assignment, so a repeated out-of-range date does not throw.
				CoreOutput[VersionIntroduced] = VersionIntroduced; 
				return true; 
			} 
 
			// Excluded weekdays and dates already stored must be skipped before Add, which throws
			// on a duplicate key.
			if (IsJobStateful(VersionIntroduced)) 
				return true; 
 
			Selected.Add(VersionIntroduced, VersionIntroduced); 
			return true; 
		} 
		public bool IsJobStateful(DateTime AliasToken) 
		{ 
			return (AddTarget(AliasToken) || Selected.ContainsKey(AliasToken)); 
		} 
		public bool AddTarget(DateTime Wanted) 
		{ 
			return MaxBackoff[(int)Wanted.DayOfWeek]; 
		} 
		public bool SetRulersUnit(DateTime DifferentProp) 
		{ 
			return CoreOutput.ContainsKey(DifferentProp); 
		} 
		public int RegisterText 
		{ 
			get 
			{ 
				return Selected.Count; 
			} 
		} 
	} 
 
	internal class JobDataMap: IUserDefinedFunctionAggregator 
	{ 
		double Concat; 
		double DisposeMethod; 
		double DbPathDefault; 
		double FHasAlloca; 
		double CallConvMask; 
 
		public JobDataMap(double IDontWork, double SymDocuments, double IsMandatory) 
		{ 
			Concat = IDontWork; 
			DisposeMethod = SymDocuments; 
			DbPathDefault = IsMandatory; 
		} 
 
		public bool Process(double ReplicaSetName, out TFlxFormulaErrorValue WebSiteName) 
		{ 
			WebSiteName = TFlxFormulaErrorValue.ErrNA; 
			// The exponent is the start power plus the count of earlier values times the step. For
			// example, base 2, start 1, step 1 and values 3 then 4 give 3*2^1 + 4*2^2 = 22. A NaN
			// term, such as a negative base raised to a fractional power, adds nothing.
			double Mult = ReplicaSetName * Math.Pow(Concat, DisposeMethod + CallConvMask * DbPathDefault); 
			if (double.IsNaN(Mult)) Mult = 0; 
			FHasAlloca += Mult; 
			CallConvMask++; 
			return true; 
		} 
 
		public object RecoveryResult 
		{ 
			get 
			{ 
				// With no values processed there is no sum, so ErrNA is returned.
				if (CallConvMask == 0) return TFlxFormulaErrorValue.ErrNA; 
				return FHasAlloca; 
			} 
		} 
	} 
 
	internal class BundleConfig : IUserDefinedFunctionAggregator 
	{ 
		List<double> EndDate; 
 
		public BundleConfig() 
		{ 
			EndDate = new List<double>(); 
		} 
 
		public bool Process(double HookFormSubmit, out TFlxFormulaErrorValue IsSprite) 
		{ 
			IsSprite = TFlxFormulaErrorValue.ErrNoError; 
 
			// Stores the raw value unfloored and always reports no error.
			EndDate.Add(HookFormSubmit); 
			return true; 
		} 
		/// <summary>
		/// Returns a copy of the values in arrival order.
		/// </summary>
		internal double[] TestBsonNull() 
		{ 
			return EndDate.ToArray(); 
		} 
	} 
} 
