/*
 * Caches SpecialPath objects keyed by subset mode plus a font identity string, so fonts that
 * resolve to the same data share one set of PDF objects. TestTwoInt64s loads the font bytes
 * through GetFontData, works out which requested styles the data lacks, and returns the existing
 * entry or adds a new one. GetFontData prefers in-memory font tables, using a process-wide,
 * lock-guarded static cache. Otherwise it tries an event, then builds a ';'-separated search path
 * from the system and local font folders, an event override and fallbacks, and throws when nothing
 * is found.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal sealed class XshdSpan: Dictionary<string, SpecialPath>
	{
        public SpecialPath TestTwoInt64s(FlexCel.Core.TUIFont Font, FeedPage Resources, bool Subset, TPdfType NamePrefix, out FlexCel.Core.TUIFontStyle FauxStyle)
        {
            SpecialPath ret;
            // Font data is loaded, or fetched from the static cache, on every call, even when the
            // key turns out to exist already.
            NLogXmlElement FontInfo = new NLogXmlElement(new Hresult(GetFontData(Font, Resources)), Font.Name);

            FauxStyle = FlexCel.Core.TUIFontStyle.Regular;
            FlexCel.Core.TUIFontStyle ActualStyle = MSBuildHost.MvxWrap(FontInfo.NullObject);
            // For example, Bold requested on a font whose data reports only Regular gives a
            // FauxStyle of Bold.
            if (Font.Italic && (ActualStyle & FlexCel.Core.TUIFontStyle.Italic) == 0) FauxStyle |= FlexCel.Core.TUIFontStyle.Italic;
            if (Font.Bold && (ActualStyle & FlexCel.Core.TUIFontStyle.Bold) == 0) FauxStyle |= FlexCel.Core.TUIFontStyle.Bold;
            
            string Index = FontInfo.RightMost;

            // The "0" or "1" prefix keeps separate entries for the full and subset versions of the
            // same font.
            if (Subset) Index = "1" + Index;
            else Index = "0" + Index;

            if (this.TryGetValue(Index, out ret)) 
                return ret;

            ret = new SpecialPath(Subset, FontInfo, NamePrefix);
            this[Index] = ret;
            return ret;

         }


        public XshdSpan()
        {
        }

        /// <summary>
        /// Static flags shared by all instances and read without a lock; once a SecurityException
        /// occurs, that folder lookup is skipped for the rest of the process.
        /// </summary>
        static bool FontFolderDenied = false;
        static bool LocalFontFolderDenied = false;

        /// <summary>
        /// Process-wide cache of loaded font data; every access happens inside FontDataCacheLock.
        /// </summary>
        static readonly Dictionary<string, DraftOrderItem> FontDataCache = new Dictionary<string, DraftOrderItem>();
        static readonly object FontDataCacheLock = new object();
        /// <summary>
        /// Appends one flag character for bold and then one for italic, so a bold, non-italic font
        /// gets its name plus "\x1\x0"; other style bits do not affect the key.
        /// </summary>
        private static string GetCacheKey(string FontName, FlexCel.Core.TUIFontStyle Style)
        {
            string ret = FontName;
            if ((Style & FlexCel.Core.TUIFontStyle.Bold) != 0)
				ret += "\x1";
			else
				ret += "\x0";

            if ((Style & FlexCel.Core.TUIFontStyle.Italic) != 0)
				ret += "\x1";
			else
				ret += "\x0";

            return ret;
        }
        private static DraftOrderItem GetFontData(FlexCel.Core.TUIFont Font, FeedPage Events)
        {
          
            // This path applies only to fonts that expose tables in memory and only when
            // FlexCelConfig.ForcePdfFontsFromDisk is false.
            if (Font.SupportsTTFTables() && !FlexCel.Core.FlexCelConfig.ForcePdfFontsFromDisk)
            {
                string CacheKey = GetCacheKey(Font.Name, Font.Style);

                DraftOrderItem ret;
                lock (FontDataCacheLock)
                {
                    if (FontDataCache.TryGetValue(CacheKey, out ret)) return ret;
                    // The lookup, load and Add all run under one lock, so Add never meets a
                    // duplicate key.
                    ret = NLogXmlElement.AddArguments((uint Table) =>
                    {
                        return Font.GetTTFTable(Table);
                    }, Font.Name);

                    // The whole cache is dropped once it exceeds the limit; with a limit of 10,
                    // the eleventh font clears it, leaving only that font's entry.
                    if (FontDataCache.Count > FlexCel.Core.FlexCelConfig.MaxFontsToCache) FontDataCache.Clear();
                    FontDataCache.Add(CacheKey, ret);
                }

                return ret;
            }


            // An event handler may supply font data directly, which skips all folder searching.
            if (Events.GetToDoIntent())
            {
                GetFontDataEventArgs arg = new GetFontDataEventArgs(Font);
                Events.CachePassword(arg);
                if (arg.Applied) return new DraftOrderItem(arg.FontData);
            }
            
            string FontPath = null;
            try
            {
                string FontFolder = null;
                if (!FontFolderDenied) FontFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts);
                if (FontFolder != null && Directory.Exists(FontFolder)) FontPath = FontFolder;
            }
            catch (System.Security.SecurityException)
            {
                FontFolderDenied = true;
                FontPath = null;
            }

            try
            {
                // The local folder is joined to the system folder with ';', forming a search list.
                string LocalFontFolder = null;
                if (!LocalFontFolderDenied)
                {
                    LocalFontFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                    if (LocalFontFolder != null && LocalFontFolder.Length > 0)
                        LocalFontFolder = Path.Combine(LocalFontFolder, TPdfTokens.GetString(TPdfToken.UserFontFolder));
                }
                if (LocalFontFolder != null && Directory.Exists(LocalFontFolder))
                {
                    if (string.IsNullOrEmpty(FontPath)) FontPath = LocalFontFolder;
                    else 
                        FontPath = FontPath + ";" + LocalFontFolder;
                }
            }
            catch (System.Security.SecurityException)
            {
                LocalFontFolderDenied = true;
            }

            // An event handler may replace the whole search path, including with null or empty.
            if (Events.TestGuid())
            {
                GetFontFolderEventArgs farg = new GetFontFolderEventArgs(Font, FontPath);
                Events.IEnumToArray(farg);
                if (farg.Applied) FontPath = farg.FontPath;
            }

            // With no path at all, the Linux font folder is used if it exists, else a fonts folder
            // next to the assembly returned by LRUCache.Test1x3().
            if (string.IsNullOrEmpty(FontPath))
            {
                if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
                {
                    FontPath = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
                }
                else
                    FontPath = Path.Combine(Path.GetDirectoryName(LRUCache.Test1x3().Location), TPdfTokens.GetString(TPdfToken.FontFolder));
            }

            // Adds trailing separators unless the path starts with the AssetId token or already
            // ends with one.
            if (!string.IsNullOrEmpty(FontPath)
                && !FontPath.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal)
                && FontPath[FontPath.Length - 1] != Path.DirectorySeparatorChar) FontPath = AddDirectorySeparators(FontPath);

            DraftOrderItem tFont = PluginLoader.AppendChange(Font, FontPath, Events.ContentPreview);

            // A result whose LOGOUT is zero is treated as not found and throws.
            if (tFont.LOGOUT == 0) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Font.Name);
            return tFont;
        }
        /// <summary>
        /// Splits on ';', drops empty entries and appends a separator to each entry lacking one,
        /// except entries starting with the AssetId token. For example, "A;;B/" with '/' as
        /// separator becomes "A/;B/".
        /// </summary>
        private static string AddDirectorySeparators(string Paths)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string[] parts = Paths.Split(';');
            bool fpFirst = true;
            foreach (string s in parts)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (!fpFirst) sb.Append(";");
                    fpFirst = false;

                    sb.Append(s);
                    if (!s.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) 
                        && s[s.Length - 1] != Path.DirectorySeparatorChar)
                            sb.Append(Path.DirectorySeparatorChar);
                }
            }

            return sb.ToString();

        }

    }
}
