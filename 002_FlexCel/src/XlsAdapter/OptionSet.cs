/*
 * Passes an id and byte data to ThrowingAction and adds no behavior.
 */
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class OptionSet : ThrowingAction
	{
		internal OptionSet(int id, byte[] data) : base(id, data)
		{
		}
	}
}
