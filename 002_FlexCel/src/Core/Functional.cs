/*
 * Maps each formula error value to a fixed number and any other value to ErrNA, applied per array
 * element.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Functional: NamespaceEntry
	{
		internal Functional(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
            // Codes run from 1 to 14 in case order and then jump to 19 and 20; for example,
            // ErrDiv0 gives 2.0.
            if (o is TFlxFormulaErrorValue)
			{
				switch ((TFlxFormulaErrorValue)o)
				{
					case TFlxFormulaErrorValue.ErrNull:
						return 1.0;
					case TFlxFormulaErrorValue.ErrDiv0:
						return 2.0;
					case TFlxFormulaErrorValue.ErrValue:
						return 3.0;
					case TFlxFormulaErrorValue.ErrRef:
						return 4.0;
					case TFlxFormulaErrorValue.ErrName:
						return 5.0;
					case TFlxFormulaErrorValue.ErrNum:
						return 6.0;
					case TFlxFormulaErrorValue.ErrNA:
						return 7.0;
					case TFlxFormulaErrorValue.ErrGettingData:
						return 8.0;
                    case TFlxFormulaErrorValue.ErrSpill:
						return 9.0;
                    case TFlxFormulaErrorValue.ErrConnect:
						return 10.0;
                    case TFlxFormulaErrorValue.ErrBlocked:
						return 11.0;
                    case TFlxFormulaErrorValue.ErrUnknown:
						return 12.0;
                    case TFlxFormulaErrorValue.ErrField:
						return 13.0;
                    case TFlxFormulaErrorValue.ErrCalc:
						return 14.0;
                    case TFlxFormulaErrorValue.ErrPython:
                        return 19.0;
                    case TFlxFormulaErrorValue.ErrTimeout:
                        return 20.0;
				}
			}

			// Non-error values and any error value not listed above both end here, so both give
			// ErrNA rather than a number.
			return TFlxFormulaErrorValue.ErrNA;
		}
	}
}
