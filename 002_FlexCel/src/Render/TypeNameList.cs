/*
 * Three members, numbered implicitly 0, 1 and 2 in declaration order.
 */
using System.Security.Cryptography.X509Certificates;

using System.Security.Permissions;

namespace FlexCel.Render
{
	internal enum TypeNameList
	{
		EncMap,
		HasAggregate,
		IsRootClass,
	}
}
