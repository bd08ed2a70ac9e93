/*
 * Caches one RegisterAbout per distinct font, keyed by a flag and a name read from the font's own
 * data. DeleteUser gets the font bytes through ToCode and reads them with GoodSource. It reports,
 * through its out argument, which requested styles the font lacks, and returns the cached or new
 * RegisterAbout. ToCode tries, in order, TTF tables from the font object, a font-data event, and a
 * folder search built from the system font folder, a per-user folder, a font-folder event and
 * fixed fallback folders. Table data from the first route goes into a static dictionary shared by
 * all instances under a lock.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Internal;
using FlexCel.Pdf;
using System.Linq;

namespace FlexCel.Pdf
{
	internal sealed class ScopeEncoder : Dictionary<string, RegisterAbout>
	{
        /// <summary>
        /// Milliseconds gets Bold or Italic when the caller asks for that style but the style read
        /// from the font data lacks it; e.g. a bold request on data with no Bold bit yields Bold.
        /// It is computed on every call, including cache hits.
        /// </summary>
        public RegisterAbout DeleteUser(FlexCel.Core.TUIFont PreProperty, GETAttribute ExitToken, bool LineStrings, TPdfType LogOnMode, out TUIFontStyle Milliseconds)
        {
            RegisterAbout Security2;

            GoodSource Parent = new GoodSource(new TFontDataReader(ToCode(PreProperty, ExitToken)), PreProperty.Name);

            Milliseconds = TUIFontStyle.Regular;
            TUIFontStyle FontFamilyValues = UserBlendOp.TestManyPoints(Parent.TimeSeconds);

            if (PreProperty.Italic && (FontFamilyValues & TUIFontStyle.Italic) == 0) Milliseconds |= TUIFontStyle.Italic;
            if (PreProperty.Bold && (FontFamilyValues & TUIFontStyle.Bold) == 0) Milliseconds |= TUIFontStyle.Bold;

            string ElementSize = Parent.SUCCEEDED;

            // The '1' or '0' prefix keeps entries created with LineStrings true apart from those
            // created with it false; a hit returns the entry built by the first call, with that
            // call's LogOnMode.
            if (LineStrings) ElementSize = "1" + ElementSize;
			else ElementSize = "0" + ElementSize;

			if (TryGetValue(ElementSize, out Security2)) return Security2;
			
			Security2 = new RegisterAbout(LineStrings, Parent, LogOnMode);
			this[ElementSize] = Security2; 
			return Security2;
		}

        /// <summary>
        /// Same key layout as the font-path cache key: one flag character for Bold, then one for
        /// Italic.
        /// </summary>
        private static string CutRange(string MinLength, TUIFontStyle IsUnreadOnly)
        {
            string Key = MinLength;
            if ((IsUnreadOnly & TUIFontStyle.Bold) != 0)
            {
                Key += "\u0001";
            }
            else
            {
                Key += "\0";
            }
            if ((IsUnreadOnly & TUIFontStyle.Italic) != 0)
            {
                Key += "\u0001";
            }
            else
            {
                Key += "\0";
            }
            return Key;
        }
        /// <summary>
        /// Set after a SecurityException while reading the system font folder; from then on ToCode
        /// skips that folder for the life of the process.
        /// </summary>
        static bool Strength = false;
        /// <summary>
        /// Same as Strength, for the per-user font folder.
        /// </summary>
        static bool StaticEvents = false;

        /// <summary>
        /// Process-wide cache of font data by name and style, guarded by GlobalId.
        /// </summary>
        static readonly Dictionary<string, TChunkByteArray> Writing = new Dictionary<string, TChunkByteArray>();
        private static readonly Lock GlobalId = new Lock();
        private static TChunkByteArray ToCode(FlexCel.Core.TUIFont SimpleProperty, GETAttribute Counter4)
        {
			string FontPath;
            if (SimpleProperty.SupportsTTFTables() && !FlexCelConfig.ForcePdfFontsFromDisk)
            {
                TChunkByteArray Base;
                string Key = CutRange(SimpleProperty.Name, SimpleProperty.Style);
                lock (GlobalId)
                {
                    if (Writing.TryGetValue(Key, out Base)) return Base;
                    Base = GoodSource.StartNew(delegate(uint LoggedInUser) { return SimpleProperty.GetTTFTable(LoggedInUser); }, SimpleProperty.Name);
                    // When the count passes MaxFontsToCache the whole cache is dropped, not one
                    // entry, and then the new entry is added.
                    if (Writing.Count > FlexCelConfig.MaxFontsToCache) Writing.Clear();


                    Writing.Add(Key, Base);
                }
                return Base;
            }

            // Second route: an event handler may supply the bytes, which are used only when it
            // sets Applied.
            if (Counter4.GetVersions())
            {
                GetFontDataEventArgs GetFontDataArgs = new GetFontDataEventArgs(SimpleProperty);
                Counter4.AssertName(GetFontDataArgs);

                if (GetFontDataArgs.Applied == true)
                {
                    return new TChunkByteArray(GetFontDataArgs.FontData);
                }
            }

            // Folder search: FontPath becomes a ';'-separated list, starting with the system font
            // folder when it exists.
            FontPath = "";

            try
            {
				string SafeCfg = "";
                if (!Strength) SafeCfg = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);

                if (!string.IsNullOrEmpty(SafeCfg) && Directory.Exists(SafeCfg)) FontPath = SafeCfg;

			}
            catch (SecurityException)
            {
				Strength = true;
				FontPath = "";
			}

			try
			{
				string UserFontFolder = "";
				if (!StaticEvents)
				{
					UserFontFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

					if (!string.IsNullOrEmpty(UserFontFolder)) UserFontFolder = Path.Combine(UserFontFolder, TPdfTokens.GetString(TPdfToken.UserFontFolder));
				}

				// The per-user folder is appended after the system folder when both exist.
				if (!string.IsNullOrEmpty(UserFontFolder) && Directory.Exists(UserFontFolder))
				{
					if (string.IsNullOrEmpty(FontPath)) FontPath = UserFontFolder;
					else FontPath = FontPath + ";" + UserFontFolder;
				}
			}
			catch (SecurityException)
			{
				StaticEvents = true;
			}

            // A handler may replace the whole list, even with an empty one, which then leads to
            // the fallbacks below.
            if (Counter4.Rewrite())
            {
                GetFontFolderEventArgs GetFontFolderEventArgs = new GetFontFolderEventArgs(SimpleProperty, FontPath);
                Counter4.GetFragment(GetFontFolderEventArgs);
                if (GetFontFolderEventArgs.Applied)
                {
                    FontPath = GetFontFolderEventArgs.FontPath;
                }
            }

			#region OS Defined
			// Fallbacks when no folder is known: a fixed folder if it exists, else a folder beside
			// the application root.
			if (string.IsNullOrEmpty(FontPath))
			{
				if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder))) FontPath = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
				else FontPath = ExecuteAsPost(FontPath);
			}
			#endregion

			// Entries get a trailing separator unless they start with the AssetId token; this pass
			// runs only when the whole string doesn't already end in a separator.
			if (!string.IsNullOrEmpty(FontPath) && !FontPath.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && FontPath[FontPath.Length - 1]!= Path.DirectorySeparatorChar) FontPath = WriteModifiers(FontPath);

            TChunkByteArray Result = EnumerableShim.GetDouble(SimpleProperty, FontPath, Counter4.Counter5);
            // An empty result means no folder yielded the font, which raises ErrFontNotFound.
            if (Result.Length == 0) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, SimpleProperty.Name);
            return Result;
        }

        /// <summary>
        /// Returns MetaInfo unchanged when the root path has no directory part.
        /// </summary>
        private static string ExecuteAsPost(string MetaInfo)
        {
			string FileName = HtmlResponse.GetRootPath();
			FileName = Path.GetDirectoryName(FileName);
			if (FileName != null) MetaInfo = Path.Combine(FileName, TPdfTokens.GetString(TPdfToken.FontFolder));

			return MetaInfo;
		}

		/// <summary>
		/// Drops empty entries and adds a separator to each entry lacking one, except entries
		/// starting with the AssetId token; e.g. on Windows "C:\Fonts;;D:\F\" becomes
		/// "C:\Fonts\;D:\F\".
		/// </summary>
		private static string WriteModifiers(string UpdateUrl)
		{
			StringBuilder PrintJobs = new StringBuilder();
			string[] HasTranspose = UpdateUrl.Split(Convert.ToChar(";"));
			bool OnPutMissing = true;
			foreach (string Format in HasTranspose)
			{
				if (string.IsNullOrEmpty(Format)) continue;
				if (!OnPutMissing) PrintJobs.Append(';');
				OnPutMissing = false;
				PrintJobs.Append(Format);

				if (!Format.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && Format[Format.Length - 1] != Path.DirectorySeparatorChar) PrintJobs.Append(Path.DirectorySeparatorChar);
			}
			return PrintJobs.ToString();
		}
	}
}
