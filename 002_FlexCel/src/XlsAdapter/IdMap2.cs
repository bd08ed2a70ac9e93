/*
 * Record whose parameterless constructor passes 221 and a two-byte zero buffer to its base.
 */
namespace FlexCel.XlsAdapter
{
	internal class IdMap2: FlexCel.Core.TcpAuthRequest
	{
		internal IdMap2(int InitialCatalog, byte[] HasIntent, BindingInit SwitchSections)
         : base(InitialCatalog, HasIntent, SwitchSections)
        {
		}

        internal IdMap2(): base(221, new byte[2], null)
		{
		}

	}
}
