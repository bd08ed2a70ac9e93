/*
 * Holds two public long values, Sealed and EventCalls, with no behaviour.
 */
#region Using directives


#endregion

namespace FlexCel.Render
{
	#region ByteEnum
	internal class ByteEnum
	{
		public long Sealed;
		public long EventCalls;
	}
	#endregion
}
