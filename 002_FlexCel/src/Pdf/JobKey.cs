/*
 * Writes the start of a PDF file. The 1.6 header is used when the writer's DecimalValue is set or
 * v16 is requested, otherwise the 1.4 header.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    #region Header
    internal static class JobKey
    {
        internal static void CtorNullStore(NodeWrapper IsSerializable, TPdfVersion RequestedBy)
        {
            if (IsSerializable.DecimalValue || RequestedBy == TPdfVersion.v16)
            {
                SsaVariable.ZeroInOneOut(IsSerializable, TPdfTokens.GetString(TPdfToken.Header16));
            }
            else
            {
                SsaVariable.ZeroInOneOut(IsSerializable, TPdfTokens.GetString(TPdfToken.Header14));
            }

            //4 binary chars recomended by adobe
            byte[] b = new byte[] {
                         0x25, 224, 225, 232, 233, 10, 0x25};

            // The byte table goes out unchanged through ReadLine, followed by the HeaderComment
            // token.
            IsSerializable.ReadLine(b);
            AXmlDocument.SafePeekString(IsSerializable, TPdfTokens.GetString(TPdfToken.HeaderComment));
        }
    }
    #endregion
}
