/*
 * Finds font files by font name and style, and writes a font stream object followed by an XMP
 * metadata stream. ParentType keeps two SharpenEffect dictionaries, whose indexer returns null for
 * a missing key. One maps a name plus style flags to a file path and is filled by scanning
 * semicolon-separated folder lists; the other records which file names have already been read.
 * OPWrapper3 handles one font: GoBack reserves an object id on demand, DoBuildToolBar writes the
 * stream and its metadata once under that id, and OnEndOpen and GetStatusAfter translate integer
 * ids through an optional Indent map.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Globalization;
using System.Xml;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	internal class SharpenEffect: Dictionary<string, string>
	{

		/// <summary>
		/// Keys compare case-insensitively when LogsDirectory is true and ordinally otherwise.
		/// </summary>
		internal SharpenEffect(bool LogsDirectory): base(LogsDirectory? StringComparer.OrdinalIgnoreCase: StringComparer.Ordinal)
		{
		}

		/// <summary>
		/// Hides the base indexer, so reading a missing key returns null instead of throwing;
		/// setting a key adds or overwrites it.
		/// </summary>
		internal new string this[string PageSize]
		{
			get
			{
				string s;
				
				if (TryGetValue(PageSize, out s)) return s;
				return null;
			}
			set {base[PageSize] = value;}
		}
	
	}

	internal class ParentType
	{
		/// <summary>
		/// Holds the time and folder list of the last scan, which GetFirst uses to skip repeated
		/// scans; MinValue makes sure the first call always scans.
		/// </summary>
		DateTime OutputPolicy = DateTime.MinValue;
		string Impulse = null;
		/// <summary>
		/// Maps a font key (name plus style flags, built by IsReadOnly) to a file path, with
		/// case-insensitive keys.
		/// </summary>
		private readonly SharpenEffect Unescape;
		/// <summary>
		/// Holds file names already read, compared case-sensitively; only the keys matter. The keys
		/// have no folder part, so a file with the same name in a later folder is skipped.
		/// </summary>
		private readonly SharpenEffect IsCached;

		internal ParentType()
		{
			Unescape = new SharpenEffect(true);
			IsCached = new SharpenEffect(false);
		}

		/// <summary>
		/// Fallback orders for GetNextElement when the exact style is missing: Regular tries Bold,
		/// Italic, then Bold-Italic; Bold tries Bold-Italic, Regular, Italic; Italic tries
		/// Bold-Italic, Regular, Bold; Bold-Italic tries Bold, Italic, Regular.
		/// </summary>
		private static readonly TUIFontStyle[] TailLength = new TUIFontStyle[] {TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic};
		private static readonly TUIFontStyle[] Scopes = new TUIFontStyle[] {TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic};
		private static readonly TUIFontStyle[] WriteConcern = new TUIFontStyle[] {TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold};
		private static readonly TUIFontStyle[] SourceMember = new TUIFontStyle[] {TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular};
		static string IsReadOnly(string RealObject, TUIFontStyle SearchPattern)
		{
			string Retries = RealObject;
			if ((SearchPattern & TUIFontStyle.Bold) != 0) Retries += "\u0001"; else Retries += "\x0000";
			if ((SearchPattern & TUIFontStyle.Italic) != 0) Retries += "\u0001"; else Retries += "\x0000";
			return Retries;
		}

		/// <summary>
		/// Tries the exact style first, rescans the folders only on a miss, and then tries the
		/// fallback styles; it returns null if no style is found.
		/// </summary>
		internal string GetNextElement(string IsProcessing, string WrappedObject, TUIFontStyle IsAcquired, TPdfFontFolderNotFoundAction LightColor)
		{
			string s = Unescape[IsReadOnly(WrappedObject, IsAcquired)];
			if (s == null)
			{
				// A miss can mean a font was added after the last scan, but GetFirst skips the
				// rescan while the same folder list is still inside its time window.
				GetFirst(IsProcessing, WrappedObject, LightColor);
				s = Unescape[IsReadOnly(WrappedObject, IsAcquired)];
			}
			if (s == null)
			{
				TUIFontStyle[] SupportedFonts;
				
				// Both bits are tested first, because the single Italic or Bold checks below would
				// also match a Bold-Italic request.
				if ((IsAcquired & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic)) SupportedFonts = SourceMember;
				else if ((IsAcquired & TUIFontStyle.Italic) != 0) SupportedFonts = WriteConcern;
				else if ((IsAcquired & TUIFontStyle.Bold) != 0)SupportedFonts = Scopes;
				else SupportedFonts = TailLength;

				foreach (TUIFontStyle s2 in SupportedFonts)
				{
					s = Unescape[IsReadOnly(WrappedObject, s2)];
					if (s!= null) return s;
				}
				
			}
			return s;
		}
		private void GetFirst(string ResponseFlag, string TestClient, TPdfFontFolderNotFoundAction PackageVersion)
		{
			// A rescan of the same folder list is skipped for 1500 seconds. The time and the
			// folder list belong to this instance, as its font lists do.
			if (DateTime.Now - OutputPolicy < TimeSpan.FromSeconds(1500) && string.Equals(ResponseFlag, Impulse, StringComparison.OrdinalIgnoreCase)) return;
			// The wildcard is only a coarse filter; OverrideMethod keeps just .ttf, .otf and .ttc
			// files.
			OverrideMethod(ResponseFlag, "*.?t?", PackageVersion);
			// The time is recorded only after a scan that did not throw, so a failed scan is tried
			// again on the next call.
			OutputPolicy = DateTime.Now;
			Impulse = ResponseFlag;
		}
		private void OverrideMethod(string Value4, string Points, TPdfFontFolderNotFoundAction TotalBytes)
		{
			string[] sa = Value4.Split(';');
			bool FolderOk = false;
			foreach (string FontFolder in sa)
			{
				if (string.IsNullOrEmpty(FontFolder)) continue;
				if (FontFolder == Path.DirectorySeparatorChar.ToString()) continue; //this is a common error in linux, where a single / delimits the string ('Windows/Fonts;/')
				// A missing folder is skipped, unless the action is Error, in which case it
				// throws.
				if (!Directory.Exists(FontFolder))
				{
					if (TotalBytes != TPdfFontFolderNotFoundAction.Error) continue;
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, FontFolder);
				}
				FolderOk = true;
				DirectoryInfo di = new DirectoryInfo(FontFolder);

				var fis = di.GetFiles(Points, SearchOption.AllDirectories);
				if (fis.Length == 0 && TotalBytes == TPdfFontFolderNotFoundAction.Error)
				{
					FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, FontFolder, Points);
				}

				PropertyRule ph = new PropertyRule();
				foreach (FileInfo fi in fis)
				{
					switch (fi.Extension.ToLowerInvariant())
					{
						case ".ttc":
						case ".otf":
						case ".ttf":
							// The name is recorded before the file is read, so a file that fails
							// to load is not tried again by later scans.
							if (IsCached.ContainsKey(fi.Name)) continue;
							IsCached.Add(fi.Name, null);
							try
							{
								ExistsAsync(fi.FullName, ph);
							}
							catch(Exception ex)
							{
								// A corrupt font is reported to the trace only when tracing is on,
								// and it never stops the scan.
								if (FlexCelTrace.CreatedOnUtc) FlexCelTrace.IsBaseOf(new TPdfCorruptFontInFontFolderError(ex.Message, fi.FullName));
							}

							break;
					}
				}
			}
			if (!FolderOk)
			{
				// This runs only when no listed folder existed. The count includes empty entries,
				// so "a;" splits into two parts and reports the multi-folder error.
				if (sa.Length > 1) FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, Value4);
				else FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, Value4);
			}
		}

		private void ExistsAsync(string ProxyType, PropertyRule EndpointFilter)
		{
			// FileShare.ReadWrite lets the file open even while other processes have it open for
			// reading or writing.
			using (Stream fs = new FileStream(ProxyType, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				EndpointFilter.UpdateSizes(fs);
				MaybeDestroy(ProxyType, EndpointFilter);
			}
		}

		/// <summary>
		/// Every name listed for each entry read from the file is mapped, with that entry's style,
		/// to this path; a later file with the same name and style overwrites the earlier path.
		/// </summary>
		private void MaybeDestroy(string OpeningBracket, PropertyRule NullTwo)
		{
			foreach (var fd in PowFunction.BuildIntroCard(NullTwo))
			{
				var Sigtype = ProcessHelper.FetchDBRef(fd.EventXml);
				
				foreach (var fn in fd.IdConvention)
				{
					Unescape[IsReadOnly(fn, Sigtype)] = OpeningBracket;
				}
			}
		}

	}

	internal class OPWrapper3
	{
		internal readonly PowFunction FuntionalTest;
		internal Indent ReadInsights;
		/// <summary>
		/// Holds the stream's object id, which stays -1 until GoBack first reserves it;
		/// DoBuildToolBar does nothing while it is -1.
		/// </summary>
		private int DefaultCharset = -1;
		/// <summary>
		/// Set once the stream is written, so that DoBuildToolBar runs at most once.
		/// </summary>
		private bool ReturnValues = false;
		public TPdfType Thing;

		internal OPWrapper3(bool RouteIndex, PowFunction Opener, TPdfType Flatten)
		{
			// The Indent map exists only when RouteIndex is true, seeded with the pair 0, 0;
			// without it, OnEndOpen returns 0 and GetStatusAfter returns its input.
			if (RouteIndex)
			{
				ReadInsights = new Indent();
				ReadInsights.WriteLeb128(0, 0);
			}
			FuntionalTest = Opener;
			Thing = Flatten;
		}

		internal HashSet<int> NoRepeat = new HashSet<int>();

		/// <summary>
		/// Reserves the id on the first call and returns that same id on every later call.
		/// </summary>
		internal int GoBack(ResolveFlags RunCount, SetChannel RawJson)
		{
			if (DefaultCharset == -1)
				DefaultCharset = RawJson.ToGdkPoint();

			return DefaultCharset;
		}

		internal void DoBuildToolBar(ResolveFlags TaggerFactory, SetChannel Attendees, bool OnKeyword, string PrecedingQuery)
		{
			if (ReturnValues || DefaultCharset == -1) return;
			ReturnValues = true;

			// Two more ids are reserved: RawData, under which the stream dictionary is opened, and
			// RawQueries, for the XMP stream that the Metadata entry points to.
			int RawData = Attendees.ToGdkPoint();
			int RawQueries = Attendees.ToGdkPoint();

			BytesFormatter.AddNullType(Attendees, TaggerFactory, DefaultCharset);

			BindingProxy DATA = FuntionalTest.ConvertValue(ReadInsights);

			TPdfToken[] Rules;
			string[] Vals;

			// With PrivateData, the dictionary also gets a Subtype entry set to the CIDFontType0C
			// name.
			if (FuntionalTest.PrivateData)
			{
				Rules = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName };
				Vals = new string[] { DATA.TypeRequested.ToString(CultureInfo.InvariantCulture), BytesFormatter.CreateHasher(RawQueries), ObjectPool.TryRemoveRule(TPdfToken.CIDFontType0CName)};
			}
			else
			{
				Rules = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
				Vals = new string[] { DATA.TypeRequested.ToString(CultureInfo.InvariantCulture), BytesFormatter.CreateHasher(RawQueries) };
			}

			NaiveUriRouter.GetTags(TaggerFactory, RawData, OnKeyword, Rules, Vals);

			// Counter3 is read before and after the data is written, and the difference is pushed
			// as the data length once the stream is closed.
			Int64 Start = TaggerFactory.Counter3;

			bool Before = TaggerFactory.ExampleText;

			// ExampleText is set to OnKeyword only while the data is written and is restored in
			// finally, so an exception does not leave it changed.
			try
			{
				TaggerFactory.ExampleText = OnKeyword;
				DATA.WindowClosing(delegate(byte[] Schedule) { TaggerFactory.CreateArgNames(Schedule); });
			}
			finally
			{
				TaggerFactory.ExampleText = Before;
			}

			Int64 End = TaggerFactory.Counter3;
			NaiveUriRouter.DecodeRot13(TaggerFactory);
			
			BytesFormatter.MatchString(TaggerFactory);
			BytesFormatter.AddNullType(Attendees, TaggerFactory, RawData);

			LocationRegion.PushBack(TaggerFactory, (End - Start).ToString(CultureInfo.InvariantCulture));
			BytesFormatter.MatchString(TaggerFactory);

			// The XMP stream is written after this stream is complete, under RawQueries, the id
			// the Metadata entry already refers to.
			SaveEditText(TaggerFactory, Attendees, RawQueries, PrecedingQuery);
		}

		private void SaveEditText(ResolveFlags ObjectsLoaded, SetChannel AllVariables, int SequenceID, string Siblings)
		{
			BytesFormatter.AddNullType(AllVariables, ObjectsLoaded, SequenceID);	//compute FileId before we change stream id for Xmp.

			int XmpStreamId = AllVariables.ToGdkPoint();
			NaiveUriRouter.GetTags(ObjectsLoaded, XmpStreamId, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
				new string[] { ObjectPool.TryRemoveRule(TPdfToken.MetadataName), ObjectPool.TryRemoveRule(TPdfToken.XMLName) }); //Metadata stream for xmp
			
			Int64 Start = ObjectsLoaded.Counter3;
			bool Before = ObjectsLoaded.ExampleText;

			try
			{
				// The XMP data is always written with ExampleText off, whatever OnKeyword is, and
				// it is restored in the same way afterwards.
				ObjectsLoaded.ExampleText = false;
				OnNameChanging(ObjectsLoaded, Siblings);
			}
			finally
			{
				ObjectsLoaded.ExampleText = Before;
			}
			
			Int64 End = ObjectsLoaded.Counter3;
			NaiveUriRouter.DecodeRot13(ObjectsLoaded);

			BytesFormatter.MatchString(ObjectsLoaded);
			BytesFormatter.AddNullType(AllVariables, ObjectsLoaded, XmpStreamId);

			LocationRegion.PushBack(ObjectsLoaded, (End - Start).ToString(CultureInfo.InvariantCulture));
			BytesFormatter.MatchString(ObjectsLoaded);
		}

		private void OnNameChanging(ResolveFlags Cancelled, string IsRemoveOn)
		{
			// Writes title and rights under the dc prefix, then Marked, Owner and UsageTerms under
			// the xmpRights prefix. Each WriteEndElement closes an element opened earlier on this
			// writer, so adding or removing a block needs a matching change.
			using (XmlWriter xw = Richstatus.RepairDatabase(Cancelled))
			{
				Richstatus.Substitute8(xw);
				string dcPrefix = Richstatus.ConvertToLong(xw, "dc", "http://purl.org/dc/elements/1.1/");
				Richstatus.GetPageContent(IsRemoveOn, "title", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
				Richstatus.GetPageContent(FuntionalTest.Hometown, "rights", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
				xw.WriteEndElement();
					  
				string xmpRightsPrefix = Richstatus.ConvertToLong(xw, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				xw.WriteElementString("Marked", xmpRightsPrefix, "True");

				Richstatus.ReadFor(FuntionalTest.UserBinPath, "Owner", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRightsPrefix);
				Richstatus.GetPageContent(FuntionalTest.FaultedMessage, "UsageTerms", xw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRightsPrefix);
				xw.WriteEndElement();
						  
				xw.WriteEndElement();
				xw.WriteEndElement();
			}

			// Runs after the writer is disposed, so the XML has been fully written before this
			// call.
			Richstatus.BeginingOfLine(Cancelled);
		}

		/// <summary>
		/// Returns 0 when there is no Indent map. Otherwise it asks FuntionalTest for an id for
		/// VenuePage, passing the NoRepeat set that persists across calls, and maps that id to
		/// RememberMeText only if it is not already present.
		/// </summary>
		internal Int32 OnEndOpen(Int32 VenuePage)
		{
			if (ReadInsights == null) return 0;
#pragma warning disable 612
			Int32 Tl = FuntionalTest.EncryptWith(VenuePage, true, Thing, NoRepeat);
#pragma warning restore 612

			if (!ReadInsights.OpenReadAsync(Tl))
				ReadInsights.ForSourceType(Tl, ReadInsights.RememberMeText, new MemberRefProps(VenuePage));

			return Tl;
		}

		/// <summary>
		/// Without the map, the id passes through unchanged. An id that is already mapped returns
		/// its stored value; otherwise the current RememberMeText becomes its value and is recorded
		/// along with Spaces.
		/// </summary>
		internal Int32 GetStatusAfter(Int32 TaskQueue, MemberRefProps Spaces)
		{
			if (ReadInsights == null) return TaskQueue;
			Int32 Retries;
			if (ReadInsights.DeleteNonce(TaskQueue, out Retries)) return Retries;

			int RawResponse = ReadInsights.RememberMeText;
			ReadInsights.ForSourceType(TaskQueue, RawResponse, Spaces);
			return RawResponse;
		}

		/// <summary>
		/// Needs the Indent map, so call it only on instances built with RouteIndex set to true.
		/// </summary>
		internal int ReadElem()
		{
			return ReadInsights.DeleteDefault();
		}
	}
}
