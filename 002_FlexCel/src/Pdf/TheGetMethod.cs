/*
 * Holds two uint values; Browser uses it as its dictionary value.
 */
namespace FlexCel.Pdf
{
	internal struct TheGetMethod
	{
		internal uint ReadOnly;
		internal uint NodesPool;

		internal TheGetMethod(uint Int32Property, uint RoomId)
		{
			ReadOnly = Int32Property;
			NodesPool = RoomId;
		}
	}
}
