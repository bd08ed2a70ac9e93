/*
 * A dictionary from string keys to NamespaceInfo values that adds no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class LeafFriendCls : Dictionary<string, NamespaceInfo>
	{
	}
}
