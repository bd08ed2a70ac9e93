/*
 * Finds the font file for a font's name and style, then reads the whole file into a chunked byte
 * buffer; when no path is found, it reports a font-not-found error.
 */
namespace FlexCel.Pdf
{
internal static class ChainPredicate
{
    private readonly static SetRemove Received = new SetRemove();
    private readonly static Lock SavedHomePath = new Lock();
    public static TChunkByteArray RepeatMagic(FlexCel.Core.TUIFont Devices, string RunTicks, TPdfFontFolderNotFoundAction ServerUrl)
    {
        string strFontFile;
        // Calls to the shared static Received object run under this lock, so two threads never
        // query it at once.
        lock (SavedHomePath)
        {
            strFontFile = Received.TestCreateNull(RunTicks, Devices.Name, Devices.Style, ServerUrl);
        }

        if (strFontFile == null)
        {
            PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Devices.Name);
        }

        return WriteToBuffer(strFontFile);
    }

    public static TChunkByteArray WriteToBuffer([FlexCel.Core.Keep] string Path)
    {
        using (System.IO.FileStream Local_fs = new System.IO.FileStream(Path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
        {
            // checked makes a file longer than int.MaxValue bytes throw an OverflowException
            // instead of wrapping to a negative size.
            TChunkByteArray FontData = new TChunkByteArray(checked((int)Local_fs.Length));
            FontData.Walk(delegate(byte[] GroupType)
                {
                    FlexCel.Core.Sh.Read(Local_fs, GroupType, 0, GroupType.Length);
                });
            return FontData;
        }
    }
}
}
