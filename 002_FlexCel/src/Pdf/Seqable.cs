/*
 * Caches FormattingMode objects keyed by font data and the ShowEmails flag, and finds the bytes of
 * a font. NameEndsWith tries, in order, the TTF tables the font exposes (kept in a static,
 * size-capped cache), the GetFontData event, and then a file search. That search covers the system
 * and user font folders, the GetFontFolder event and fallback folders. VisitComment builds the
 * font data from those bytes, works out which bold and italic styles must be simulated, and
 * returns a cached or new FormattingMode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal sealed class Seqable:Dictionary<string, FormattingMode>
	{
		public FormattingMode VisitComment(TUIFont HasGet, ViewRenderer SelectColumns, Boolean ShowEmails, TPdfType IsFlaged, out TUIFontStyle Employee)
		{
            FormattingMode a;
			// The font bytes are fetched on every call, before the cache lookup; only the bytes
			// themselves may come from the static cache.
			var NameIncludesAlsoLiteral = new WebParameter(new TabStrip(NameEndsWith(HasGet, SelectColumns)), HasGet.Name);

			Employee = TUIFontStyle.Regular;
			// A style is simulated only when it is requested and missing from the loaded font,
			// e.g. asking for Bold from a font that is already bold leaves Employee Regular.
			TUIFontStyle Case26 = MedianEffect.DetectNetFx(NameIncludesAlsoLiteral.ShowExpander);
			if (HasGet.Italic && (Case26 & TUIFontStyle.Italic) == 0)
				Employee |= TUIFontStyle.Italic;

			if (HasGet.Bold && (Case26 & TUIFontStyle.Bold) == 0)
				Employee |= TUIFontStyle.Bold;

			string key = NameIncludesAlsoLiteral.DatabaseSchema;
			// The prefix keeps the ShowEmails true and false variants apart, e.g. key X becomes 1X
			// or 0X.
			if (ShowEmails)
				key = "1" + key;
			else
				key = "0" + key;

			if (TryGetValue(key, out a)) return a;

			a = new FormattingMode(ShowEmails, NameIncludesAlsoLiteral, IsFlaged);
			this[key] = a;
			return a;
		}

        /// <summary>
        /// Builds the byte-cache key from the name plus one marker character each for bold and
        /// italic, e.g. Arial with Bold only gives Arial, U+0001, U+0000.
        /// </summary>
        private static string ReadTypeLayout(string Collation, TUIFontStyle SpaRoom11)
		{
			string Case23 = Collation;
			if ((SpaRoom11 & TUIFontStyle.Bold) != 0)
				Case23 += "\u0001";
			else
				Case23 += "\0";


			if ((SpaRoom11 & TUIFontStyle.Italic) != 0)
				Case23 += "\u0001";
			else
				Case23 += "\0";

			return Case23;
		}

        /// <summary>
        /// Each flag turns true after a SecurityException in its folder lookup, so later calls skip
        /// that lookup for the rest of the process.
        /// </summary>
        static bool VarName = false;
        static bool GitHubBaseUri = false;

        private static readonly Dictionary<string, ResponseStatus> Event9 = new Dictionary<string, ResponseStatus>();
        private static readonly object RemoteAddress = new object();

        private static ResponseStatus NameEndsWith(TUIFont BufferState, ViewRenderer TenantName)
        {
            string s;

            if (BufferState.SupportsTTFTables() && !FlexCel.Core.FlexCelConfig.ForcePdfFontsFromDisk)
            {
                ResponseStatus bytes;
                var GoodFontName = ReadTypeLayout(BufferState.Name, BufferState.Style);

                // Lookup, fetch and insert happen under one lock, so two threads never fetch the
                // same key at once.
                lock (RemoteAddress)
                {
                    if (Event9.TryGetValue(GoodFontName, out bytes))
                        return bytes;

                    bytes = WebParameter.PauseTriggers(SourceColumn => BufferState.GetTTFTable(SourceColumn), BufferState.Name);

                    // The whole cache is dropped once it holds more than MaxFontsToCache entries,
                    // so it peaks at MaxFontsToCache plus one.
                    if (Event9.Count > FlexCel.Core.FlexCelConfig.MaxFontsToCache)
                        Event9.Clear();

                    Event9.Add(GoodFontName, bytes);
                }

                return bytes;
            }

            // An event handler may supply the bytes directly; if it does not set Applied, the file
            // search below runs.
            if (TenantName.EndMethod())
            {
                GetFontDataEventArgs FontData = new GetFontDataEventArgs(BufferState);
                TenantName.AddAfterStart(FontData);
                if (FontData.Applied)
                    return new ResponseStatus(FontData.FontData);
            }

            s = null;

            try
            {
                string localFontDir = null;
                if (!VarName)
                {
                    localFontDir = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                }
                if (localFontDir != null && Directory.Exists(localFontDir)) s = localFontDir;
            }
            catch (System.Security.SecurityException) //This is to prevent error in medium trust
            {
                VarName = true;
                s = null;
            }

            try
            {
                string userFontDir = null;
                if (!GitHubBaseUri)
                {
                    userFontDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (userFontDir != null && userFontDir.Length > 0)
                        userFontDir = Path.Combine(userFontDir, TPdfTokens.GetString(TPdfToken.UserFontFolder));
                }

                if (userFontDir != null && Directory.Exists(userFontDir))
                {
                    // Several folders are joined with semicolons, system folder first and then
                    // user folder.
                    if (string.IsNullOrEmpty(s)) s = userFontDir;
                    else s = s + ";" + userFontDir;
                }
            }
            catch (System.Security.SecurityException) //This is to prevent error in medium trust
            {
                GitHubBaseUri = true;
            }

            // The handler sees the folders found so far and may replace the whole list.
            if (TenantName.ExtensionTest2())
            {
                GetFontFolderEventArgs FontFolder = new GetFontFolderEventArgs(BufferState, s);
                TenantName.AllProperties(FontFolder);
                if (FontFolder.Applied)
                    s = FontFolder.FontPath;
            }

            // Used only when nothing else gave a folder: the Linux font folder if it exists, else
            // a folder next to the file at ServiceFactory.OnSave().Location.
            if (string.IsNullOrEmpty(s))
            {
                if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
                    s = TPdfTokens.GetString(TPdfToken.LinuxFontFolder); //Some Linux distros, like Fedora, fail reading GetFolderPath(Fonts).
                else s = Path.Combine(Path.GetDirectoryName(ServiceFactory.OnSave().Location), TPdfTokens.GetString(TPdfToken.FontFolder));
            }

            // Only the last character of the whole list is tested, and a list starting with the
            // AssetId token is left as is.
            if (!string.IsNullOrEmpty(s) && !s.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && s[checked(s.Length - 1)] != Path.DirectorySeparatorChar)
            {
                s = ResizeAsync(s);
            }

            var bytes2 = Configure.CompareTypeIs(BufferState, s, TenantName.XriResolver);
            // A file that is found but empty is treated as missing.
            if (bytes2.NumJobsFired == 0)
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, BufferState.Name);

            return bytes2;
        }

        /// <summary>
        /// Drops empty entries and appends a directory separator to each entry that lacks one,
        /// unless it starts with the AssetId token; e.g. on Windows, C:\F;;D:\G becomes
        /// C:\F\;D:\G\.
        /// </summary>
        private static string ResizeAsync(string ReservedSeats)
        {
            var BrowsableObjectsShown = new StringBuilder();
            string[] parts = ReservedSeats.Split(';');
            bool start = true;
            foreach (string x in parts)
            {
                if (!string.IsNullOrEmpty(x))
                {
                    if (!start) BrowsableObjectsShown.Append(";");
                    start = false;
                    BrowsableObjectsShown.Append(x);
                    if (!x.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && x[checked(x.Length - 1)] != Path.DirectorySeparatorChar)
                    {
                        BrowsableObjectsShown.Append(Path.DirectorySeparatorChar);
                    }
                }
            }

            return BrowsableObjectsShown.ToString();
        }
	}
}
