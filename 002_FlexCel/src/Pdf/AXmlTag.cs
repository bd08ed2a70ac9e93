/*
 * Loads font file bytes for PDF output. SafeCombine asks a shared lookup object, one caller at a
 * time, for the file path that matches a font's name and style in the given folder, then hands
 * that path to GetLightness. GetLightness reads the whole file into a chunked byte array, and
 * reads paths that start with the asset prefix from the Android app assets instead of from disk.
 */
using System;
using System.IO;
using Android.Content;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class AXmlTag
    {

       static readonly JToken LowerBound = new JToken();
       /// <summary>
       /// Lock for LowerBound, so lookups from different threads never run in it at the same time.
       /// </summary>
       static readonly object BeginLine = new object();

        public static TChunkByteArray SafeCombine(TUIFont IsAutoLayout, string Distinct, TPdfFontFolderNotFoundAction PageSize)
        {
            string fontFileName;
            lock (BeginLine)
            {
                fontFileName = LowerBound.PrintHashCode(Distinct, IsAutoLayout.Name, IsAutoLayout.Style, PageSize);
            }

            // A null path means no matching font was found, and it is reported with the font's
            // name.
            if (fontFileName == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, IsAutoLayout.Name);
            return GetLightness(fontFileName);
        }

        public static TChunkByteArray GetLightness([FlexCel.Core.Keep]string Path)
        {       
            // The asset prefix is stripped, and the rest of the path is used as the asset name.
            if (Path.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal)) { 
                return OpenAsset(Path.Substring(TPdfTokens.GetString(TPdfToken.AssetId).Length));
            }
            
            using (FileStream Local_fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var Res = new TChunkByteArray((int)Local_fs.Length);
                // Walk fills each chunk in turn, reading sequentially from the stream.
                Res.Walk(chunk => { FlexCel.Core.Sh.Read(Local_fs, chunk, 0, chunk.Length); });
                return Res;
            }
        }

        static TChunkByteArray OpenAsset(string assetName)
        {
            using (Stream input = Android.App.Application.Context.Assets.Open(assetName))
            using (var ms = new MemoryStream())
            {
                // The asset is copied into memory first because its length is taken from the
                // MemoryStream, and Position is reset so reading starts at the first byte.
                input.CopyTo(ms);

                var Res = new TChunkByteArray((int)ms.Length);
                ms.Position = 0;
                Res.Walk(chunk => { FlexCel.Core.Sh.Read(ms, chunk, 0, chunk.Length); });
                return Res;
            }
        }
    }
}
