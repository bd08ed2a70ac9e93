/*
 * Keeps a case-insensitive index that maps a font family plus its bold and italic flags to a font
 * file path. The index is built by recursively scanning semicolon-separated folder lists for .ttf,
 * .otf and .ttc files. InitEdge first tries the exact style. On a miss it rescans the folders, at
 * most once per 25 minutes for the same path list, and then tries fallback styles in a fixed
 * order. When two files register the same family and style, a flag and a "version X.Y" string
 * decide which one stays. The class holds no lock of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using FlexCel.Core;
using FlexCel.Pdf;
using System.IO;

namespace FlexCel.Pdf
{
    internal class HttpHeader : Dictionary<string, string>
    {
        /// <summary>
        /// With ignoreCase true, keys differing only in letter case share one entry.
        /// </summary>
        internal HttpHeader(bool ignoreCase)
            : base(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        /// <summary>
        /// Returns null for a missing key instead of throwing KeyNotFoundException; InitEdge relies
        /// on null to detect misses.
        /// </summary>
        internal string this[string key]
        {
            get
            {
                if (TryGetValue(key, out string gs))
                    return gs;
                return null;
            }
            set => base[key] = value;
        }
    }

    internal class BlockCaret
    {
        /// <summary>
        /// Keys come from GetFontKey and values are full file paths. The table is built with
        /// ignoreCase true, so "Arial" and "arial" resolve alike.
        /// </summary>
        private readonly HttpHeader FontPaths;

        /// <summary>
        /// Per instance, so the refresh throttle belongs to one instance like the paths and file set.
        /// </summary>
        private DateTime LastRefreshTime = DateTime.MinValue;
        /// <summary>
        /// Full paths of files already parsed, compared ordinally. A rescan therefore parses only
        /// files it has not seen, and files removed from disk keep their entries.
        /// </summary>
        [Keep]
        private readonly HashSet<string> FFontFiles;

        /// <summary>
        /// Together with LastRefreshTime, this decides whether RefreshFontFolders may skip a
        /// rescan.
        /// </summary>
        [Keep]
        private string LastRefreshPath = null;

        /// <summary>
        /// Fallback orders per requested style. For example, a Bold request with no bold face tries
        /// BoldItalic, then Regular, then Italic.
        /// </summary>
        private static readonly TUIFontStyle[] RegularFallbacks = { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
        private static readonly TUIFontStyle[] BoldFallbacks = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
        private static readonly TUIFontStyle[] ItalicFallbacks = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
        private static readonly TUIFontStyle[] BoldItalicFallbacks = { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };

        internal BlockCaret()
        {
            FontPaths = new HttpHeader(true);
            FFontFiles = new HashSet<string>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Appends one marker character per flag: '\x0001' when the flag is set and '\0' when it is
        /// not. For example, ("Arial", Bold) becomes "Arial\x0001\0". Only the bold and italic bits
        /// are tested, so other style bits do not change the key.
        /// </summary>
        private static string GetFontKey(string fontName, TUIFontStyle style)
        {
            string Ret = fontName;
            if ((style & TUIFontStyle.Bold) != 0)
                Ret = Ret + '\x0001';
            else
                Ret = Ret + '\0';
            if ((style & TUIFontStyle.Italic) != 0)
                Ret = Ret + '\x0001';
            else
                Ret = Ret + '\0';
            return Ret;
        }

        /// <summary>
        /// Returns the file path for the font, or null. A miss on the exact key triggers a folder
        /// refresh and a second lookup. If that also misses, the other style combinations are
        /// tried.
        /// </summary>
        internal string InitEdge([Keep] string FontPath, [Keep] string FontName, TUIFontStyle style, TPdfFontFolderNotFoundAction notFoundAction)
        {
            string Ret = FontPaths[GetFontKey(FontName, style)];
            if (Ret == null)
            {
                RefreshFontFolders(FontPath, FontName, notFoundAction);
                Ret = FontPaths[GetFontKey(FontName, style)];
            }
            if (Ret == null)
            {
                TUIFontStyle[] searchStyles;
                // BoldItalic is tested first because the italic-only branch below would also match
                // it.
                if ((style & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic))
                    searchStyles = BoldItalicFallbacks;
                else if ((style & TUIFontStyle.Italic) != 0)
                    searchStyles = ItalicFallbacks;
                else if ((style & TUIFontStyle.Bold) != 0)
                    searchStyles = BoldFallbacks;
                else
                    searchStyles = RegularFallbacks;
                // The first fallback found wins. If none is found, Ret stays null, and the caller
                // reports font-not-found.
                foreach (var fallbackStyle in searchStyles)
                {
                    Ret = FontPaths[GetFontKey(FontName, fallbackStyle)];
                    if (Ret != null)
                        return Ret;
                }
            }
            return Ret;
        }

        private void RefreshFontFolders(string fontPath, string fontName, TPdfFontFolderNotFoundAction notFoundAction)
        {
            // A rescan is skipped only if both hold: less than 25 minutes have passed, and the
            // path list equals the last one, ignoring case. A different path list always rescans.
            // The initial DateTime.MinValue makes the first call scan.
            if ((DateTime.Now - LastRefreshTime < TimeSpan.FromSeconds(25 * 60)) && String.Equals(fontPath, LastRefreshPath, StringComparison.OrdinalIgnoreCase)) return;
            // "*.?t?" matches any three-character extension with a 't' in the middle; the loop
            // below keeps only .ttf, .otf and .ttc.
            ScanFontFolders(fontPath, "*.?t?", notFoundAction);
            // The throttle values are stored only after the scan returns, so a scan that throws is
            // retried on the next miss.
            LastRefreshTime = DateTime.Now;
            LastRefreshPath = fontPath;
        }

        private void ScanFontFolders(string fontPath, string searchPattern, TPdfFontFolderNotFoundAction notFoundAction)
        {
            // Empty entries from doubled or trailing semicolons stay in the array but are skipped
            // below; they still count toward Elements.Length at the end.
            string[] Elements = fontPath.Split(new[] { ';' });
            bool anyResolved = false;
            foreach (string path in Elements)
            {
                // Skipping a lone directory separator avoids a recursive scan that would start at
                // the file-system root.
                if (string.IsNullOrEmpty(path) || path == Path.DirectorySeparatorChar.ToString())
                    continue;

                if (!System.IO.Directory.Exists(path))
                {
                    // With the Error action, a missing folder throws. Any other action skips the
                    // folder and goes on with the next entry.
                    if (notFoundAction == TPdfFontFolderNotFoundAction.Error)
                        FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, path);
                    else
                        continue;
                }

                anyResolved = true;
                var dir = new DirectoryInfo(path);
                var files = dir.GetFiles(searchPattern, SearchOption.AllDirectories);
                // An existing folder with no matching files throws only under the Error action.
                if (files.Length == 0 && notFoundAction == TPdfFontFolderNotFoundAction.Error)
                    FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, path, searchPattern);

                // One reader is reused for every file in this folder; LoadFontFile resets it onto
                // each new stream.
                var reader = new TFontDataReader();
                foreach (FileInfo file in files)
                {
                    string extension = file.Extension.ToLowerInvariant();
                    if (extension != ".ttc" && extension != ".otf" && extension != ".ttf")
                        continue;

                    // HashSet.Add returns false for a path already recorded, so a file reached
                    // twice, or found again on a rescan, is parsed only once.
                    if (!FFontFiles.Add(file.FullName))
                        continue; // we already know about this.

                    // A file that fails to parse is reported to trace listeners and skipped, so
                    // one corrupt font does not stop the scan.
                    try
                    {
                        LoadFontFile(file.FullName, reader);
                    }
                    catch (Exception ex)
                    {
                        if (FlexCelTrace.HasListeners)
                            FlexCelTrace.Write(new TPdfCorruptFontInFontFolderError(ex.Message, file.FullName));
                    }
                }
            }

            // Reached when no entry named an existing folder, for example when every entry was
            // empty or missing under a non-Error action. A single-entry list gets the
            // folder-doesn't-exist message and a longer list gets the not-a-single-folder message.
            // Note that "a;" already counts as two entries.
            if (!anyResolved)
            {
                if (Elements.Length <= 1)
                    FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, fontPath);
                FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, fontPath);
            }
        }

        private void LoadFontFile(string fileName, TFontDataReader reader)
        {
            // FileShare.ReadWrite lets a font file be read while another process holds it open for
            // writing.
            using (FileStream f = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                reader.Reset(f);
                LoadFontInternal(fileName, reader);
            }
        }

        [Keep]
        private void LoadFontInternal(string path, TFontDataReader b)
        {
            // A font collection file can yield several faces, and each face can list several
            // family names. Every name is registered under the face's style.
            foreach (Student td in UsageVector.MatchDelegate(b))
            {
                foreach (string family in td.Validation)
                {
                    string key = GetFontKey(family, Student.CheckTarget(td.Pascal));
                    string existing;
                    // A key not yet present is stored directly. An existing key is replaced only
                    // when ExistingIsNewer says the stored file should not be kept.
                    if (!FontPaths.TryGetValue(key, out existing) || !ExistingIsNewer(existing, path, family))
                        FontPaths[key] = path;
                }
            }
        }

        /// <summary>
        /// Returns true when the file already stored should be kept. Both files are read in full
        /// and parsed for the family. A file with Command1 set loses to one without it: if only the
        /// existing file is flagged the result is false, and if only the new file is flagged the
        /// result is true. When both or neither are flagged, the versions decide.
        /// </summary>
        private static bool ExistingIsNewer(string existingPath, string newPath, string familyName)
        {
            UsageVector head = new UsageVector(new TFontDataReader(CallsiteInfo.AfterRollback(existingPath)), familyName);
            UsageVector question = new UsageVector(new TFontDataReader(CallsiteInfo.AfterRollback(newPath)), familyName);

            if (head.Command1)
                return question.Command1 && CompareVersions(head.Yesterday, question.Yesterday);
            if (question.Command1)
                return true;

            return CompareVersions(head.Yesterday, question.Yesterday);
        }

        /// <summary>
        /// Parses "version &lt;major&gt;.&lt;minor&gt;", ignoring the case of the prefix. Only the
        /// digits right after the dot form the minor number. For example, "Version 2.37b" gives {2,
        /// 37}. Text without the prefix, without a dot, or with no digits after the dot gives null.
        /// </summary>
        private static int[] ParseVersion(string versionString)
        {
            try
            {
                if (versionString == null)
                    return null;

                if (!versionString.StartsWith("version ", StringComparison.OrdinalIgnoreCase))
                    return null;
                int start = "version ".Length;
                string toSearch = versionString.Substring(start).Trim();
                int dot = toSearch.IndexOf(".", StringComparison.Ordinal);
                if (dot < 0)
                    return null;

                int major;
                if (!int.TryParse(toSearch.Substring(0, dot), out major))
                    return null;
                toSearch = toSearch.Substring(dot + 1);

                int end = 0;
                while (end < toSearch.Length && toSearch[end] >= '0' && toSearch[end] <= '9')
                {
                    end = checked(end + 1);
                }
                if (end <= 0)
                    return null;
                toSearch = toSearch.Substring(0, end);

                int minor;
                if (!int.TryParse(toSearch, out minor))
                    return null;
                return new int[] { major, minor };
            }
            catch (Exception)
            {
                //we won't check format.
                return null;
            }
        }

        /// <summary>
        /// Returns true to keep the existing file. An unparsable new version keeps the existing
        /// file. If only the existing version is unparsable, the new file replaces it. Otherwise
        /// the major and then the minor numbers are compared. For example, existing 2.10 against
        /// new 2.9 compares minors 10 ≥ 9 and keeps the existing file; equal versions also keep it.
        /// </summary>
        private static bool CompareVersions(string existingVersion, string newVersion)
        {
            int[] question = ParseVersion(newVersion);
            if (question == null)
                return true;//no good test for generic version, better give it a chance.

            int[] head = ParseVersion(existingVersion);
            if (head == null)
                return false;

            for (int i = 0; i < 2; i++)
            {
                if (i >= question.Length)
                    return true;
                if (i >= head.Length)
                    return false;
                if (question[i] != head[i])
                    return head[i] >= question[i];
            }
            return true; //same version.
        }


    }
}
