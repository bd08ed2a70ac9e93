/*
 * Adds nothing to ByLengthHasher; the constructor forwards all three arguments unchanged.
 */
namespace FlexCel.XlsAdapter
{
	#region InstanceCache
	
	
	internal class InstanceCache: ByLengthHasher
	{
		internal InstanceCache(int LastEventId, byte[] ReplyEmails, BooleanNode BlockStack): base(LastEventId, ReplyEmails, BlockStack)
		{
		}
	}
	#endregion

}
