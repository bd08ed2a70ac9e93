/*
 * ImmutableStack subclass whose constructor only passes its three arguments to the base.
 */
namespace FlexCel.XlsAdapter
{
	internal class SetHandler: ImmutableStack
	{
		internal SetHandler(int TargetKeyword, byte[] IsRendering, TXFExtensionInfo TryEnd): base(TargetKeyword, IsRendering, TryEnd)
		{
		}
	}

}
