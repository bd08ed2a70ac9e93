/*
 * Finds the font file on disk for a font name and bold/italic style by scanning font folders and
 * caching keys built from name and style to file paths. A lookup that misses triggers a folder
 * scan, limited by a per-path timer, then a retry, then tries the other style combinations in a
 * fixed order. A scan walks each folder recursively and reads each .ttf, .otf or .ttc file once
 * per instance. It records every name each font in the file declares. When two files claim the
 * same key, version strings from the font data decide which path stays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class JobFile
	{
		/// <summary>
		/// Maps keys from ShouldRetry to font file paths; LoadFontInternal fills it and
		/// ParseFormData reads it.
		/// </summary>
		private readonly LRUCache MdNewSlot;
		/// <summary>
		/// Full paths already read, compared ordinally, so later scans skip them, including files
		/// that failed to parse.
		/// </summary>
		[Keep]
		private readonly HashSet<string> FFontFiles;

		internal JobFile()
		{
			MdNewSlot = new LRUCache(true);
			FFontFiles = new HashSet<string>(StringComparer.Ordinal);
		}

		private static string ShouldRetry(string fontName, TUIFontStyle style)
		{
			string key = fontName;
			key += (style & TUIFontStyle.Bold) != 0 ? "\u0001" : "\0";
			key += (style & TUIFontStyle.Italic) != 0 ? "\u0001" : "\0";
			return key;
		}

		internal string ParseFormData([Keep] string FontPath, [Keep] string FontName, TUIFontStyle fontStyle, TPdfFontFolderNotFoundAction folderNotFound)
		{
			// Returns null when neither the requested style nor any fallback style has a path.
			string result = MdNewSlot[ShouldRetry(FontName, fontStyle)];
			if (result == null)
			{
				GetBlockSpan(FontPath, FontName, folderNotFound);
				result = MdNewSlot[ShouldRetry(FontName, fontStyle)];
			}
			if (result != null) return result;

			TUIFontStyle[] fallbackStyles;
			const TUIFontStyle BoldItalic = TUIFontStyle.Bold | TUIFontStyle.Italic;
			// Fallback order: Bold+Italic tries Bold, Italic, Regular; Italic tries Bold+Italic,
			// Regular, Bold; Bold tries Bold+Italic, Regular, Italic; anything else tries Bold,
			// Italic, Bold+Italic.
			if ((fontStyle & BoldItalic) == BoldItalic) fallbackStyles = TargetError;
			else if ((fontStyle & TUIFontStyle.Italic) != 0) fallbackStyles = Inaccessible;
			else if ((fontStyle & TUIFontStyle.Bold) != 0) fallbackStyles = RTSpecialName;
			else fallbackStyles = MetaRead;

			foreach (TUIFontStyle fallbackStyle in fallbackStyles)
			{
				result = MdNewSlot[ShouldRetry(FontName, fallbackStyle)];
				if (result != null) return result;
			}

			return result;
		}

		private void GetBlockSpan(string fontPath, string fontName, TPdfFontFolderNotFoundAction folderNotFound)
		{
			// The rescan is skipped when the same path (compared ignoring case) was scanned less
			// than 1500 seconds ago; the timestamp and path belong to this instance, so only its own
			// recent scan skips a rescan.
			if (DateTime.Now - Chains < TimeSpan.FromSeconds(1500) && string.Equals(fontPath, LastRefreshPath, StringComparison.OrdinalIgnoreCase)) return;

			// The mask also matches other extensions with "t" second; ExprsTypes keeps only .ttc,
			// .otf and .ttf.
			ExprsTypes(fontPath, "*.?t?", folderNotFound);
			// Set only after the scan returns, so a scan that throws doesn't start the 1500-second
			// window.
			Chains = DateTime.Now;
			LastRefreshPath = fontPath;
		}

		private void ExprsTypes(string fontPath, string fileMask, TPdfFontFolderNotFoundAction folderNotFound)
		{
			string[] folders = fontPath.Split(';', StringSplitOptions.None);
			bool anyFolderExists = false;
			foreach (string folder in folders)
			{
				if (string.IsNullOrEmpty(folder) || folder == Path.DirectorySeparatorChar.ToString()) continue;

				if (!Directory.Exists(folder))
				{
					// With any action other than Error, a missing folder is skipped.
					if (folderNotFound != TPdfFontFolderNotFoundAction.Error) continue;
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, folder);
				}

				anyFolderExists = true;
				DirectoryInfo dirInfo = new DirectoryInfo(folder);
				FileInfo[] fontFiles = dirInfo.GetFiles(fileMask, SearchOption.AllDirectories);
				if (fontFiles.Length == 0 && folderNotFound == TPdfFontFolderNotFoundAction.Error)
				{
					FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, folder, fileMask);
				}

				// One reader serves all files of the folder; Test2Completed resets it to each
				// file's stream.
				TFontDataReader reader = new TFontDataReader();
				foreach (FileInfo fontFile in fontFiles)
				{
					string ext = fontFile.Extension.ToLowerInvariant();
					if (ext != ".ttc" && ext != ".otf" && ext != ".ttf") continue;
					// Recorded before parsing, so a corrupt file is never retried by this
					// instance.
					if (!FFontFiles.Add(fontFile.FullName)) continue;

					try
					{
						Test2Completed(fontFile.FullName, reader);
					}
					catch (Exception ex)
					{
						if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TPdfCorruptFontInFontFolderError(ex.Message, fontFile.FullName));
					}
				}
			}

			// Reached when every entry was empty or missing under a non-Error action; fontPath ""
			// splits into one empty entry and gets the single-folder error.
			if (!anyFolderExists)
			{
				if (folders.Length <= 1) FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, fontPath);
				FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, fontPath);
			}
		}

		private void Test2Completed(string fileName, TFontDataReader reader)
		{
			// FileShare.ReadWrite lets files held open by other processes still be read; the
			// stream closes before the reader moves to the next file.
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				reader.Reset(fs);
				LoadFontInternal(fileName, reader);
			}
		}

		[Keep]
		private void LoadFontInternal(string path, TFontDataReader reader)
		{
			// A .ttc file can hold several fonts and each font several names; every name gets a
			// key with the style from NonCasDemand.
			foreach (DockFrame font in Assigner.ToDigitalTwins(reader))
			{
				foreach (string name in font.ChunkId)
				{
					string key = ShouldRetry(name, DockFrame.GetPageContent(font.NonCasDemand));
					string existingPath;
					// The new path wins when the key is new or AddNestedTypes says not to keep the
					// existing file.
					if (!MdNewSlot.TryGetValue(key, out existingPath) || !AddNestedTypes(existingPath, path, name))
					{
						MdNewSlot[key] = path;
					}
				}
			}
		}

		/// <summary>
		/// Returns true to keep existingPath; the file without QueryFailure wins, and when both or
		/// neither have it, LoadPackage compares versions.
		/// </summary>
		private static bool AddNestedTypes(string existingPath, string newPath, string fontName)
		{
			Assigner existingFont = new Assigner(new TFontDataReader(StringMatcher.AddValue(existingPath)), fontName);
			Assigner newFont = new Assigner(new TFontDataReader(StringMatcher.AddValue(newPath)), fontName);
			if (existingFont.QueryFailure)
			{
				return newFont.QueryFailure && LoadPackage(existingFont.VersionString, newFont.VersionString);
			}
			if (newFont.QueryFailure) return true;

			return LoadPackage(existingFont.VersionString, newFont.VersionString);
		}

		/// <summary>
		/// "Version 2.137;PS 2.000" gives [2, 137], since the minor part stops at the first
		/// non-digit; no prefix, no dot, no digit after the dot, or any exception gives null.
		/// </summary>
		private static int[] SetSize(string versionString)
		{
			const string VersionPrefix = "version ";
			try
			{
				if (versionString == null) return null;
				if (!versionString.StartsWith(VersionPrefix, StringComparison.OrdinalIgnoreCase)) return null;

				string version = versionString.Substring(VersionPrefix.Length).Trim();
				int dotPos = version.IndexOf(".", StringComparison.Ordinal);
				if (dotPos < 0) return null;

				int major;
				if (!int.TryParse(version.Substring(0, dotPos), out major)) return null;

				string minorString = version.Substring(dotPos + 1);
				int digitCount = 0;
				while (digitCount < minorString.Length && minorString[digitCount] >= '0' && minorString[digitCount] <= '9') digitCount++;
				if (digitCount <= 0) return null;

				int minor;
				if (!int.TryParse(minorString.Substring(0, digitCount), out minor)) return null;

				return new int[] { major, minor };
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns true to keep the existing font: an unparsable new version keeps it, an
		/// unparsable existing one loses, and ties keep it. Existing [2, 10] against new [2, 15]
		/// returns false, so the newer file replaces it.
		/// </summary>
		private static bool LoadPackage(string existingVersion, string newVersion)
		{
			int[] newParts = SetSize(newVersion);
			if (newParts == null) return true;
			int[] existingParts = SetSize(existingVersion);
			if (existingParts == null) return false;

			for (int i = 0; i < 2; i++)
			{
				if (i >= newParts.Length) return true;
				if (i >= existingParts.Length) return false;
				if (newParts[i] != existingParts[i]) return existingParts[i] >= newParts[i];
			}

			return true;
		}

		/// <summary>
		/// MinValue makes the first GetBlockSpan call always scan.
		/// </summary>
		private DateTime Chains = DateTime.MinValue;
		[Keep]
		private string LastRefreshPath = null;

		private static readonly TUIFontStyle[] MetaRead = { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] RTSpecialName = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] Inaccessible = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
		private static readonly TUIFontStyle[] TargetError = { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };
	}
}
