/*
 * Writes the opening of a PDF file. It first writes a version header, then a comment line of bytes
 * above 127, then a header comment token.
 */
namespace FlexCel.Pdf
{
using FlexCel.Core;

internal static class DynUtils{
        internal static void GetSchemaTable(GoogleClient ReadSchemaTable, TPdfVersion TypeSchemaData)
        {
            // If the writer's DateTimeUtc flag is set, the 1.7 header wins regardless of the
            // requested version. Version 1.6 gets its own header, and every other version falls
            // through to the 1.4 header.
            if (ReadSchemaTable.DateTimeUtc || TypeSchemaData == TPdfVersion.v17)
            AXmlElement.WritePrepare(ReadSchemaTable, Subscriptions.FixupElement(TPdfToken.Header17));
            else
            if (TypeSchemaData == TPdfVersion.v16)
            AXmlElement.WritePrepare(ReadSchemaTable, Subscriptions.FixupElement(TPdfToken.Header16));
            else
                AXmlElement.WritePrepare(ReadSchemaTable, Subscriptions.FixupElement(TPdfToken.Header14));


            byte[] binary = new byte[] {(byte)'%', 0xE0, 0xE1, 0xE8, 0xE9, (byte)'\n', (byte)'%'};
            ReadSchemaTable.AddFault(binary);

            ObjNameSym.MakePhoneCall(ReadSchemaTable, Subscriptions.FixupElement(TPdfToken.HeaderComment));
        }
}
}
