/*
 * Holds three strings set once at construction. The first argument goes to onFormAppInfoDeath and
 * the second to PortSetting.
 */
namespace FlexCel.XlsAdapter
{
	internal class PoolFiber
	{
		internal string PortSetting;
        internal string onFormAppInfoDeath;
		internal string EnableEncodingDecoding;

		internal PoolFiber(string connectionString1, string connectionString2, string connectionString3)
		{
			PortSetting = connectionString2;
			onFormAppInfoDeath = connectionString1;
			EnableEncodingDecoding = connectionString3;
		}
	}
}
