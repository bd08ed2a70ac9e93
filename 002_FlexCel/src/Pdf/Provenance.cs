/*
 * Plain data holder pairing a jagged int array with a ControlMessage array.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct Provenance
	{
		public int[][] FallbackBinder;
		public ControlMessage[] OldToNew;
	}
}
