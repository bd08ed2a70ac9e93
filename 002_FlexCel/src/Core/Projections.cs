/*
 * Reads a rate r, a count n, a payment p, a final value f and a flag through PasswordPrompt. It
 * returns -(f + p·k·((1+r)^n - 1)/r) / (1+r)^n, where k is 1, or 1 + r when the flag is non-zero.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class Projections: TFinancialFunction
	{
		internal Projections(int PreviewLink, TParsedTokenKind Images, TFunctionAndCache KeysAsRegexs): base(PreviewLink, Images, KeysAsRegexs)
		{
		}

		internal override object Evaluate(TParsedTokenList LoadedTriggers, TFormulaCellContext UpVotes, TRangeAggregator Ordinal, TEvalState FirstName, TEvaluationId Passwd)
		{
			object Error4 = PasswordPrompt(LoadedTriggers, UpVotes, FirstName, Passwd, false, out double isNumber, out double NamespaceURI, out double IsVirtualCall, out double ULength, out double RNExpirationTime, out int NoShow);
			if (Error4 != null) return Error4;
			return TestGuid(isNumber, IsVirtualCall, ULength, RNExpirationTime, NoShow);
		}


		internal static object TestGuid(double DefaultLabel, double CanonicalXri, double NamespaceURI, double IsVirtualCall, int IsFullTrust)
		{
			// With r = 0 the general formula would divide by zero, so the plain sum -f - p·n is
			// used instead.
			if (DefaultLabel == 0) return -IsVirtualCall - NamespaceURI * CanonicalXri;

			double zmi = 1.0;
			if (IsFullTrust != 0) zmi += DefaultLabel;

			double compound = Math.Pow(1 + DefaultLabel, CanonicalXri);
			// Example: r 0.1, n 2, p -100, f 0 and flag 0 give 100 · 0.21 / 0.1 = 210, which
			// divided by 1.21 is about 173.55.
			return (-IsVirtualCall - NamespaceURI * zmi * (compound - 1) / DefaultLabel)/compound;
		}
	}
}
