/*
 * Holds one compile-time constant of type TFlxFormulaErrorValue, set to 255 by an explicit cast
 * from the int literal.
 */
namespace FlexCel.Core
{
    internal struct SpecificDomain
    {
        public const TFlxFormulaErrorValue TargetType = (TFlxFormulaErrorValue)255;
    }
}
