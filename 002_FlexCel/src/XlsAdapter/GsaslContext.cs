/*
 * Subclass of ServiceManager that only forwards id, data and init to its base constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#pragma warning disable 1591 //xml comments

	internal class GsaslContext :  ServiceManager
	{
		internal GsaslContext(int id, byte[] data, BindingInit init) : base(id, data, init)
		{
		}
	}
	#pragma warning restore 1591 //xml comments
}
