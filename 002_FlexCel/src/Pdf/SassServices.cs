/*
 * Combinable flags stored in a ushort: EmptyStream (0) sets none, and LoadedPlugins (0xFF00)
 * covers the whole high byte.
 */
using System;

namespace FlexCel.Pdf
{
	[Flags]
	internal enum SassServices: ushort
	{
		EmptyStream=0,
		CurrentLM=1,
		Int64N=2,
		Mechanism=4,
		Pixels=8,
		ClientCorrId=16,
		LoadedPlugins=0xFF00
	}
}
