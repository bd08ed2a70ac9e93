/*
 * Derives from IsPartial, adds nothing, and passes all three constructor arguments unchanged to
 * the base constructor.
 */
namespace FlexCel.XlsAdapter
{

	internal class GsaIcamProfile : IsPartial
	{
		internal GsaIcamProfile(int UnderlyingList, byte[] Notifications, Candidate RecoveryResult)
			: base(UnderlyingList, Notifications, RecoveryResult) 
		{
		}
	}
}
