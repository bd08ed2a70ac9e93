/*
 * Plain field holder: until set, Rsched and Contrast are 0, CancelButton is true, and references
 * are null.
 */
namespace FlexCel.Core
{
	internal class RejectOrder
	{
		internal DtoObject[][] MessageQueue;
		internal int Rsched = 0;
		internal double Contrast = 0;
		internal bool CancelButton = true;
		internal object ExpandPos;
		public RejectOrder()
		{}
	}
}
