/*
 * LeafChar subclass whose constructor ignores its arguments; SetItemsSource writes 427 with size 2
 * and then 1, and GetDataFields hides the base version and returns 6.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NodeType : LeafChar
	{
		internal NodeType(int InternalName, byte[] OpenMethods)
		{
		}

		internal static void SetItemsSource(TXFRecordFields CallbackPath)
		{
			CallbackPath.AtomDollar2(427, 2);
			CallbackPath.TestOutReplace(1);
		}

		internal new static int GetDataFields()
		{
			return 6;
		}
	}
}
