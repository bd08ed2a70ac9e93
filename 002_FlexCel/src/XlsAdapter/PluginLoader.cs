/*
 * An OAuthToken-style subclass of TXlsxStringCachePoint that only passes its three constructor
 * arguments to the base.
 */
namespace FlexCel.XlsAdapter;

	internal class PluginLoader: TXlsxStringCachePoint
	{
		internal PluginLoader(int AreaUrl, byte[] SasToken, DebuggerObject OnlyFor):base(AreaUrl, SasToken, OnlyFor)
		{
		}
	}
