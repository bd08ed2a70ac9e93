namespace FlexCel.Resources
{
    /// <summary>
    /// Embedded data of the PDF engine.
    /// </summary>
    internal static class PdfData
    {
        /// <summary>
        /// The bytes of the gzipped widths and kerning pairs of the standard PDF fonts, the embedded resource
        /// FlexCel.Pdf.PdfStandardFontInfo.data.gz. Each call returns a new copy.
        /// </summary>
        internal static byte[] StandardFontInfo
        {
            get { return ResourceBytes.Read("FlexCel.Pdf.PdfStandardFontInfo.data.gz"); }
        }
    }
}
