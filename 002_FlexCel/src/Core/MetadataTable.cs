/*
 * Parses text as a number written in a given base. Evaluate supplies the defaults of an empty
 * string and 1, and hands the arguments to DeployElevated with the expected types. SetPinvokeMap
 * receives the converted values and calls BottomCard, which relies on Prefers to turn each
 * character into a digit value.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class MetadataTable : TFunctionToken
	{
		internal MetadataTable(TParsedTokenKind LocationEvent, TFunctionAndCache History): base(2, LocationEvent, History)
		{
		}

		internal override object Evaluate(TParsedTokenList StaticName, TFormulaCellContext LogsDirectory, TRangeAggregator ExpiredMessage, TEvalState HmacLength, TEvaluationId JobStore)
		{
			object[] cargs = {string.Empty, 1}; //default value is a blank string.
			return DeployElevated(StaticName, LogsDirectory, HmacLength, JobStore, FArgCount, ref cargs, 
				new []{SymmetricJson.EmptyTypes, SymmetricJson.CtDifference}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext AutoHideDelay, object[] GroupHeight)
		{
			return BottomCard((string) GroupHeight[0], (int) GroupHeight[1]);
		}

		private object BottomCard(string Certificate, int LastUsedAt)
		{
			// Null or empty text gives 0, not an error.
			if (String.IsNullOrEmpty(Certificate)) return 0;
			double res = 0;
			double pow = 1;
			// Characters are walked right to left while pow grows by the base, so "1F" in base 16
			// gives 15*1 + 1*16 = 31.
			for (int i = Certificate.Length - 1; i >= 0; i--)
			{
				var charVal = Prefers(Certificate[i]);
				// A character that is not a digit or letter, or whose value is not below the base,
				// gives #NUM!.
				if (charVal >= LastUsedAt) return TFlxFormulaErrorValue.ErrNum;
				if (charVal < 0) return TFlxFormulaErrorValue.ErrNum;

				res += charVal*pow;
				pow *= LastUsedAt;
			}

			return res;
		}

		private int Prefers(char FlyWeight)
		{
			if (FlyWeight >= '0' && FlyWeight <= '9') return FlyWeight - '0';
			// Letters are case-insensitive: 'a' and 'A' both map to 10.
			if (FlyWeight >= 'a' && FlyWeight <= 'z') return 10 + FlyWeight - 'a';
			if (FlyWeight >= 'A' && FlyWeight <= 'Z') return 10 + FlyWeight - 'A';
			return -1;
		}
	}
}
