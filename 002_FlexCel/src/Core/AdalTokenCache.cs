/*
 * Sums a per-period amount over every whole period inside a start–end range. Evaluate reads six
 * arguments through BucketSort and returns any error it reports. Otherwise it hands the values and
 * the workbook's 1904 date flag to Use, which calls VariantType.SpreadSregToAX once per period.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.Core
{
	sealed class AdalTokenCache : SyncAction
	{
		internal AdalTokenCache(TParsedTokenKind cacheKey, TFunctionAndCache extensions)
			: base(cacheKey, extensions)
		{

		}

		internal override object Evaluate(TParsedTokenList script, TFormulaCellContext state, TRangeAggregator report, TEvalState core, TEvaluationId manifest)
		{
			double rate;
			double nper;
			double pv;
			double startPeriod;
			double endPeriod;
			int type;
			object err = BucketSort(script, state, core, manifest, out rate, out nper, out pv, out startPeriod, out endPeriod, out type);
			if (err != null) return err;
			return Use(rate, nper, pv, startPeriod, endPeriod, type, state.Dates1904);
		}

		private object Use(double rate, double nper, double pv, double startPeriod, double endPeriod, int type, bool extraLow)
		{
			// Fractional bounds shrink inward to whole periods: start 1.2 and end 3.7 give periods
			// 2 and 3. If the first period exceeds the last, the loop never runs and 0 is
			// returned.
			int intfirstPeriod = (int)Math.Ceiling(startPeriod);
			int intlastPeriod = (int)Math.Floor(endPeriod);

			double accum = 0;
			for (int i = intfirstPeriod; i <= intlastPeriod; i++)
			{
				object res = VariantType.SpreadSregToAX(rate, i, nper, pv, 0, type, extraLow);
				// Any non-number result, such as an error value, ends the sum and is returned as
				// is.
				if (!(res is double)) return res;
				accum += (double)res;
			}

			return accum;
		}
	}
}
