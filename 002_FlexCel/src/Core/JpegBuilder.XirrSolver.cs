using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The XIRR solver of CFLAGSYM_FLAGS, which the XIRR add-in function calls too; it needs nothing of the function's base.
	/// </summary>
	internal sealed partial class CFLAGSYM_FLAGS
	{
		internal static object ReadAcceptType(double guess, double[] rates, double[] cash_flows)
		{
			double fixTs = BatchInsertAPM(cash_flows);
			if (cash_flows.Length <= 1) return TFlxFormulaErrorValue.ErrNum;
			// Each flow needs its date, and no date may come before the first one.
			if (rates != null && (rates.Length != cash_flows.Length || Array.Exists(rates, r => Math.Truncate(r) < Math.Truncate(rates[0])))) return TFlxFormulaErrorValue.ErrNum;

			// The tolerance scales with the largest absolute flow. Example: a largest flow of 1000
			// gives 1e-6.
			var epsBase = fixTs * 1e-9;
			var xNew = guess;

			var fNew = AllColumns(rates, cash_flows, xNew);

			// The second starting point is 1e-5 away from the guess, on a side chosen by the sign
			// of f.
			var xOld = fNew > 0 ? xNew + 1e-5 : xNew - 1e-5;
			if (xOld <= -1)
				return TFlxFormulaErrorValue.ErrNum;

			var fOld = AllColumns(rates, cash_flows, xOld);

			for (int i = 0; i < 150; i++)
			{
				// A flat secant would divide by zero, so one point is nudged by 1e-5 first. If f
				// is still flat (as for flows of one sign), no rate is found: #NUM!.
				if (fOld == fNew)
				{
					if (xOld > xNew) xNew -= 1e-5;
					else xNew += 1e-5;
					fNew = AllColumns(rates, cash_flows, xNew);

					if (fOld == fNew) return TFlxFormulaErrorValue.ErrNum;
				}

				xNew = xOld - (xOld - xNew) * fOld / (fOld - fNew); //secant interpolation.
				
				// For xOld > -1, (xOld - 1)/2 is also above -1, which keeps 1 + x positive for the
				// power and division.
				if (xNew <= -1) //if it is less than -1, use the middle of the last segment.
					xNew = (xOld - 1) * 0.5;
				
				fNew = AllColumns(rates, cash_flows, xNew);
				var eps = Math.Abs(xOld - xNew);

				// Both f and the step must be small. A small f alone would accept a rate on a flat
				// stretch.
				if (Math.Abs(fNew) < epsBase && eps < 1e-7)
					return xNew;

				// After the swap, xOld holds the newest estimate and is the anchor of the next
				// secant step.
				var tmp = fNew;
				fNew = fOld;
				fOld = tmp;

				var tmp2 = xNew;
				xNew = xOld;
				xOld = tmp2;

			}
			// No convergence within 150 steps gives #NUM!.
			return TFlxFormulaErrorValue.ErrNum;
		}

		private static double BatchInsertAPM(double[] cash_flows)
		{
			var result = 0D;
			for (int i = 0; i < cash_flows.Length; i++)
			{
				if (Math.Abs(cash_flows[i]) > result)
					result = Math.Abs(cash_flows[i]);
			}
			return result;
		}

		private static double AllColumns(double[] rates, double[] cash_flows, double guess)
		{
			int first;
			// Leading zero flows are skipped, so the first nonzero flow is period 0, or day 0 in
			// the dated form.
			for (first = 0; first < cash_flows.Length && cash_flows[first] == 0; first++)
			{
				//Nothing.
			}

			var result = 0D;
			var x1 = 1 + guess;

			for (int i = cash_flows.Length - 1; i >= first; i--)
			{
				if (rates == null)
				{
					// Horner form, from the last flow back, gives sum(cf[i] / (1 + r)^(i -
					// first)). Example: -100, 110 at r 0.1 gives 0.
					result /= x1;
					result += cash_flows[i];
				}
				else
				{
					// The exponent is years since the first nonzero flow's day, on a 365-day year; dates are whole days.
					result += cash_flows[i] / Math.Pow(x1, (Math.Truncate(rates[i]) - Math.Truncate(rates[first])) / 365);
				}
			}

			return result;
		}
	}
}
