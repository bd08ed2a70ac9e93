using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Finds the font file of a family and style in a font folder. Each folder is read once, and what it holds is
	/// kept for the next searches.
	/// </summary>
	internal static class FontFolderIndex
	{
		private sealed class TFontEntry
		{
			internal string Family;
			internal bool Bold;
			internal bool Italic;
			internal string Path;
		}

		private static readonly Dictionary<string, List<TFontEntry>> Folders = new Dictionary<string, List<TFontEntry>>(StringComparer.OrdinalIgnoreCase);
		private static readonly object Lock = new object();

		/// <summary>
		/// Returns the path of the file of the family with the style, or of the family with another style when it has
		/// no file with that one. Null when the folder has no file of the family.
		/// </summary>
		internal static string Find(string folder, string family, bool bold, bool italic)
		{
			List<TFontEntry> entries = GetEntries(folder);
			TFontEntry sameFamily = null;
			foreach (TFontEntry e in entries)
			{
				if (!string.Equals(e.Family, family, StringComparison.OrdinalIgnoreCase)) continue;
				if (e.Bold == bold && e.Italic == italic) return e.Path;
				if (sameFamily == null || (!e.Bold && !e.Italic)) sameFamily = e;
			}
			return sameFamily == null ? null : sameFamily.Path;
		}

		private static List<TFontEntry> GetEntries(string folder)
		{
			lock (Lock)
			{
				List<TFontEntry> result;
				if (Folders.TryGetValue(folder, out result)) return result;

				result = new List<TFontEntry>();
				string[] files = Directory.GetFiles(folder, PdfName.Map(TPdfToken.TTFExtension), SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					TrueTypeFontFile font;
					try
					{
						font = new TrueTypeFontFile(File.ReadAllBytes(file));
					}
					catch (FlexCelPdfException)
					{
						continue; //a file that is not a font is not one of the folder's fonts.
					}
					catch (IOException)
					{
						continue;
					}
					catch (UnauthorizedAccessException)
					{
						continue;
					}
					string family = font.FamilyName;
					if (family == null) continue;
					result.Add(new TFontEntry { Family = family, Bold = font.Bold, Italic = font.Italic, Path = file });
				}
				Folders.Add(folder, result);
				return result;
			}
		}
	}
}
