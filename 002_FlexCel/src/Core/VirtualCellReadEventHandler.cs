/*
 * Signature of handlers that get each cell read in virtual mode.
 */
namespace FlexCel.Core
{
	public delegate void VirtualCellReadEventHandler(object sender, VirtualCellReadEventArgs e);
}
