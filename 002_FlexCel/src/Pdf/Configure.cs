/*
 * Locates a font file on disk and loads its whole contents into a ResponseStatus buffer.
 * CompareTypeIs resolves the path under a shared lock and throws when no file is found, then hands
 * the path to Inflate.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class Configure
    {
        private static readonly LeafNestType RunOnce = new LeafNestType();
        private static readonly object MockLog = new object();

        public static ResponseStatus CompareTypeIs(TUIFont ClientPassword, string AskForContent, TPdfFontFolderNotFoundAction DelaySign)
        {
            string GermanOam;

            // RunOnce is a single static instance, so lookups from several threads are serialized
            // on MockLog.
            lock (MockLog)
            {
                GermanOam = RunOnce.CheckMinSizes(AskForContent, ClientPassword.Name, ClientPassword.Style, DelaySign);
            }

            if (GermanOam == null)
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, ClientPassword.Name);

            return Inflate(GermanOam);
        }

        public static ResponseStatus Inflate(string TextMarkers)
        {
            // FileShare.ReadWrite lets the file open even while another process has it open for
            // writing.
            using (FileStream Local_fs = new FileStream(TextMarkers, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The checked cast throws OverflowException for files longer than int.MaxValue
                // bytes.
                var result = new ResponseStatus(checked((int)Local_fs.Length));
                result.AtomDollar3(PrimaryAddress => VBLanguage.OffsetToString(Local_fs, PrimaryAddress, 0, PrimaryAddress.Length));
                return result;
            }
        }
    }
}
