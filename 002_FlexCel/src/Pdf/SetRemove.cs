/*
 * Finds the font file for a font name and style by scanning font folders into a map from name and
 * style to file path. TestCreateNull looks up the key, runs RefreshFontCache on a miss, and then
 * tries related styles in a fixed order. RefreshFontCache skips a rescan of the same path within
 * its time window. ReadFontFolders walks each folder recursively and reads each new file once, and
 * LoadFontInternal registers every name of every face, letting KeepExistingFont choose between
 * files that claim the same key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class SetRemove
	{
		private readonly OPWrapper2 FontPaths;//key is the font name followed by a bold flag and an italic flag (\0 or \u0001)
		[Keep]
		private readonly HashSet<string> FFontFiles;
		DateTime LastRefreshTime = DateTime.MinValue;
		[Keep]
		string LastRefreshPath = null;

		/// <summary>
		/// Order in which other styles are tried when the requested one is missing; for example,
		/// Italic falls back to Bold Italic, then Regular, then Bold.
		/// </summary>
		private static readonly TUIFontStyle[] RegularFallbacks = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] BoldFallbacks = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] ItalicFallbacks = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
		private static readonly TUIFontStyle[] BoldItalicFallbacks = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };

		internal SetRemove()
		{
			FontPaths = new OPWrapper2(true);
			FFontFiles = new HashSet<string>(StringComparer.Ordinal);
		}

		private static string AddKey(string FontName, TUIFontStyle Style)
		{
			string Key = FontName;
			if((Style & TUIFontStyle.Bold) !=0) Key += '\u0001'; else Key += '\0';
			if((Style & TUIFontStyle.Italic) != 0) Key += '\u0001'; else Key += '\0';

			return Key;
		}


		internal string TestCreateNull(
			[Keep] string FontPath,
			[Keep] string FontName, TUIFontStyle Style, TPdfFontFolderNotFoundAction OnFolderNotFound)
		{
			
			string Result = FontPaths[AddKey(FontName, Style)];
			// A miss triggers one refresh and a second lookup before any fallback style is tried.
			if (Result == null)
			{
				RefreshFontCache(FontPath, FontName, OnFolderNotFound);
				Result = FontPaths[AddKey(FontName, Style)];
			}
			if (Result == null)
			{
				TUIFontStyle[] Variants;
				// Bold plus Italic is tested first because it would also pass the single-flag
				// tests below.
				if ((Style & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic)) Variants = BoldItalicFallbacks;
				else
					if ((Style & TUIFontStyle.Italic) != 0) Variants = ItalicFallbacks;
				else
						if ((Style & TUIFontStyle.Bold) != 0) Variants = BoldFallbacks;
					else Variants = RegularFallbacks;

				foreach (TUIFontStyle Variant in Variants)
				{
					Result = FontPaths[AddKey(FontName, Variant)];
					if (Result != null) return Result;
				}
			}

			return Result;
		}

		private void RefreshFontCache(string FontPath, string FontName, TPdfFontFolderNotFoundAction OnFolderNotFound)
		{
			// 1500 seconds is 25 minutes. The timestamp and path belong to this instance, so only
			// its own recent scan of the same path suppresses a rescan.
			if (DateTime.Now - LastRefreshTime < TimeSpan.FromSeconds(1500) && string.Equals(FontPath, LastRefreshPath, StringComparison.OrdinalIgnoreCase)) return;
			ReadFontFolders(FontPath, "*.?t?", OnFolderNotFound);
			LastRefreshTime = DateTime.Now;
			LastRefreshPath = FontPath;
		}
		private void ReadFontFolders(string FontPath, string Mask, TPdfFontFolderNotFoundAction OnFolderNotFound)
		{
			// Entries are separated by semicolons; empty entries and a bare directory separator
			// are skipped.
			string[] Folders = FontPath.Split(';');

			bool FolderFound = false;
			foreach (string FolderDef in Folders)
			{
				if (String.IsNullOrEmpty(FolderDef)) continue;
				string Folder = FolderDef;
				if (Folder == Path.DirectorySeparatorChar.ToString()) continue;

				if (!Directory.Exists(FolderDef))
				{
					// Missing folders are skipped silently unless the action is Error.
					if (OnFolderNotFound != TPdfFontFolderNotFoundAction.Error) continue;
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, FolderDef);
				}

				FolderFound = true;
				DirectoryInfo dirInfo = new DirectoryInfo(FolderDef);
				// The mask also searches subfolders; the extension check below narrows the matches
				// to .ttc, .otf and .ttf.
				FileInfo[] fileInfo = dirInfo.GetFiles(Mask, System.IO.SearchOption.AllDirectories);
				if (fileInfo.Length == 0 && OnFolderNotFound == TPdfFontFolderNotFoundAction.Error) FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, FolderDef, Mask);

				// One reader is reused for every file and reset onto each file's stream.
				TFontDataReader r = new TFontDataReader();
				foreach (FileInfo file in fileInfo)
				{
					string Extension = file.Extension.ToLowerInvariant();
					if (Extension != ".ttc" && Extension != ".otf" && Extension != ".ttf") continue;
					if (FFontFiles.Add(file.FullName))
					{
						try
						{
							ReadFontFile(file.FullName, r);
						}
						catch (Exception ex)
						{
							// A file that fails to read is reported to trace listeners and
							// skipped, so the rest of the folder still loads.
							if (FlexCelTrace.HasListeners)
								FlexCelTrace.Write(new TPdfCorruptFontInFontFolderError(ex.Message, file.FullName));
						}
					}
				}
			}
			// Throws when no listed folder existed; a list with a single entry gets the
			// single-folder message.
			if (!FolderFound)
			{
				if (Folders.Length <= 1) FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, FontPath);
				else FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, FontPath);
			}
		}

		private void ReadFontFile(string FileName, TFontDataReader Reader)
		{
			using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				Reader.Reset(fs);
				LoadFontInternal(FileName, Reader);
			}
		}

		[Keep]
		private void LoadFontInternal(string path, TFontDataReader b)
		{
			foreach (TFontFaceInfo FontInfo in TTrueTypeReader.GetFontFaces(b))
			{
				foreach (string FontName2 in FontInfo.UseMetadata)
				{
					// Each alternative name of a face is registered under its own key.
					string key = AddKey(FontName2, TFontFaceInfo.TestDelete(FontInfo.PreviousPoint));
					string olf;

					// An existing key is overwritten unless KeepExistingFont prefers the file
					// already recorded.
					if(!FontPaths.TryGetValue(key, out olf) || !KeepExistingFont(olf, path, FontName2)) 
						FontPaths[key] = path;
				}
			}
		}

		/// <summary>
		/// Returns true to keep ExistingPath. If the existing file has Timestamp set, it is kept
		/// only when the new file also has it and is not newer. If only the new file has it, the
		/// existing one is kept; otherwise the version strings decide.
		/// </summary>
		private static bool KeepExistingFont(string ExistingPath, string NewPath, string FontName)
		{
			TTrueTypeReader sExisting = new TTrueTypeReader(new TFontDataReader(ChainPredicate.WriteToBuffer(ExistingPath)), FontName);
			TTrueTypeReader sNew = new TTrueTypeReader(new TFontDataReader(ChainPredicate.WriteToBuffer(NewPath)), FontName);

			if (sExisting.Timestamp)
			{
				return sNew.Timestamp && IsSameOrNewerVersion(sExisting.VersionString, sNew.VersionString);
			}
			if (sNew.Timestamp)
			{
				return true;
			}

			return IsSameOrNewerVersion(sExisting.VersionString, sNew.VersionString);
		}

		/// <summary>
		/// Reads the major number and the leading digits of the minor from text that starts with
		/// version in any case, so Version 1.05b gives 1 and 5; any other text gives null.
		/// </summary>
		private static int[] ParseVersion(string VersionText)
		{
			try
			{
				if (VersionText == null) return null;
				if (!VersionText.StartsWith("version ", StringComparison.OrdinalIgnoreCase)) return null;
				int Offset = "version ".Length;
				string VersionNumber = VersionText.Substring(Offset).Trim();
				int DotPos = VersionNumber.IndexOf(".", StringComparison.Ordinal);
				if (DotPos < 0) return null;
				int Major;
				if (!int.TryParse(VersionNumber.Substring(0, DotPos), out Major)) return null;

				string MinorText = VersionNumber.Substring(DotPos + 1);
				int j = 0;
				while (j < MinorText.Length && (MinorText[j] >= '0' && MinorText[j] <= '9')) j++;

				if (j <= 0) return null;

				MinorText = MinorText.Substring(0, j);
				int Minor;
				if (!int.TryParse(MinorText, out Minor)) return null;
				
				return new int[] { Major, Minor };
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// True when the existing version is at least the candidate. An unreadable candidate keeps
		/// the existing file, and an unreadable existing version loses to a readable one. For
		/// example, 2.10 against 2.9 compares 10 with 9 and keeps the existing file.
		/// </summary>
		private static bool IsSameOrNewerVersion(string ExistingVersion, string CandidateVersion)
		{
			int[] NewVersion = ParseVersion(CandidateVersion);
			if (NewVersion == null) return true;

			int[] OldVersion = ParseVersion(ExistingVersion);
			if (OldVersion == null) return false;

			for (int i = 0; i < 2; i++)
			{
				if (i >= NewVersion.Length) return true;
				if (i >= OldVersion.Length) return false;

				if (NewVersion[i] != OldVersion[i]) return OldVersion[i] >= NewVersion[i];
			}
			return true;
		}
	}
}
