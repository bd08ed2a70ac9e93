/*
 * Tracks one embedded font's glyph subset and writes it, with an XMP metadata stream, into the PDF
 * output, and pools these font objects by font identity and subset mode. MockHelper.GetOutput
 * loads the font bytes through GetFontData, which tries the static per-style cache, then a caller
 * event, then a search of font folders, and returns one shared AjaxError per key. Callers map
 * characters or glyphs into the subset with UnscaleScalar or RotateImageCW and reserve the file
 * object id with AtomOctal. Only after that reservation does TestFind emit the font stream, and it
 * does so at most once. JsonResponse is a small value type with field-wise equality.
 */
namespace FlexCel.Pdf
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Security;
	using System.Xml;
	using FlexCel.Core;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Value type compared field by field; == and != both go through Equals, so all three fields
	/// take part in equality and in hashing.
	/// </summary>
	internal struct JsonResponse
	{
		public string EventsCreate;
		public TUIFontStyle Overlay;
		public double Comparisons;

		public JsonResponse(string MapPath, TUIFontStyle HttpEndPoint, double NumberToTake)
		{
			EventsCreate = MapPath;
			Overlay = HttpEndPoint;
			Comparisons = NumberToTake;
		}

		public override bool Equals(object LastListType)
		{
			if (!(LastListType is JsonResponse)) return false;
			JsonResponse other = (JsonResponse)LastListType;
			return EventsCreate == other.EventsCreate && Overlay == other.Overlay && Comparisons == other.Comparisons;
		}

		public override int GetHashCode()
		{
			// A null name hashes as 0, so two equal structs with null names still hash alike; the
			// style enum is hashed as its int value.
			return AudienceScope.Precalculate(EventsCreate == null ? 0 : EventsCreate.GetHashCode(), ((int)Overlay).GetHashCode(), Comparisons.GetHashCode());
		}

		public static bool operator ==(JsonResponse SelectLambda, JsonResponse Combine)
		{
			return SelectLambda.Equals(Combine);
		}

		public static bool operator !=(JsonResponse SelectLambda, JsonResponse Combine)
		{
			return !(SelectLambda == Combine);
		}

		/// <summary>
		/// Sets the name to empty and Comparisons to -1.0, but clears only the Italic bit of the
		/// style, leaving Bold and any other flags as they were.
		/// </summary>
		internal void SimplePInvoke()
		{
			EventsCreate = "";
			Overlay &= ~TUIFontStyle.Italic;
			Comparisons = -1.0;
		}
	}

	/// <summary>
	/// The EndTime list stays null until GetFieldNames runs, and each call replaces any earlier
	/// list with a new empty one.
	/// </summary>
	internal sealed class SymbolWriter : Dictionary<string, OptionsRoute>
	{
		internal List<string> EndTime;

		internal void GetFieldNames()
		{
			EndTime = new List<string>();
		}
	}

	internal class AjaxError
	{
		internal HashSet<int> StopTime = new HashSet<int>();
		/// <summary>
		/// Stays -1 until AtomOctal reserves an object id for the font file; TestFind writes
		/// nothing while it is still -1.
		/// </summary>
		private int FontFileId;
		private bool Saved;
		public TPdfType CanBeReused;

		/// <summary>
		/// Null when the font is not subset; the mapping methods below treat that null as
		/// pass-through.
		/// </summary>
		internal TGlyphSubset BondLengths;
		internal readonly TTrueTypeReader Barrier;

		internal AjaxError(bool Subset, TTrueTypeReader FontData, TPdfType FontType)
		{
			FontFileId = -1;
			if (Subset)
			{
				// Glyph 0 is put in the subset at new id 0 first, so it is always kept and later
				// glyphs start at id 1.
				BondLengths = new TGlyphSubset();
				BondLengths.Add(0, 0);
			}

			Barrier = FontData;
			CanBeReused = FontType;
			Saved = false;
		}

		/// <summary>
		/// Reserves the id on the first call and returns the same id afterwards, so every reference
		/// to this font shares one file object.
		/// </summary>
		internal int AtomOctal(PortFinder DataStream, SimpleMessage XRef)
		{
			if (FontFileId == -1)
			{
				FontFileId = XRef.GitLocalConfig();
			}
			return FontFileId;
		}


		internal void TestFind(PortFinder DataStream, SimpleMessage XRef, bool Compress, string Title)
		{
			// Saved makes the write happen once per instance; the FontFileId check means the font
			// must have been referenced through AtomOctal first.
			if (Saved || FontFileId == -1) return;
			Saved = true;

			// Both ids are reserved before anything is written, because the stream header refers
			// to the length and metadata objects, which are written only after the data.
			int LengthId = XRef.GitLocalConfig();
			int MetadataId = XRef.GitLocalConfig();

			ZoomTool.CreateAsync(XRef, DataStream, FontFileId);

			TChunkByteArray FontData = Barrier.GetFontData(BondLengths);

			TPdfToken[] Keys;
			string[] Values;
			// CFF-based fonts get an extra Subtype entry in the stream dictionary; in both cases
			// Length1 holds the uncompressed byte count of the font data.
			if (Barrier.HasCffTable)
			{
				Keys = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName };
				Values = new string[] { FontData.Length.ToString(CultureInfo.InvariantCulture), ZoomTool.TriggerFired(MetadataId), TPdfTokens.GetString(TPdfToken.CIDFontType0CName) };
			}
			else
			{
				Keys = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
				Values = new string[] { FontData.Length.ToString(CultureInfo.InvariantCulture), ZoomTool.TriggerFired(MetadataId) };
			}

			GoodDest.EndInvoke(DataStream, LengthId, Compress, Keys, Values);

			// Compression is set to the requested mode only while the chunks are written, and
			// finally restores it, so later writes keep the caller's setting even if writing
			// throws.
			long StartPos = DataStream.IsStarted;
			bool SavedCompress = DataStream.CurrentType;
			try
			{
				DataStream.CurrentType = Compress;
				FontData.Walk(Chunk => DataStream.Generate(Chunk));
			}
			finally
			{
				DataStream.CurrentType = SavedCompress;
			}
			
			// EndPos minus StartPos is the number of bytes actually written, after any
			// compression, which can differ from FontData.Length.
			long EndPos = DataStream.IsStarted;

			GoodDest.GenerateClass(DataStream);

			ZoomTool.TestFindModulo(DataStream);

			// The measured size becomes the body of the separate object LengthId, which the header
			// was given before the size was known.
			ZoomTool.CreateAsync(XRef, DataStream, LengthId);

			//Add compressed data length as comment. (In raw streams)
			_FILETIME.FromExpression(
				DataStream,
				(EndPos - StartPos).ToString(CultureInfo.InvariantCulture));

			ZoomTool.TestFindModulo(DataStream);

			// The metadata object comes last, under the MetadataId that the stream header already
			// named.
			WriteMetadata(DataStream, XRef, MetadataId, Title);
		}

		private void WriteMetadata(PortFinder DataStream, SimpleMessage XRef, int MetadataId, string Title)
		{
			ZoomTool.CreateAsync(XRef, DataStream, MetadataId);
			int LengthId = XRef.GitLocalConfig();

			GoodDest.EndInvoke(DataStream, LengthId, false,
				  new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				  new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

			long StartPos = DataStream.IsStarted;
			bool SavedCompress = DataStream.CurrentType;
			try
			{
				// The XMP packet is always written uncompressed, whatever compression the caller
				// asked for.
				DataStream.CurrentType = false;
				WriteXmp(DataStream, Title);
			}
			finally
			{
				DataStream.CurrentType = SavedCompress;
			}


			long EndPos = DataStream.IsStarted;

			GoodDest.GenerateClass(DataStream);

			ZoomTool.TestFindModulo(DataStream);

			ZoomTool.CreateAsync(XRef, DataStream, LengthId);

			//Add compressed data length as comment. (In raw streams)
			_FILETIME.FromExpression(DataStream,
				 (EndPos - StartPos).ToString(CultureInfo.InvariantCulture));

			ZoomTool.TestFindModulo(DataStream);
		}

		private void WriteXmp(PortFinder DataStream, string Title)
		{
			using (XmlWriter XMP = EditTextBox.LastError(DataStream))
			{
				EditTextBox.GetProcessID(XMP);
				string dc = EditTextBox.SetTypeface(XMP, "dc", "http://purl.org/dc/elements/1.1/");
				EditTextBox.AddMethodLists(Title, "title", XMP, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
				EditTextBox.AddMethodLists(Barrier.Copyright, "rights", XMP, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
				XMP.WriteEndElement();

				string xmpRights = EditTextBox.SetTypeface(XMP, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				XMP.WriteElementString("Marked", xmpRights, "True");

				EditTextBox.CloneValue(Barrier.Manufacturer, "Owner", XMP, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
				EditTextBox.AddMethodLists(Barrier.License, "UsageTerms", XMP, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
				XMP.WriteEndElement();
				XMP.WriteEndElement();
				XMP.WriteEndElement();
			}
			EditTextBox.HandleCreated(DataStream);
		}

		/// <summary>
		/// Looks up the glyph for a character and, when subsetting, adds it at the next free id if
		/// it is absent. It returns the original glyph number, not the subset id, and returns 0
		/// when the font is not subset.
		/// </summary>
		internal int UnscaleScalar(int Character)
		{
			if (BondLengths == null) return 0;

			int Glyph = Barrier.GetGlyph(Character, true, CanBeReused, StopTime);

			if (!BondLengths.Contains(Glyph))
			{
				BondLengths.AddWithCodePoints(Glyph, BondLengths.Count, new TCodePoints(Character));
			}

			return Glyph;
		}

		/// <summary>
		/// Returns the subset id for a glyph, adding it with an id equal to the current count when
		/// new. For example, with only glyph 0 present, glyph 57 gets id 1, and a second call for
		/// 57 returns 1 again.
		/// </summary>
		internal int RotateImageCW(int Glyph, TCodePoints GlyphData)
		{
			if (BondLengths == null) return Glyph;

			int ExistingGlyph;
			if (BondLengths.TryGetNewId(Glyph, out ExistingGlyph)) return ExistingGlyph;

			int NewID = BondLengths.Count;
			BondLengths.AddWithCodePoints(Glyph, NewID, GlyphData);
			return NewID;
		}

		/// <summary>
		/// Valid only for subset fonts; without a subset it raises an internal error.
		/// </summary>
		internal int SetStatus()
		{
			if (BondLengths == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return BondLengths.MaxGlyph();
		}
	}

	#region Pool
	/// <summary>
	/// A dictionary of AjaxErrorS with Subset support.
	/// </summary>
	internal sealed class MockHelper : Dictionary<string, AjaxError>
	{
		/// <summary>
		/// Set after a SecurityException, so later calls stop asking for that folder; the flag is
		/// static and shared by every instance.
		/// </summary>
		static bool FontsFolderDenied = false;
		static bool LocalAppDataDenied = false;
		/// <summary>
		/// Static cache of font bytes keyed by GetCacheKey, shared across instances and guarded by
		/// FontDataCacheLock.
		/// </summary>
		static readonly Dictionary<string, TChunkByteArray> FontDataCache = new Dictionary<string,TChunkByteArray>();
		static readonly Lock FontDataCacheLock = new Lock();

		/// <summary>
		/// Briefcase returns the styles the caller asked for that the font's own flags lack: Bold
		/// requested on a font whose flags show only Italic gives Bold. Entries are pooled under
		/// the font's UniqueId prefixed with 1 for subset or 0 for full, so one font used both ways
		/// gets two entries.
		/// </summary>
		public AjaxError GetOutput(TUIFont OpenRecent, RareFields OtherId, bool Insertions, TPdfType BufferedOutput, out TUIFontStyle Briefcase)
		{
			AjaxError Result;

			// The font bytes are loaded on every call, even when a pooled entry is then returned.
			TTrueTypeReader FontData = new TTrueTypeReader(new TFontDataReader(GetFontData(OpenRecent, OtherId)), OpenRecent.Name);

			Briefcase = TUIFontStyle.Regular;
			TUIFontStyle S = TFontFaceInfo.TestDelete(FontData.Flags);
			if (OpenRecent.Italic && ((S & TUIFontStyle.Italic) == 0)) Briefcase |= TUIFontStyle.Italic;
			if (OpenRecent.Bold && ((S & TUIFontStyle.Bold) == 0)) Briefcase |= TUIFontStyle.Bold;

			string path = FontData.UniqueId;
			if (Insertions) path = "1" + path; else path = "0" + path;
			if (TryGetValue(path, out Result)) return Result;
			Result = new AjaxError(Insertions, FontData, BufferedOutput); base[path] = Result;
			
			return Result;
		}

		private static string GetCacheKey(string FontName, TUIFontStyle Style)
		{
			string key = FontName;
			if ((Style & TUIFontStyle.Bold) != 0) key += '\u0001'; else key += '\0';
			if ((Style & TUIFontStyle.Italic) != 0) key += '\u0001'; else key += '\0';

			return key;
		}

		static TChunkByteArray GetFontData(TUIFont Font, RareFields Events)
		{
			string Folder;
			// The cache is used only when the font can supply its own tables and disk loading is
			// not forced; other fonts go through the event and the folder search.
			if (Font.SupportsTTFTables() && !FlexCelConfig.ForcePdfFontsFromDisk)
			{
				string key = GetCacheKey(Font.Name, Font.Style);
				TChunkByteArray Result;
				lock (FontDataCacheLock)
				{
					if (FontDataCache.TryGetValue(key, out Result)) return Result;
					Result = TTrueTypeReader.CopyFont(delegate(uint TableTag) { return Font.GetTTFTable(TableTag); }, Font.Name);

					// Once the cache holds more than MaxFontsToCache entries it is emptied
					// completely rather than trimmed, and then the new font is added.
					if (FontDataCache.Count > FlexCelConfig.MaxFontsToCache) FontDataCache.Clear();
					FontDataCache.Add(key, Result);
				}
				return Result;
			}

			// If a handler sets Applied, its bytes are used directly and no folder search takes
			// place.
			if (Events.OnQueryCursor())
			{
				GetFontDataEventArgs DataArgs = new GetFontDataEventArgs(Font);

				Events.AddJob(DataArgs);
				if (DataArgs.Applied) return new TChunkByteArray(DataArgs.FontData);
			}

			// Folder is built as a semicolon-separated list: the system fonts folder, then the
			// user font folder under LocalApplicationData, each added only if it exists.
			Folder = "";
			#region Get OS standard directory for fonts
			try
			{
				string key = "";
				if (!FontsFolderDenied)
				{
					key = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
				}

				if (!string.IsNullOrEmpty(key) && Directory.Exists(key))
				{
					Folder = key;
				}
			}
			catch (SecurityException)
			{
				FontsFolderDenied = true;
				Folder = "";
			}

			try
			{
				string key = "";
				if (!LocalAppDataDenied)
				{
					key = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (!string.IsNullOrEmpty(key))
					{
						key = Path.Combine(key, TPdfTokens.GetString(TPdfToken.UserFontFolder));
					}
				}

				if (!string.IsNullOrEmpty(key) && Directory.Exists(key))
				{
					if (string.IsNullOrEmpty(Folder)) Folder = key;
					else Folder = Folder + ';' + key;
				}
			}
			catch (SecurityException)
			{
				LocalAppDataDenied = true;
			}
			#endregion

			#region Let the user change the font folder
			// A handler that sets Applied replaces the whole list.
			if (Events.GetExpires())
			{
				GetFontFolderEventArgs FolderArgs = new GetFontFolderEventArgs(Font, Folder);
				Events.AddBoxing(FolderArgs);
				if (FolderArgs.Applied) Folder = FolderArgs.FontPath;
			}
			#endregion

			#region Add FlexCel Font Folder
			// With no folder found yet, the Linux font folder is used if it exists, and otherwise
			// a font folder beside the entry assembly.
			if (string.IsNullOrEmpty(Folder))
			{
				if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder))) Folder = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
				else Folder = GetAppFontFolder(Folder);
			}
			#endregion

			//Use Semicolon as directory separator just in case.
			if (!string.IsNullOrEmpty(Folder) && !Folder.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && Folder[Folder.Length - 1] != Path.DirectorySeparatorChar) Folder = AddTrailingSeparators(Folder);

			TChunkByteArray Result2 = ChainPredicate.RepeatMagic(Font, Folder, Events.MsgTypeId);
			// An empty result means the font was in none of the folders, so ErrFontNotFound is
			// raised with the font name.
			if (Result2.Length == 0) 
			    PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Font.Name);

			return Result2;
		}

		private static string GetAppFontFolder(string DefaultFolder)
		{
			// Uses the entry assembly's directory, or AppContext.BaseDirectory when no path is
			// returned; DefaultFolder comes back unchanged only if that directory is null.
			string EntryAssembly = BsonDocument.TestContrast();
			if (string.IsNullOrEmpty(EntryAssembly)) EntryAssembly = AppContext.BaseDirectory;
			else EntryAssembly = Path.GetDirectoryName(EntryAssembly);

			if(EntryAssembly != null) DefaultFolder = Path.Combine(EntryAssembly, TPdfTokens.GetString(TPdfToken.FontFolder));
			return DefaultFolder;
		}

		/// <summary>
		/// Rebuilds the list, dropping empty entries and adding a separator to each entry that
		/// lacks one and does not start with the AssetId token. With / as the separator, a;;b/
		/// becomes a/;b/.
		/// </summary>
		private static string AddTrailingSeparators(string Folders)
		{
			StringBuilder sb = new StringBuilder();
			string[] FolderList = Folders.Split(';');
			bool first = true;
			foreach (string FolderDef in FolderList)
			{
				if (String.IsNullOrEmpty(FolderDef)) continue;
				if (!first) sb.Append(';');
				first = false;

				sb.Append(FolderDef);
				if (!FolderDef.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && FolderDef[FolderDef.Length - 1] != Path.DirectorySeparatorChar) sb.Append(Path.DirectorySeparatorChar);
			}
			return sb.ToString();
		}


	}

	#endregion
}
