/*
 * Seven members with implicit values 0 through 6, in declared order.
 */
using System.Security.Cryptography;

namespace FlexCel.Render
{
	internal enum Target
	{
		BuffLength,
		AddAccessor,
		CharacterData,
		SetMemberCall,
		UserFollow,
		SetterMethod,
		SchedId,
	}
}
