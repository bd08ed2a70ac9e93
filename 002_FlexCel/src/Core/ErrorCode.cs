/*
 * A list type for NamespaceInfo items that adds no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class ErrorCode : List<NamespaceInfo>
	{
	}
}
