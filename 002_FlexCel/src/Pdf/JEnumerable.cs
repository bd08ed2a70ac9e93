/*
 * A List<ushort> built from a ushort collection. TcpPackage uses it to sort dictionary keys.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class JEnumerable : List<ushort>
	{
		internal JEnumerable(ICollection<ushort> Statement): base(Statement)
		{
		}
	}
}
