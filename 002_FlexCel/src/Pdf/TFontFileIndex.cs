/*
 * Finds the font file for a family name and style by scanning font folders and caching what each
 * file holds. RunInThread looks up a key made from the name and style. On a miss it scans the
 * folders through Forward3, AddBoxing, Modify and OpenConnection, which fill the cache, and then
 * retries. If that also misses, it tries other styles in a fixed order. Both caches belong to the
 * instance and persist between calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal partial class TFontFileIndex
	{
		#region Variables
		/// <summary>
		/// Maps name-plus-style keys to full font file paths, ignoring case.
		/// </summary>
		private OAuthType SystemLogger;
		/// <summary>
		/// Records file names already seen, with unused values. Names compare case-sensitively, and
		/// a file is parsed only once even when it appears in several folders.
		/// </summary>
		private OAuthType Startsym;
		#endregion

		internal TFontFileIndex()
		{
			SystemLogger = new OAuthType(true);
			Startsym = new OAuthType(false);
		}

        /// <summary>
        /// Appends one char for Bold and one for Italic, \x1 when the flag is set and \0 when it is
        /// not. For example, family Foo in bold gives Foo\x1\0, so every key ends in exactly two
        /// style chars.
        /// </summary>
        private static string SetIndexerTest(string SymbolWriter, TUIFontStyle PathResolver)
		{
		    string t = SymbolWriter;
		    if ((PathResolver & TUIFontStyle.Bold) != 0)
		    {
		        t += "\x1";
		    }
		    else
		    {
                t += "\0";
		    }

            if ((PathResolver & TUIFontStyle.Italic) != 0)
            {
                t += "\x1";
            }
            else
            {
                t += "\0";
            }

            return t;
		}

		internal string RunInThread(string Projection, string BaseAdress, TUIFontStyle SerializedType)
		{
            string result = SystemLogger[SetIndexerTest(BaseAdress, SerializedType)];
			if (result == null)
			{
                Forward3(Projection, BaseAdress);
                result = SystemLogger[SetIndexerTest(BaseAdress, SerializedType)];
			}

			if (result == null)
			{
                TUIFontStyle[] fallbacks;

                // Bold with Italic must be tested first, because each single-flag test below would
                // also match that case.
                if ((SerializedType & (TUIFontStyle.Italic | TUIFontStyle.Bold)) == (TUIFontStyle.Italic | TUIFontStyle.Bold))
				{
					fallbacks = BoldOrItalicFallback;
				}
				else if ((SerializedType & TUIFontStyle.Italic) != 0)
				{
					fallbacks = ItalicFallback;
				}
				else if ((SerializedType & TUIFontStyle.Bold) != 0)
				{
					fallbacks = BoldFallback;
				}
				else
				{
					fallbacks = RegularFallback;
				}

				// Returns the first style in the list that has a file; if none has one, result
				// stays null.
				foreach(TUIFontStyle f in fallbacks)
				{
                    result = SystemLogger[SetIndexerTest(BaseAdress, f)];
					if (result != null) return result;
				}
			}

			return result;
		}

		#region static
        /// <summary>
        /// The scan cache is kept per instance, with no locking.
        /// </summary>
        private DateTime PhoneNumber = DateTime.MinValue;
		private string MyType = null;
        private static readonly TUIFontStyle[] RegularFallback =  { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
		private static readonly TUIFontStyle[] ItalicFallback = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
		private static readonly TUIFontStyle[] BoldFallback = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
        private static readonly TUIFontStyle[] BoldOrItalicFallback = { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };

		private void Forward3(string ElseBlock, string IsNLogPresent)
		{
			// Skips the scan when the same folder list, ignoring case, was scanned less than 1500
			// seconds (25 minutes) ago; otherwise the time and the list are updated after the
			// scan.
			if (DateTime.Now - PhoneNumber < TimeSpan.FromSeconds(1500) && string.Equals(ElseBlock, MyType, StringComparison.OrdinalIgnoreCase)) return;
			// The pattern also matches other extensions such as .txt, so the loop below filters by
			// extension.
			AddBoxing(ElseBlock, "*.?t?");

			PhoneNumber = DateTime.Now;
			MyType = ElseBlock;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void AddBoxing(string LastDocument, string NickNames)
		{
			foreach (string Folder in LastDocument.Split(new char[] { ';' }))
			{
				if (string.IsNullOrEmpty(Folder) == false)
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(Folder);
					FileInfo[] fontFiles = directoryInfo.GetFiles(NickNames, SearchOption.AllDirectories);
					// A folder with no matching files throws instead of being skipped.
					if (fontFiles.Length == 0)
					{
                        FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, Folder, NickNames);
					}

					foreach (FileInfo f in fontFiles)
					{
						string ext = f.Extension.ToLowerInvariant();
						if (ext == ".ttc" || ext == ".otf" || ext == ".ttf")
						{
							// The name is recorded before parsing, so a file that fails is not
							// tried again on later scans.
							if (Startsym.ContainsKey(f.Name)) continue;
							Startsym.Add(f.Name, null);

							try
							{
								Modify(f.FullName);
							}
                            catch (Exception ex)
                            {
                                // A file that fails to parse is skipped and is reported only when
                                // tracing is on.
                                if (FlexCelTrace.MainToolBar)
                                {
                                    FlexCelTrace.ShortDateTest(new TPdfCorruptFontInFontFolderError(ex.Message, f.FullName));
                                }
                            }
						}
					}
				}
			}

		}

		#endregion

        private void Modify(string ExpiresColumn)
		{
            byte[] ffile = RequireJs.CreateRequests(ExpiresColumn);
			OpenConnection(ExpiresColumn, ffile);
		}
	
		private void OpenConnection(string Birthday, byte[] OtherMethods)
		{
			var finfo = GenericImpl.SendError(OtherMethods);

			foreach(AbstractType fi in finfo)
			{
				foreach(string s in fi.RPUriSsl)
				{
					// Each name the file declares is stored under the style from AddMarshalInfo; a
					// later file with the same key replaces the earlier path.
					SystemLogger[SetIndexerTest(s, AbstractType.AddMarshalInfo(fi.SqlQuery))] = Birthday;		
				}
			}

		}


	}
}
