/*
 * Resolves a font name and style to the path of a font file on disk, caching what it learns from
 * scanning font folders. ExecuteReader looks the key up in OnPrepared. On a miss it starts a
 * folder scan through Test1x1x0, TestIndexer, UpdateFolders and LoadFontInternal, which reads each
 * .ttf, .otf or .ttc file and records one path per name-and-style key. When two files claim the
 * same key, EnterBusy and WriteMemory compare them and their version strings to decide which path
 * stays. If the exact style is still missing, ExecuteReader tries a fixed list of substitute
 * styles, while FFontFiles, the last scan time and the last scanned path persist between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.Internal;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class GraphVizNode
	{
		internal GraphVizNode()
		{
			// Holds the name-plus-style keys built by TestPower, each mapped to one font file
			// path; ExecuteReader treats a null lookup result as no entry.
			OnPrepared = new FrameCookie(true);
			// Full paths of every font file already handed to UpdateFolders, compared ordinally,
			// so later scans skip them; a file whose load threw is kept here too and is not
			// retried.
			FFontFiles = new HashSet<string>(StringComparer.Ordinal);
		}
        [Keep]
		private readonly HashSet<string> FFontFiles;


        private readonly FrameCookie OnPrepared;


        /// <summary>
        /// Time of the last completed scan; MinValue makes the first Test1x1x0 call always scan.
        /// </summary>
        DateTime XrdNamespace = DateTime.MinValue;
        [Keep]
        string LastRefreshPath = null;
        private static string TestPower(string ValueUser, TUIFontStyle WindowCommands)
        {
            string Result = ValueUser;
            if ((WindowCommands & TUIFontStyle.Bold) != 0)
            {
                Result += "\u0001";
            }
            else
            {
                Result += "\0";
            }
            if ((WindowCommands & TUIFontStyle.Italic) != 0)
            {
                Result += "\u0001";
            }
            else
            {
                Result += "\0";
            }
            return Result;
        }
        /// <summary>
        /// Returns the cached file path for a font name and style, or null when neither the exact
        /// style nor any substitute is found. FontPath is a ';'-separated folder list scanned only
        /// on a miss, and ImagePath decides whether a missing or empty folder raises an error.
        /// </summary>
        internal string ExecuteReader([Keep] string FontPath, [Keep] string FontName, TUIFontStyle BufferedEvents, TPdfFontFolderNotFoundAction ImagePath)
        {
            string FileName = OnPrepared[TestPower(FontName, BufferedEvents)];
            if (FileName == null)
            {
                // The scan may be skipped by the throttle in Test1x1x0, in which case the second
                // lookup sees the same cache as the first.
                Test1x1x0(FontPath, FontName, ImagePath);
                FileName = OnPrepared[TestPower(FontName, BufferedEvents)];
            }
	        if (FileName == null)
	        {
				// Substitutes are tried in array order and the requested style is not retried;
				// e.g. asking for Italic tries Bold|Italic, then Regular, then Bold.
				TUIFontStyle[] FontStyles;
				if ((BufferedEvents & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic))
				{
					FontStyles = PasswordKey;
				}
				else
				{
					if ((BufferedEvents & TUIFontStyle.Italic) != 0)
					{
						FontStyles = TheHttpRequest;
					}
					else if ((BufferedEvents & TUIFontStyle.Bold) != 0)
					{
						FontStyles = Contravariant;
					}
					else
					{
						FontStyles = ClientSecret;
					}
				}

				foreach (TUIFontStyle FontStyle in FontStyles)
				{
					FileName = OnPrepared[TestPower(FontName, FontStyle)];
					if (FileName != null) return FileName;
				}
	        }

	        return FileName;
        }
            /// <summary>
            /// Fallback orders chosen by ExecuteReader: ClientSecret for Regular, Contravariant for
            /// Bold, TheHttpRequest for Italic and PasswordKey for Bold|Italic; each lists the
            /// three styles other than the one asked for.
            /// </summary>
            static readonly TUIFontStyle[] ClientSecret = new TUIFontStyle[]{TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic};
            static readonly TUIFontStyle[] Contravariant = new TUIFontStyle[]{TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic};
            static readonly TUIFontStyle[] TheHttpRequest = new TUIFontStyle[]{TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold};
            static readonly TUIFontStyle[] PasswordKey = new TUIFontStyle[]{TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular};


        /// <summary>
        /// Rescans unless the same folder list, compared case-insensitively, was scanned less than
        /// 1500 seconds ago. The time and path are stored only after TestIndexer returns, so a scan
        /// that throws is attempted again on the next call.
        /// </summary>
        private void Test1x1x0(string WebRootUrl, string IsAutoClass, TPdfFontFolderNotFoundAction TextView)
        {
            if (DateTime.Now - XrdNamespace < TimeSpan.FromSeconds(1500) && string.Equals(WebRootUrl, LastRefreshPath, StringComparison.OrdinalIgnoreCase))
                return;
            
            // The wildcard "*.?t?" only narrows the listing; TestIndexer then keeps just .ttf,
            // .otf and .ttc files.
            TestIndexer(WebRootUrl, "*.?t?", TextView);

            XrdNamespace = DateTime.Now;
	        LastRefreshPath = WebRootUrl;
		}

		/// <summary>
		/// Walks every ';'-separated folder recursively and loads each new font file into the
		/// cache. Empty entries and an entry equal to a lone directory separator are skipped.
		/// </summary>
		private void TestIndexer(string HasChanged, string BtmRightPoint, TPdfFontFolderNotFoundAction Envelope)
		{
			string[] HasTranspose = HasChanged.Split(Convert.ToChar(";"));
			bool Enc = false;
			foreach (string Format in HasTranspose)
			{
				if (string.IsNullOrEmpty(Format)) continue;

				if (Format == Convert.ToString(Path.DirectorySeparatorChar))
				{
					continue;
				}

				// With the Error action a missing folder throws; otherwise it is skipped and later
				// entries are still scanned.
				if (!Directory.Exists(Format))
				{
					if (Envelope == TPdfFontFolderNotFoundAction.Error) FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, Format);
					continue;
				}
				// Set when at least one listed folder exists, even if it holds no fonts.
				Enc = true;
		        DirectoryInfo Subject = new DirectoryInfo(Format);
				FileInfo[] Flag = Subject.GetFiles(BtmRightPoint, SearchOption.AllDirectories);

			    if (Flag.Length == 0 && Envelope == TPdfFontFolderNotFoundAction.Error) FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, Format,
			                                                                                                BtmRightPoint);

                // One reader is reused for every file in this folder; UpdateFolders resets it onto
                // each new stream.
                TFontDataReader OnError = new TFontDataReader();

				foreach (FileInfo WithCulture in Flag)
				{

                    string Endpos = WithCulture.Extension.ToLowerInvariant();
                    if (!(Endpos == ".ttc" || Endpos == ".otf" || Endpos == ".ttf")) { continue; }
					// HashSet.Add returns false for a path already seen, so a file is parsed at
					// most once per instance, even across rescans.
					if (!FFontFiles.Add(WithCulture.FullName)) continue;

					try
					{
						UpdateFolders(WithCulture.FullName, OnError);
					}
					catch(Exception ex)
					{
						// A file that fails to parse is reported to trace listeners and skipped,
						// so one bad file doesn't stop the scan.
						if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TPdfCorruptFontInFontFolderError(ex.Message, WithCulture.FullName));
					}
				}
		    }

			// No listed folder existed: a list with several entries gets its own error, a single
			// entry the plain not-found error; this happens whatever the action.
			if (!Enc)
			{
				if (HasTranspose.Length > 1) FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, HasChanged);
				FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, HasChanged);
			}
		}

		private void UpdateFolders(string StatusUrl, TFontDataReader InExpression)
		{
			// FileShare.ReadWrite lets the file be opened while another process has it open for
			// writing.
			using (FileStream Timer = new FileStream(StatusUrl, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				InExpression.Reset(Timer);
				LoadFontInternal(StatusUrl, InExpression);
			}
		}

        /// <summary>
        /// Adds one cache entry per name the file declares, keyed with the style derived from the
        /// font's components. An existing entry keeps its path only when EnterBusy, given the
        /// cached path, the new path and the name, returns true; otherwise the new path replaces
        /// it.
        /// </summary>
        [Keep]
		private void LoadFontInternal(string path, TFontDataReader b)
		{
            foreach (UserBlendOp UploadOption in GoodSource.AddIfNotNull(b))
			{
                foreach (string SortCell in UploadOption.DivideInteger)
                {
                    string Disabled = TestPower(SortCell, UserBlendOp.TestManyPoints(UploadOption.Components));

                    string OnContextCapture;

					//No matter what version of the font, otf, etc we keep only one. (the rule is that for a font if bold and italic are supported, we will have 4 fonts cached)
					//That way we don't have to compare versions of the same font file, and also better use font substitution.
                    if (!OnPrepared.TryGetValue(Disabled, out OnContextCapture) || !EnterBusy(OnContextCapture, path, SortCell))
                    {
                        OnPrepared[Disabled] = path;
                    }
                }
			}
		}
		/// <summary>
		/// Parses a string of the form "version &lt;major&gt;.&lt;minor&gt;..." into {major,
		/// minor}, taking only the leading digits after the first dot; e.g. "Version 1.05;xyz"
		/// gives {1, 5}. Returns null for null input, a missing prefix or dot, a non-numeric major,
		/// no minor digits, or any exception.
		/// </summary>
		private static int[] GetMsgTypeId(string LogOutput)
		{
			try
			{
				if (LogOutput == null) return null;
				if (!LogOutput.StartsWith("version ", StringComparison.OrdinalIgnoreCase)) return null;

				int i = "version ".Length;
				string VersionSepparator = LogOutput.Substring(i).Trim();

				int j = VersionSepparator.IndexOf(".", StringComparison.Ordinal);
				if (j < 0) return null;
				int Major;
				if (!int.TryParse(VersionSepparator.Substring(0, j), out Major)) return null;

				string Remaining = VersionSepparator.Substring(j + 1);

				int Digit = 0;
				while (Digit < Remaining.Length && Remaining[Digit] >= '0' && Remaining[Digit] <= '9')
				{
					Digit++;
				}

				if (Digit <= 0) return null;

				Remaining = Remaining.Substring(0, Digit);

				int Minor;
				if (!int.TryParse(Remaining, out Minor)) return null;

				return new int[2] { Major, Minor };
			}
			catch (Exception)
			{
				return null;

			}
		}
		/// <summary>
		/// Returns true when the first version is at least the second, comparing major then minor;
		/// e.g. "Version 2.10" against "Version 2.9" gives {2,10} vs {2,9} and true. An unparseable
		/// second version yields true and an unparseable first one false, checked in that order.
		/// </summary>
		private static bool WriteMemory(string AcceptChanges, string PeopleList)
		{
			int[] ObjectCategories = GetMsgTypeId(PeopleList);
			if (ObjectCategories == null) return true;

			int[] PropertyList = GetMsgTypeId(AcceptChanges);
			if (PropertyList == null) return false;

			for (int i = 0; i < 2; i++)
			{
				if (i >= ObjectCategories.Length) return true;
				if (i >= PropertyList.Length) return false;

				// The first differing component decides; equal components fall through, so
				// identical versions return true.
				if (ObjectCategories[i] != PropertyList[i]) return PropertyList[i] >= ObjectCategories[i];
			}
			return true;
		}

        //true if a should replace b.
        private static bool EnterBusy(string NextMarker, string LoginPrompt, string ServiceUris) //ServiceUris to ease testing.
        {
            // Both sources are built from the two paths with the same ServiceUris. When the first
            // has ThirdEventId set, the result is true only if the second has it too and the
            // version test passes; when it doesn't, a second source with the flag gives true
            // outright, else the version test decides.
            GoodSource PendingSettings = new GoodSource(new TFontDataReader(EnumerableShim.BadCodec(NextMarker)), ServiceUris);
            GoodSource OnIncomingPackets = new GoodSource(new TFontDataReader(EnumerableShim.BadCodec(LoginPrompt)), ServiceUris);
			if (PendingSettings.ThirdEventId)
			{
				return OnIncomingPackets.ThirdEventId && WriteMemory(PendingSettings.IsUndecided, OnIncomingPackets.IsUndecided);
			}
			else
			{
				if (OnIncomingPackets.ThirdEventId) return true;
				return WriteMemory(PendingSettings.IsUndecided, OnIncomingPackets.IsUndecided);
			}
        }
    }
}
