/*
 * A dictionary from string keys to EventTable pairs, with no added members.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal sealed class WhereClause : Dictionary<string, EventTable>
	{
		public WhereClause() : base()
		{
		}
	}
}
