/*
 * Holds plain fields: a jagged array of Dynamic row tests, an int, a double, an object and a flag
 * that starts true.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	class Streamable
	{
		internal Dynamic[][] ConnectionId = null;
		internal int WarningLevel = 0;
		internal double RedirectUri;
		internal object StateArray = null;
	    internal bool Geometry = true;
		public Streamable()
		{
		}
	}
}
