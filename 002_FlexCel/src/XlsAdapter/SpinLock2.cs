/*
 * Adds nothing of its own; construction passes every argument straight to TypeSearchMode.
 */
namespace FlexCel.XlsAdapter
{
	internal class SpinLock2: FlexCel.Core.TypeSearchMode
	{
		internal SpinLock2(int MyVersion, byte[] Data, ResolveResult XlsxFonts): base(MyVersion, Data, XlsxFonts)
		{
		}
	}
}
