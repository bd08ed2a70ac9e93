/*
 * Loads a font file into a Shortcut. IsDynamic asks the shared DerivedDto for the path matching a
 * TUIFont's name and style and raises ErrFontNotFound with the name when none comes back.
 * DetectLoops then reads that file.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class ScriptPipeline
    {
        /// <summary>
        /// Every installedFonts.Bitpos call in this class goes through this lock, one at a time.
        /// </summary>
        private static readonly object lockObject = new object();
        private static readonly DerivedDto installedFonts = new DerivedDto();

        public static Shortcut IsDynamic(TUIFont QueryFormatId, string startupPath, TPdfFontFolderNotFoundAction PriceDate)
        {
            string CleanString = null;
            lock (lockObject)
            {
                CleanString = installedFonts.Bitpos(startupPath, QueryFormatId.Name, QueryFormatId.Style, PriceDate);
            }
            
            if (CleanString == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, new object [] {QueryFormatId.Name});
            
            return DetectLoops(CleanString);

        }

        public static Shortcut DetectLoops(string newResizeProposal)
        {
            // FileShare.ReadWrite lets the open succeed while other handles hold the file for
            // reading or writing. The stream is disposed when the using block ends, so the read
            // callback can use it only until then.
            using (FileStream WasCalled = new FileStream(newResizeProposal, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Shortcut Result = new Shortcut((int)WasCalled.Length);
                Result.FindNodeByPath((byte[] Data) => { ModuleTable.RemoveNonceRow(WasCalled, Data, 0, Data.Length); });
                return Result;
            }

        }
    }
}
