/*
 * Two one-argument numeric functions: PowFixture returns Article.ValidateCopier of any number,
 * while CloudQueue answers #NUM! outside the open interval (0, 1) and otherwise returns
 * Article.LongDateTest.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class PowFixture: TUnaryNumberFunction
	{
		internal PowFixture(TParsedTokenKind parameters, TFunctionAndCache range): base(parameters, range){}

		protected override object MinusKey1(double probability, bool skipWidth)
		{ 
			return Article.ValidateCopier(probability);
		}

	}

	internal sealed class CloudQueue: TUnaryNumberFunction
	{
		internal CloudQueue(TParsedTokenKind parameters, TFunctionAndCache range): base(parameters, range){}

		protected override object MinusKey1(double probability, bool skipWidth)
		{
			double targetValue = probability;
			if (targetValue <= 0 || targetValue >= 1) return TFlxFormulaErrorValue.ErrNum;

			return Article.LongDateTest(targetValue);
		}

	}
}
