/*
 * Writes a fixed record: FormatValue(157, 2) followed by parentBiffVersion as a ushort.
 */
#region Using Directives

#endregion

namespace FlexCel.XlsAdapter
{
	internal class FnMode: MessageSender
	{

        internal static void Upload(SortByWrapper stream, int parentBiffVersion)
        {
            stream.FormatValue(157, 2);
            stream.GetXPos((ushort)parentBiffVersion);
        }
	}
}
