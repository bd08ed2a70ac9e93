/*
 * Caches font objects for PDF export by parsed font identity and embedding flag. IdForType loads
 * the font's bytes through Intersects, parses them, works out which requested bold or italic
 * styles the font data itself lacks, and returns the cached FakeModel or creates one. Intersects
 * finds the bytes in one of three ways: from a static cache of platform TTF tables, from a
 * font-data event handler, or by building a font folder list and reading the file through
 * AXmlTag.SafeCombine. That list comes from the system fonts folder, a user folder under local app
 * data, Android assets, an event override, a Linux folder or the FlexCel assembly's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Text;
using System.Security.Cryptography;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Uses to store the different combinations of fonts and pdf objects.
    /// </summary>
    internal sealed class EnumeratorSeq : Dictionary<string, FakeModel>
    {
        public FakeModel IdForType(TUIFont StrokeText, SubSubDest RetryText, bool DataWorkQ, TPdfType Member4, out TUIFontStyle ReadTimeout)
        {
            FakeModel Res;
            // Font bytes are loaded and parsed before the dictionary lookup, so even a cache hit
            // pays for the parse; Intersects has its own byte cache.
            Statement Brand = new Statement(new TFontDataReader(Intersects(StrokeText, RetryText)), StrokeText.Name);

            ReadTimeout = TUIFontStyle.Regular;

            TUIFontStyle TestStyle = SessionFixture.WithVariables(Brand.ProcessedItems);
            // A style is reported in ReadTimeout only when it was requested and the font's own
            // flags lack it; for example, a bold request on data without the bold flag adds Bold.
            if (StrokeText.Italic && (TestStyle & TUIFontStyle.Italic) == 0) ReadTimeout |= TUIFontStyle.Italic;
            if (StrokeText.Bold && (TestStyle & TUIFontStyle.Bold) == 0) ReadTimeout |= TUIFontStyle.Bold;

            string s = Brand.Normal;
            // The "1" or "0" prefix keeps the DataWorkQ variants of the same font apart, so each
            // gets its own FakeModel.
            if (DataWorkQ) s = "1" + s; else s = "0" + s;

            if (TryGetValue(s, out Res)) return Res;

            Res = new FakeModel(DataWorkQ, Brand, Member4);
            this[s] = Res;
            return Res;
        }

        private static string GetLockObject(string BytesCopied, TUIFontStyle TestMethod)
        {
            string Res = BytesCopied;
            if ((TestMethod & TUIFontStyle.Bold) != 0) Res += (char)1; else Res += (char)0;
            if ((TestMethod & TUIFontStyle.Italic) != 0) Res += (char)1; else Res += (char)0;
            return Res;
        }

        /// <summary>
        /// Set after a SecurityException, so later calls stop asking for the system fonts folder.
        /// </summary>
        static bool ESCAPE = false;
        /// <summary>
        /// Same as ESCAPE, but for the local application data folder.
        /// </summary>
        static bool Editing = false;

        /// <summary>
        /// Static byte cache keyed by GetLockObject and guarded by GetOnly.
        /// </summary>
        static readonly Dictionary<string, TChunkByteArray> VariableA = new Dictionary<string, TChunkByteArray>();
        static readonly object GetOnly = new object();

        private static TChunkByteArray Intersects(TUIFont BestCandidate, SubSubDest ProcessingLag)
        {
            if (BestCandidate.SupportsTTFTables() && !FlexCelConfig.ForcePdfFontsFromDisk)
            {
                string LockObject = GetLockObject(BestCandidate.Name, BestCandidate.Style);
                lock (GetOnly)
                {
                    TChunkByteArray cache;
                    if (VariableA.TryGetValue(LockObject, out cache)) return cache;
                    cache = Statement.GetBlobImpl(b => BestCandidate.GetTTFTable(b), BestCandidate.Name);

                    // When the count passes MaxFontsToCache, every entry is dropped at once before
                    // the new one is added.
                    if (VariableA.Count > FlexCelConfig.MaxFontsToCache) VariableA.Clear();
                    VariableA.Add(LockObject, cache);

                    return cache;
                }
            }
            // A handler may supply the bytes itself; when it marks them as Applied, no folder
            // search happens.
            if (ProcessingLag.PutStatus())
            {
                var fe = new GetFontDataEventArgs(BestCandidate);
                ProcessingLag.DeclineEvent(fe);
                if (fe.Applied ) return new TChunkByteArray(fe.FontData);
            }
        
            string FontFolder = "";
            try
            {
                string SystemFontFolder = "";
                if (!ESCAPE) SystemFontFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                if (!string.IsNullOrEmpty(SystemFontFolder) && Directory.Exists(SystemFontFolder)) FontFolder = SystemFontFolder;
            }
            catch (System.Security.SecurityException)
            {
                ESCAPE = true;
                FontFolder = "";
            }

            try
            {
                string UserFontFolder = "";
                if (!Editing)
                {
                    UserFontFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (!string.IsNullOrEmpty(UserFontFolder)) UserFontFolder = Path.Combine(UserFontFolder, TPdfTokens.GetString(TPdfToken.UserFontFolder));
                }

                if (!string.IsNullOrEmpty(UserFontFolder) && Directory.Exists(UserFontFolder))
                {
                    // The two folders are joined with ';' when both exist.
                    if (string.IsNullOrEmpty(FontFolder)) FontFolder = UserFontFolder;
                    else FontFolder = FontFolder + ";" + UserFontFolder;
                }
            }
            catch (System.Security.SecurityException)
            {
                Editing = true;
            }

            // The Android "fonts" asset folder is used when the folder string is empty or does not
            // exist as a single directory.
            if (string.IsNullOrEmpty(FontFolder) || !Directory.Exists(FontFolder))
            {
                if (Android.App.Application.Context.Assets.List("fonts").Length > 0)
                    FontFolder = TPdfTokens.GetString(TPdfToken.AssetId) + "fonts";
            }

            if (FontFolder == null || (!Directory.Exists(FontFolder) && !FontFolder.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal)))
            {
                // As a last resort, the asset root is used when the folder is neither an existing
                // directory nor an asset path.
                if (Android.App.Application.Context.Assets.List("").Length > 0)
                    FontFolder = TPdfTokens.GetString(TPdfToken.AssetId);
            }

            if (ProcessingLag.WriteSymbol())
            {
                GetFontFolderEventArgs ffe = new GetFontFolderEventArgs(BestCandidate, FontFolder);
                ProcessingLag.InsertAll(ffe);
                // The event handler can replace the folder list that was worked out above.
                if (ffe.Applied) FontFolder = ffe.FontPath;
            }

            if (string.IsNullOrEmpty(FontFolder))
            {
                if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
                    FontFolder = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
                else
                    FontFolder = Path.Combine(Path.GetDirectoryName(AssemblyHelper.GetFlexCelAssembly().Location), TPdfTokens.GetString(TPdfToken.FontFolder));
            }

            // Disk folders get a trailing separator on each entry, but only when the whole string
            // does not already end with one.
            if (!string.IsNullOrEmpty(FontFolder) && !FontFolder.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal)
                && FontFolder[FontFolder.Length - 1] != Path.DirectorySeparatorChar) FontFolder = TryLoad(FontFolder);

            TChunkByteArray Res = AXmlTag.SafeCombine(BestCandidate , FontFolder, ProcessingLag.ParentId);
            // An empty file is treated the same as a missing one.
            if (Res.Length == 0) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, BestCandidate.Name);
            return Res;

        }

        /// <summary>
        /// Drops empty entries and gives each disk entry a trailing separator; asset entries are
        /// left as they are. For example, with '\' as separator, "C:\Fonts;;D:\My" becomes
        /// "C:\Fonts\;D:\My\".
        /// </summary>
        private static string TryLoad(string UtcNow)
        {
            StringBuilder sb = new StringBuilder();
            string[] coll = UtcNow.Split(new char[]{';'});

            bool first = true;
            foreach (string ele in coll)
            {
                if (string.IsNullOrEmpty(ele)) continue;
                if (!first) sb.Append(';');
                first = false;
                sb.Append(ele);
                if (!ele.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && ele[ele.Length - 1] != Path.DirectorySeparatorChar) sb.Append(Path.DirectorySeparatorChar);
            }

            return sb.ToString();
        }

    }
}
