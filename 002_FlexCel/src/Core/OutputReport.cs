/*
 * Sums Nested.ReadLong over a span of whole periods. Evaluate reads six arguments through SendNull
 * and returns any error. RootUrlAt then loops over the integer periods between the fourth and
 * fifth values, accumulating each result.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class OutputReport: Entity
    {
		internal OutputReport(TParsedTokenKind EmailLink, TFunctionAndCache Oridinal)
			:base(EmailLink, Oridinal)
        {
        }

		internal override object Evaluate(TParsedTokenList BlacklistHosts, TFormulaCellContext ExpectedType, TRangeAggregator CustomerName, TEvalState Criteria, TEvaluationId Flags64)
        {

			double ServerPager;
			double ServerName;
			double WmiQueryString;
			double GwsAddress;
			double Value3;
			int Routername;

			object ReplacementKey = SendNull(BlacklistHosts, ExpectedType, Criteria, Flags64, out ServerPager, out ServerName,
				out WmiQueryString, out GwsAddress, out Value3, out Routername);

			if (ReplacementKey != null) return ReplacementKey;

			return RootUrlAt(ServerPager, ServerName, WmiQueryString, GwsAddress, Value3, Routername);

        }

		private object RootUrlAt(double OnOverflow, double ILRanges, double LearnMoreLink, double ListenPort, double MediaPath, int IsReuseSlot)
        {
			// The start is rounded up and the end down, so 1.2 to 3.7 covers periods 2 and 3. A
			// start beyond the end leaves the loop empty and returns 0.
			int Xcor = (int)Math.Ceiling(ListenPort);
			int Xrow = (int)Math.Floor(MediaPath);

			double Res = 0;
			for (int i = Xcor; i <= Xrow; i++)
            {
				// The period index goes in second place and the fifth argument is fixed at 0. The
				// first non-double result, such as an error, ends the sum and is returned.
				object ReplacementKey = Nested.ReadLong(OnOverflow, i, ILRanges, LearnMoreLink, 0, IsReuseSlot);
				if (!(ReplacementKey is double)) return ReplacementKey;

				Res += (double) ReplacementKey;
            }

			return Res;
        }
    }
}
