/*
 * Finds the font file that holds a given family and style inside a font folder, and caches what it
 * has seen. A lookup that misses starts a recursive scan of the folder for TrueType files and
 * collections. Each face in those files is recorded under a key made of its family name plus bold
 * and italic flags. If the exact style is still not found, related styles are tried in a fixed
 * order.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A dictionary whose indexer returns null for a missing key instead of throwing; the lookups
	/// below rely on that.
	/// </summary>
	internal class ParamProps : Dictionary<string, string>
	{
		internal new string this[string key]
		{
			get
			{
				string v = null;
				if(TryGetValue(key, out v)) return v;
				return null;
			}
			set
			{
				base[key] = value;
			}
		}
	}

	internal class MediumNode
	{
		/// <summary>
		/// Maps family-plus-style keys built by GetKey to the full path of the file that holds that
		/// face.
		/// </summary>
		private ParamProps FontFiles;
		/// <summary>
		/// Bare file names already read. A file is read at most once, even across rescans, and a
		/// name seen in one subfolder hides a file with the same name in another.
		/// </summary>
		private ParamProps ScannedFiles;

		internal MediumNode()
		{
			FontFiles = new ParamProps();
			ScannedFiles = new ParamProps();
		}

		#region FontFolder
		/// <summary>
		/// Per instance, so the one-scan throttle matches this instance's font cache.
		/// </summary>
		private DateTime LastScanTime = DateTime.MinValue;
		private string LastScanFolder = null;
		private static readonly TUIFontStyle[] RegularFallback = new TUIFontStyle[] {TUIFontStyle.Bold,TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic};
		private static readonly TUIFontStyle[] BoldFallback = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] ItalicFallback = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
		private static readonly TUIFontStyle[] BoldItalicFallback = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };
		/// <summary>
		/// Appends one marker character for bold and one for italic. Bold non-italic "Arial" and
		/// regular "Arial" therefore differ only in those two trailing characters.
		/// </summary>
		private static string GetKey(string fontName, TUIFontStyle style)
		{
			string s = fontName;
			if ((style & TUIFontStyle.Bold) != 0)
				s += "\x01";
			else
				s += "\x00";

			if ((style & TUIFontStyle.Italic) != 0)
				s += "\x01";
			else
				s += "\x00";


			return s;
		}

		internal string OnQueryCursor(string fontFolder, string fontName, TUIFontStyle style)
		{
			string fontFile = FontFiles[GetKey(fontName, style)];

			if (fontFile == null)
			{
				ScanFolder(fontFolder, fontName);
				fontFile = FontFiles[GetKey(fontName, style)];
			}

			if (fontFile == null)
			{
				// Fallback order by requested style: regular tries bold, italic, then bold italic;
				// bold italic tries bold, italic, then regular.
				TUIFontStyle[] styles;
				if ((style & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic))
				{
					styles = BoldItalicFallback;
				}
				else if ((style & TUIFontStyle.Italic) != 0)
				{
					styles = ItalicFallback;
				}
				else if ((style & TUIFontStyle.Bold) != 0)
				{
					styles = BoldFallback;
				}
				else styles = RegularFallback;

				foreach (TUIFontStyle st in styles)
				{
					fontFile = FontFiles[GetKey(fontName, st)];
					if (fontFile != null) return fontFile;
				}

			}
			return fontFile;
		}

		private void ScanFolder(string fontFolder, string fontName)
		{
			// Skips the scan when the same folder, compared ignoring case, was scanned less than
			// 1500 seconds ago. Repeated misses for fonts that are not there then do not rescan
			// each time.
			if ((DateTime.Now - LastScanTime < TimeSpan.FromSeconds(1500)) && string.Equals(fontFolder, LastScanFolder, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			ScanFiles(fontFolder, ParameterUtils.GenLocal(TPdfToken.TTFExtension), true);
			ScanFiles(fontFolder, ParameterUtils.GenLocal(TPdfToken.TTCExtension), false);

			LastScanTime = DateTime.Now;
			LastScanFolder = fontFolder;
		}

		private void ScanFiles(string fontFolder, string searchPattern, bool allowEmpty)
		{
			DirectoryInfo di = new DirectoryInfo(fontFolder);
			FileInfo[] fis = di.GetFiles(searchPattern, SearchOption.AllDirectories);
			// Only the TrueType pass throws ErrEmptyFolder when nothing matches; an empty
			// collection search is accepted.
			if (allowEmpty && fis.Length == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, new object[] {fontFolder, searchPattern});
			}

			foreach(FileInfo fi in fis)
			{
				if (!ScannedFiles.ContainsKey(fi.Name))
				{
					// The name is recorded before the file is read, so a file that fails to load
					// is not retried on later scans.
					ScannedFiles.Add(fi.Name, null);
					try
					{
						AddFontFile(fi.FullName);
					}
					catch (Exception ex)
					{
						// A bad font file is reported only when tracing is on, and is otherwise
						// skipped, so one corrupt file does not stop the scan.
						if(FlexCelTrace.IsAtLineBegin)
						{
							FlexCelTrace.RSeqCountWorks(new TPdfCorruptFontInFontFolderError(ex.Message, fi.FullName));
						}
						continue;
					}
				}
			}
		}

		private void AddFontFile(string fileName)
		{
			byte[] ff = ArrayRangeNode.ReadX86Image(fileName);
			AddFontData(fileName, ff);
		}

		private void AddFontData(string fileName, byte[] fontData)
		{
			WarpData[] fonts = NameMatcher.TestEditAlpha(fontData);
			// Every name of every face points at this file; a later file with the same name and
			// style replaces the earlier entry.
			foreach (WarpData v in fonts)
			{
				foreach(string name in v.ForceLogLevel)
					FontFiles[GetKey(name, WarpData.GetTest(v.LoopLocalsVar))] = fileName;
			}
		}
		#endregion
	}
}
