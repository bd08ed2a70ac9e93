/*
 * Signature of handlers that choose the first sheet before reading starts.
 */
namespace FlexCel.Core
{
	public delegate void VirtualCellStartReadingEventHandler(object sender, VirtualCellStartReadingEventArgs e);
}
