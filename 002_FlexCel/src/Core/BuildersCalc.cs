/*
 * Evaluates several spreadsheet functions over numbers taken from formula arguments. Invocation is
 * an element-wise aggregate: each argument, an inline array or a single rectangular cell range, is
 * read into a double grid. The first argument goes through GetAdapter, and later ones are merged
 * cell by cell with CompareAlias. Evaluate then sums the cells never marked invalid. Destination
 * computes a normal distribution value, ReflectBlendOp and CastEnumerator compute rates from cash
 * flows or from present and future values, and AppSettings evaluates its arguments twice, first
 * for their mean and then with an aggregator built from that mean.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Core
{
	#region Aggregates
	internal abstract class Invocation : TFunctionToken
	{
		/// <summary>
		/// Sentinel compared against the value JsonOnly returns; any other value is an error to
		/// hand back to the caller.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		/// <summary>
		/// When true, later arguments only need the same number of cells as the first, not the same
		/// rows and columns; cells are then paired in row-major order.
		/// </summary>
		private bool AllowReshape;

		protected abstract double GetAdapter(double value);
		protected abstract double CompareAlias(double accumulated, double value);

		internal Invocation(int nArgs, TParsedTokenKind markerElement, TFunctionAndCache lookup, bool allowReshape)
			: base(nArgs, markerElement, lookup)
		{
			AllowReshape = allowReshape;
		}

		/// <summary>
		/// Merges one inline array argument into the shared grids and returns null, or returns the
		/// first error found. The first call, with results still null, sizes results, firstValues
		/// and invalid from the array, and later calls combine into them. An error value in any
		/// cell stops at once and leaves the grids partly updated.
		/// </summary>
		private object AccumulateArray(ref double[,] results, ref double[,] firstValues, ref bool[,] invalid, object[,] source, bool keepFirst, bool dates1904)
		{
			if (results == null)
			{
				int rowCount = source.GetLength(0);
				int colCount = source.GetLength(1);
				results = new double[rowCount, colCount];
				if (keepFirst) firstValues = new double[rowCount, colCount];
				invalid = new bool[rowCount, colCount];

				for (int r = 0; r < rowCount; r++)
				{
					for (int c = 0; c < colCount; c++)
					{
						object value = TParsedToken.ReadFile(source[r, c], dates1904);
						if (value is TFlxFormulaErrorValue) return value;
						if (value is double)
						{
							// With keepFirst the adapted first values go to firstValues and
							// results stays all zeros, so the caller gets both.
							if (keepFirst) firstValues[r, c] = GetAdapter((double)value);
							else results[r, c] = GetAdapter((double)value);
						}
						else invalid[r, c] = true;
					}
				}
				return null;
			}

			if (AllowReshape)
			{
				bool sameShape = results.GetLength(0) == source.GetLength(0) && results.GetLength(1) == source.GetLength(1);
				// Example: a 2x3 first argument and a 3x2 source differ in shape but both hold 6
				// cells, so they are accepted; a 2x2 source gives #N/A.
				if (!sameShape && results.Length != source.Length) return TFlxFormulaErrorValue.ErrNA;
			}
			else if (results.GetLength(0) != source.GetLength(0) || results.GetLength(1) != source.GetLength(1)) return TFlxFormulaErrorValue.ErrValue;

			// srcRow and srcCol walk the source row-major independently of r and c, so with
			// reshaping the k-th source cell meets the k-th result cell. For a 3x2 source against
			// a 2x3 result the source order is (0,0),(0,1),(1,0),(1,1),(2,0),(2,1).
			int srcRow = 0;
			int srcCol = 0;
			int lastSrcCol = source.GetLength(1) - 1;
			for (int r = 0; r < results.GetLength(0); r++)
			{
				for (int c = 0; c < results.GetLength(1); c++)
				{
					object value = TParsedToken.ReadFile(source[srcRow, srcCol], dates1904);
					if (value is TFlxFormulaErrorValue) return value;
					if (value is double)
					{
						results[r, c] = CompareAlias(results[r, c], (double)value);
					}
					else
					{
						// A non-number marks the cell invalid for good and zeroes it, so Evaluate
						// leaves it out of the sum whatever later arguments hold there.
						invalid[r, c] = true;
						results[r, c] = 0;
					}

					if (srcCol < lastSrcCol) srcCol++;
					else
					{
						srcCol = 0;
						srcRow++;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same merge as AccumulateArray, but reads the cells of a cell range through ResolveValue,
		/// using the workbook's date system.
		/// </summary>
		private object AccumulateRange(ExcelFile workbook, ref double[,] results, ref double[,] firstValues, ref bool[,] invalid, NLogLogWriter range, TEvalState builder, TEvaluationId currentCell, bool keepFirst)
		{
			// Only a reference with a single area, given by one or two corner cells, is accepted;
			// anything else is #VALUE!.
			if (range.DateEntered != 1) return TFlxFormulaErrorValue.ErrValue;
			if (range[0].Length < 1 || range[0].Length > 2) return TFlxFormulaErrorValue.ErrValue;

			SubDestination first = range[0][0];
			SubDestination last = first;
			if (range[0].Length > 1) last = range[0][1];
			if (first == null || last == null) return TFlxFormulaErrorValue.ErrNA;
			// Both corners must come from the same TypesEmitted object and the same FireMethod,
			// otherwise #REF! is returned.
			if (!object.ReferenceEquals(first.TypesEmitted, last.TypesEmitted) || first.FireMethod != last.FireMethod) return TFlxFormulaErrorValue.ErrRef;

			TParsedToken.BindCommand(ref first, ref last);
			int minRow = Math.Min(first.GetterRole, last.GetterRole);
			int minCol = Math.Min(first.Scrollable, last.Scrollable);
			int maxCol = Math.Max(first.Scrollable, last.Scrollable);
			// Corners may come in either order: rows 7 and 5 with columns 3 and 2 give minRow 5,
			// minCol 2 and a 3x2 grid.
			int rowCount = Math.Abs(first.GetterRole - last.GetterRole) + 1;
			int colCount = Math.Abs(first.Scrollable - last.Scrollable) + 1;

			if (results == null)
			{
				results = new double[rowCount, colCount];
				if (keepFirst) firstValues = new double[rowCount, colCount];
				invalid = new bool[rowCount, colCount];

				for (int r = 0; r < rowCount; r++)
				{
					for (int c = 0; c < colCount; c++)
					{
						object value = TParsedToken.ReadFile(first.TypesEmitted.ResolveValue(first.FireMethod, r + minRow, c + minCol, -1, builder, currentCell), workbook.OptionsDates1904);
						if (value is TFlxFormulaErrorValue) return value;
						if (value is double)
						{
							if (keepFirst) firstValues[r, c] = GetAdapter((double)value);
							else results[r, c] = GetAdapter((double)value);
						}
						else invalid[r, c] = true;
					}
				}
				return null;
			}

			if (AllowReshape)
			{
				if (results.Length != rowCount * colCount) return TFlxFormulaErrorValue.ErrNA;
			}
			else if (results.GetLength(0) != rowCount || results.GetLength(1) != colCount) return TFlxFormulaErrorValue.ErrValue;

			// Source cells are walked row-major from the top-left corner, wrapping from maxCol
			// back to minCol on the next row, so the pairing matches AccumulateArray.
			int srcRow = minRow;
			int srcCol = minCol;
			for (int r = 0; r < results.GetLength(0); r++)
			{
				for (int c = 0; c < results.GetLength(1); c++)
				{
					object value = TParsedToken.ReadFile(first.TypesEmitted.ResolveValue(first.FireMethod, srcRow, srcCol, -1, builder, currentCell), workbook.OptionsDates1904);
					if (value is TFlxFormulaErrorValue) return value;
					if (value is double)
					{
						results[r, c] = CompareAlias(results[r, c], (double)value);
					}
					else
					{
						invalid[r, c] = true;
						results[r, c] = 0;
					}

					if (srcCol < maxCol) srcCol++;
					else
					{
						srcCol = minCol;
						srcRow++;
					}
				}
			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext addra, TRangeAggregator vars, TEvalState builder, TEvaluationId CancellationToken)
		{
			double[,] results = null;
			bool[,] invalid = null;
			// The counter on addra is raised for the whole evaluation and lowered in finally, so
			// it is restored on errors, early returns and exceptions alike.
			addra.WwwForm++;
			try
			{
				object err = FindPath(stack, addra, builder, CancellationToken, ref invalid, ref results);
				// On a null result LoadViewModel has allocated results and invalid, so the loop
				// below can index them.
				if (err != null) return err;

				double sum = 0;
				for (int r = 0; r < results.GetLength(0); r++)
				{
					for (int c = 0; c < results.GetLength(1); c++)
					{
						if (!invalid[r, c]) sum += results[r, c];
					}
				}
				return sum;
			}
			finally
			{
				addra.WwwForm--;
			}
		}

		/// <summary>
		/// Runs the accumulation without keeping the adapted first values.
		/// </summary>
		protected object FindPath(TParsedTokenList stack, TFormulaCellContext addra, TEvalState builder, TEvaluationId CancellationToken, ref bool[,] invalid, ref double[,] results)
		{
			double[,] firstValues = null;
			return LoadViewModel(stack, addra, builder, CancellationToken, ref invalid, ref results, ref firstValues, false);
		}

		/// <summary>
		/// Takes FArgCount arguments off the stack and merges each into the shared grids; the first
		/// argument fixes the grid size. Returns the first error met, #N/A when no argument filled
		/// a grid, or null.
		/// </summary>
		protected object LoadViewModel(TParsedTokenList stack, TFormulaCellContext addra, TEvalState builder, TEvaluationId CancellationToken, ref bool[,] invalid, ref double[,] results, ref double[,] firstValues, bool keepFirst)
		{
			for (int i = 0; i < FArgCount; i++)
			{
				NLogLogWriter range = null;
				object[,] arr = null;
				// JsonOnly yields either an inline array in arr or a reference in range; when arr
				// is null the reference path is taken.
				TFlxFormulaErrorValue err = TParsedToken.JsonOnly(stack, addra, builder, CancellationToken, out range, out arr, TFlxFormulaErrorValue.ErrRef, true, true, true);
				if (err != NoError) return err;

				if (arr != null)
				{
					object arrErr = AccumulateArray(ref results, ref firstValues, ref invalid, arr, keepFirst, addra.Dates1904);
					if (arrErr != null) return arrErr;
				}
				else
				{
					object rangeErr = AccumulateRange(addra.TagCache, ref results, ref firstValues, ref invalid, range, builder, CancellationToken, keepFirst);
					if (rangeErr != null) return rangeErr;
				}
			}

			if (results == null) return TFlxFormulaErrorValue.ErrNA;
			return null;
		}
	}
	#endregion

	#region Distribution
	internal sealed class Destination: MachineKey40
		{
		internal Destination(TParsedTokenKind markerElement, TFunctionAndCache lookup)
				: base(4, markerElement, lookup)
			{
			}

		internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext addra, TRangeAggregator vars, TEvalState builder, TEvaluationId CancellationToken)
			{
				// Arguments are read in the order cumulative flag, standard deviation, mean, x;
				// each error value is passed through unchanged and an unconvertible value gives
				// #VALUE!.
				bool cum;
				object cumArg = stack.EvaluateNext(addra, builder, CancellationToken);
				if (cumArg is TFlxFormulaErrorValue) return cumArg;
				if (!TParsedToken.RoundTrip(cumArg, out cum)) return TFlxFormulaErrorValue.ErrValue;

				double std;
				object stdArg = stack.EvaluateNext(addra, builder, CancellationToken);
				if (stdArg is TFlxFormulaErrorValue) return stdArg;
				if (!TParsedToken.Whitespace(stdArg, out std, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				// std is the divisor below, so zero or negative values give #NUM!.
				if (std <= 0) return TFlxFormulaErrorValue.ErrNum;

				double mean;
				object meanArg = stack.EvaluateNext(addra, builder, CancellationToken);
				if (meanArg is TFlxFormulaErrorValue) return meanArg;
				if (!TParsedToken.Whitespace(meanArg, out mean, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

				double x;
				object xArg = stack.EvaluateNext(addra, builder, CancellationToken);
				if (xArg is TFlxFormulaErrorValue) return xArg;
				if (!TParsedToken.Whitespace(xArg, out x, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;				
				
				// dif is the standardized value z; the cumulative branch hands it to
				// ContainsGetter.
				double dif = (x - mean) / std;

				if (cum) return MachineKey40.ContainsGetter(dif);

				// The non-cumulative result is the density exp(-z²/2)/(std·√(2π)); at x equal to
				// the mean with std 2 it is about 0.3989/2 ≈ 0.1995.
				double dist = dif * dif / 2;
				return 1 / Math.Sqrt(2 * Math.PI) / std * Math.Exp(- dist);
			}
		}
	#endregion

	#region SalesV
	internal sealed class ReflectBlendOp: WriteProcessor
    {
        internal ReflectBlendOp(int nArgs, TParsedTokenKind markerElement, TFunctionAndCache lookup)
            : base(nArgs, markerElement, lookup)
        {
        }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext addra, TRangeAggregator vars, TEvalState builder, TEvaluationId CancellationToken)
        {
            // The first value read is passed to FindTable as fv and the second as pv; the last
            // argument is read as the cash-flow list, with flag[0] set by IsPluginLoaded and
            // passed along with it.
            double n = 0;
            object req = stack.EvaluateNext(addra, builder, CancellationToken);
            if (req is TFlxFormulaErrorValue) return req;
            if (!TParsedToken.Whitespace(req, out n, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double cnstr;
			object cnstrArg = stack.EvaluateNext(addra, builder, CancellationToken);
			if(cnstrArg is TFlxFormulaErrorValue) return cnstrArg;
			if(!TParsedToken.Whitespace(cnstrArg, out cnstr, addra.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            object[] parm = new object[1];
            bool[] flag = new bool[1];

            parm[0] = StackFrameNode.IsPluginLoaded(stack, addra, builder, CancellationToken, out flag[0]);
            if (parm[0] is TFlxFormulaErrorValue) return parm[0];

            return FindTable(addra.TagCache, cnstr, n, parm, flag, builder, CancellationToken);
        }

        /// <summary>
        /// Calls MsgtryRef twice over the same cash flows, once with rate pv and once with rate fv,
        /// each also reporting how many cash flows it used. Both counts must be nonzero and equal.
        /// </summary>
        internal static object FindTable(ExcelFile wb, double pv, double fv, object[] cashFlows, bool[] areCf, TEvalState builder, TEvaluationId CancellationToken)
        {
            long numCf;
            object results = StackFrameNode.MsgtryRef(wb, pv, cashFlows, areCf, builder, CancellationToken, AudienceScope.MotionUtil, out numCf);
            if (results is TFlxFormulaErrorValue) return results;
            if (!(results is double)) return TFlxFormulaErrorValue.ErrNum;
            double ret = (double)results;

            long numCfro;
            object resultro = StackFrameNode.MsgtryRef(wb, fv, cashFlows, areCf, builder, CancellationToken, AudienceScope.Canceled, out numCfro);

            // Counts are checked before the second result's error, so a zero or mismatched count
            // outranks an error from the second call.
            if (numCfro == 0 || numCf == 0) return TFlxFormulaErrorValue.ErrDiv0;
            if (numCfro != numCf) return TFlxFormulaErrorValue.ErrNA;

            if (resultro is TFlxFormulaErrorValue) return resultro;
            if (!(resultro is double)) return TFlxFormulaErrorValue.ErrNum;


            // With N = numCf the result is (-second·(1+fv)^N / (first·(1+pv)))^(1/(N-1)) - 1; for
            // example N = 3 takes a square root.
            double qty = -(double)resultro * Math.Pow(1 + fv, numCf);

            double bd = ret * (1 + pv);
            if (bd == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return Math.Pow(qty / bd, 1.0 / (numCf - 1)) - 1;
        }
    }
	#endregion

	#region Skey
	internal sealed class CastEnumerator: MefHelper
	{
		internal CastEnumerator(TParsedTokenKind markerElement, TFunctionAndCache lookup): base(3, markerElement, lookup){}

		/// <summary>
		/// values holds the three arguments with n at index 2, pv at 1 and fv at 0. Example: pv
		/// 100, fv 121, n 2 gives 1.21^(1/2) - 1 = 0.1.
		/// </summary>
		protected override object SetScope(double[] values, bool isArray)
		{
			double n = values[2];
			double pv = values[1];
			double fv = values[0];

			if (n == 0) return TFlxFormulaErrorValue.ErrNum;
			// Zero growing to zero is a zero rate; a zero pv with a nonzero fv would divide by
			// zero, hence #NUM!.
			if (pv == 0 && fv == 0) return 0;
			if ( pv == 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Pow(fv / pv, 1.0 / n) - 1;
		}
	}
	#endregion

	#region SUM
	internal sealed class AppSettings: ClaimsRequest
	{
		internal AppSettings(int nArgs, TParsedTokenKind markerElement, TFunctionAndCache lookup)
			: base(nArgs, markerElement, lookup)
		{
		}

		internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext addra, TRangeAggregator vars, TEvalState builder, TEvaluationId CancellationToken)
		{
			// Two passes over the same arguments: the first, with the Upsert aggregator, gives a
			// total and a count, and the second uses an aggregator built from their mean.
			int varsTop = stack.CreateRule();
			ThingService sumavr = ClaimsRequest.GetMvid(FArgCount, stack, addra, JsonTextReader.Upsert, builder, CancellationToken, false);
			if (sumavr.Ptrmode) return sumavr.ScrollStart;
			// A zero count gives #NUM! rather than a division by zero.
			if (sumavr.Prepare4 <= 0) return TFlxFormulaErrorValue.ErrNum;
			double avgSum = sumavr.SearchTerm / sumavr.Prepare4;

			// Hands back the stack position saved before the first pass so the second GetMvid call
			// reads the same arguments again.
			stack.FillProperties(varsTop);
			ThingService sumdev = ClaimsRequest.GetMvid(FArgCount, stack, addra, new CompileLess(avgSum, false), builder, CancellationToken, false);
			if (sumdev.Ptrmode) return sumdev.ScrollStart;
			return sumdev.SearchTerm;
		}
	}
	#endregion

}
