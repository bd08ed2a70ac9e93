/*
 * Writes the file header: a version token chosen from the requested version, then a fixed
 * seven-byte sequence written raw through SetEnabled, then the HeaderComment token through
 * TestRgba.
 */
#pragma warning disable 1591

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class UInt16Enum
    {
        internal static void ValueFor(AddNoiseEffect anObj, TPdfVersion pdfVersion)
        {
            // OnceProp on the target forces Header17 whatever version is asked for, v16 picks
            // Header16, and every other version falls to Header14.
            if (anObj.OnceProp || pdfVersion == TPdfVersion.v17) NonRequest.DefineCtors(anObj, SizeOf.CreateMiniNode(TPdfToken.Header17));
            else if (pdfVersion == TPdfVersion.v16) NonRequest.DefineCtors(anObj, SizeOf.CreateMiniNode(TPdfToken.Header16));
            else NonRequest.DefineCtors(anObj, SizeOf.CreateMiniNode(TPdfToken.Header14));

            byte[] binaryCharacters = new byte[] { (byte)'%', 0xE0, 0xE1, 0xE8, 0xE9, (byte)'\n', (byte)'%' };
            anObj.SetEnabled(binaryCharacters);
            DatabaseSchema.TestRgba(anObj, SizeOf.CreateMiniNode(TPdfToken.HeaderComment));
        }
    }
}
