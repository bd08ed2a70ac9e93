using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Core
{
	///<summary>
	///Return numbers that are equivalent to FlxFormulaErrorValue
	///</summary>
	#region ErrorWrapper
	internal sealed class AccessToken: PlainScript
	{
		internal AccessToken(TParsedTokenKind aArgument1, TFunctionAndCache aArgument2)
			: base(aArgument1, aArgument2)
		{
		}

		protected override object GetAreaUrl(object RegisterValue)
		{
			if (RegisterValue is TFlxFormulaErrorValue)
			{
				// Each error maps to a fixed code from 1 to 14; formulas see these numbers, so
				// changing one changes results.
				switch ((TFlxFormulaErrorValue)RegisterValue)
				{
					case TFlxFormulaErrorValue.ErrNull:
						return 1d;
					case TFlxFormulaErrorValue.ErrDiv0:
						return 2d;
					case TFlxFormulaErrorValue.ErrValue:
						return 3d;
					case TFlxFormulaErrorValue.ErrRef:
						return 4d;
					case TFlxFormulaErrorValue.ErrName:
						return 5d;
					case TFlxFormulaErrorValue.ErrNum:
						return 6d;
					case TFlxFormulaErrorValue.ErrNA:
						return 7d;
					case TFlxFormulaErrorValue.ErrGettingData:
						return 8d;
					case TFlxFormulaErrorValue.ErrCalc:
						return 14d;
					case TFlxFormulaErrorValue.ErrSpill:
						return 9d;
					case TFlxFormulaErrorValue.ErrField:
						return 13d;
				}

			}
			// A value that is not an error, or an error with no case above, yields the N/A error
			// itself, not a number.
			return TFlxFormulaErrorValue.ErrNA;
		}
	}
	#endregion
}
