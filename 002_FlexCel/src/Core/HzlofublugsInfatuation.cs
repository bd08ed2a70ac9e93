/*
 * Standard-deviation, correlation, covariance and a two-argument function built on shared argument
 * evaluators. SsaFormBuilder makes two passes over the same arguments: one for a mean, then one
 * with a mean-aware aggregator. It rewinds the token stream between the passes. Its subclasses
 * differ only in the divisor offset and the mode flag they pass. TailWriter and UnknownOption pair
 * two ranges through HookProc's helpers. ProductsModule reads an integer argument, or a grid of
 * them, and evaluates the next argument once per value.
 */
using System;
using System.Collections.Generic;


using System.IO.Compression;



using IEnumerator = System.Collections.IEnumerator;
using ArrayList = System.Collections.ArrayList;

namespace FlexCel.Core
{
	/// <summary>
	/// Base class for the standard deviation functions.
	/// </summary>
	abstract internal class SsaFormBuilder : HookProc
	{
		/// <summary>
		/// Amount subtracted from the count before dividing: 1 gives the sample form and 0 the
		/// population form.
		/// </summary>
		private readonly int Assertion;
        /// <summary>
        /// Picks which evaluator mode the first pass uses, and is also passed to the second-pass
        /// aggregator.
        /// </summary>
        protected bool Iso8601;
		
		internal SsaFormBuilder(int parameterCount, TParsedTokenKind last, TFunctionAndCache indentity, int f, bool flagcut)
            : base(parameterCount, last, indentity)
		{
			Assertion = f;
			Iso8601 = flagcut;
        }

		internal override object Evaluate(TParsedTokenList interpreter, TFormulaCellContext errors, TRangeAggregator evaluatorMode, TEvalState resolver, TEvaluationId strategy)
		{
			return GetNestedTypes(FArgCount, Iso8601, Assertion, interpreter, errors, resolver, strategy);
		}




		/// <summary>
		/// Saves the token position, sums and counts the arguments to get the mean, then rewinds
		/// and re-evaluates them through a BoolParser built from that mean. The result is the
		/// square root of that second total divided by (count - fi).
		/// </summary>
		internal static object GetNestedTypes(int NumArgs, bool flagcut, int fi, TParsedTokenList interpreter, TFormulaCellContext errors, TEvalState resolver, TEvaluationId strategy)
		{
			Evaluator f = flagcut ? Evaluator.SearchTextBox : Evaluator.ReadingMode;

			// The saved position is needed because the arguments are consumed by the first pass.
			// Without it the second pass would read past them.
			int first = interpreter.AssignTest();
			TValueAndCount sumStat = AbortCopy(NumArgs, interpreter, errors, f, resolver, strategy, flagcut);
			if (sumStat.InsideGrip) return sumStat.Custom;
			if (sumStat.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			double mean = sumStat.Value / sumStat.Count;
			
			// Rewinding here makes the second pass see exactly the same arguments as the first.
			interpreter.FillProperties(first);
			TValueAndCount sumVars = AbortCopy(NumArgs, interpreter, errors, new BoolParser(mean, flagcut), resolver, strategy, flagcut);
			if (sumVars.InsideGrip) return sumVars.Custom;
			// A sample needs two values; a population's single value deviates 0.
			if (sumVars.Count - fi <= 0) return TFlxFormulaErrorValue.ErrDiv0;

            // For example, a second-pass Value of 2 with Count 2 and fi 1 gives Math.Sqrt(2 / 1),
            // about 1.414.
            return Math.Sqrt(sumVars.Value / (sumVars.Count - fi));
        }

	}

	/// <summary>
	/// Calculates the sample standard deviation of a population.
	/// </summary>
	internal sealed class DtoObject : SsaFormBuilder
	{
		/// <summary>
		/// Creates a new STDEV.
		/// </summary>
        internal DtoObject(int parameterCount, TParsedTokenKind last, TFunctionAndCache identity)
            : base(parameterCount, last, identity, 1, false)
        {
        }
	}

	/// <summary>
	/// Calculates the standard deviation of a whole population.
	/// </summary>
	internal sealed class BsonJavaScript : SsaFormBuilder
	{
		/// <summary>
		/// Passes offset 0 with the mode flag off.
		/// </summary>
		internal BsonJavaScript(int parameterCount, TParsedTokenKind last, TFunctionAndCache identity) 
            : base(parameterCount, last, identity, 0, false)
		{

        }
	}	

    /// <summary>
    /// This class might be changed or deleted in future versions. Do not use.
    /// </summary>
    internal sealed class CV_special2 : SsaFormBuilder
	{
		/// <summary>
		/// Passes offset 1 with the mode flag on.
		/// </summary>
		internal CV_special2(int parameterCount, TParsedTokenKind last, TFunctionAndCache identity)
		: base(parameterCount, last, identity, 1, true)
		{}

	}


    internal sealed class NullExpression : SsaFormBuilder
	{
		/// <summary>
		/// Passes offset 0 with the mode flag on.
		/// </summary>
		internal NullExpression(int parameterCount, TParsedTokenKind last, TFunctionAndCache identity)
            : base(parameterCount, last, identity, 0, true)
		{
        }
	}

	/// <summary>
	/// Calculates the correlation coefficient of two ranges.
	/// </summary>
	internal sealed class TailWriter : HookProc
	{
		
		/// <summary>
		/// Always takes exactly two arguments.
		/// </summary>
		internal TailWriter(TParsedTokenKind last, TFunctionAndCache identity) 
            : base(2, last, identity)
		{
		}

		/// <summary>
		/// Correlation is computed as the cross-product sum divided by the square root of the
		/// product of both squared-deviation sums. All three sums come from HookProc's helpers over
		/// the same cell pairing.
		/// </summary>
		internal override object Evaluate(TParsedTokenList interpreter, TFormulaCellContext errors, TRangeAggregator evaluatorMode, TEvalState resolver, TEvaluationId strategy)
		{
			object arg1 = interpreter.EvaluateNextWith(errors, PositionMode.TheDescription, resolver, strategy);
			var array1 = arg1 as object[, ];
			object arg2 = interpreter.EvaluateNextWith(errors, PositionMode.TheDescription, resolver, strategy);
			var array2 = arg2 as object[, ];

			// Both arguments must come back as arrays. A scalar or an error value here yields
			// #DIV/0!, not the argument's own error.
			if (array1 == null || array2 == null)
				return TFlxFormulaErrorValue.ErrDiv0;

			object ret = null;
			double meanX, meanY, xx, yy;
			// When the row counts differ, the pairing switches to comparing array1's rows with
			// array2's columns, so a column can be correlated with a row.
			if (array1.GetLength(0) != array2.GetLength(0))
			{
				object ex = SetUser(array1, array2, out double _, out meanX, out meanY, 0, 1, 1, 0);
				if (ex != null) return ex;

				ex = SplitAndTrim(array1, array2, meanX, meanY, out xx, out yy, 0, 1, 1, 0);
				if (ex != null) return ex;

				ret = CompleteTypes(array1, array2, meanX, meanY, 0, 1, 1, 0);
				if (ret is TFlxFormulaErrorValue) return ret;
				if (!(ret is double)) return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				object ex = SetUser(array1, array2, out double _, out meanX, out meanY, 0, 0, 1, 1);
				if (ex != null) return ex;

				ex = SplitAndTrim(array1, array2, meanX, meanY, out xx, out yy, 0, 0, 1, 1);
				if (ex != null) return ex;

				ret = CompleteTypes(array1, array2, meanX, meanY, 0, 0, 1, 1);
				if (ret is TFlxFormulaErrorValue) return ret;
				if (!(ret is double)) return TFlxFormulaErrorValue.ErrNA;
			}

			// A side with no spread, such as all equal values, has a squared-deviation sum of 0,
			// and correlation is then undefined.
			if (xx <= 0 || yy <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			// For X = {1,2,3} and Y = {2,4,6}: the means are 2 and 4, xx = 2, yy = 8 and the cross
			// sum is 4, so 4 / Math.Sqrt(16) = 1.
			return (double)ret / (Math.Sqrt(xx * yy));
		}
	}


	internal sealed class UnknownOption : HookProc
	{
		
		internal UnknownOption(TParsedTokenKind last, TFunctionAndCache identity)
		: base(2, last, identity)
		{

		}


		/// <summary>
		/// Divides the cross-product sum by the number of numeric pairs, which is the population
		/// covariance of the two ranges.
		/// </summary>
		internal override object Evaluate(TParsedTokenList interpreter, TFormulaCellContext errors, TRangeAggregator evaluatorMode, TEvalState resolver, TEvaluationId strategy)
		{
			object arg1 = interpreter.EvaluateNextWith(errors, PositionMode.TheDescription, resolver, strategy);
			var array1 = arg1 as object[, ];
			object arg2 = interpreter.EvaluateNextWith(errors, PositionMode.TheDescription, resolver, strategy);
			var array2 = arg2 as object[, ];

			// A plain number is wrapped as a 1x1 array, so two single numbers still go through the
			// range helpers.
			if (arg1 is double) { array1 = new object[1, 1]; array1[0, 0] = arg1; }
			if (arg2 is double) { array2 = new object[1, 1]; array2[0, 0] = arg2; }

			if (array1 == null || array2 == null )
				return TFlxFormulaErrorValue.ErrValue;

			object ret = null;
			double meanX, meanY, length;
		
			// The same transposed pairing as in the correlation class applies when the row counts
			// differ.
			if (array1.GetLength(0) != array2.GetLength(0))
			{
				object ex = SetUser(array1, array2, out length, out meanX, out meanY, 0, 1, 1, 0);
				if (ex != null) return ex;
				ret = CompleteTypes(array1, array2, meanX, meanY, 0, 1, 1, 0);
				if (ret is TFlxFormulaErrorValue) return ret;
				if (!(ret is double)) return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				object ex = SetUser(array1, array2, out length, out meanX, out meanY, 0, 0, 1, 1);
				if (ex != null) return ex;
				ret = CompleteTypes(array1, array2, meanX, meanY, 0, 0, 1, 1);
				if (ret is TFlxFormulaErrorValue) return ret;
				if (!(ret is double)) return TFlxFormulaErrorValue.ErrNA;
			}

			if (length <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			// For X = {1,2,3} and Y = {2,4,6}, the cross sum is 4 over 3 pairs, giving about
			// 1.333.
			return ((double)ret / length);
		}
			
	}



	/// <summary>
	/// A two-argument function whose behaviour flag CurveG is fixed by the subclass and passed down
	/// as sp.
	/// </summary>
	abstract internal class ProductsModule : TFunctionToken
	{
		private readonly bool CurveG;
		protected ProductsModule(bool f, TParsedTokenKind last, TFunctionAndCache indentity) : base(2, last, indentity)
		{
            CurveG = f;
        }

		internal override object Evaluate(TParsedTokenList interpreter, TFormulaCellContext errors, TRangeAggregator evaluatorMode, TEvalState resolver, TEvaluationId strategy)
		{
			return TestReturn(CurveG, interpreter, errors, resolver, strategy);
		}


		/// <summary>
		/// If the first argument is a single value, it becomes one positive integer for a single
		/// evaluation of the second argument. If it is a grid, the second argument is re-evaluated
		/// once per cell and the results are stored back into a grid.
		/// </summary>
		internal static object TestReturn(bool sp, TParsedTokenList interpreter, TFormulaCellContext errors, TEvalState resolver, TEvaluationId strategy)
		{
			object area = interpreter.EvaluateNext(errors, resolver, strategy);
			if (area is TFlxFormulaErrorValue) return area;

			int trim;
			object[,] hAxis;
			object[,] vAxis;

			// When RegisterSkills returns false the argument is handled as a scalar; otherwise
			// hAxis receives results and vAxis supplies the integers.
			if (!TParsedToken.RegisterSkills(area, out hAxis, out vAxis))
			{
				if (!TParsedToken.SpecTestSub(area, out trim, out TFlxFormulaErrorValue errvalue))
					return errvalue;
				if (trim <= 0) return TFlxFormulaErrorValue.ErrNum;
				return GetStackFrame(sp, interpreter, errors, trim, resolver, strategy);
			}

			// The position of the second argument is saved so that it can be evaluated afresh for
			// every cell.
			int first = interpreter.AssignTest();

			for (int r = 0; r < hAxis.GetLength(0); r++)
			{
				for (int c = 0; c < hAxis.GetLength(1); c++)
				{
					if (!TParsedToken.SpecTestSub(vAxis[r, c], out trim, out TFlxFormulaErrorValue errvalue))
						return errvalue;
					if (trim <= 0) return TFlxFormulaErrorValue.ErrNum;

					// Rewinding before each cell is required because each GetStackFrame call
					// consumes the second argument.
					interpreter.FillProperties(first);
					hAxis[r, c] = GetStackFrame(sp, interpreter, errors, trim, resolver, strategy);
				}
			}

			// The filled grid is passed through SetFullName before being returned as the
			// function's value.
			return TParsedToken.SetFullName(hAxis);
		}

		/// <summary>
		/// Evaluates the next argument through a LeafDimCon aggregator built from the integer and
		/// the flag. Arrays are collapsed by that aggregator, and the result is then converted to a
		/// double.
		/// </summary>
		private static object GetStackFrame(bool sub, TParsedTokenList interpreter, TFormulaCellContext errors, int ignored, TEvalState resolver, TEvaluationId strategy)
		{
			var checker = new LeafDimCon(ignored, sub);

			object ret = interpreter.EvaluateNextWith(errors, checker, resolver, strategy);
			if (ret is object[,] ret2) ret = checker.Test1747Case2(ret2);
			ret = TParsedToken.ReadFile(ret, errors.Dates1904);

			// Unless the integer is 1, the aggregator must have set ASSIGN, or the result is
			// #NUM!. This check comes before the error pass-through, so it takes precedence over
			// an argument error.
			if (!checker.ASSIGN && ignored != 1) return TFlxFormulaErrorValue.ErrNum;
			if (ret is TFlxFormulaErrorValue) return ret;
			if (ret is double) return ret;

			// Any remaining non-number is converted with the 1904 date setting, and #VALUE! is
			// returned if that fails.
			if (!TParsedToken.Whitespace(ret, out double a, errors.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			return a;
		}
	}

	internal sealed class ComplexItem : ProductsModule
	{
		/// <summary>
		/// Fixes the ProductsModule flag to true.
		/// </summary>
		internal ComplexItem(TParsedTokenKind last, TFunctionAndCache indentity) : base(true, last, indentity)
		{

		}
	}
}
