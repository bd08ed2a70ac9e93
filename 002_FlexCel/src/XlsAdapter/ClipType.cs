/*
 * Declares an empty internal subtype of TracedNode over WhitespaceNode, with no members of its
 * own.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ClipType: TracedNode<WhitespaceNode>
	{
	}
}
