using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Caches one RouteAttribute per font key, so repeated requests for the same font data and
    /// placeholder flag share a single entry.
    /// </summary>
    internal sealed class BoundKind : Dictionary<string, RouteAttribute>
	{
		/// <summary>
		/// Loads the font bytes, then sets realStyle to the bold and italic flags the caller asked
		/// for that the loaded font's own style lacks; a bold request against a font already marked
		/// bold adds nothing.
		/// </summary>
		public RouteAttribute StructComplex(TUIFont aFont, AsyncSemaphore xref, bool dictionaryPlaceholder, TPdfType fontType, out TUIFontStyle realStyle)
		{
			Assigner reader = new Assigner(new TFontDataReader(SetupInput(aFont, xref)), aFont.Name);
			realStyle = TUIFontStyle.Regular;
			TUIFontStyle styleInPdf = DockFrame.GetPageContent(reader.y9addea41fafa4ce3bed57248a14cdeae);

			if (aFont.Italic && (styleInPdf & TUIFontStyle.Italic) == 0)
			{
				realStyle |= TUIFontStyle.Italic;
			}

			if (aFont.Bold && (styleInPdf & TUIFontStyle.Bold) == 0)
			{
				realStyle |= TUIFontStyle.Bold;
			}

			string resourceKey = reader.uf29187b96e1a400dafcc4a450804af81;
			// The prefix keeps placeholder and non-placeholder entries apart, so one font can map
			// to two keys such as "1Arial" and "0Arial".
			if (dictionaryPlaceholder) resourceKey = "1" + resourceKey;
			else resourceKey = "0" + resourceKey;

			if (TryGetValue(resourceKey, out RouteAttribute id)) return id;

			id = new RouteAttribute(dictionaryPlaceholder, reader, fontType);
			base[resourceKey] = id;

			return id;
		}

		/// <summary>
		/// Builds the byte-cache key as the name plus one flag character for bold and one for
		/// italic; bold-only "Arial" gives "Arial" followed by \x1 then \x0.
		/// </summary>
		private static string OpenTruncate(string strFntNam, TUIFontStyle fstFntSty)
		{
			string Key = strFntNam;

			if ((fstFntSty & TUIFontStyle.Bold) != 0) Key += '\x1';
			else Key += '\x0';

			if ((fstFntSty & TUIFontStyle.Italic) != 0) Key += '\x1';
			else Key += '\x0';

			return Key;
		}

		/// <summary>
		/// These two flags are set once a SecurityException is hit, so later calls skip that folder
		/// lookup.
		/// </summary>
		private static bool DoNothing = false;
		private static bool DefaultHeapId = false;
		/// <summary>
		/// Shared by all callers and guarded by TwoBytesOpCode, since font bytes are cached across
		/// threads.
		/// </summary>
		private static readonly Dictionary<string, TChunkByteArray> ApproveOnSetup = new Dictionary<string, TChunkByteArray>();
		private static readonly Lock TwoBytesOpCode = new Lock();

		private static TChunkByteArray SetupInput(TUIFont Font, AsyncSemaphore manager)
		{
			// Fast path: the font supplies its own TTF tables, so no folder search is needed
			// unless configuration forces disk fonts.
			if (Font.SupportsTTFTables() && !FlexCelConfig.ForcePdfFontsFromDisk)
			{
				string key = OpenTruncate(Font.Name, Font.Style);
				lock (TwoBytesOpCode)
				{
					if (ApproveOnSetup.TryGetValue(key, out TChunkByteArray ttf)) return ttf;
					ttf = Assigner.ScaleSize(Font.GetTTFTable, Font.Name);
					// The cache is emptied wholesale rather than trimmed, and the check runs
					// before the add, so it can hold MaxFontsToCache + 1 entries; with a limit of
					// 10, the miss after reaching 11 clears it down to 1.
					if (ApproveOnSetup.Count > FlexCelConfig.MaxFontsToCache) ApproveOnSetup.Clear();
					ApproveOnSetup.Add(key, ttf);
					return ttf;
				}
			}

			// A handler that marks the event applied supplies the bytes directly, bypassing all
			// folder searching.
			if (manager.GetSqlName())
			{
				GetFontDataEventArgs e = new GetFontDataEventArgs(Font);
				manager.ContainsN(e);
				if (e.Applied) return new TChunkByteArray(e.FontData);
			}

			// Built as a semicolon-separated list of folders.
			string paths = "";

			try
			{
				string tmFileSize = "";
				if (!DoNothing)
				{
					tmFileSize = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
				}
				if (!string.IsNullOrEmpty(tmFileSize) && Directory.Exists(tmFileSize)) paths = tmFileSize;
			}
			catch (System.Security.SecurityException)
			{
				DoNothing = true;
				paths = "";
			}

			try
			{
				string test = "";
				if (!DefaultHeapId)
				{
					test = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (!string.IsNullOrEmpty(test))
					{
						test = Path.Combine(test, TPdfTokens.GetString(TPdfToken.UserFontFolder));
					}
				}
				if (!string.IsNullOrEmpty(test) && Directory.Exists(test))
				{
					if (string.IsNullOrEmpty(paths)) paths = test;
					else paths += ";" + test;
				}
			}
			catch (System.Security.SecurityException)
			{
				DefaultHeapId = true;
			}

			// A handler can replace the whole folder list.
			if (manager.FloatToString())
			{
				GetFontFolderEventArgs e = new GetFontFolderEventArgs(Font, paths);
				manager.Sample(e);
				if (e.Applied)
				{
					paths = e.FontPath;
				}
			}

			// When no folder was found or supplied, fall back to the Linux font folder, else a
			// folder beside the executable.
			if (string.IsNullOrEmpty(paths))
			{
				if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
				{
					paths = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
				}
				else
				{
					paths = ChainMatches(paths);
				}
			}
			// Only the last character of the whole list is checked here; OnSelectAll then adds a
			// separator to each entry.
			if (!string.IsNullOrEmpty(paths) && !paths.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && paths[paths.Length - 1] != Path.DirectorySeparatorChar)
			{
				paths = OnSelectAll(paths);
			}

			TChunkByteArray ttfin = StringMatcher.UsesFormatter(Font, paths, manager.g67ac52d46bc04396820f224d443bc432, manager.ReloadCounter);

			// An empty result means no folder held the font, so an error is raised instead of
			// returning empty data.
			if (ttfin.Length == 0)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Font.Name);
			}

			return ttfin;
		}

		private static string ChainMatches(string paths)
		{
			string? exeDir = XmlModule.AddToArchive();
			if (string.IsNullOrEmpty(exeDir)) exeDir = AppContext.BaseDirectory;
			else exeDir = Path.GetDirectoryName(exeDir);
			// If the directory name comes back null, the list is returned unchanged.
			if (exeDir != null) paths = Path.Combine(exeDir, TPdfTokens.GetString(TPdfToken.FontFolder));
			return paths;
		}

		/// <summary>
		/// Drops empty entries and appends a separator where missing; on Windows "C:\Fonts;;D:\F"
		/// becomes "C:\Fonts\;D:\F\".
		/// </summary>
		private static string OnSelectAll(string paths)
		{
			StringBuilder sb = new StringBuilder();
			string[] parts = paths.Split(';');

			bool first = true;

			foreach (string s in parts)
			{
				if (!string.IsNullOrEmpty(s))
				{
					if (!first) sb.Append(';');
					first = false;
					sb.Append(s);
					if (!s.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && s[s.Length - 1] != Path.DirectorySeparatorChar)
					{
						sb.Append(Path.DirectorySeparatorChar);
					}
				}
			}

			return sb.ToString();
		}
	}

}
