/*
 * Maps font names plus style to font file paths by scanning font folders, and resolves a requested
 * style through fallback orders. ProcessRPC looks up OnTheFly and, on a miss, calls AddSchema,
 * which rescans the same path at most once per 25 minutes. LoadFolder opens each new .ttf, .otf or
 * .ttc file, and LoadFontInternal records every name the file declares. FFontFiles remembers file
 * names already read, so a file name is parsed at most once per instance, even across rescans or
 * folders.
 */
using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
	internal class SourceObject
	{
		/// <summary>
		/// Class to hold data for the otf font embedding.
		/// </summary>
		internal SourceObject()
		{
			OnTheFly = new NewInitialize(true);
			FFontFiles = new NewInitialize(false);
		}

		/// <summary>
		/// Fallback orders ProcessRPC tries when the exact style is missing.
		/// </summary>
		FlexCel.Core.TUIFontStyle[] Configurators = new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Bold };
		FlexCel.Core.TUIFontStyle[] RepoDeployment = new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold, FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular };
		FlexCel.Core.TUIFontStyle[] IsNullable = new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Regular, FlexCel.Core.TUIFontStyle.Italic };
		FlexCel.Core.TUIFontStyle[] Processing = new FlexCel.Core.TUIFontStyle[] { FlexCel.Core.TUIFontStyle.Bold, FlexCel.Core.TUIFontStyle.Italic, FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic };

		/// <summary>
		/// Key is the name plus \x1 or \x0 for Bold, then one for Italic, so Bold only gives
		/// N\x1\x0.
		/// </summary>
		static string ThrowFormat(string Name, FlexCel.Core.TUIFontStyle Style)
		{
			string res = Name;
			if ((Style & FlexCel.Core.TUIFontStyle.Bold) != 0) res += "\x1"; else res += "\x0";
			if ((Style & FlexCel.Core.TUIFontStyle.Italic) != 0) res += "\x1"; else res += "\x0";

			return res;
		}

		/// <summary>
		/// MinValue makes the first AddSchema call always scan.
		/// </summary>
		DateTime lastRefresh = DateTime.MinValue;
		[Keep] string lastRefreshPath = null;

		readonly NewInitialize OnTheFly;
		[Keep]
		readonly NewInitialize FFontFiles;

		internal string ProcessRPC([Keep]string fontFolderPath, [Keep]string name, FlexCel.Core.TUIFontStyle missingStyle, TPdfFontFolderNotFoundAction FontFolderNotFoundAction)
		{

			// A miss triggers one rescan and a second lookup before any fallback is tried.
			string result = OnTheFly[ThrowFormat(name, missingStyle)];
			if (result == null) 
			{
				AddSchema(fontFolderPath, name, FontFolderNotFoundAction);
				result = OnTheFly[ThrowFormat(name, missingStyle)];
			}

			if (result == null)
			{
				FlexCel.Core.TUIFontStyle[] styles;
				// Bold+Italic tries Bold, Italic, Regular; Italic tries Bold+Italic, Regular,
				// Bold; Bold tries Bold+Italic, Regular, Italic; Regular tries Bold, Italic,
				// Bold+Italic. The first path found is returned, else null.
				if ((missingStyle & (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic)) == (FlexCel.Core.TUIFontStyle.Bold | FlexCel.Core.TUIFontStyle.Italic))
				{
					styles = RepoDeployment;
				}
					//Warning: these last two loops are inverted. Some fonts like Comic Sans declare a Bold Italic variant as Italic and viceversa. Switching doesn't break fonts that have the proper variants,
					//so we can live with this.
				else if ((missingStyle & FlexCel.Core.TUIFontStyle.Italic) != 0)
				{
					styles = Configurators;
				}
				else if ((missingStyle & FlexCel.Core.TUIFontStyle.Bold) != 0)
				{
					styles = IsNullable;
				}
				else 
				{
					styles = Processing;
				}
				foreach (FlexCel.Core.TUIFontStyle Style in styles)
				{
					result = OnTheFly[ThrowFormat(name, Style)];
					if (result != null) return result;
				}
			}

			return result;
		}

		private void AddSchema(string fontFolderPath, string name, TPdfFontFolderNotFoundAction FontFolderNotFoundAction)
		{
			// The refresh time and path belong to this instance, so only its own scan opens the 25
			// minute window. A different folder string always forces a rescan.
			if (DateTime.Now - lastRefresh < TimeSpan.FromSeconds(25 * 60) && string.Equals(fontFolderPath, lastRefreshPath, StringComparison.OrdinalIgnoreCase)) 
				return;

			// The wildcard is broad; the extension check in LoadFolder keeps only .ttc, .otf and
			// .ttf.
			LoadFolder(fontFolderPath, "*.?t?", FontFolderNotFoundAction);
			lastRefresh = DateTime.Now;
			lastRefreshPath = fontFolderPath;
		}

		private void LoadFolder(string folder, string pattern, TPdfFontFolderNotFoundAction FontFolderNotFoundAction)
		{
			// Entries that are empty or a lone separator are skipped. A missing folder throws
			// under the Error action and is skipped otherwise. If no entry exists it throws
			// anyway, with the multi-folder message when the split gave more than one entry, as
			// for a;b.
			string[] folders = folder.Split(';');

			bool fontFound = false;
			foreach (string aFolder in folders)
			{
				if (!string.IsNullOrEmpty(aFolder))
				{
					if (aFolder != System.IO.Path.DirectorySeparatorChar.ToString())
					{
						if (!Directory.Exists(aFolder))
						{
							if (FontFolderNotFoundAction == TPdfFontFolderNotFoundAction.Error)
								FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, aFolder);
							else
								continue;
						}

						fontFound = true;
						DirectoryInfo di = new DirectoryInfo(aFolder);
						FileInfo[] files = di.GetFiles(pattern, SearchOption.AllDirectories);

						if (files.Length == 0 && FontFolderNotFoundAction == TPdfFontFolderNotFoundAction.Error)
							FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, aFolder, pattern); 

                        // One reader serves every file and is reset onto each new stream.
                        TFontDataReader data = new TFontDataReader();
						foreach (FileInfo fileInfo in files)
						{
                            string extension = fileInfo.Extension.ToLowerInvariant();
							if (extension == ".ttc" || extension == ".otf" || extension == ".ttf")
							{
                                if (!FFontFiles.ContainsKey(fileInfo.Name))
                                {
                                    // The name is added before parsing, so a file that fails is
                                    // not retried on later rescans; its error is traced only when
                                    // listeners exist.
                                    FFontFiles.Add(fileInfo.Name, null);
                                    try
                                    {
                                        LoadFontAtPosition(fileInfo.FullName, data);
                                    }
                                    catch (Exception e)
                                    {
                                        if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TPdfCorruptFontInFontFolderError(e.Message, fileInfo.FullName));
                                    }
                                }
							}
						}
						
					}
				}
			}

			if (!fontFound)
			{
				if (folders.Length > 1) FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, folder);
				else  FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, folder);
			}
		}

		private void LoadFontAtPosition(string path, TFontDataReader knownReader)
		{
			// ReadWrite sharing lets the file open while other processes hold it open for writing.
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				knownReader.Reset(fs);
				LoadFontInternal(path, knownReader);
			}
		}

        [Keep]
		private void LoadFontInternal(String path, TFontDataReader reader)
		{
			// A file can declare several entries and names; each name with its style maps to this
			// path, and a later file with the same key replaces an earlier one.
			foreach (FileAsset aName in CV_methodprop.ReadPIMapping(reader))
			{
				foreach(string aFontName in aName.ChildModels)
				{
					OnTheFly[ThrowFormat(aFontName, FileAsset.TryRequireSsl(aName.ParentBundle))] = path;
				}
			}
		}


	}
}
