/*
 * Pairs a jagged integer array with a DynamicSchema array; both fields start null.
 */
using FlexCel.Render;

namespace FlexCel.Pdf
{
	internal struct MisfireHandler
	{
		public int[][] IdDictionary;
		public DynamicSchema[] DbPathEnv;
	}
}
