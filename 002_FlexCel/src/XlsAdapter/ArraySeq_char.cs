/*
 * Declares five members: one setup call taking three integers and a flag, two integer getters, a
 * lookup and a check.
 */
namespace FlexCel.XlsAdapter
{
	internal interface ArraySeq_char
	{
		void RebuildCache(int TenantType, int EqualsSign, int JoinVariable, bool PublicBlobName);
		int CreateImpl();
		int AddEndpoint();
		FlexCel.XlsAdapter.MinifyAssets ReadTokenFrom(int Restarted);
		bool TestReconnect();
	}
}
