/*
 * Extends ProcessOutput with one integer field, NonMethod, and nothing else.
 */
namespace FlexCel.XlsAdapter
{
	internal class HoganSettings : ProcessOutput
	{
        internal int NonMethod;
	}
}
