/*
 * Pairs an owning SparkleRepo with an integer index, set by the constructor.
 */
#region Using directives

using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
	internal class Provenance
	{
		internal SparkleRepo Class;
		
		internal int Unknown;
		
		internal Provenance(SparkleRepo owner, int index)
		{
			Class = owner;
			Unknown = index;
		}
	}
}
