/*
 * Subclass of MoneyFormatter that only passes its three constructor arguments to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Destructor: MoneyFormatter
	{
		internal Destructor(int CustomState, byte[] IsSpecialName, TriggerWrapper Deletions): base(CustomState, IsSpecialName, Deletions) {}
	}
}
