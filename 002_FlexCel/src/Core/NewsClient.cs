/*
 * Maps a formula error value to a number code, and gives back the error ErrNA, not a number, for
 * any other input.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class NewsClient : DockObject
    {
        internal NewsClient(TParsedTokenKind conditionType, TFunctionAndCache eventReaderEof) :
            base(conditionType, eventReaderEof)
        { }

        /// <summary>
        /// Maps each error value to its numeric code, 1 to 14.
        /// </summary>
        protected override object FindPackage(object HideGuideParameter)
        {
            // Values that aren't error values, null included, skip the switch and fall through to
            // the ErrNA result at the end.
            if (HideGuideParameter is TFlxFormulaErrorValue)
                switch ((TFlxFormulaErrorValue)HideGuideParameter)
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
                    // Codes don't follow the order of the cases: ErrCalc gives 14, ErrSpill 9 and
                    // ErrField 13, so 10 to 12 are never produced.
                    case TFlxFormulaErrorValue.ErrCalc:
                        return 14.0;
                    case TFlxFormulaErrorValue.ErrSpill:
                        return 9.0;
                    case TFlxFormulaErrorValue.ErrField:
                        return 13.0;

                    // An error value without its own case yields ErrNA itself, the same as a
                    // non-error input.
                    default:
                        return TFlxFormulaErrorValue.ErrNA;
                }
            

            return TFlxFormulaErrorValue.ErrNA;
        }

    }
}
