/*
 * Writes the start of a PDF file: a version header line, then a fixed run of raw bytes and a
 * header comment token.
 */
using System.Text;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class MapObserver
	{
		internal static void SetConstraints(PortFinder ReferenceCount, TPdfVersion DECREASING)
		{

			// The v17 header is used whenever the writer's Option flag is set. v16 has its own
			// header, and any other version falls back to Header14.
			if (ReferenceCount.Option || DECREASING == TPdfVersion.v17)
			{
				LayerPosition.InlineDefaults(ReferenceCount, TPdfTokens.GetString(TPdfToken.Header17));
			}
			else if (DECREASING == TPdfVersion.v16)
			{
				LayerPosition.InlineDefaults(ReferenceCount, TPdfTokens.GetString(TPdfToken.Header16));
			}
			else
			{
				LayerPosition.InlineDefaults(ReferenceCount, TPdfTokens.GetString(TPdfToken.Header14));
			}


			byte[] SpecialBinarySequence = new byte[]{0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25 };
			ReferenceCount.Generate(SpecialBinarySequence);
			_FILETIME.FromExpression(ReferenceCount, TPdfTokens.GetString(TPdfToken.HeaderComment));

		}

	}
}
