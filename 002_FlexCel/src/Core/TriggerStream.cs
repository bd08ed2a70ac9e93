/*
 * Fixes the ConfirmOrder arguments after the capacity to 0 and true; adds no behaviour.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class TriggerStream: ConfirmOrder
	{
        internal TriggerStream(int Capacity, SourceMethod StaticProperty, LabelMarker LBracketToken)
             : base(Capacity, StaticProperty, LBracketToken, 0, true)
		{
		}
	}
}
