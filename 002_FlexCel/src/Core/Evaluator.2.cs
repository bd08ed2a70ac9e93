/*
 * Implements numeric formula-function tokens that read their arguments in order from a
 * TParsedTokenList and return either a double or a TFlxFormulaErrorValue. NLogEvent supplies
 * static helpers: a piecewise rational approximation with a Gaussian factor (mnormal), polynomial
 * evaluators, and a Newton inversion of mnormal (Somevalue). SearchMode maps a numeric code to one
 * of many aggregating helpers and keeps the max, min, sum and product accumulators. VaryByResource
 * combines each argument into a shared double grid cell by cell and then sums the grid.
 * BSomethingDoer reads its arguments twice: once for the mean, then again for squared deviations
 * from it. The sealed subclasses differ only in the flags passed to their bases.
 */
using System;
using FlexCel.Core;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region trees

	/// <summary>
	/// Abstract token base whose static members are numeric helpers shared by its subclasses; it
	/// holds no state of its own.
	/// </summary>
	internal abstract class NLogEvent: TFunctionToken
	{
		public NLogEvent(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(c, arrayElNo, election)
		{
		}

		/// <summary>
		/// Returns 2^-52, the gap between 1.0 and the next larger double; mnormal treats |x| at or
		/// below it as zero.
		/// </summary>
		protected static double GetLastOffset()
		{
			return Math.Pow(2.0, -52.0);
		}

		/// <summary>
		/// Evaluates a rational approximation on one of three ranges of |x|, the last two
		/// multiplied by exp(-x²/2). Example: x = 0 gives |x| &lt;= eps, so xsq stays 0, xr is 0
		/// and the result is exactly 0.5. Somevalue treats the result as a probability and inverts
		/// it.
		/// </summary>
		internal static double mnormal(double x)
		{
			double[] p =
			{
				2.2352520354606837,
				161.02823106855587,
				1067.6894854603709,
				18154.981253343561,
				6.5682337918207449e-2
			}; 
			double[] q =
			{
				47.202581904688245,
				976.09855173777669,
				10260.932208618979,
				45507.789335026729
			};

			double[] c =
			{
				.39894151208813466,
				8.883149794388377,
				93.506656132177855,
				597.27027639480026,
				2494.5375852903726,
				6848.1904505362823,
				11602.651437647350,
				9842.7148383839780,
				1.0765576773720192e-8
			};
			double[] d =
			{
				22.266688044328117,
				235.38790178262499,
				1519.3775994075547,
				6485.558298266760755,
				18615.571640885098091,
				34900.952721145977449,
				38912.003286093271411,
				19685.429676859990727
			};

			double[] pr =
			{
				.21589853405795699,
				.1274011611602473639,
				.022235277870649807,
				.001421619193227893466,
				2.9112874951168792e-5,
				.02307344176494017303
			};
			double[] qr =
			{
				1.28426009614491121,
				.468238212480865118,
				.0659881378689285515,
				.00378239633202758244,
				7.29751555083966205e-5
			};


			double sqrtpi = 0.3989422804014327;
			double splitFactor = 1.6;
			double eps = GetLastOffset();

			double result = 0;
			double cum = 0;
			double ccum = 0;

			double x1 = Math.Abs(x);

			// Central range: an odd rational function of x added to 0.5, so the sign of x decides
			// which side of 0.5 the result falls on.
			if (x1 <= .66291)
			{
				double xsq = 0;
				// Below eps, xsq stays 0 so the whole numerator collapses to 0 and cum becomes
				// 0.5.
				if (x1 > eps) xsq = x * x;
				double xnum = p[4] * xsq;
				double temp = xsq;
				// Horner steps over p and q together; p[4] and q's implicit leading 1 start the
				// recurrences.
				for (int i = 0; i < 3; i++)
				{
					xnum = (xnum + p[i]) * xsq;
					temp = (temp + q[i]) * xsq;
				}
				double xr = x * (xnum + p[3]) / (temp + q[3]);
				cum = 0.5 + xr;
			}
			else if (x1 <= Math.Sqrt(32.0))
			{
				double xnum = c[8] * x1;
				double xden = x1;
				for (int i = 0; i < 7; i++)
				{
					xnum = (xnum + c[i]) * x1;
					xden = (xden + d[i]) * x1;
				}

				// temp is a rational function of |x| only; the sign of x is applied later by
				// choosing between result and 1 - result.
				double temp = (xnum + c[7]) / (xden + d[7]);

				// Rounds |x| down to a multiple of 1/1.6 so that xsq² + del equals x1² exactly in
				// algebra. Example: x1 = 2 gives xsq = floor(3.2)/1.6 = 1.875 and del = 0.125 ×
				// 3.875 = 0.484375, so the two exponentials multiply to exp(-2).
				double xsq = Math.Floor(x1 * splitFactor) / splitFactor;
				double del = (x1 - xsq) * (x1 + xsq);
				result = Math.Exp(-(xsq * xsq / 2.0)) *
					Math.Exp(-(del / 2.0)) * temp;
				ccum = 1.0 - result;
				// For positive x the complement is returned, so larger x gives a value closer to
				// 1.
				if (x > 0.0)
				{
					cum = ccum;
				}
				else
				{
					cum = result;
				}
			}
			else // (x1 > Math.Sqrt(32.0))
			{
				cum = 0.0;
				// Far tail: the rational part is a function of 1/x², so it shrinks as |x| grows.
				double xsq = 1 / (x * x);

				double xnum = pr[5] * xsq;
				double xden = xsq;
				for (int i = 0; i < 4; i++)
				{
					xnum = (xnum + pr[i]) * xsq;
					xden = (xden + qr[i]) * xsq;
				}

				xsq = xsq * (xnum + pr[4]) / (xden + qr[4]);
				xsq = (sqrtpi - xsq) / x1;

				// Uses x rather than |x| here; del is still x² - temp², so the product of the two
				// exponentials remains exp(-x²/2).
				double temp = Math.Floor(x * splitFactor) / splitFactor;
				double del = (x - temp) * (x + temp);

				cum = Math.Exp(-(temp * temp / 2.0)) *
					Math.Exp(-(del / 2.0)) * xsq;

				ccum = 1.0 - cum;
				// Negative x keeps the small tail value and positive x takes its complement.
				if (x > 0.0)
				{
					cum = ccum;
				}
			}
			// double.Epsilon is the smallest positive double, so any underflowed, negative or NaN
			// result is reported as 0.
			if (cum < double.Epsilon || double.IsNaN(cum)) cum = 0.0;
			return cum;
		}

		/// <summary>
		/// Coefficient 0 is the constant term. Example: {1, 2, 3} at e = 2 gives 1 + 2·2 + 3·4 =
		/// 17.
		/// </summary>
		protected static double polyevl(double[] defaultTimeout, double e)
		{
			// Evaluate the polynomial defined by coefficients in defaultTimeout over 
			// e in standard order 

			double returnValue = 0d;
			double times = 1d;

			for (int i = 0; i < defaultTimeout.Length; i++)
			{
				returnValue += defaultTimeout[i] * times;
				times *= e;
			}
			return returnValue;
		}

		/// <summary>
		/// The last coefficient is the constant term. Example: {1, 2, 3} at x = 2 gives 3 + 2·2 +
		/// 1·4 = 11.
		/// </summary>
		protected static double polyevlj(double[] nextExecutable, double x)
		{
			// Evaluate the polynomial defined by coefficients in a in reverse order 

			double result = 0.0;
			double xPower = 1.0;

			for (int i = nextExecutable.Length - 1; i >= 0; i--)
			{
				result += nextExecutable[i] * xPower;
				xPower *= x;
			}
			return result;
		}

		/// <summary>
		/// Same order as polyevlj; the loop leaves xPower at x raised to the array length, and that
		/// power is then added.
		/// </summary>
		protected static double srland(double[] A, double x)
		{
			// Evaluate the polynomial defined by coefficients in a in reverse order but 
			// taking an extra undefined multiple of the last coefficient

			double result = 0.0;
			double xPower = 1.0;

			for (int i = A.Length - 1; i >= 0; i--)
			{
				result += A[i] * xPower;
				xPower *= x;
			}
			// Example: {1, 2, 3} at x = 2 gives 11 + 8 = 19, as though a coefficient of 1 stood
			// before A[0].
			result += xPower;  //Extra multiple of the last term (sic)
			return result;
		}

		/// <summary>
		/// Starting guess for Somevalue: folds p so that t &gt;= 0.5, takes y = sqrt(-2 ln t) and
		/// adds a ratio of two polyevl polynomials in y. Example: p = 0.5 gives t = 0.5 and y ≈
		/// 1.1774.
		/// </summary>
		private static double SomeValueT(double p)
		{
			double[] p0 = 
			{
				0.099348462606,
				0.588581570495,
				0.531103462366,
				0.103537752850,
				0.0038560700634
			};

			double[] q0 = 
			{
				-0.322232431088,
				-1.0,
				-0.342242088547,
				-0.0204231210245,
				-0.0000453642210148
			};

			double sign = -1.0;
			double t = p;
			// Somevalue only passes q <= 0.5, so from there sign is always 1 and t = 1 - q.
			if (p <= 0.5)
			{
				sign = 1.0;
				t = 1 - p;
			}
			double y = Math.Sqrt(-2.0 * Math.Log(t));
			double returnValue = y + polyevl(q0, y) / polyevl(p0, y);
			return sign * returnValue;
		}

		/// <summary>
		/// Finds x where mnormal(x) equals q (the smaller of p and 1 - p) by Newton's method,
		/// starting from SomeValueT(q) and dividing each residual by the Gaussian-shaped slope
		/// term.
		/// </summary>
		public static double Somevalue(double p)
		{
			// Return normal variate with probability p.

			double eps = 1E-13;

			double q = p;
			// Works on the lower half only; the sign is flipped back at return for p > 0.5,
			// relying on the symmetry of mnormal about 0.
			if (p > 0.5)
			{
				q = 1 - p;
			}

			double x0 = SomeValueT(q);
			double x = x0;
			double inc;
			for (int i = 0; i < 100; i++)
			{
				inc = (mnormal(x) - q) / (0.3989422804014326 * Math.Exp(-0.5 * x * x));
				x = x - inc;
				// Stops once the relative step is under 1e-13. If x reaches 0 the ratio is not
				// finite and no early exit happens.
				if (Math.Abs(inc / x) < eps)
				{
					return (p > 0.5) ? -x : x;
				}
			}

			// After 100 steps without converging, the starting guess is returned rather than the
			// last iterate.
			return (p > 0.5) ? -x0 : x0;
		}
	}

	#region Relational Operators


	/// <summary>
	/// Token that selects an aggregating helper by numeric code. Start4 holds the accumulator rules
	/// for the max, min, sum and product aggregators.
	/// </summary>
	internal class SearchMode: PropertyKey
	{
		public SearchMode(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election, int floatPropertyNo, bool roundingMode, bool weatherType)
			:base(c, arrayElNo, election, floatPropertyNo, roundingMode, weatherType)
		{
		}

		/// <summary>
		/// Cases 1 to 19 each call a helper on the remaining arguments (FArgCount - CurrentTotal).
		/// Any case whose HasFlags check fails afterwards returns #N/A instead of the helper's
		/// result. Cases 4, 5, 6 and 9 pass the max, min, product and sum aggregators that Start4
		/// handles.
		/// </summary>
		protected object DoubleNegation(TParsedTokenList cachedPages, TFormulaCellContext pc, TEvalState states, ref TEvaluationId p, int i, TEvalState ns_emptyns_elements)
		{
			object r = null;

			switch (i)
			{
				case 1:
					r = WriteEnd(cachedPages, pc, Evaluator.ReadingMode, ns_emptyns_elements, p, false);

					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;
				case 2:
					r = WriteEnd(cachedPages, pc, GraphQuery.TripleDot, ns_emptyns_elements, p, true);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 3:
					r = WriteEnd(cachedPages, pc, ColorPair.VersionStacks, ns_emptyns_elements, p, true);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 4:
					r = Evaluate(cachedPages, pc, QueryBlock.LastDateTime, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 5:
					r = Evaluate(cachedPages, pc, ZoomTool.DecimalCtorInt, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 6:
					r = Evaluate(cachedPages, pc, DesiredData.WorkStream, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				// Cases 7 and 8, and likewise 10 and 11, differ only in the integer 1 versus 0
				// passed to the shared helper.
				case 7:
					r = NewsSkillState.CreateRoot(FArgCount - CurrentTotal, false, 1, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 8:
					r = NewsSkillState.CreateRoot(FArgCount - CurrentTotal, false, 0, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 9:
					r = Evaluate(cachedPages, pc, ProcessRunner.IsExpandedForm, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 10:
					// OnOrderUpdated with 1 divides squared deviations by n - 1; case 11 passes 0
					// and divides by n.
					r = BSomethingDoer.OnOrderUpdated(FArgCount, CurrentTotal, false, false, 1, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 11:
					r = BSomethingDoer.OnOrderUpdated(FArgCount, CurrentTotal, false, false, 0, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 12:
					r = ThingTwo.CanProcess4(cachedPages, pc, FArgCount - CurrentTotal, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 13:
					r = AppRoutes.WithVariables(FArgCount - CurrentTotal, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 14:
					// Cases 14 to 19 need exactly two remaining arguments and return #VALUE!
					// otherwise, before any argument is read.
					if (FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					r = AttachCommand.GetChunkFor(true, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 15:
					if (FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					r = AttachCommand.GetChunkFor(false, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 16:
					if (FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					// Cases 16 to 19 pass the four combinations of the two booleans to the same
					// helper.
					r = Keystore.SetEndLocation(false, false, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 17:
					if (FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					r = Keystore.SetEndLocation(true, false, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 18:
					if (FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					r = Keystore.SetEndLocation(false, true, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				case 19:
					if (FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					r = Keystore.SetEndLocation(true, true, cachedPages, pc, ns_emptyns_elements, p);
					if (!HasFlags(cachedPages)) return TFlxFormulaErrorValue.ErrNA;
					return r;

				default:
					// Unknown codes are recorded as unsupported on the cell context before #VALUE!
					// is returned.
					pc.WriteUInt16(TUnsupportedFormulaErrorType.FunctionalityNotImplemented, Reserved3.DockItem);
					return TFlxFormulaErrorValue.ErrValue;
			}
		}

		/// <summary>
		/// Calls ProcessAllFor once for each of CurrentTotal slots and fails on the first false;
		/// with CurrentTotal 0 it succeeds without calling anything.
		/// </summary>
		private bool HasFlags(TParsedTokenList IsStaticCall)
		{
			for (int i = 0; i < CurrentTotal; i++)
			{
				if (!IsStaticCall.ProcessAllFor()) return false;
			}
			return true;
		}

		/// <summary>
		/// Folds d into currentContext using the aggregator's rule. When storyWasFound is true, d
		/// replaces the value for max, min and product, but sum always adds. Example: max with
		/// currentContext 3 and d 5 gives 5. Any other aggregator leaves currentContext unchanged.
		/// </summary>
		internal override void Start4(double d, ref double currentContext, bool storyWasFound, TRangeAggregator filterShells_SLN)
		{
			{
				if (filterShells_SLN == QueryBlock.LastDateTime)
				{
					if (storyWasFound || d > currentContext) currentContext = d;
					return;
				}
				if (filterShells_SLN == ZoomTool.DecimalCtorInt)
				{
					if (storyWasFound || d < currentContext) currentContext = d;
					return;
				}
				if (filterShells_SLN == ProcessRunner.IsExpandedForm)
				{
					currentContext += d;
					return;
				}
				if (filterShells_SLN == DesiredData.WorkStream)
				{
					if (storyWasFound)
					{
						currentContext = d;
						return;
					}

					currentContext = currentContext * d;
					return;
				}
			}
		}
	}
	#endregion

	#region External Reference

	/// <summary>
	/// Base for functions that combine all arguments cell by cell into one double grid and sum it.
	/// Initialize maps the first argument's values, EndService folds each later argument in, and a
	/// parallel bool grid marks cells that held non-numbers so Evaluate skips them.
	/// </summary>
	internal abstract class VaryByResource: TFunctionToken
	{
		/// <summary>
		/// Set from the constructor's IsSingle; when true, later arguments only need the same
		/// element count as the grid, not the same shape.
		/// </summary>
		private readonly bool metadataName;

		public VaryByResource(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election, bool IsSingle)
			:base(c, arrayElNo, election)
		{
			metadataName = IsSingle;
		}

		/// <summary>
		/// Merges one array argument into the grids. The first call (Segments null) sizes all grids
		/// from oArray; later calls fold values in with EndService. Any error value found in a cell
		/// ends the merge and is returned; null means success.
		/// </summary>
		private object IsNegated(ref double[,] Segments, ref double[,] ExceptionSpans, ref bool[,] symbolicNames, object[,] oArray, bool ErrorHandling, bool softwareLinkType)
		{
			if (Segments == null)
			{

				//Gets here only the first time.

				Segments = new double[oArray.GetLength(0), oArray.GetLength(1)];
				// With ErrorHandling true the first argument's values go into ExceptionSpans and
				// Segments stays all zero for it.
				if (ErrorHandling) ExceptionSpans = new double[oArray.GetLength(0), oArray.GetLength(1)];
				symbolicNames = new bool[oArray.GetLength(0), oArray.GetLength(1)];
				for (int i = 0; i < Segments.GetLength(0); i++)
				{
					for (int j = 0; j < Segments.GetLength(1); j++)
					{
						object o = TParsedToken.ReadFile(oArray[i, j], softwareLinkType);
						if (o is TFlxFormulaErrorValue) return o;

						if (o is double) 
						{
							if(ErrorHandling) ExceptionSpans[i, j] = Initialize((double)o);
							else Segments[i, j] = Initialize((double)o);
						}
						else
						{
							// Non-numeric cells keep 0 in the grid and are flagged. A flag is
							// never cleared, so that cell is left out of the final sum.
							symbolicNames[i, j] = true;
						}
					}
				}
			}
			else
			{
				if (metadataName)
				{
					//when we evaluate a nameRef it is ok to test for 
					//multiplying the number of elements. When we evaluate a 
					//simple array, if cells don't match, it has to be #VALUE!
					if (
						Segments.GetLength(0) != oArray.GetLength(0) || Segments.GetLength(1) != oArray.GetLength(1))
					{
						// Different shapes are accepted when counts match. Example: a 2×3 grid
						// takes a 3×2 array because both hold 6 elements.
						if (Segments.GetLength(0)*Segments.GetLength(1) != oArray.GetLength(0)*oArray.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;
					}

				}
				else if ( 
					Segments.GetLength(0) != oArray.GetLength(0) || Segments.GetLength(1) != oArray.GetLength(1))
					return TFlxFormulaErrorValue.ErrValue;

				// i1/j1 walk oArray row by row independently of the grid position, so a reshaped
				// array fills the grid in row-major order.
				int i1 = 0;
				int j1 = 0;
				int maxj = oArray.GetLength(1) - 1;
				for (int i2 = 0; i2 < Segments.GetLength(0); i2++)
				{
					for (int j2 = 0; j2 < Segments.GetLength(1); j2++)
					{
						object o = TParsedToken.ReadFile(oArray[i1, j1], softwareLinkType);
						if (o is TFlxFormulaErrorValue) return o;

						if (o is double) Segments[i2, j2] = EndService(Segments[i2, j2], (double)o);
						else
						{
							symbolicNames[i2, j2] = true;
							// A non-numeric value in a later argument zeroes the accumulated cell
							// as well as flagging it.
							Segments[i2, j2] = 0;
						}

						if (j1 < maxj) j1++;
						else
						{
							j1 = 0;
							i1++;
						}
					}
				}

			}

			return null;
		}

		/// <summary>
		/// Same merge as IsNegated, but for a reference argument. srv must hold exactly one entry
		/// of one or two cell refs (one ref means a single cell). Both ends must share the same
		/// Defaulto and FireMethod, or #REF! is returned.
		/// </summary>
		private object ToModifiers(ExcelFile xls, ref double[,] fileContents, ref double[,] newline, ref bool[,] x, IntRect srv, TEvalState pk, TEvaluationId shell_name, bool ErrorHandling)
		{
			if (srv.Friends != 1) return TFlxFormulaErrorValue.ErrValue;
			if (srv[0].Length < 1 || srv[0].Length > 2) return TFlxFormulaErrorValue.ErrValue;

			TCellRef a1 = srv[0][0];
			TCellRef a2 = a1;
			if (srv[0].Length > 1) a2 = srv[0][1];

			if (a1 == null || a2 == null) return TFlxFormulaErrorValue.ErrNA;

			if (a1.Defaulto != a2.Defaulto || a1.FireMethod != a2.FireMethod) return TFlxFormulaErrorValue.ErrRef;

			TParsedToken.CookieCulture(ref a1, ref a2);

			int minRow = Math.Min(a1.GetterRole, a2.GetterRole);
			int minCol = Math.Min(a1.Scrollable, a2.Scrollable);
			int maxCol = Math.Max(a1.Scrollable, a2.Scrollable);

			if (fileContents == null)
			{
				//Gets here only the first time.

				fileContents = new double[Math.Abs(a1.GetterRole - a2.GetterRole) + 1, Math.Abs(a1.Scrollable - a2.Scrollable) + 1];
				if (ErrorHandling) newline = new double[Math.Abs(a1.GetterRole - a2.GetterRole) + 1, Math.Abs(a1.Scrollable - a2.Scrollable) + 1];
				x = new bool[Math.Abs(a1.GetterRole - a2.GetterRole) + 1, Math.Abs(a1.Scrollable - a2.Scrollable) + 1];
				for (int i = 0; i < fileContents.GetLength(0); i++)
				{
					for (int j = 0; j < fileContents.GetLength(1); j++)
					{
						// Cell values are converted using the workbook's 1904 date setting, so
						// dates count as numbers.
						object o = TParsedToken.ReadFile(a1.Defaulto.Adjust(a1.FireMethod, i + minRow, j + minCol, -1, pk, shell_name), xls.OptionsDates1904);
						if (o is TFlxFormulaErrorValue) return o;

						if (o is double) 
						{
							if(ErrorHandling) newline[i, j] = Initialize((double)o);
							else fileContents[i, j] = Initialize((double)o);
						}
						else
						{
							x[i, j] = true;
						}
					}
				}
			}
			else
			{
				if (metadataName)
				{
					//When we evaluate a nameRef can multiply the 
					//number of elements. In a reference it can't though.
					if (fileContents.GetLength(0)*fileContents.GetLength(1) != (Math.Abs(a1.GetterRole - a2.GetterRole) + 1) * (Math.Abs(a1.Scrollable - a2.Scrollable) + 1)) return TFlxFormulaErrorValue.ErrNA;
				}
				else if (
					fileContents.GetLength(0) != Math.Abs(a1.GetterRole - a2.GetterRole) + 1 || fileContents.GetLength(1) != Math.Abs(a1.Scrollable - a2.Scrollable) + 1)
					return TFlxFormulaErrorValue.ErrValue;

				// Walks the range from its top-left corner, wrapping to minCol at maxCol, while
				// filling the grid in row-major order.
				int i1 = minRow;
				int j1 = minCol;

				for (int i2 = 0; i2 < fileContents.GetLength(0); i2++)
				{
					for (int j2 = 0; j2 < fileContents.GetLength(1); j2++)
					{
						object o = TParsedToken.ReadFile(a1.Defaulto.Adjust(a1.FireMethod, i1, j1, -1, pk, shell_name), xls.OptionsDates1904);
						if (o is TFlxFormulaErrorValue) return o;

						if (o is double) fileContents[i2, j2] = EndService(fileContents[i2, j2], (double)o);
						else
						{
							x[i2, j2] = true;
							fileContents[i2, j2] = 0;
						}

						if (j1 < maxCol) 
							j1++;
						else
						{
							j1 = minCol;
							i1++;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Builds the grid from all arguments, then adds every cell not flagged as non-numeric.
		/// Example: arrays {1,2} and {3,4} under SimpleThunk give 1·3 + 2·4 = 11.
		/// </summary>
		internal override object Evaluate(TParsedTokenList c, TFormulaCellContext p, TRangeAggregator checkForRepetition, TEvalState prefixes, TEvaluationId oprtr)
		{
			double[,] ds = null;
            bool[,] tm = null;
			// The counter is raised before any argument is read and lowered in finally, so it
			// stays balanced on early returns and exceptions.
			p.TypeConverters++;
			try
			{
	            object ExcelErrorValue = TestOfTypeC(c,p, prefixes, oprtr,ref tm, ref ds);
				if (ExcelErrorValue != null) return ExcelErrorValue;

				
                double Result = 0;
				for (int i = 0; i < ds.GetLength(0); i++)
				{
					for (int j = 0; j < ds.GetLength(1); j++)
					{
						if (!tm[i, j]) Result += ds[i, j];
					}
				}

				return Result;
			}
			finally
			{
				p.TypeConverters--;
			}
		}

		/// <summary>
		/// Entry point for callers that need only the combined grid; the second value grid is
		/// discarded.
		/// </summary>
		protected object TestOfTypeC(TParsedTokenList p, TFormulaCellContext pc, TEvalState nsm, TEvaluationId p_2, ref bool[,] x, ref double[,] rv)
		{
			 double[,] ev = null;
			return Process32First(p, pc, nsm, p_2, ref x, ref rv, ref ev, false);
		}

		/// <summary>
		/// Reads each of FArgCount arguments in order as an array or a reference and merges it into
		/// the shared grids. The first error ends the loop.
		/// </summary>
		protected object Process32First(TParsedTokenList p, TFormulaCellContext pc, TEvalState nsm, TEvaluationId p_2, ref bool[,] x, ref double[,] rv, ref double[,] ev, bool Probability)
		{
			for (int i = 0; i < FArgCount; i++)
			{
				IntRect cfs;
				object[,] VaryByArray;
				TFlxFormulaErrorValue ee2 = TParsedToken.GetTsiToken(p, pc, nsm, p_2, out cfs, out VaryByArray,  TFlxFormulaErrorValue.ErrRef, true, true, true);
				// Any value from GetTsiToken other than 255 is returned as the function's result.
				if (ee2 !=  (TFlxFormulaErrorValue)255) return ee2;

				if (VaryByArray != null)
				{
					object ret = IsNegated(ref rv, ref ev, ref x, VaryByArray, Probability, pc.Dates1904);
					if (ret != null) return ret;
				}
				else
				{
					object ret = ToModifiers(pc.Workbook, ref rv, ref ev, ref x, cfs, nsm, p_2, Probability);
					if (ret != null) return ret;
				}
			}

			// No argument produced a grid (for example FArgCount 0), so #N/A is returned.
			if (rv == null) return TFlxFormulaErrorValue.ErrNA;
			return null;
		}

		protected abstract double Initialize(double y);
		protected abstract double EndService(double currentValue, double v);
	}

	#region /Curr: /

	/// <summary>
	/// Initialize keeps values and EndService multiplies, so the grid holds element-wise products
	/// and Evaluate returns their sum. Shapes must match exactly.
	/// </summary>
	internal sealed class SimpleThunk: VaryByResource
	{
		public SimpleThunk(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(c, arrayElNo, election, false)
		{
		}
		protected override double Initialize(double y)
		{
			return y;
		}

		protected override double EndService(double currentValue, double v)
		{
			return currentValue * v;
		}

	}

	#endregion

	#region /Sth: /

	/// <summary>
	/// Always takes two arguments; the grid holds the sum of both arguments' squares cell by cell.
	/// Example: {1,2} and {3,4} give {10,20}, summed to 30. Equal element counts suffice.
	/// </summary>
	internal sealed class SortByBuilder: VaryByResource
	{
		public SortByBuilder(TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(2, arrayElNo, election, true)
		{
		}
		protected override double Initialize(double y)
		{
			return y*y;
		}

		protected override double EndService(double currentValue, double v)
		{
			return currentValue + v*v;
		}
	}

	#endregion

	#endregion

	#region Text

	#region /Curr/Overload: +

	/// <summary>
	/// Differs from CrazyEncoder only by passing 1 instead of 0 to NewsSkillState; the same 1/0
	/// choice appears in SearchMode cases 7 and 8.
	/// </summary>
	internal sealed class QueryFlags: NewsSkillState
	{
		public QueryFlags(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(c, arrayElNo, election, 1, false)
		{

		}
	}

	#endregion

	#region /Curr/Overload: -

	/// <summary>
	/// Passes 0 and false to NewsSkillState.
	/// </summary>
	internal sealed class CrazyEncoder: NewsSkillState
	{
		public CrazyEncoder(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(c, arrayElNo, election, 0, false)
		{

		}
	}

	#endregion

	#region +/-

	/// <summary>
	/// Passes 0 and true to NewsSkillState, the only one of the three subclasses here to pass true.
	/// </summary>
	internal sealed class PdbHelper : NewsSkillState
	{
		public PdbHelper(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election)
			: base(c, arrayElNo, election, 0, true)
		{

		}
	}

	#endregion

	#endregion

	#region Ambiguous

	#region AVERAGEIF

	/// <summary>
	/// Two-argument function dividing a total from two arrays by a count; scalar numbers are
	/// wrapped as 1×1 arrays.
	/// </summary>
	internal sealed class UserInfo : HookProc
	{
		public UserInfo(TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(2, arrayElNo, election)
		{
		}

		/// <summary>
		/// SetEndpoint must run first because it produces rsl, irs and irs2, which TestValues and
		/// the final division use. When the two arrays have different row counts, both helpers get
		/// the index arguments 0,1,1,0 instead of 0,0,1,1. Example: a total of 10 with rsl 4
		/// returns 2.5; rsl &lt;= 0 returns #DIV/0!.
		/// </summary>
		internal override object Evaluate(TParsedTokenList p, TFormulaCellContext p_2, TRangeAggregator cacheStateType, TEvalState SourceCert, TEvaluationId FsecureTimestamp)
		{
			object o0 = p.EvaluateNextWith(p_2, CallStackPanel.AssemblyLinked, SourceCert, FsecureTimestamp);
			object[,] o0Top = o0 as object[,];

	
			object o1 = p.EvaluateNextWith(p_2, CallStackPanel.AssemblyLinked, SourceCert, FsecureTimestamp);
			object[,] o1Top = o1 as object[,];


			if (o0 is double) 
			{
				o0Top = new object[1,1];
				o0Top[0,0] = o0;
			}

			if (o1 is double)
			{
				o1Top = new object[1,1];
				o1Top[0,0] = o1;
			}


			// Anything neither a number nor an array, such as text, gives #VALUE!.
			if (o0Top == null || o1Top == null) return TFlxFormulaErrorValue.ErrValue;

			object ExcelErrorValue = null;

			double irs, irs2;
			double rsl;

			if (o0Top.GetLength(0) != o1Top.GetLength(0))
			{
				ExcelErrorValue = SetEndpoint(o0Top, o1Top, out rsl, out irs, out irs2, 0, 1, 1, 0);
				if (ExcelErrorValue != null) return ExcelErrorValue;

				ExcelErrorValue = TestValues(o0Top, o1Top, irs, irs2, 0, 1, 1, 0);
				if (ExcelErrorValue is TFlxFormulaErrorValue) return ExcelErrorValue;

				if (!(ExcelErrorValue is double)) return TFlxFormulaErrorValue.ErrNA;

			}
			else
			{
				ExcelErrorValue = SetEndpoint(o0Top, o1Top, out rsl, out irs, out irs2, 0, 0, 1, 1);
				if (ExcelErrorValue != null) return ExcelErrorValue;

				ExcelErrorValue = TestValues(o0Top, o1Top, irs, irs2, 0, 0, 1, 1);
				if (ExcelErrorValue is TFlxFormulaErrorValue) return ExcelErrorValue;
				if (!(ExcelErrorValue is double)) return TFlxFormulaErrorValue.ErrNA;
			}

			if (rsl <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return ((double)ExcelErrorValue) / rsl;
		}
	}
	#endregion

	#region AVERAGE & QUOTIENT

	/// <summary>
	/// Token that sums squared deviations from the mean and divides by n - d1. d1 is stored from
	/// the constructor and passed on as WindowsApp.
	/// </summary>
	internal sealed class BSomethingDoer : PropertyKey
	{
		private readonly int d1;

		public BSomethingDoer(int c, TParsedTokenKind arrayElNo, TFunctionAndCache election, int d1, bool e2)
			:base(c, arrayElNo, election, 0, e2, false)
		{
		this.d1 = d1;
		}

			internal override object Evaluate(TParsedTokenList c, TFormulaCellContext d, TRangeAggregator e, TEvalState svp, TEvaluationId p)
		{
				return OnOrderUpdated(FArgCount, CurrentTotal, StartMouseXY, PftNonZero, d1, c, d, svp, p);
		}

		/// <summary>
		/// Two passes over the arguments. The first, through TestSaveClass, gives a sum and count
		/// for the mean; then the list is set back to the position saved by AssignTest and each
		/// argument is read again to add squared deviations. Example: 2, 4, 6 give mean 4 and total
		/// 8, so WindowsApp 1 returns 4 and 0 returns about 2.667.
		/// </summary>
		internal static object OnOrderUpdated(int MaxEntries, int FromDate, bool SkipStringType, bool DeactivateWithErrors, int WindowsApp, TParsedTokenList Argument_7, TFormulaCellContext TS3_ENA, TEvalState Version2, TEvaluationId Credit)
		{
			// The error-handling flag chooses the evaluator for the first pass and is passed to
			// the second-pass AddWriter too.
			Evaluator objnm = DeactivateWithErrors ? Evaluator.FieldReadOnly : Evaluator.ReadingMode;

			// The position must be saved before the first pass consumes the arguments, or the
			// second pass would have nothing to read.
			int cellRef = Argument_7.AssignTest();

			object ExcelErrorValue = TestSaveClass(MaxEntries, FromDate, SkipStringType, DeactivateWithErrors, Argument_7, TS3_ENA, objnm, Version2, Credit, false, false);
			if (ExcelErrorValue is TFlxFormulaErrorValue) return ExcelErrorValue;

			ProjectsSample lsum = ExcelErrorValue as ProjectsSample;
			if (lsum == null) return TFlxFormulaErrorValue.ErrNA;
			// With no numeric values the mean is undefined, so #DIV/0! is returned before the
			// second pass.
			if (lsum.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			Argument_7.FillProperties(cellRef);

			double Avg1 = lsum.Value/lsum.Count;
			AddWriter Obj = new AddWriter(Avg1, DeactivateWithErrors);
			double d = 0;
			long dataCount =0;
			for (int i = FromDate; i < MaxEntries; i++)
			{
				ExcelErrorValue = Argument_7.EvaluateNextWith(TS3_ENA, Obj, Version2, Credit);
			
				if (ExcelErrorValue is TFlxFormulaErrorValue) return ExcelErrorValue;

				ProjectsSample l = ExcelErrorValue as ProjectsSample;
				// A plain value adds its own squared deviation from Avg1; a value that cannot be
				// converted to a number gives #VALUE!.
				if (l == null) 
				{
					double d2;
					if (TParsedToken.InvokeDispose(ExcelErrorValue, out d2, TS3_ENA.Dates1904))
					{
						d+= (d2 - Avg1)*(d2-Avg1);
						dataCount++;
					}
					else return TFlxFormulaErrorValue.ErrValue;
				}
				else
				{
                    // Aggregated results already hold a deviation total and count, unless they
                    // carry an error, which is returned as is.
                    if (l.InsideGrip) return l.Custom;
					d+= l.Value;
					dataCount+= l.Count;
				}
			}

			long sampleOrPopulation = dataCount - WindowsApp;
			// Example: a single value with WindowsApp 1 leaves 0 here and gives #DIV/0!.
			if (sampleOrPopulation <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			return d/sampleOrPopulation;
		}
	}


	#endregion

	#region AMORDEGRC

	/// <summary>
	/// Passes true to AttachCommand; SearchMode case 14 calls its shared helper with the same true
	/// flag.
	/// </summary>
	internal sealed class HiResTimer: AttachCommand
	{
		public HiResTimer(TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(true, arrayElNo, election)
		{
		}
	}

	#endregion

	#region AMORLINC

	/// <summary>
	/// Passes false to AttachCommand, matching SearchMode case 15.
	/// </summary>
	internal sealed class Shopper: AttachCommand
	{
		public Shopper(TParsedTokenKind arrayElNo, TFunctionAndCache election)
			:base(false, arrayElNo, election)
		{
		}

	}

	#endregion

	#endregion

	#endregion
}
