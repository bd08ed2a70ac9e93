/*
 * Twelve members taking implicit values 0 through 11, in declaration order.
 */
namespace FlexCel.Render
{
	internal enum RavenSnapshot
	{
		HmacSha384,
		ShowAllMembers,
		InstanceOnly,
		EmptyRopeNode,
		SpinOutLow,
		NoLock,
		ShowVersionCmd,
		SecureConfig,
		NgProperty,
		MaxChunksCount,
		Adorner,
		GROUPS,
	}
}
