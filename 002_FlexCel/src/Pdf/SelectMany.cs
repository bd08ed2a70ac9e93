/*
 * Thirteen-member enum numbered implicitly from zero, so FunctionName equals 12.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	internal enum SelectMany
	{
		DisposeBuffer,
		IndentChars,
		NoStream,
		MinimumAge,
		CurrentTarget,
		SliceOffset,
		CommitIdIndex,
		MapSize,
		ObjectTypes,
		Admin,
		Serialized,
		Ldexceptions,
		FunctionName
	}

}
