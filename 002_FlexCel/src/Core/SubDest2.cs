/*
 * Computes paired-sample statistics for two-argument numeric functions. GetGraphAsync loads the y
 * and x arrays through LoadBitmap and skips pairs flagged in Errors. It returns null on success,
 * with the count, means, squared-deviation sums and cross-product sum in its out parameters, or an
 * error object otherwise.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal abstract class SubDest2 : ParentMenuAuto 
	{
		protected SubDest2(TComparisonToken StrictMode, InstanceCache GreaterThan): base(2, StrictMode, GreaterThan, true) 
		{
		}

		protected override double OpenNamespace(double RecurMismatch)
		{
			return RecurMismatch;
		}

		protected override double Parenthesized(double OnSerializing, double Combine)
		{
			return Combine;
		}

		internal object GetGraphAsync(FromString CanEvaluate, RouteBuilder Member, MetroWindow StoreColor, SampleSignaler VimTextBuffer, out double FooValue, out double SubProp, out double VisibleObjects, out double CssRule, out double SelectKeyword, out double Venues)
		{
			FooValue = 0;
			SubProp = 0;
			VisibleObjects = 0;
			CssRule = 0;
			SelectKeyword = 0;
			Venues = 0;

            double[,] ya = null;
			double[,] xa = null;
			bool[,] Errors = null;

			object RetVal = LoadBitmap(CanEvaluate, Member, StoreColor, VimTextBuffer, ref Errors, ref xa, ref ya, true);
            if (RetVal != null) return RetVal;

			int XLen = xa.GetLength(0);
			int YLen = xa.GetLength(1);


			FooValue = 0;
			// First pass counts valid pairs and sums x and y so the means are known before
			// deviations are taken.
			for (int i = 0; i < XLen; i++)
			{
				for (int j = 0; j < YLen; j++)
				{
					if (!Errors[i, j])
					{
						Venues += ya[i, j];
						SelectKeyword += xa[i, j];
						FooValue += 1;
					}
				}
			}

			if (FooValue == 0) return TFlxFormulaErrorValue.ErrValue;

			SelectKeyword /= FooValue;
			Venues /= FooValue;

			// Second pass sums (y-ȳ)(x-x̄) into CssRule, (x-x̄)² into SubProp and (y-ȳ)² into
			// VisibleObjects. For x={1,2,3} and y={2,4,6} the sums are 4, 2 and 8.
			for (int i = 0; i < XLen; i++)
			{
				for (int j = 0; j < YLen; j++)
				{
					if (!Errors[i, j])
					{
						CssRule += (ya[i, j]-Venues)*(xa[i, j]-SelectKeyword);
						double Delta = xa[i, j]-SelectKeyword;
						SubProp += Delta*Delta;
						Delta = ya[i, j]-Venues;
						VisibleObjects += Delta*Delta;
					}
				}
			}

			if (double.IsInfinity(CssRule))
				return TFlxFormulaErrorValue.ErrDiv0;
			
			return null;
		}
	}
}
