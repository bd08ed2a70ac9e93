/*
 * Finds and caches the raw data of the fonts used in a PDF. AddCommand loads a font's data through
 * AllJobs and works out which requested bold or italic the font itself lacks. It keeps one
 * PointData per font key and subset flag in this dictionary. AllJobs tries the font object's own
 * TrueType tables first, kept in a static cache shared across threads. It then tries a font-data
 * event, and finally searches the system and per-user font folders, a folder event and fixed
 * fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal sealed class MemberGetter: Dictionary<string, PointData>
	{
        private static bool PluginsPath = false; //if true, doesn't look for the system fonts folder.
        private static bool WindowInput = false; //if true, doesn't look for the local application data folder.
        private static readonly Dictionary<string, TChunkByteArray> LpCreateParams = new Dictionary<string, TChunkByteArray>();
        private static readonly object ChainConfigs = new object(); //we need to lock LpCreateParams, because this can be called by more than one thread at the time.


        /// <summary>
        /// Boolean2 gets each style that was requested but is missing from the loaded font. The key
        /// prefix "1" or "0" keeps subset and full variants of the same font apart, so requesting
        /// both creates two entries.
        /// </summary>
        public PointData AddCommand(TUIFont Values1, ErrorContext WriteCallCount, bool Renderers, TPdfType SmartInterior, out TUIFontStyle Boolean2)
        {

            PointData RetVal;

            DefaultRules fr = new DefaultRules(new TFontDataReader(AllJobs(Values1, WriteCallCount)), Values1.Name);

            Boolean2 = TUIFontStyle.Regular;
            TUIFontStyle FontStyle = SetupFixture.GeneratedSqlIs(fr.NonceStore);
            if (Values1.Italic && (FontStyle & TUIFontStyle.Italic) == 0)
            {
                Boolean2 |= TUIFontStyle.Italic;                
            }
            if (Values1.Bold && (FontStyle & TUIFontStyle.Bold) == 0)
            {
                Boolean2 |= TUIFontStyle.Bold;                
            }
            string key = fr.Extension;          

            if (Renderers)
            {
                key = "1" + key;
            }
            else
            {
                key = "0" + key;
            }
            if (this.TryGetValue(key, out RetVal)) return RetVal;

            RetVal = new PointData(Renderers, fr, SmartInterior);
            this[key] = RetVal;

            return RetVal;
        }

        /// <summary>
        /// Appends two flag characters, one for bold and one for italic. For example, Arial in bold
        /// gives "Arial" followed by '\x1' and '\0', so each style variant gets its own cache key.
        /// </summary>
        private static string ProcessOptions(string Images, TUIFontStyle FontStyle)
        {
            string RetVal = Images;

            if ((FontStyle & TUIFontStyle.Bold) != 0)
                RetVal += '\x1';
            else
                RetVal += '\0';

            if ((FontStyle & TUIFontStyle.Italic) != 0)
                RetVal +=  '\x1';
            else
                RetVal += '\0';

            return RetVal;
        }


        /// <summary>
        /// Returns the font bytes, trying in turn the font's own tables, the font-data event and
        /// the disk search. It throws when the disk search finds nothing.
        /// </summary>
        private static TChunkByteArray AllJobs(TUIFont IsImported, ErrorContext LocalBinding)
        {
            if (IsImported.SupportsTTFTables() && !FlexCelConfig.ForcePdfFontsFromDisk)
            {                
                string Key = ProcessOptions(IsImported.Name, IsImported.Style);
                TChunkByteArray val;
                lock (ChainConfigs)
                {
                    if (LpCreateParams.TryGetValue(Key, out val)) return val;

                    val = DefaultRules.AreNotSame(delegate(uint HttpOnly) { return IsImported.GetTTFTable(HttpOnly); }, IsImported.Name);
                    // When the cache passes the configured limit it is emptied completely before
                    // the new entry is added.
                    if (LpCreateParams.Count > FlexCelConfig.MaxFontsToCache) LpCreateParams.Clear();
                    LpCreateParams.Add(Key, val);
                }

                return val;                
            }

            if (LocalBinding.AttackOnValue())
            {
                GetFontDataEventArgs args = new GetFontDataEventArgs(IsImported);
                LocalBinding.FormatObject(args);
                if (args.Applied) return new TChunkByteArray(args.FontData);
            }

            string Path = "";

            try
            {
                string FontFolder = "";
                if (!PluginsPath)
                    FontFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);

                if (!String.IsNullOrEmpty(FontFolder) && System.IO.Directory.Exists(FontFolder))
                    Path = FontFolder;
            }
            catch (SecurityException)
            {
                // After a SecurityException the lookup is switched off for all later calls,
                // because the flag is static.
                PluginsPath = true;
                Path = "";
            }

            try
            {
                string UserFontFolder = "";
                if (!WindowInput)
                {
                    UserFontFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (!String.IsNullOrEmpty(UserFontFolder))
                        UserFontFolder = System.IO.Path.Combine(UserFontFolder, TPdfTokens.GetString(TPdfToken.UserFontFolder));
                }

                if (!String.IsNullOrEmpty(UserFontFolder) && System.IO.Directory.Exists(UserFontFolder))
                {
                    if (String.IsNullOrEmpty(Path))
                        Path = UserFontFolder;
                    else
                        Path = Path + ";" + UserFontFolder;
                }
            }
            catch (SecurityException)
            {
                WindowInput = true;
            }

            // A listener may replace the whole search path, which can hold several folders
            // separated by ';'.
            if (LocalBinding.OperatorNV())
            {
                GetFontFolderEventArgs args = new GetFontFolderEventArgs(IsImported, Path);
                LocalBinding.ExitAppDomain(args);
                if (args.Applied) Path = args.FontPath;
            }


            // Used only when no folder was found or supplied: first the fixed Linux folder,
            // otherwise a folder next to the FlexCel assembly.
            if (String.IsNullOrEmpty(Path))
            {
                if (System.IO.Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
                    Path = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
                else
                    Path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(AssemblyHelper.GetFlexCelAssembly().Location), TPdfTokens.GetString(TPdfToken.FontFolder));
            }

            // The separator pass runs only when the whole path does not start with the AssetId
            // token and does not already end with a separator.
            if (!String.IsNullOrEmpty(Path) && !Path.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && Path[Path.Length - 1] != System.IO.Path.DirectorySeparatorChar)
            {
                Path = CanBuildFrom(Path);
            }

            TChunkByteArray temp = TabStrip.CheckText(IsImported, Path, LocalBinding.JobRunTime);
            
            if (temp.Length == 0)
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, IsImported.Name);

            return temp;
        }

        /// <summary>
        /// Drops empty entries and ends each remaining entry with a directory separator, except
        /// entries that start with the AssetId token. On Windows, "C:\a;;C:\b\" becomes
        /// "C:\a\;C:\b\".
        /// </summary>
        private static string CanBuildFrom(string Values5)
        {
            var Path = new StringBuilder();
            string[] ES2ModuleRecord = Values5.Split(';', StringSplitOptions.None);
            bool IsWaitNotifyJob = true;
            foreach (string S in ES2ModuleRecord)
            {
                if (!String.IsNullOrEmpty(S))
                {
                    if (!IsWaitNotifyJob)
                        Path.Append(';');
                    IsWaitNotifyJob = false;
                    Path.Append(S);
                    if (!S.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && S[S.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                        Path.Append(System.IO.Path.DirectorySeparatorChar);
                }
            }
            return Path.ToString();
        }

    }
}
