using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class MefHelper: ReplayStream
	{
        internal MefHelper(Connection DarkColor, TheConstructor HasMethods)
			: base(DarkColor, HasMethods)
		{
		}

        protected override object StartUndoGroup(double Recipient, bool RoundingMode)
		{
			// Returns the seconds component, 0 to 59, of the serial date under the chosen date
			// system.
			return (double)FlxDateTime.FromOADate(Recipient, RoundingMode).Second;
		}
	}
}
