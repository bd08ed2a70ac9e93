/*
 * Streamable state plus two doubles and a flag that starts true.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	class SqlMessageLog : Streamable
	{
		internal double XOrigin;
		internal double UnaryNegation;
		internal bool NameSpecified = true;
		public SqlMessageLog() : base()
		{
		}
	}
}
