/*
 * Looks up a font's file path in one shared folder index and reads that whole file into a chunked
 * byte array. It throws font-not-found when no path resolves.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using System.IO;

namespace FlexCel.Pdf
{
    internal static class CallsiteInfo
    {
        private static readonly BlockCaret FontFolderIndex =
            new BlockCaret();

        private static readonly Lock FontFolderIndexLock = new Lock();

        public static TChunkByteArray WriteStringTo(
            TUIFont RotationY,
            string IsDeclared,
            TPdfFontFolderNotFoundAction BirthDay)
        {
            string FontPath;
            // The index is static and shared by all callers, and a lookup can rescan folders and
            // change its dictionaries, so every lookup runs under this lock.
            lock (FontFolderIndexLock)
            {
                FontPath = FontFolderIndex.InitEdge(
                    IsDeclared,
                    RotationY.Name,
                    RotationY.Style,
                    BirthDay);
            }

            if (FontPath == null)
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, RotationY.Name);

            return AfterRollback(FontPath);
        }

        public static TChunkByteArray AfterRollback([Keep] string Path)
        {
            using var fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            // The checked cast throws OverflowException for a file longer than int.MaxValue bytes,
            // instead of allocating a wrong size.
            var ret = new TChunkByteArray(checked((int)fs.Length));
            ret.Walk(b => Sh.Read(fs, b, 0, b.Length));

            return ret;
        }
    }
}
