/*
 * Turns number and chosen into the arguments number+chosen-1 and number-1 for
 * BookingDialog.MediaMixin2.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    #region Combina

    internal sealed class RuntimeContext : DropModel
    {
        internal RuntimeContext(TParsedTokenKind sentinel, TFunctionAndCache data) : base(sentinel, data)
        {
        }

        protected override object HasAggregates(long number, long chosen)
        {
            // An input of number 3 and chosen 2 passes 4 and 2. Zero with positive chosen yields
            // #NUM!.
            return (number == 0 && chosen > 0) ? (object)TFlxFormulaErrorValue.ErrNum : BookingDialog.MediaMixin2(number + chosen - 1, number - 1);
        }
	}
    #endregion
}
