/*
 * Evaluates spreadsheet formula functions (statistics, regression, payment, user-defined calls and
 * named references) over a token list whose arguments are read last-first, so the final argument
 * is the first one EvaluateNext returns. Each Evaluate pulls its arguments, stops at the first
 * error value, converts them to numbers and returns a number or an error value. Aggregating
 * functions save a position with VerifyMatchIs and restore it with FillProperties to run the same
 * arguments again with a different aggregator, such as the mean found on an earlier pass. Name and
 * user-defined evaluation share TEvalState.Inclock, which one sets while reading a function name
 * and the other checks.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class LogNormDist: JsonWriter
	{
		internal LogNormDist(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			// Arguments come off last-first, so the standard deviation is read before the mean and
			// x; a non-positive value gives ErrNum.
			double stdDev;
			object stdDevValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (stdDevValue is TFlxFormulaErrorValue) return stdDevValue;
			if (!TParsedToken.Whitespace(stdDevValue, out stdDev, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (stdDev <= 0) return TFlxFormulaErrorValue.ErrNum;

			double mean;
			object meanValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (meanValue is TFlxFormulaErrorValue) return meanValue;
			if (!TParsedToken.Whitespace(meanValue, out mean, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double x;
			object xValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (xValue is TFlxFormulaErrorValue) return xValue;
			if (!TParsedToken.Whitespace(xValue, out x, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			// x must be positive because Math.Log is undefined at zero or below.
			if (x <= 0) return TFlxFormulaErrorValue.ErrNum;

			// The standardized log value, for example x = e, mean 0, stdDev 1 giving 1.0, is
			// passed to SerializeUTC for the result.
			return SerializeUTC((Math.Log(x) - mean) / stdDev);
		}
	}

	internal sealed class ZTest: JsonWriter
	{
		internal ZTest(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			// -1 marks that no sigma was supplied, so sigma is estimated from the data further
			// down.
			double sigma = -1;
			// An optional third argument is read first because arguments come last-first.
			if (FArgCount > 2)
			{
				object sigmaValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
				if (sigmaValue is TFlxFormulaErrorValue) return sigmaValue;
				if (!TParsedToken.Whitespace(sigmaValue, out sigma, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				if (sigma <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			double x;
			object xValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (xValue is TFlxFormulaErrorValue) return xValue;
			if (!TParsedToken.Whitespace(xValue, out x, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// The saved position lets the data argument be evaluated a second time for the
			// deviation pass.
			int start = context.VerifyMatchIs();
			object sumValue = context.EvaluateNextWith(callingNode, PdbLines.Invisible, implicitParam, dataContext);
			if (sumValue is TFlxFormulaErrorValue) return sumValue;
			_FILETIME sum = sumValue as _FILETIME;
			if (sum == null) return TFlxFormulaErrorValue.ErrValue;
			// When DigitNumber is set, FMSILModule holds an error to return; SocketTimeout is the
			// value count and RequestTokens the accumulated total.
			if (sum.DigitNumber) return sum.FMSILModule;
			if (sum.SocketTimeout == 0) return TFlxFormulaErrorValue.ErrNA;

			double mean = sum.RequestTokens / sum.SocketTimeout;
			if (sigma < 0)
			{
				// Restores the saved position so the same data is read again, this time
				// accumulating around the mean just found.
				context.FillProperties(start);
				object devValue = context.EvaluateNextWith(callingNode, new RedFunction(mean, false), implicitParam, dataContext);
				if (devValue is TFlxFormulaErrorValue) return devValue;
				_FILETIME dev = devValue as _FILETIME;
				if (dev == null) return TFlxFormulaErrorValue.ErrValue;
				if (dev.DigitNumber) return dev.FMSILModule;
				if (dev.SocketTimeout <= 1) return TFlxFormulaErrorValue.ErrDiv0;

				// The n-1 divisor is why two or more values are needed; dev.SocketTimeout of 1 was
				// already rejected.
				double variance = dev.RequestTokens / (dev.SocketTimeout - 1);
				if (variance <= 0) return TFlxFormulaErrorValue.ErrDiv0;
				sigma = Math.Sqrt(variance);
				if (sigma <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			}

			double n = sum.SocketTimeout;
			// For example mean 5, x 4, sigma 2 and n 4 give (5-4)/2*2 = 1, and the result is 1
			// minus SerializeUTC(1).
			return 1.0 - SerializeUTC((mean - x) / sigma * Math.Sqrt(n));
		}
	}

	internal sealed class Kurt: MainDialog
	{
		internal Kurt(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			int start = context.VerifyMatchIs();
			_FILETIME sum = TestOrNull(FArgCount, context, callingNode, PdbLines.Invisible, implicitParam, dataContext, false);
			if (sum.DigitNumber) return sum.FMSILModule;
			// At least four values are needed since the final formula divides by n-1, n-2 and n-3.
			if (sum.SocketTimeout <= 3) return TFlxFormulaErrorValue.ErrDiv0;

			double mean = sum.RequestTokens / sum.SocketTimeout;
			double n = sum.SocketTimeout;

			// Second pass over the same arguments, accumulating around the mean.
			context.FillProperties(start);
			_FILETIME squares = TestOrNull(FArgCount, context, callingNode, new RedFunction(mean, false), implicitParam, dataContext, false);
			if (squares.DigitNumber) return squares.FMSILModule;
			if (squares.SocketTimeout <= 1) return TFlxFormulaErrorValue.ErrDiv0;
			// A zero total gives zero variance, which the final formula would divide by.
			if (squares.RequestTokens == 0) return TFlxFormulaErrorValue.ErrDiv0;

			double variance = squares.RequestTokens / (squares.SocketTimeout - 1);

			context.FillProperties(start);
			// Third pass accumulates with a power of 4 around the mean.
			_FILETIME fourthPowers = TestOrNull(FArgCount, context, callingNode, new MisfireHandler(mean, false, 4), implicitParam, dataContext, false);
			if (fourthPowers.DigitNumber) return fourthPowers.FMSILModule;

			// With n = 4 the first factor is 4*5/(3*2*1) ≈ 3.333 and the subtracted term is
			// 3*3*3/(2*1) = 13.5.
			return n * (n + 1) / (n - 1) / (n - 2) / (n - 3) * fourthPowers.RequestTokens / (variance * variance) - 3 * (n - 1) * (n - 1) / (n - 2) / (n - 3);
		}
	}

	internal sealed class AveDev: MainDialog
	{
		internal AveDev(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			int start = context.VerifyMatchIs();
			_FILETIME sum = TestOrNull(FArgCount, context, callingNode, PdbLines.Invisible, implicitParam, dataContext, false);
			if (sum.DigitNumber) return sum.FMSILModule;
			// An empty data set has no mean, so ErrNum is returned before dividing.
			if (sum.SocketTimeout <= 0) return TFlxFormulaErrorValue.ErrNum;

			double mean = sum.RequestTokens / sum.SocketTimeout;

			// Second pass over the same arguments with DockObject carrying the mean; the average
			// of its total over its count is returned.
			context.FillProperties(start);
			_FILETIME deviations = TestOrNull(FArgCount, context, callingNode, new DockObject(mean, false), implicitParam, dataContext, false);
			if (deviations.DigitNumber) return deviations.FMSILModule;
			if (deviations.SocketTimeout <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			return deviations.RequestTokens / deviations.SocketTimeout;
		}
	}

	internal sealed class StEyx: PaintBrushTool
	{
		internal StEyx(TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			double n, sumSqY, sumSqX, sumXY, avgY, avgX;
			// AppendHeaders fills the count, the sums of squares and cross products, and both
			// averages, or returns an error to pass on.
			object err = AppendHeaders(context, callingNode, implicitParam, dataContext, out n, out sumSqY, out sumSqX, out sumXY, out avgY, out avgX);
			if (err != null) return err;

			if (sumSqX == 0) return TFlxFormulaErrorValue.ErrDiv0;
			// The formula divides by n-2, so two points or fewer yield ErrDiv0.
			if (n <= 2) return TFlxFormulaErrorValue.ErrDiv0;

			// Residual variance: (Syy - Sxy²/Sxx)/(n-2).
			double result = 1.0 / (n - 2) * (sumSqY - sumXY * sumXY / sumSqX);
			// A negative value is rejected before Math.Sqrt, which would return NaN; for example n
			// 4, Syy 10, Sxy 4, Sxx 2 give (10-8)/2 = 1 and a result of 1.
			if (double.IsInfinity(result) || double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
			if (result < 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Sqrt(result);
		}
	}

	internal sealed class Intercept: PaintBrushTool
	{
		internal Intercept(TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			double n, sumSqY, sumSqX, sumXY, avgY, avgX;
			object err = AppendHeaders(context, callingNode, implicitParam, dataContext, out n, out sumSqY, out sumSqX, out sumXY, out avgY, out avgX);
			if (err != null) return err;

			// Constant x values give a zero Sxx, and the slope cannot be formed.
			if (sumSqX == 0) return TFlxFormulaErrorValue.ErrDiv0;

			double slope = sumXY / sumSqX;
			if (double.IsInfinity(slope) || double.IsNaN(slope)) return TFlxFormulaErrorValue.ErrNum;
			// For example avgY 5, avgX 2 and slope 1.5 give an intercept of 2.
			return avgY - avgX * slope;
		}
	}

	internal abstract class FourParamFunction: TFunctionToken
	{
		protected FourParamFunction(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		/// <summary>
		/// Reads up to four numeric arguments into out values in last-first order and returns null
		/// on success or the first error value; the fourth is read only when four or more arguments
		/// exist and keeps 0 otherwise.
		/// </summary>
		protected object GetFourParams(TParsedTokenList context, TFormulaCellContext callingNode, TEvalState implicitParam, TEvaluationId dataContext, bool checkParams, out double fourth, out double third, out double second, out double first)
		{
			fourth = 0;
			third = 0;
			second = 0;
			first = 0;

			if (FArgCount >= 4)
			{
				object fourthValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
				if (fourthValue is TFlxFormulaErrorValue) return fourthValue;
				if (!TParsedToken.Whitespace(fourthValue, out fourth, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				// With checkParams set, the fourth must be positive, the third and second
				// non-negative, and the first is not range-checked.
				if (checkParams && fourth <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			object thirdValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (thirdValue is TFlxFormulaErrorValue) return thirdValue;
			if (!TParsedToken.Whitespace(thirdValue, out third, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (checkParams && third < 0) return TFlxFormulaErrorValue.ErrNum;

			object secondValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (secondValue is TFlxFormulaErrorValue) return secondValue;
			if (!TParsedToken.Whitespace(secondValue, out second, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (checkParams && second < 0) return TFlxFormulaErrorValue.ErrNum;

			object firstValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (firstValue is TFlxFormulaErrorValue) return firstValue;
			if (!TParsedToken.Whitespace(firstValue, out first, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			return null;
		}
	}

	internal abstract class FinancialFunction: TFunctionToken
	{
		protected FinancialFunction(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		/// <summary>
		/// Reads rate, an optional period, nper, pv and optional fv and type in reverse order,
		/// returning null on success or the first error value; hasPeriod shifts the argument counts
		/// at which fv and type are present by one.
		/// </summary>
		protected object GetFinancialParams(TParsedTokenList context, TFormulaCellContext callingNode, TEvalState implicitParam, TEvaluationId dataContext, bool hasPeriod, out double rate, out double period, out double nper, out double pv, out double fv, out int type)
		{
			rate = 0;
			nper = 0;
			pv = 0;
			fv = 0;
			type = 0;
			period = 0;

			// For example with hasPeriod and six arguments, type is present since 6 >= 5 + 1.
			int extra = hasPeriod ? 1 : 0;

			if (FArgCount >= 5 + extra)
			{
				double typeParam;
				object typeValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
				if (typeValue is TFlxFormulaErrorValue) return typeValue;
				if (!TParsedToken.CreateCtor(typeValue, out typeParam, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				// Any nonzero type collapses to 1, so only 0 and 1 reach the callers.
				if (typeParam != 0) type = 1;
			}

			if (FArgCount >= 4 + extra)
			{
				object fvValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
				if (fvValue is TFlxFormulaErrorValue) return fvValue;
				if (!TParsedToken.Whitespace(fvValue, out fv, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			object pvValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (pvValue is TFlxFormulaErrorValue) return pvValue;
			if (!TParsedToken.Whitespace(pvValue, out pv, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			object nperValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (nperValue is TFlxFormulaErrorValue) return nperValue;
			if (!TParsedToken.Whitespace(nperValue, out nper, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			if (hasPeriod)
			{
				object periodValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
				if (periodValue is TFlxFormulaErrorValue) return periodValue;
				if (!TParsedToken.Whitespace(periodValue, out period, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				// The period must lie above 0 and below nper + 1; with nper 12, values up to but
				// not including 13 are accepted.
				if (period <= 0 || period >= nper + 1) return TFlxFormulaErrorValue.ErrNum;
			}

			object rateValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			if (rateValue is TFlxFormulaErrorValue) return rateValue;
			if (!TParsedToken.Whitespace(rateValue, out rate, callingNode.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			return null;
		}
	}

	internal sealed class Pmt: FinancialFunction
	{
		internal Pmt(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			double rate; double period; double nper; double pv; double fv; int type;
			object err = GetFinancialParams(context, callingNode, implicitParam, dataContext, false, out rate, out period, out nper, out pv, out fv, out type);
			if (err != null) return err;

			// A zero nper would divide by zero in both branches of CalcPmt.
			if (nper == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return CalcPmt(rate, nper, pv, fv, type);
		}

		/// <summary>
		/// Returns the periodic payment that amortizes pv to fv over nper periods, with type 1
		/// meaning payments fall at the start of each period.
		/// </summary>
		internal static object CalcPmt(double rate, double nper, double pv, double fv, int type)
		{
			// With zero rate the payment is split evenly, for example pv 1000, fv 0, nper 10
			// giving -100.
			if (rate == 0) return -(fv + pv) / nper;

			double typeFactor = 1;
			if (type != 0) typeFactor += rate;

			double growth = Math.Pow(1 + rate, nper);
			// For example rate 0.1, nper 2, pv 100, type 0: growth 1.21 gives -(121)/0.21*0.1 ≈
			// -57.62; with type 1 the extra 1.1 divisor gives ≈ -52.38.
			return -(fv + growth * pv) / typeFactor / (growth - 1) * rate;
		}
	}

	internal class StringCriteria: EFCollections
	{
		private readonly string value;

		internal StringCriteria(SourceClass source, int index, string aValue)
			: base(source, index)
		{
			value = aValue;
		}

		///<inheritdoc />
		internal override bool NotifyResumed(object cellValue, ref int result)
		{
			string s = cellValue as string;
			if (s != null)
			{
				result = string.Compare(value, s, StringComparison.CurrentCultureIgnoreCase);
				return true;
			}
			return false;
		}

		///<inheritdoc />
		internal override bool PrintMagnitude(object cellValue)
		{
			// The cell value is first converted to text with RavenSnapshot.AssertHelper, so
			// non-string cells can still match.
			if (string.Equals(RavenSnapshot.AssertHelper(cellValue), value, StringComparison.CurrentCultureIgnoreCase)) return true;
			return false;
		}
	}

	internal class PairValue: NullableGuid
	{
		internal double Value1;
		internal double Value2;
		/// <summary>
		/// IsFirst starts true for every new pair.
		/// </summary>
		internal bool IsFirst = true;

		public PairValue()
		{
		}
	}

	internal sealed class UserDefinedFunction: TFunctionToken
	{
		internal UserDefinedFunction(int line, TParsedTokenKind parentFormula, TFunctionAndCache stackLimit)
			: base(line, parentFormula, stackLimit)
		{
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			// The last argument read is the function name, so at least that one argument is
			// needed.
			if (FArgCount < 1) return TFlxFormulaErrorValue.ErrNA;

			// Arguments come last-first, so the array is filled from its end to keep the user's
			// order.
			object[] args = new object[FArgCount - 1];
			for (int i = FArgCount - 2; i >= 0; i--)
			{
				int start = context.VerifyMatchIs();
				// Each argument is evaluated with RgbaFunction.LastChain and converted with
				// EmitWriteField before being stored.
				args[i] = TParsedToken.EmitWriteField(context.EvaluateNextWith(callingNode, RgbaFunction.LastChain, implicitParam, dataContext), callingNode.Dates1904);
				context.FillProperties(start);
				// A false SmartBind after restoring the position ends the call with ErrNA.
				if (!context.SmartBind()) return TFlxFormulaErrorValue.ErrNA;
			}

			// Inclock is set only while the name is read, so TryGetNameFormula yields ErrRef for a
			// name that is not a function; it is cleared before any early return.
			implicitParam.Inclock = true;
			object nameValue = context.EvaluateNext(callingNode, implicitParam, dataContext);
			implicitParam.Inclock = false;
			if (nameValue is TFlxFormulaErrorValue) return nameValue;

			string functionName = RavenSnapshot.AssertHelper(nameValue);
			ExcelFile workbook = callingNode.Workbook;
			// The active sheet is saved so the outer finally can restore it whatever the function
			// does or throws.
			int activeSheet = workbook.ActiveSheet;
			try
			{
				// SetupFixtures is paired with AlterUrl in the inner finally, which runs before
				// the sheet is restored.
				workbook.SetupFixtures(implicitParam, dataContext);
				try
				{
					// Each position value given to TUdfEventArgs is the sum of two callingNode
					// fields plus one.
					TUdfEventArgs udfArgs = new TUdfEventArgs(workbook, callingNode.PRIME1, callingNode.Log4netLogger + 1 + callingNode.RelationalMask, callingNode.MemberList + 1 + callingNode.EqualsFunc);
					return GetUdfResult(workbook, implicitParam, dataContext, workbook.EvaluateUserDefinedFunction(functionName, udfArgs, args), callingNode.Dates1904);
				}
				finally
				{
					workbook.AlterUrl();
				}
			}
			finally
			{
				workbook.ActiveSheet = activeSheet;
			}
		}

		private object GetUdfResult(ExcelFile workbook, TEvalState implicitParam, TEvaluationId dataContext, object result, bool convertValue)
		{
			// A range result is accepted only when it is a single cell, whose value is read
			// through workbook.Adjust; larger ranges give ErrValue.
			TXls3DRange range = result as TXls3DRange;
			if (range != null)
			{
				if (range.IsOneCell) return workbook.Adjust(range.Sheet1, range.Top, range.Left, -1, implicitParam, dataContext);
				return TFlxFormulaErrorValue.ErrValue;
			}
			return TParsedToken.EmitWriteField(result, convertValue);
		}

		///<inheritdoc />
		internal override object ReadResolution(TParsedTokenList context, TFormulaCellContext callingNode, TEvalState reserved, TEvaluationId dataContext)
		{
			// Delegates to Evaluate with ContinueType.NextPos as the aggregator.
			return Evaluate(context, callingNode, ContinueType.NextPos, reserved, dataContext);
		}
	}

	internal class NameReference: TParsedToken
	{
		internal int NameIndex;
		private TParsedTokenKind tokenClass;
		/// <summary>
		/// Set while this name is being evaluated so that a re-entry through its own formula is
		/// caught as a circular reference.
		/// </summary>
		private bool evaluating;

		internal NameReference(TParsedTokenKind aTokenClass, int aNameIndex)
			: base(0)
		{
			tokenClass = aTokenClass;
			NameIndex = aNameIndex;
		}

		///<inheritdoc />
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return tokenClass;
			}
		}

		///<inheritdoc />
		internal override TParsedToken PushOptional(TParsedTokenKind aTokenClass, WebPair pair)
		{
			// Changes the token class in place and returns the same instance rather than a copy.
			tokenClass = aTokenClass;
			return this;
		}

		/// <summary>
		/// Reports the unsupported case through ListIterations and always yields ErrName.
		/// </summary>
		protected object GetScore(TFormulaCellContext callingNode, TUnsupportedFormulaErrorType errorType, string info)
		{
			callingNode.ListIterations(errorType, info);
			return TFlxFormulaErrorValue.ErrName;
		}

		/// <summary>
		/// Returns true with the name's formula only when it can be evaluated locally; otherwise
		/// result holds what the caller should return, which for a defined external function is the
		/// function name itself.
		/// </summary>
		protected virtual bool TryGetNameFormula(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, out object result, out TParsedTokenList nameFormula, TEvalState implicitParam, TEvaluationId dataContext)
		{
			string externalName;
			bool isFunction;
			bool isError;
			nameFormula = callingNode.Workbook.HandleDragOver(NameIndex, out externalName, out isFunction, out isError);
			// Checks run in order: lookup error, external name, missing or CorDebug formula, then
			// the Inclock rule.
			if (isError)
			{
				result = TFlxFormulaErrorValue.ErrNA;
				return false;
			}

			if (externalName != null)
			{
				if (isFunction)
				{
					if (!callingNode.Workbook.IsDefinedFunction(externalName))
					{
						result = GetScore(callingNode, TUnsupportedFormulaErrorType.MissingFunction, externalName);
						return false;
					}
					result = externalName;
					return false;
				}
				result = GetScore(callingNode, TUnsupportedFormulaErrorType.ExternalReference, externalName);
				return false;
			}

			if (nameFormula == null || nameFormula.CorDebug)
			{
				result = TFlxFormulaErrorValue.ErrName;
				return false;
			}

			// While a function name is being read, Inclock turns any non-function name into
			// ErrRef.
			if (implicitParam.Inclock && !isFunction)
			{
				result = TFlxFormulaErrorValue.ErrRef;
				return false;
			}

			result = null;
			return true;
		}

		///<inheritdoc />
		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext callingNode, TRangeAggregator hModule, TEvalState implicitParam, TEvaluationId dataContext)
		{
			// A re-entry reports CircularReference and returns ErrName; the outer call's finally
			// still clears the flag.
			if (evaluating)
			{
				evaluating = false;
				callingNode.ListIterations(TUnsupportedFormulaErrorType.CircularReference, string.array);
				return TFlxFormulaErrorValue.ErrName;
			}

			evaluating = true;
			try
			{
				TParsedTokenList nameFormula;
				object result;
				if (!TryGetNameFormula(context, callingNode, hModule, out result, out nameFormula, implicitParam, dataContext)) return result;
				// The name's own token list is evaluated in the caller's context and its value
				// returned.
				return nameFormula.IsJobStateful(callingNode, hModule, implicitParam, dataContext);
			}
			finally
			{
				evaluating = false;
			}
		}

		///<inheritdoc />
		internal override object ReadResolution(TParsedTokenList context, TFormulaCellContext callingNode, TEvalState reserved, TEvaluationId dataContext)
		{
			if (evaluating)
			{
				evaluating = false;
				callingNode.ListIterations(TUnsupportedFormulaErrorType.CircularReference, string.array);
				return TFlxFormulaErrorValue.ErrName;
			}

			evaluating = true;
			try
			{
				TParsedTokenList nameFormula;
				object result;
				if (!TryGetNameFormula(context, callingNode, ContinueType.NextPos, out result, out nameFormula, reserved, dataContext)) return result;
				// Same guard and lookup as Evaluate, but the name's formula is run through
				// OpenAsync.
				return nameFormula.OpenAsync(callingNode, reserved, dataContext);
			}
			finally
			{
				evaluating = false;
			}
		}

		///<inheritdoc />
		internal override bool GetCursorPos(TParsedToken other)
		{
			// Matches only when the base check passes and the other token is a NameReference with
			// the same index and token class.
			if (!base.GetCursorPos(other)) return false;
			NameReference otherName = other as NameReference;
			if (otherName == null) return false;
			if (otherName.NameIndex != NameIndex || otherName.tokenClass != tokenClass) return false;
			return true;
		}
	}

	internal class InvalidMarkerToken: DerivedType
	{
		/// <summary>
		/// The private constructor leaves InvalidMarker below as the only instance.
		/// </summary>
		private InvalidMarkerToken()
			: base(0)
		{
		}

		///<inheritdoc />
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.PlusMe;
			}
		}

		///<inheritdoc />
		internal override TParsedToken TestNoLock()
		{
			// Returns the shared instance itself.
			return this;
		}

		/// <summary>
		/// Single shared marker; callers can test for it by comparing against this field.
		/// </summary>
		internal static readonly InvalidMarkerToken InvalidMarker = new InvalidMarkerToken();
	}

	internal class IndexedToken: EventsStream
	{
		internal IndexedToken(TParsedTokenKind aTokenClass, int index)
			: base(aTokenClass, index)
		{
		}
	}

	internal class ItemReference: OperationBase
	{
		internal readonly bool Flag;
		internal readonly GeneralItem Item;
		internal readonly int Index;

		internal ItemReference(GeneralItem aItem, int aIndex, bool aFlag)
			: base(0)
		{
			Item = aItem;
			Index = aIndex;
			Flag = aFlag;
		}

		///<inheritdoc />
		internal override bool GetCursorPos(TParsedToken other)
		{
			// Matches only when the base check passes and Flag, Index and Item all agree.
			if (!base.GetCursorPos(other)) return false;
			ItemReference otherItem = other as ItemReference;
			if (otherItem == null) return false;
			if (otherItem.Flag != Flag || otherItem.Index != Index || otherItem.Item != Item) return false;
			return true;
		}

		///<inheritdoc />
		internal override TParsedToken TestNoLock()
		{
			// Returns this same instance.
			return this;
		}
	}
}
