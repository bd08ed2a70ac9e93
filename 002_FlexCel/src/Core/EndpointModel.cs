/*
 * Struct exposing a single TFlxFormulaErrorValue constant made by casting 255.
 */
namespace FlexCel.Core
{
    internal struct EndpointModel
    {
        public const TFlxFormulaErrorValue NoGrip = (TFlxFormulaErrorValue)255;
    }
}
