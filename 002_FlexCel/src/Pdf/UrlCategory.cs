/*
 * Writes the PDF file header for the chosen version, then a fixed byte sequence, then the header
 * comment.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal  static class UrlCategory
	{
		internal static void PeekOrDefault(OptionType SpaDeepTissue, TPdfVersion RotationY)
		{
			// The IsLinkMetaData flag forces the 1.7 header whatever version was asked for.
			// Versions other than 1.6 and 1.7 get the 1.4 header.
			if (SpaDeepTissue.IsLinkMetaData || RotationY == TPdfVersion.v17) CustomerDTO.AddLocations(SpaDeepTissue, TPdfTokens.GetString(TPdfToken.Header17));
			else if (RotationY == TPdfVersion.v16) CustomerDTO.AddLocations(SpaDeepTissue, TPdfTokens.GetString(TPdfToken.Header16));
            else CustomerDTO.AddLocations(SpaDeepTissue, TPdfTokens.GetString(TPdfToken.Header14));
            byte[] BinaryMarker = new byte[] { 37, 224, 225, 232, 233, 10, 37 };
            // These bytes go out unchanged, between the header line and the header comment.
            SpaDeepTissue.InsertNull(BinaryMarker);
            HostControl.ReadToken(SpaDeepTissue, TPdfTokens.GetString(TPdfToken.HeaderComment));
		}
	}
}
