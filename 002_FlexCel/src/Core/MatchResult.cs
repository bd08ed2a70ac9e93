/*
 * A function token that reads text as a number in a given base, using the digits 0-9 and then
 * letters for 10 to 35 in either case. Evaluate starts from the defaults of empty text and base 1.
 * SetPinvokeMap reads the text and the base from the first two slots.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	#region MatchResult
	internal sealed class MatchResult : TFunctionToken
	{ 
		#region Constructors (1)

		internal MatchResult(TParsedTokenKind HasLayoutInfo, TFunctionAndCache FavoriteNumber):
			base(2, HasLayoutInfo, FavoriteNumber)
		{}

        #endregion

		#region Methods

		internal override object Evaluate(TParsedTokenList KeyVaults, TFormulaCellContext UpperBitText, TRangeAggregator Downloaded, TEvalState EventRegistry, TEvaluationId Model)
		{
			object[] Window = new object[] {string.Empty, 1};
			return DeployElevated(KeyVaults, UpperBitText, EventRegistry, Model, FArgCount, ref Window, new LeafVFTPath[] {LeafVFTPath.After, LeafVFTPath.GrfStateBits}, false);
		}
		protected override object SetPinvokeMap(TFormulaCellContext NewRangeStop, object[] Direction)
		{
			return OnConnected((string)Direction[0], (int)Direction[1]);
		}
		#endregion

		#region private utility functions
		private object OnConnected(string NestingLevel, int TextProvider)
		{
			if (string.IsNullOrEmpty(NestingLevel)) return 0;
			double Result = 0;
			double Multiplier = 1;

			// Characters are read right to left with a growing multiplier, so "1F" in base 16
			// gives 15*1 + 1*16 = 31. Empty text gives 0. A character outside the alphabet, or one
			// not below the base, gives ErrNum.
			for (int i = NestingLevel.Length - 1; i>=0;i--)
			{
				int Value = JValueConvert(NestingLevel[i]);
				if (Value >= TextProvider) return TFlxFormulaErrorValue.ErrNum;
				if (Value < 0) return TFlxFormulaErrorValue.ErrNum;
				Result += Value*Multiplier;
				Multiplier *= TextProvider;
			}

			return Result;
		}

        private int JValueConvert(char HasParameters)
        {
            if (HasParameters >= '0' && HasParameters <= '9') return (byte)HasParameters - '0';
            if (HasParameters >= 'a' && HasParameters <= 'z') return 10 + (byte)HasParameters - 'a';
            if (HasParameters >= 'A' && HasParameters <= 'Z') return 10 + (byte)HasParameters - 'A';
            return -1;
        }

		#endregion
	}
	#endregion
}
