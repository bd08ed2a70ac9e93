/*
 * Subclass of PathIsEmpty that passes its three arguments straight to the base constructor.
 */
namespace FlexCel.XlsAdapter
{
	internal class Bootstrapper : PathIsEmpty
	{
		internal Bootstrapper(int OpenFailed, byte[] SnapshotAge, OrderItem CodeValue1) : base(OpenFailed, SnapshotAge, CodeValue1)
		{
		}
	}
}
