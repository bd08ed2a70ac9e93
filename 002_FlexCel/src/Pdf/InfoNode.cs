/*
 * Struct holding a jagged int array and an IndexOrder array, both null by default.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Pdf
{
	internal struct InfoNode
	{
		public int[][] ParentHost;
		public IndexOrder[] StartTime;
	}
}
