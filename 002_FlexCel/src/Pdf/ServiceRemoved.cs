/*
 * Int bit layout in which CheckpointTag masks the low 16 bits and single-bit members sit above it.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Pdf
{
	internal enum ServiceRemoved:int
	{
		CheckpointTag = 0x0000FFFF,
		ThisParam = 0x01000000,
		KeepConnection = 0x02000000,
		DefinesEnv = 0x04000000,
		Detach = 0x08000000,
		Setupv1 = 0x10000000,
		Launched = 0x20000000,
		TheData = 0x00080000,
		Formatters = 0x00040000,
		TextEffects = 0x00020000,
		Written1 = 0x00010000,


		/// <summary>
		/// Equals TheData, Formatters, TextEffects and Written1 combined.
		/// </summary>
		UserEventType = 0xF0000

	}
}
