/*
 * Evaluates financial and lookup formula tokens. One token solves for the rate that brings a
 * series of cash flows to zero, optionally using day numbers, and two others use closed-form rate
 * formulas. A validating base reads six numeric arguments, and several criterion classes compare a
 * cell value with a stored bool, number, error or text. A lookup token builds criteria from one
 * reference block, then scans the lines of a second block for lines that satisfy them. Every
 * evaluator returns a TFlxFormulaErrorValue object as soon as one appears, so callers must check
 * the result's type before using it as a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Core
{
    /// <summary>
    /// Rate solver over cash flows. It reads an optional guess, an optional dates array and a
    /// values array, then iterates in OnDisconnected.
    /// </summary>
    internal sealed class YubikeyResult : StubAsset
    {
        /// <summary>
        /// Number of fixed arguments. Evaluate compares it with FArgCount to tell whether a
        /// trailing guess was supplied, and a value above 1 makes it also read a dates array.
        /// </summary>
        private readonly int InnerCache;
		internal YubikeyResult (int GridFS, TParsedTokenKind CairoColor, TFunctionAndCache HasSecurity, int ShouldValidate) : base( GridFS,  CairoColor,  HasSecurity) => InnerCache = ShouldValidate;
		internal override object Evaluate(TParsedTokenList UnixEpoch, TFormulaCellContext Ruleset, TRangeAggregator UsingStatement, TEvalState Mutator, TEvaluationId FullNameCache)
		{
			// Starting rate used when no guess argument is given.
			double guess = 0.1;
			// The guess is read first, then the dates and then the values, so the list yields the
			// optional trailing argument before the fixed ones.
			if (FArgCount > InnerCache)

			{
				object o = UnixEpoch.EvaluateNext(Ruleset, Mutator, FullNameCache);
				if (o is TFlxFormulaErrorValue) return o;
				if (!TParsedToken.Whitespace(o, out guess, Ruleset.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			// At a rate of -1 or below, 1 + rate is zero or negative, so the discounting in
			// GetNamespace could not be computed.
			if (guess <= -1) return TFlxFormulaErrorValue.ErrValue;


			double[] values5;
			double[] dates = null;
			object ret;

			// Dates must be consumed before values to match the order in which the token list
			// hands out arguments.
			if (InnerCache > 1)

			{
				ret = MultiLanguage(UnixEpoch, Ruleset, out dates, Mutator, FullNameCache);
				if (ret != null) return ret;
				if (dates == null || dates.Length < 2) return TFlxFormulaErrorValue.ErrNum;
			}

			ret = MultiLanguage(UnixEpoch, Ruleset, out values5, Mutator, FullNameCache);
			if (ret != null) return ret;
			if (values5 == null || values5.Length < 2) return TFlxFormulaErrorValue.ErrNum;
			// Dates may be longer than values, because GetNamespace only indexes dates by value
			// position, but shorter dates would read past the array.
			if (dates != null && dates.Length < values5.Length) return TFlxFormulaErrorValue.ErrNum;

			return OnDisconnected(guess, dates, values5);
		}

		/// <summary>
		/// Turns one argument into a flat double array, either from an inline array through
		/// ForController or from a reference through InsertCalendar. It returns null on success and
		/// an error object otherwise, leaving ParentId null in that case.
		/// </summary>
		private static object MultiLanguage(TParsedTokenList IsSprite, TFormulaCellContext Service, out double[] ParentId, TEvalState MergePolicy, TEvaluationId BearerToken)
		{
            ParentId = null;
			ScriptResult range = null;
			object[,] array = null;

			bool empty;
			TFlxFormulaErrorValue ret = TParsedToken.IsKnownPath(IsSprite, Service, MergePolicy, BearerToken, out range, out array, TFlxFormulaErrorValue.ErrValue, true, true, true, out empty, Service.Dates1904);
			// IsKnownPath reports success with the value 255; any other value is passed back as
			// the error.
			if (ret != (TFlxFormulaErrorValue)255) return ret;
			// A lone string standing in for the whole argument is rejected, instead of being
			// silently dropped like strings inside larger arrays.
			if (empty && array.GetLength(0) == 1 && array.GetLength(1) == 1 && array[0, 0] is string) return TFlxFormulaErrorValue.ErrValue;

			if (array != null)
			{
				double[] values5;
				object o = ForController(array, out values5);
				if (o != null) return o;

				ParentId = values5;
				return null;
			}

			// A range that IsStaticResult flags cannot be read cell by cell here, so it yields
			// #VALUE!.
			if (range.IsStaticResult()) return TFlxFormulaErrorValue.ErrValue;
			double[] values9;
			object retErr = InsertCalendar(Service.Workbook, range, out values9, MergePolicy, BearerToken);
			if (retErr != null) return retErr;

			ParentId = values9;
			return null;
		}

		/// <summary>
		/// Secant iteration on the present value from GetNamespace. It keeps two points (r, res)
		/// and (r2, res2) and stops when the residual is below toler and the last step is under
		/// 1e-7. It gives up with #NUM! after 150 rounds, or with #DIV/0! if the curve stays flat.
		/// </summary>
		internal static object OnDisconnected(double NewListName, double[] DateTimeNull, double[] LuisResult)
		{
			// Iterate to find xirr.
		double maxRes = GetValueType(LuisResult);
			if (LuisResult.Length <= 1) return TFlxFormulaErrorValue.ErrNum;
			// The tolerance scales with the largest absolute cash flow. With a largest flow of
			// 1,000,000, a residual under 0.001 counts as zero. When all values are zero, the
			// tolerance is 0 and the flat-curve branch ends in #DIV/0!.
			double toler = maxRes * 1E-9;
			double r = NewListName;
			double res = GetNamespace(DateTimeNull, LuisResult, r);
			// The second point sits 1e-5 from the guess, so the first secant step has two distinct
			// rates.
			double r2 = res > 0 ? r + 0.001 * 0.01 : r - 0.001 * 0.01; //To avoid devision by zero.
			if (r2 <= -1) return TFlxFormulaErrorValue.ErrNum;
			double res2 = GetNamespace(DateTimeNull, LuisResult, r2);

			for (int i = 0; i < 150; i++)
			{
				// Equal residuals would make the secant denominator zero, so r is pushed a further
				// 1e-5 away from r2 and re-evaluated once before giving up.
				if (res2 == res)
				{
					if (r2 > r)
					{
						r -= 0.001 * 0.01;
					}
					else
					{
						r += 0.001 * 0.01;
					}
					res = GetNamespace(DateTimeNull, LuisResult, r);
					if (res2 == res) return TFlxFormulaErrorValue.ErrDiv0;
				}
			    // Where the line through the two points crosses zero. For example, r=0.1 with
			    // res=0 makes this step return r2 - (r2 - r) = r.
			    r = r2 - (r2 - r) * res2 / (res2 - res);
				// Keeps the rate above -1 by taking the midpoint between r2 and -1. For example,
				// r2=0 gives -0.5.
				if (r <= -1) r = (r2 - 1) * 0.5;
				res = GetNamespace(DateTimeNull, LuisResult, r);

				double a = Math.Abs(r2 - r);
				if (Math.Abs(res) < toler && a < 0.0000001) return r;

				// Swaps the pairs so that r2 always holds the newest estimate and r the previous
				// one. For values [-100, 110] with guess 0.1, this returns 0.1 on the second
				// round.
				double aux = res;
				res = res2;
				res2 = aux;
				aux = r;
				r = r2;
				r2 = aux;
			}

			return TFlxFormulaErrorValue.ErrNum;
		}

		/// <summary>
		/// Largest absolute value in the array, or 0 for an empty array. It sets the scale of the
		/// convergence tolerance.
		/// </summary>
		private static double GetValueType(double[] AddressFamily)
		{
			double ret = 0;
			for (int i = 0; i < AddressFamily.Length; i++)
			{
				if (Math.Abs(AddressFamily[i]) > ret) ret = Math.Abs(AddressFamily[i]);
			}
			return ret;
		}

		/// <summary>
		/// Present value at rate LastEvent, taken at the first nonzero cash flow. Without dates,
		/// Horner's rule divides by 1+rate once per step; for example, [-100, 110] at 0.1 gives
		/// 110/1.1 - 100 = 0. With dates, each flow is discounted by (date - first date)/365 years.
		/// </summary>
		private static double GetNamespace(double[] ParsedOperator, double[] Overview, double LastEvent)
		{
			// Leading zero flows are skipped, so both the time origin and the date offset start at
			// the first nonzero value. If every value is zero, the loop below never runs and the
			// result is 0.
			int rootIndex = 0;
			for (; rootIndex < Overview.Length; rootIndex++)
			{
				if (Overview[rootIndex] != 0) break;
			}

			double result = 0;
			double d1 = 1 + LastEvent;
			for (int i = Overview.Length - 1; i >= rootIndex; i--)
			{
				if (ParsedOperator == null)
				{
					result /= d1;
					result += Overview[i];
				}
				else
				{
					result += Overview[i] / Math.Pow(d1, (double)(ParsedOperator[i] - ParsedOperator[rootIndex]) / 365);
				}
			}
			return result;
		}

		/// <summary>
		/// Flattens a 2-D array row by row into doubles, skipping non-numeric entries. The first
		/// error entry found is returned instead.
		/// </summary>
		private static object ForController(object[,] GREETING, out double[] Confirmed)
		{
			Confirmed = null;
			List<double> ret = new List<double>();
			for (int i = 0; i < GREETING.GetLength(0); i++)
			{
				for (int j = 0; j < GREETING.GetLength(1); j++)
				{
					if (GREETING[i, j] is TFlxFormulaErrorValue) return GREETING[i, j];

					if (GREETING[i, j] is double) ret.Add((double)GREETING[i, j]);
				}
			}
			Confirmed = ret.ToArray();
			return null;
		}

		/// <summary>
		/// Gathers the numbers of every area of the range into a ListComparer, visiting areas from
		/// the last to the first. It stops at the first error.
		/// </summary>
		private static object InsertCalendar(ExcelFile ConfigPath, ScriptResult RevertToSelf, out double[] ListingContext, TEvalState IsSpecialName, TEvaluationId Lightness)
		{
			ListingContext = null;
			ListComparer val = new ListComparer();

			for (int r = RevertToSelf.ReadAs - 1; r >= 0; r--)
			{
				object ret = MethodAttr(ConfigPath, RevertToSelf[r], val, IsSpecialName, Lightness);
				if (ret != null) return ret;
			}

			ListingContext = val.WriteOid();
			return null;
		}

		/// <summary>
		/// Adds the numbers of one area, given as one or two corner references, to StreamsToSend.
		/// With a single reference, both corners are that same cell.
		/// </summary>
		private static object MethodAttr(ExcelFile Palette, TCellRef[] BindingCreator, ListComparer StreamsToSend, TEvalState AFloat, TEvaluationId ShowMinimized)
		{
			// An area must have one or two corners; any other count yields #VALUE!.
			if (BindingCreator.Length < 1 || BindingCreator.Length > 2) return TFlxFormulaErrorValue.ErrValue;
			TCellRef one = BindingCreator[0];
			TCellRef two = one;
			if (BindingCreator.Length > 1) two = BindingCreator[1];

			if (one == null || two == null) return TFlxFormulaErrorValue.ErrNA;
			// Both corners must point at the same Defaulto object (compared by reference) and the
			// same FireMethod value, or the area yields #REF!.
			if ((object)one.Defaulto != (object)two.Defaulto || one.FireMethod != two.FireMethod) return TFlxFormulaErrorValue.ErrRef;

			// Min and max normalise the corners, so the area is read the same whichever corner
			// comes first.
			int j1Min = Math.Min(one.GetterRole, two.GetterRole);
			int j2Min = Math.Min(one.Scrollable, two.Scrollable);

			int j1Max = Math.Max(one.GetterRole, two.GetterRole);
			int j2Max = Math.Max(one.Scrollable, two.Scrollable);


			for (int j = j1Min; j <= j1Max; j++)
			{
				for (int k = j2Min; k <= j2Max; k++)
				{
					object val = TParsedToken.ReadFile(one.Defaulto.Adjust(one.FireMethod, j, k, -1, AFloat, ShowMinimized), Palette.OptionsDates1904);
					if (val is TFlxFormulaErrorValue) return val;
					// Errors stop the scan, doubles are counted, and any other value such as text
					// or blanks is ignored.
					if (val is double) StreamsToSend.CountFrom((double)val);
				}
			}

			return null;
		}
	}
    /// <summary>
    /// Computes the closed-form period count from a rate and amounts read by ForJob.
    /// </summary>
    internal sealed class LeafPointer : StubAsset
    {
        internal LeafPointer(int Surrounding, TParsedTokenKind PrimaryKey, TFunctionAndCache IterationCount) : base(Surrounding,  PrimaryKey,  IterationCount) { }

        internal override object Evaluate(TParsedTokenList SqlServer, TFormulaCellContext IsGenericType, TRangeAggregator StartLocation, TEvalState OverloadedData, TEvaluationId AnythingElse)
        {
            double v;
            double pmt;
            double pv;
            double ptype;
            double nPer;
            int ray;

            object ret = ForJob(SqlServer, IsGenericType, OverloadedData, AnythingElse, false, out v, out pmt, out pv, out ptype, out nPer, out ray);
            if (ret != null) return ret;

            // A rate of -1 or below makes 1 + rate zero or negative, and the logarithm in
            // ContainsAny would be undefined.
            if (v <= -1) return TFlxFormulaErrorValue.ErrNum;



                return ContainsAny(v, pv, ptype, nPer, ray);
        }

        /// <summary>
        /// Solves ln(val2/val3)/ln(1+rate). For example, rate 0.1, AddingSnapshot -10, SystemFlags
        /// 50, MainAssembly 0 and SenderName 0 give pmtuity -100, val2 -100 and val3 -50. These
        /// flip to 100 and 50, and the result is ln 2 / ln 1.1 ≈ 7.27.
        /// </summary>
        internal static object ContainsAny(double AuthorityUrl, double AddingSnapshot, double SystemFlags, double MainAssembly, int SenderName)
        {
            // At a zero rate the formula is linear, and a zero AddingSnapshot would divide by
            // zero.
            if (AuthorityUrl == 0)
            {
                if (AddingSnapshot == 0) return TFlxFormulaErrorValue.ErrDiv0;
                return (-SystemFlags - MainAssembly) / AddingSnapshot;
            }

            // A nonzero SenderName scales the amount by (1+rate), shifting each payment one period
            // earlier.
            double pmtuity = SenderName != 0 ? (AddingSnapshot * (AuthorityUrl + 1)) / AuthorityUrl : AddingSnapshot / AuthorityUrl;

            double val2 = -MainAssembly + pmtuity;
            double val3 = SystemFlags + pmtuity;
            // Negating both keeps their ratio, so the logarithms stay defined. Mixed signs or a
            // zero have no real solution and yield #NUM!.
            if (val2 < 0 && val3 < 0)
            {
                val2 = -val2;
                val3 = -val3;
            }
            else if (val3 <= 0 || val2 <= 0)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
	    return (Math.Log(val2) - Math.Log(val3)) / Math.Log(1 + AuthorityUrl);
        }
    }
    /// <summary>
    /// Computes the closed-form periodic amount from a rate and amounts read by ForJob.
    /// </summary>
    internal sealed class SearchDetails : StubAsset
    {
        internal SearchDetails(int CanRemove, TParsedTokenKind Temperature, TFunctionAndCache Counter4) : base(CanRemove,  Temperature,  Counter4) {}

        internal override object Evaluate(TParsedTokenList DefaultSize, TFormulaCellContext InvalidUri, TRangeAggregator SystemCore, TEvalState MaxForwards, TEvaluationId Weather)
        {
            double v;
            double pmt;
            double pv;
            double ptype;
            double nPer;
            int ray;

            object ret = ForJob(DefaultSize, InvalidUri, MaxForwards, Weather, false, out v, out pmt, out pv, out ptype, out nPer, out ray);
            if (ret != null) return ret;

            // The value checked here becomes Ruleset's FullNames, which is the divisor on the
            // zero-rate path and the exponent that must keep pvif away from 1.
            if (pv == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return Ruleset(v, pv, ptype, nPer, ray);
        }

        /// <summary>
        /// For example, rate 0.1, FullNames 2, IfRange 100, UploadScript 0 and ContinueToken 0 give
        /// pvif 1.21, and the result is -121/0.21*0.1 ≈ -57.62. At rate 0 with FullNames 4, the
        /// result is -(0+100)/4 = -25.
        /// </summary>
        internal static object Ruleset(double QueueLimit, double FullNames, double IfRange, double UploadScript, int ContinueToken)
        {
            if (QueueLimit == 0)
            {
                return -(UploadScript + IfRange) / FullNames;
            }

            double type = 1;
            // A nonzero ContinueToken divides by (1 + rate) as well.
            if (ContinueToken != 0) type += QueueLimit;

            double pvif = Math.Pow(1 + QueueLimit, FullNames);
            return -(UploadScript + pvif * IfRange) / type / (pvif - 1) * QueueLimit;
        }
    }
    /// <summary>
    /// Base for tokens that take six arguments and need the shared validation in MembersBuiltin.
    /// </summary>
    internal abstract class SeatUnassigned : TFunctionToken
    {
        internal SeatUnassigned(TParsedTokenKind Coffeescript, TFunctionAndCache FullText) : base(6, Coffeescript, FullText) {}

        /// <summary>
        /// Reads six arguments in the order the token list yields them and checks their ranges. It
        /// returns null when all are valid, or the first error found.
        /// </summary>
        protected object MembersBuiltin(TParsedTokenList RouteIndex, TFormulaCellContext BufferedOutput, TEvalState VisualColumn, TEvaluationId MapPath, out double ClientSample, out double SecondId, out double Forwarders, out double Selected, out double LightColor, out int InnerFormat)
        {
            // All outputs are zeroed first, so they hold defined values even when an error return
            // happens partway through.
            ClientSample = 0;
            SecondId = 0;
            Selected = 0;
            LightColor = 0;
            InnerFormat = 0;
            Forwarders = 0;

            object pmtAssetsObj = RouteIndex.EvaluateNext(BufferedOutput, VisualColumn, MapPath);
            if (pmtAssetsObj is TFlxFormulaErrorValue) return pmtAssetsObj;
            if (!(pmtAssetsObj is double)) return TFlxFormulaErrorValue.ErrValue;
            double pmtAssets = (double)pmtAssetsObj;
            // The first argument must already be a double equal to 0 or 1; no text or date
            // conversion is applied to it. A 1 sets InnerFormat.
            if (pmtAssets != 0 && pmtAssets != 1) return TFlxFormulaErrorValue.ErrNum;
            if (pmtAssets != 0) InnerFormat = 1;


            object NpObj = RouteIndex.EvaluateNext(BufferedOutput, VisualColumn, MapPath);
            if (NpObj is TFlxFormulaErrorValue) return NpObj;
            if (!TParsedToken.Whitespace(NpObj, out LightColor, BufferedOutput.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (LightColor < 1) return TFlxFormulaErrorValue.ErrNum;

            object LifeObj = RouteIndex.EvaluateNext(BufferedOutput, VisualColumn, MapPath);
            if (LifeObj is TFlxFormulaErrorValue) return LifeObj;
            if (!TParsedToken.Whitespace(LifeObj, out Selected, BufferedOutput.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (Selected < 1) return TFlxFormulaErrorValue.ErrNum;
            // Together with the check on SecondId, this enforces 1 ≤ Selected ≤ LightColor ≤
            // SecondId. For example, values 3, 5 and 10 pass, while Selected 6 with LightColor 5
            // gives #NUM!.
            if (Selected > LightColor) return TFlxFormulaErrorValue.ErrNum;

            object lifeAssetObj = RouteIndex.EvaluateNext(BufferedOutput, VisualColumn, MapPath);
            if (lifeAssetObj is TFlxFormulaErrorValue) return lifeAssetObj;
            if (!TParsedToken.Whitespace(lifeAssetObj, out Forwarders, BufferedOutput.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (Forwarders <= 0) return TFlxFormulaErrorValue.ErrNum;

            object isntalmentObj = RouteIndex.EvaluateNext(BufferedOutput, VisualColumn, MapPath);
            if (isntalmentObj is TFlxFormulaErrorValue) return isntalmentObj;
            if (!TParsedToken.Whitespace(isntalmentObj, out SecondId, BufferedOutput.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (SecondId <= 0) return TFlxFormulaErrorValue.ErrNum;
            if (LightColor > SecondId) return TFlxFormulaErrorValue.ErrNum;

            object FVobj = RouteIndex.EvaluateNext(BufferedOutput, VisualColumn, MapPath);
            if (FVobj is TFlxFormulaErrorValue) return FVobj;
            if (!TParsedToken.Whitespace(FVobj, out ClientSample, BufferedOutput.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // Forwarders, SecondId and ClientSample must all be strictly positive.
            if (ClientSample <= 0) return TFlxFormulaErrorValue.ErrNum;

            return null;
        }
    }
    /// <summary>
    /// Contract for a yes/no test that takes a workbook, an evaluation state and id, and two
    /// integers.
    /// </summary>
    internal abstract class MainDialog
    {
        internal abstract bool RecordEvents(ExcelFile NewEventStatus, TEvalState ParsedName, TEvaluationId RemainingSeats, int EndColumn, int LineEnding);
    }
	/// <summary>
	/// Criterion holding a bool. Only bool cell values take part; any other value neither compares
	/// nor matches.
	/// </summary>
	internal class CodeWriter:SpecBaseBase
	{
		private readonly bool RequireMaster;
		internal CodeWriter(MatchName HasEquals, int IncrementValue, bool StatsPeriodSec)
			: base(HasEquals,IncrementValue)
		{
			RequireMaster=StatsPeriodSec;
		}

		internal override bool MiLightPurple(object DoToken, ref int NewMember)
		{
			if (DoToken is bool)
			{
				// The stored value is compared with the cell value, with false ordered before
				// true. For example, a stored true against a cell false gives 1. When false is
				// returned, NewMember is left unchanged.
				NewMember=RequireMaster.CompareTo((bool)DoToken);
				return true;
			}

			return false;
		}

		internal override bool VisitAggregate(object EncodedMacKey)
		{
			if (EncodedMacKey is bool && RequireMaster.CompareTo((bool)EncodedMacKey) == 0) return true;
			return false;
		}
	}
	/// <summary>
	/// Criterion holding a number. It orders only numeric values but can match text that converts
	/// to the same number.
	/// </summary>
	internal class QueryOperation:SpecBaseBase
	{
		private readonly double Order;
		internal QueryOperation(MatchName ArgumentNames, int Projects, double ParameterType)
			: base(ArgumentNames,Projects)
		{
			Order=ParameterType;
		}

		internal override bool MiLightPurple(object ListItemText, ref int IsPublic)
		{
			if (ListItemText is double)
			{
				// The sign is taken from the stored value's side, so a positive result means the
				// stored number is greater.
				IsPublic=Order.CompareTo((double)ListItemText);
				return true;
			}

			return false;
		}

		internal override bool VisitAggregate(object LoadedSchemas)
		{
			if (LoadedSchemas is double)
			{
				if ((double)LoadedSchemas == Order) return true;
			}
			else
			{
				double newVal = 0;
				// Values that are not doubles are turned into text and parsed with the current
				// culture. They match only if parsing succeeds and gives exactly the stored
				// number.
				if (UrlNewTarget.SimplifyMacros(ReactiveList.ValueToText(LoadedSchemas), CultureInfo.CurrentCulture, out newVal)
	 				&& newVal == Order) return true;
			}

			return false;
		}
	}
	/// <summary>
	/// Criterion holding an error value. It compares errors by their integer codes.
	/// </summary>
	internal class FloorFixture:SpecBaseBase
	{
		private readonly TFlxFormulaErrorValue MockScheduler;
		internal FloorFixture(MatchName BuildingEngine, int CopyMerged, TFlxFormulaErrorValue Exclude)
			: base(BuildingEngine,CopyMerged)
		{
			MockScheduler=Exclude;
		}

		internal override bool MiLightPurple(object LoginPrompt, ref int DialogState)
		{
			if (LoginPrompt is TFlxFormulaErrorValue)
			{
				DialogState=((int)MockScheduler).CompareTo((int)(TFlxFormulaErrorValue)LoginPrompt);
				return true;
			}

			return false;
		}

		internal override bool VisitAggregate(object DaysExcluded)
		{
			if (DaysExcluded is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)DaysExcluded == MockScheduler) return true;
			return false;
		}
	}
	/// <summary>
	/// Criterion holding text. Ordering accepts only string values, while equality turns any value
	/// into text first.
	/// </summary>
	internal class FixedStatement:SpecBaseBase
	{
		private readonly string Active;
		internal FixedStatement(MatchName Cusine, int IsZeroInteger, string CancelText)
			: base(Cusine,IsZeroInteger)
		{
			Active=CancelText;
		}

		internal override bool MiLightPurple(object Minimize, ref int Humidity)
		{
			string nameString = Minimize as string;
			if (nameString != null)
			{
				// Ordering uses culture-aware case-insensitive comparison, but VisitAggregate uses
				// ordinal case-insensitive equality, so the two can disagree on culture-specific
				// letters.
				Humidity = string.Compare(Active, nameString, StringComparison.CurrentCultureIgnoreCase);
				return true;
			}

			return false;
		}

		internal override bool VisitAggregate(object TheGuid1)
		{
			if (string.Equals(ReactiveList.ValueToText(TheGuid1), Active, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}
	}
	/// <summary>
	/// Text criterion whose matching goes through TParsedToken.TestImageNull. It also flags whether
	/// empty cells must never match, and AnimateShow gives the negated match.
	/// </summary>
	internal class BlockStatement:SpecBaseBase
	{
		private readonly string Nickname;
		private readonly bool SymbolFile;
		private readonly bool HistoryPointer;
		internal BlockStatement(MatchName Overwrite, int ReplaceBanner, string RawDocuments, bool JumpList)
			: base(Overwrite,ReplaceBanner)
		{
			Nickname=RawDocuments;
			// Flag derived once from the text. Together with an empty text, it decides whether the
			// criterion stands for "empty".
			SymbolFile = TParsedToken.GetCallstack(RawDocuments);
			HistoryPointer = JumpList;
		}

		internal override bool MiLightPurple(object ToolTip, ref int AnyChar)
		{
			// An empty text with SymbolFile false is not ordered against anything; -1 is stored
			// and false is returned.
			if (string.IsNullOrEmpty(Nickname) && !SymbolFile)
			{
				AnyChar = -1;
				return false;
			}
			string nameString = ToolTip as string;
			if (nameString != null)
			{
				AnyChar = string.Compare(Nickname, nameString, StringComparison.CurrentCultureIgnoreCase);
				return true;
			}

			return false;
		}

		internal override bool VisitAggregate(object Attendance)
		{
			// A null cell matches only when HistoryPointer is false and the criterion text is
			// empty with SymbolFile false.
			if (Attendance == null)
			{
				//If the name is a secondry value, we don't match empty names, even if the string is empty.
				if (HistoryPointer) return false;
				if (string.IsNullOrEmpty(Nickname) && !SymbolFile) return true;
				return false;
			}

			string s = Attendance as string;
			if (s == null) return false;
			TFlxFormulaErrorValue result;
			// Only strings reach this test. A match needs TestImageNull to return 0 and to report
			// 255 as its error output.
			int ret = TParsedToken.TestImageNull(s, Nickname, Nickname, SymbolFile, true, false, out result);
			return ret == 0 && result == (TFlxFormulaErrorValue)255;
		}

		internal override bool AnimateShow(object WideSpaceWidth)
		{
			return !VisitAggregate(WideSpaceWidth);
		}
	}
    /// <summary>
    /// Base for lookup tokens that take a data block, a field and a criteria block. GetFieldSig
    /// consumes each matching value.
    /// </summary>
    internal abstract class GatesSample : TFunctionToken
    {
        /// <summary>
        /// Called for each data line that passes the criteria. Returning non-null ends the scan
        /// with that result.
        /// </summary>
        protected abstract object GetFieldSig(object EndTimeUtc, AXUtilities FlipVertical);
        protected GatesSample(TParsedTokenKind ParentProperty, TFunctionAndCache RoutePrefixUrl) : base(3,  ParentProperty,  RoutePrefixUrl) { }

        /// <summary>
        /// The first reference read supplies the criteria block and the second supplies the data
        /// block; both need a first line plus at least one more. The field is matched against the
        /// data block's first line, either as text or as a 1-based position, before criteria are
        /// built into TimesTriggered and the lines are scanned.
        /// </summary>
        internal object CalcNewSizes(TParsedTokenList LockOnInsert, AXUtilities TimesTriggered, TFormulaCellContext IsEventBus, TEvalState ContainerType, TEvaluationId Timezone)
        {
            object a1 = LockOnInsert.TestMonthShift(IsEventBus, ContainerType, Timezone);
            // Any error in the reference argument is reported as #VALUE!, not passed through.
            if (a1 is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;

            TCellRef rFirst = null;
            TCellRef rLast = null;
            TFlxFormulaErrorValue ret = TParsedToken.TransformText(a1, out rFirst, out rLast, TFlxFormulaErrorValue.ErrValue);
            if (ret != (TFlxFormulaErrorValue)255) return ret;
            if ((object)rFirst.Defaulto != (object)rLast.Defaulto || rFirst.FireMethod != rLast.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            // The first line is a header, so a block needs at least two lines along GetterRole.
            if (rFirst.GetterRole >= rLast.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            object matchObj = LockOnInsert.EvaluateNextWith(IsEventBus, PositionMode.TheDescription, ContainerType, Timezone);
            if (matchObj is TFlxFormulaErrorValue) return matchObj;

            object a2 = LockOnInsert.TestMonthShift(IsEventBus, ContainerType, Timezone);
            if (a2 is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;
            TCellRef rFirstLkp = null;
            TCellRef rLastLkp = null;
            ret = TParsedToken.TransformText(a2, out rFirstLkp, out rLastLkp, TFlxFormulaErrorValue.ErrValue);
            if (ret != (TFlxFormulaErrorValue)255) return ret;
            if ((object)rFirstLkp.Defaulto != (object)rLastLkp.Defaulto || rFirstLkp.FireMethod != rLastLkp.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            if (rFirstLkp.GetterRole >= rLastLkp.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            // Text is found by case-insensitive search along the data block's first line. For
            // example, for a block spanning Scrollable 3 to 7, a hit at 5 gives match 3.
            string match1 = matchObj as string;
            int match = -1;
            if (match1 != null)
            {
                for (int i = rFirstLkp.Scrollable; i <= rLastLkp.Scrollable; i++)
                {
                    var qq = System.Convert.ToString(rFirstLkp.Defaulto.Adjust(rFirstLkp.FireMethod, rFirstLkp.GetterRole, i, -1, ContainerType, Timezone), CultureInfo.CurrentCulture);

                    var jj = string.Equals(match1, qq, StringComparison.OrdinalIgnoreCase);
                    if (jj)
                    {
                        match = i - rFirstLkp.Scrollable + 1;
                        break;
                    }
                }
            }
            else
            {
                double kk;
                if (!TParsedToken.Whitespace(matchObj, out kk, IsEventBus.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // Numbers are floored, so 2.9 selects position 2.
                match = (int)Math.Floor(kk);
            }
            // The position must lie within the block's width; here that is 1 to 5.
            if (match <= 0 || match > rLastLkp.Scrollable - rFirstLkp.Scrollable + 1) return TFlxFormulaErrorValue.ErrValue;

            OpCodeInfo cache = TestInstance(IsEventBus.Workbook, rFirstLkp, rLastLkp, ContainerType, Timezone);
            int yearLinkInt = rFirstLkp.GetterRole;
            // Criteria must be stored in TimesTriggered before WithHeader runs, because
            // UpgradeModes reads TestScopes from it.
            CheckComImport(IsEventBus.Workbook, TimesTriggered, rFirst, rLast, cache, ContainerType, Timezone, yearLinkInt);

            return WithHeader(IsEventBus.Workbook, TimesTriggered, rFirstLkp, rLastLkp, rFirstLkp.Scrollable + match - 1, ContainerType, Timezone);
        }

        /// <summary>
        /// Maps the text of each data header cell to its Scrollable index. Blanks and empty text
        /// are skipped, and when names repeat the first occurrence wins.
        /// </summary>
        private static OpCodeInfo TestInstance(ExcelFile DbMetadata, TCellRef ProjectContent, TCellRef AllModes, TEvalState CurrentHealth, TEvaluationId CanSplit)
        {
            OpCodeInfo d = new OpCodeInfo();
            for (int i = ProjectContent.Scrollable; i <= AllModes.Scrollable; i++)
            {
                object x = TParsedToken.ReadFile(ProjectContent.Defaulto.Adjust(ProjectContent.FireMethod, ProjectContent.GetterRole, i, -1, CurrentHealth, CanSplit), DbMetadata.OptionsDates1904);
                if (x != null)
	            {
                    var y =System.Convert.ToString(x, CultureInfo.CurrentCulture);
		            if (y != null && y.Length >0 && !d.ContainsKey(y)) d[y] = i;
	            }
            }
            return d;
        }

	    /// <summary>
	    /// For each criteria header cell, finds the data column with the same text, or -1 when no
	    /// header matches.
	    /// </summary>
	    private static int[] GetFullPath(ExcelFile SkipFinally, TCellRef BytesSent, TCellRef AsInt32, OpCodeInfo CausedByTag, TEvalState TypeResolver, TEvaluationId SkipReason)
        {
            int[] ret = new int[AsInt32.Scrollable - BytesSent.Scrollable + 1];

            for (int i = BytesSent.Scrollable; i <= AsInt32.Scrollable; i++)
            {
                // A blank cell converts to an empty string, and that key is never stored, so blank
                // headers get -1.
                string ca = System.Convert.ToString(TParsedToken.ReadFile(BytesSent.Defaulto.Adjust(BytesSent.FireMethod, BytesSent.GetterRole, i, -1, TypeResolver, SkipReason), SkipFinally.OptionsDates1904), CultureInfo.CurrentCulture);
                int value3;
                if (CausedByTag.TryGetValue(ca, out value3))
                {
                    ret[i - BytesSent.Scrollable] = value3;
                }
                else
                    ret[i - BytesSent.Scrollable] = -1;
            }

            return ret;
        }

		/// <summary>
		/// Builds one array of criterion entries per criteria line below the header, filled from
		/// index 0. Unused slots stay null, which FirstReadMore treats as the end of the line.
		/// </summary>
		private static void CheckComImport(ExcelFile TextLines, AXUtilities PostRequest, TCellRef Performers, TCellRef CompensationId, OpCodeInfo OperatorType, TEvalState FieldCount, TEvaluationId FillShape, int IsConfirmed)
	    {
            int[] bands = GetFullPath(TextLines, Performers, CompensationId, OperatorType, FieldCount, FillShape);

            PostRequest.TestScopes = new EventField[CompensationId.GetterRole - Performers.GetterRole][];
            int iFormat = 0;
            for (int i = Performers.GetterRole + 1; i <= CompensationId.GetterRole; i++)
            {
                int k = 0;
                PostRequest.TestScopes[iFormat] = new EventField[CompensationId.Scrollable - Performers.Scrollable + 1];

                for (int j = Performers.Scrollable; j <= CompensationId.Scrollable; j++)
			    {
			        int Band = bands[j - Performers.Scrollable];
                    // A header not found in the data block keeps only formulas, as RemoveAssembly
                    // entries tied to their cell. Blanks add nothing.
                    if (Band < 0)
                    {
                        object val = Performers.Defaulto.OnLoggedIn(Performers.FireMethod, i, j, -1, FieldCount, FillShape);
                        if (val != null)
                        {
                            TFormula f = val as TFormula;
	                        if (f != null)
	                        {
	                            PostRequest.TestScopes[iFormat][k] = new RemoveAssembly(f.EndTimeOfDay, Performers.Defaulto, Performers.FireMethod, new Global(i, 0, j, 0), IsConfirmed);
	                            k++;
	                        }
	                        else
	                        {
	                            bool isError;
	                            // A value for which UpdateSeats reports an error is skipped. Any
	                            // other non-formula value replaces slot 0 with a NancyFxSection
	                            // and ends this line.
	                            if (TParsedToken.UpdateSeats(val, out isError))
	                            {
	                                if (isError) continue;
	                            }
	                            {
	                                PostRequest.TestScopes[iFormat][0] = new NancyFxSection();
	                                break;
	                            }
	                        }
                        }
                    }
                    else
                    {
                        object valObj = TParsedToken.ReadFile(Performers.Defaulto.Adjust(Performers.FireMethod, i, j, -1, FieldCount, FillShape), TextLines.OptionsDates1904);
                        if (valObj != null)
                        {
                            // Known headers get a criterion built from the cell value for that
                            // data column.
                            PostRequest.TestScopes[iFormat][k] = SpecBaseBase.VisitNew(valObj, Band, true);
                            k++;
                        }
                    }
			    }
                iFormat++;
            }
	    }

        /// <summary>
        /// Checks the entries of one criteria line in order. All must pass (AND), and the first
        /// null ends the check with success, so a line with no entries passes every data line.
        /// </summary>
        private static bool FirstReadMore(ExcelFile IsTableEntity, TEvalState IsAttached, TEvaluationId MainModule, int SomeField2, int PeopleCustom, EventField[] IsLiteral)
        {
            for (int i = 0; i < IsLiteral.Length; i++)
		    {
			    EventField Filter = IsLiteral[i];
                if (Filter == null) return true;

                if (!Filter.RecordEvents(IsTableEntity, IsAttached, MainModule, SomeField2, PeopleCustom))
		        {
			       return false;
		        }
		    }

            return true;
        }

		/// <summary>
		/// A data line passes when any criteria line passes (OR across lines).
		/// </summary>
		private static bool UpgradeModes(ExcelFile FontWeight, TEvalState ExpectedUser, TEvaluationId FormsAuth, AXUtilities AsBsonMaxKey, int IsUnrealized, int IsSuccess)
        {
            for (int i = 0; i < AsBsonMaxKey.TestScopes.Length; i++)
            {
                if (FirstReadMore(FontWeight, ExpectedUser, FormsAuth, IsUnrealized, IsSuccess, AsBsonMaxKey.TestScopes[i])) return true;
            }

            return false;
	    }




        /// <summary>
        /// Walks the data lines below the header. For each line that passes the criteria, it feeds
        /// the cell in column EventNumber to GetFieldSig, returning the first non-null result, or
        /// null when no call stops the scan.
        /// </summary>
        private object WithHeader(ExcelFile ChildProperty, AXUtilities InExpression, TCellRef Relations, TCellRef NameSuffix, int EventNumber, TEvalState ExitToken, TEvaluationId ClientApp)
            {
		    for (int i = Relations.GetterRole + 1; i <= NameSuffix.GetterRole; i++)
		    {
			    if (UpgradeModes(Relations.Defaulto, ExitToken, ClientApp, InExpression, Relations.FireMethod, i))
			    {
				    object valObj = TParsedToken.ReadFile(Relations.Defaulto.Adjust(Relations.FireMethod, i, EventNumber, -1, ExitToken, ClientApp), ChildProperty.OptionsDates1904);
                    object ret = GetFieldSig(valObj,InExpression);
                    if (ret != null) return ret;
			    }
		    }

			return null;
	    }

    }
}
