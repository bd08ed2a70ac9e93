/*
 * Finds and caches font data for PDF output, then writes the font descriptor, the font file stream
 * with its metadata and XMP packet, and an optional CIDSet stream. EnumerableEx.CenterViewOn gets
 * font bytes through CtorNullString and returns one CacheHit per font key and flag, reusing it on
 * later calls. CtorNullString tries a static table cache, then a font-data event, then a folder
 * search. A CacheHit holds the parsed CV_methodprop and reserves the font file's object number
 * lazily in GdkColorAlpha. It writes that file at most once in EmptyValueTest. ATransientMap
 * subclasses take the CacheHit's data by reference, and their AddOrdered writes the descriptor
 * before asking the CacheHit and WrapWith to write their streams.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Dictionary of EdgeDetectData keyed by string, with an extra list TheObject that stays null
	/// until GetKeyForItem is called.
	/// </summary>
	internal sealed class HashSetList:Dictionary<string, EdgeDetectData>
	{
		public HashSetList():base()
		{
		}

		/// <summary>
		/// Replaces TheObject with a new empty list on each call, dropping any earlier contents.
		/// </summary>
		internal void GetKeyForItem()
		{
			TheObject = new List<string>();
		}


		#region DataMembers
		internal List<string> TheObject;
		#endregion
	}

	/// <summary>
	/// Per-font state shared by every ATransientMap built from it: the parsed font
	/// (ErrorException), the set handed to FlattenImage (Complete) and the reserved font file
	/// object number, so the font file is written once however many descriptors point to it.
	/// </summary>
	internal class CacheHit
	{
		#region DataMembers
		/// <summary>
		/// Object number of the font file; -1 until GdkColorAlpha reserves it.
		/// </summary>
		int TowOrig;
		/// <summary>
		/// Set once EmptyValueTest has written; later calls return at once.
		/// </summary>
		bool Committed;
		#endregion

		#region Construction
		internal CacheHit(bool EmbedInXMP, CV_methodprop TestComponentName, TPdfType ForALink)
		{
			TowOrig = -1;
			// NextId exists only when EmbedInXMP is true; without it GetFieldNames returns 0,
			// SessionEnded returns docPos unchanged and RefreshHandler throws.
			if (EmbedInXMP)
			{
                this.NextId = new CV_VTS_desc();
                NextId.TestEndOfFile(0, 0);
			}
			
			this.ErrorException = TestComponentName;
            EachCommitHas = ForALink;
			Committed = false;
		}
		#endregion



		/// <summary>
		/// Reserves the number through Redefine on the first call and returns the same value
		/// afterwards, so every descriptor sharing this CacheHit refers to one font file object.
		/// </summary>
		internal int GdkColorAlpha(ModuleWriter triggerProperty, ActivityDay BooleanValueOverload)
		{
			if (TowOrig == -1) TowOrig = BooleanValueOverload.Redefine();
			return TowOrig;
		}

		internal void EmptyValueTest(ModuleWriter SnippetFormat, ActivityDay OriRIG, bool secondItem, string ProfileThumbnailURI)
		{
			// Returns without writing when the number was never reserved, as happens when
			// AddOrdered runs with secondItem false and nothing else has called GdkColorAlpha.
			if (Committed || TowOrig == -1) return;
			
			Committed = true; //Only 1 commit per cachehit.
			// Two further numbers: startLength, for the stream length written after the bytes, and
			// posChar, for the metadata object that ValidateChange fills.
			int startLength = OriRIG.Redefine();

			int posChar = OriRIG.Redefine();

			LogRecordType.InSearch1(OriRIG, SnippetFormat, TowOrig);

			TChunkByteArray metadata = this.ErrorException.TryCacheChunk(NextId);

			TPdfToken[] Names;
			string[] Vals;
			// When Descrption is set the dictionary also gets Subtype CIDFontType0C; both variants
			// store the raw chunk length as Length1 and reference posChar as Metadata.
			if (this.ErrorException.Descrption)
			{
				Names = new TPdfToken[] {TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName};
				Vals = new string[] {metadata.Length.ToString(System.Globalization.CultureInfo.InvariantCulture),  LogRecordType.RemoveBuffer2(posChar), TPdfTokens.GetString(TPdfToken.CIDFontType0CName)};
			}
			else
			{
				Names = new TPdfToken[] {TPdfToken.Length1Name, TPdfToken.MetadataName};
				Vals = new string[] {metadata.Length.ToString(System.Globalization.CultureInfo.InvariantCulture),  LogRecordType.RemoveBuffer2(posChar)};
			}

			// CloseClick gets startLength now because the written size is only known after the
			// bytes go out; that object is filled in further down.
			CheckIdWindow.CloseClick(SnippetFormat, startLength, secondItem, Names, Vals);

			// Mscorlib is read before and after writing, so the difference is the count of bytes
			// actually emitted; that count, not the Length1 value above, goes into startLength.
			long start = SnippetFormat.Mscorlib;
			bool origComp = SnippetFormat.ParameterTypes;
			// ParameterTypes is switched to secondItem only for these chunks and restored in
			// finally, so a throwing write does not leave the writer changed.
			try
			{
				SnippetFormat.ParameterTypes = secondItem;
				metadata.Walk(delegate(byte[] chunk) {SnippetFormat.TestSort(chunk);});
			}
			finally
			{
				SnippetFormat.ParameterTypes = origComp;
			}
			long after = SnippetFormat.Mscorlib;

			CheckIdWindow.CreateView(SnippetFormat);
			LogRecordType.TestInt64RefId(SnippetFormat);

			// Writes the measured byte count as an invariant-culture number into the object
			// reserved as startLength; 48213 bytes give the text 48213.
			LogRecordType.InSearch1(OriRIG, SnippetFormat, startLength);
			ListComparer.UpdateRelease(SnippetFormat, (after - start).ToString(System.Globalization.CultureInfo.InvariantCulture));
			LogRecordType.TestInt64RefId(SnippetFormat);

            // The metadata object posChar is written only after the font file object is complete.
            ValidateChange(SnippetFormat, OriRIG, posChar, ProfileThumbnailURI);
		}

        /// <summary>
        /// Writes the metadata object posChar: a dictionary with Type Metadata and Subtype XML
        /// whose stream is the XMP packet. It uses the same reserve-length, write, then fill-length
        /// pattern as EmptyValueTest.
        /// </summary>
        private void ValidateChange(ModuleWriter triggerProperty, ActivityDay OriRIG, int posChar, string ProfileThumbnailURI)
        {
            LogRecordType.InSearch1(OriRIG, triggerProperty, posChar);
            int startXmp = OriRIG.Redefine();

			CheckIdWindow.CloseClick(triggerProperty, startXmp, false, new TPdfToken[] {TPdfToken.TypeName, TPdfToken.SubtypeName}, new string[] {TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName)});
            long start = triggerProperty.Mscorlib;
            bool origComp = triggerProperty.ParameterTypes;
            try
            {
                // This stream is always written with ParameterTypes false, whatever the caller's
                // setting; the previous value comes back in finally.
                triggerProperty.ParameterTypes = false;
                WriteXmp(triggerProperty, ProfileThumbnailURI);
            }
            finally
            {
                triggerProperty.ParameterTypes = origComp;
            }
            long after = triggerProperty.Mscorlib;


            CheckIdWindow.CreateView(triggerProperty);
            LogRecordType.TestInt64RefId(triggerProperty);

            LogRecordType.InSearch1(OriRIG, triggerProperty, startXmp);
            ListComparer.UpdateRelease(triggerProperty, (after - start).ToString(System.Globalization.CultureInfo.InvariantCulture));
            LogRecordType.TestInt64RefId(triggerProperty);
        }



        /// <summary>
        /// Writes dc title (ProfileThumbnailURI) and rights, then xmpRights Marked, Owner and
        /// UsageTerms from the parsed font, closing dc, xmpRights, Description and rdf in that
        /// order. Disjunction runs only after the using block has disposed the XmlWriter.
        /// </summary>
        private void WriteXmp(ModuleWriter destDoc, string ProfileThumbnailURI)
        {
            using (System.Xml.XmlWriter w = OpenCommand.RaiseError(destDoc))
            {
                OpenCommand.FileOpen(w);
                string dc = OpenCommand.TestBinary(w, "dc", "http://purl.org/dc/elements/1.1/");

                OpenCommand.OpenViewStream(ProfileThumbnailURI, "title", w, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
                OpenCommand.OpenViewStream(this.ErrorException.CurrentState, "rights", w, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dc);
                w.WriteEndElement(); //dc

                string xmpRights = OpenCommand.TestBinary(w, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
                w.WriteElementString("Marked", xmpRights, "True");
                OpenCommand.AsStringValue(this.ErrorException.RawUrl, "Owner", w, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
                OpenCommand.OpenViewStream(this.ErrorException.ShowSelection, "UsageTerms", w, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRights);
                w.WriteEndElement(); //xmpRights
                
                w.WriteEndElement(); //Description
                w.WriteEndElement(); //rdf
            }
            OpenCommand.Disjunction(destDoc);
        }

		/// <summary>
		/// Returns FlattenImage's result for prec. The first time NextId sees that result, it
		/// records it against NextId.BooleanValue with prec wrapped in an ImportFixture. With no
		/// NextId it returns 0 without calling FlattenImage.
		/// </summary>
		internal int GetFieldNames(int prec)
		{
			if (NextId == null) return 0;

            int retLines = ErrorException.FlattenImage(prec, true, EachCommitHas, Complete);
			if (!NextId.MatchLastAndBr(retLines))
			{
				NextId.CollectTitle(retLines, NextId.BooleanValue, new ImportFixture(prec));
			}
			return retLines;
		}

		/// <summary>
		/// Returns the value NextId already holds for docPos. Otherwise it takes the current
		/// NextId.BooleanValue, records docPos against it with otherFont and returns it.
		/// </summary>
		internal int SessionEnded(int docPos, ImportFixture otherFont)
		{
			if (NextId == null) return docPos;

			int ch;
			if (NextId.GuessHintType(docPos, out ch))
			{
				return ch;
			}

			int ret = NextId.BooleanValue;
			NextId.CollectTitle(docPos, ret, otherFont);
			return ret;
		}

		/// <summary>
		/// Valid only for CacheHits built with EmbedInXMP true; any other CacheHit throws
		/// ErrInternal.
		/// </summary>
		internal int RefreshHandler()
		{
			if (this.NextId == null) FlxMessages.ThrowException(FlxErr.ErrInternal);

			return this.NextId.ListSections();
		}

		#region DataMembers

		/// <summary>
		/// Passed by reference to FlattenImage and to every ATransientMap as NullableOf, so all of
		/// them work on one set.
		/// </summary>
		internal HashSet<int> Complete = new HashSet<int>();
		internal CV_VTS_desc NextId;
		internal readonly CV_methodprop ErrorException;
		public TPdfType EachCommitHas;
        #endregion
    }

   

    /// <summary>
    /// Caches one CacheHit per font key and flag value; the static members below are shared by all
    /// instances.
    /// </summary>
    internal sealed class EnumerableEx : System.Collections.Generic.Dictionary<string, CacheHit>
    {
        /// <summary>
        /// Set when reading the system Fonts folder throws SecurityException, so later calls skip
        /// that lookup from then on.
        /// </summary>
        static bool reverseEnum = false;
        /// <summary>
        /// Set when reading LocalApplicationData throws SecurityException, so the per-user folder
        /// is skipped from then on.
        /// </summary>
        static bool validFG = false;
        /// <summary>
        /// Static cache of font table data keyed by GenericUri(name, style), used only for fonts
        /// that expose TTF tables; every access holds the lock object all.
        /// </summary>
        static readonly Dictionary<string, TChunkByteArray> OtherDest = new Dictionary<string, TChunkByteArray>();
        static readonly object all = new object();

		/// <summary>
		/// Parses the font on every call, even when a cached CacheHit is then returned. LogTest
		/// gets the styles asked for but missing from the font's own flags: Bold+Italic asked of a
		/// font whose flags give Italic yields Bold.
		/// </summary>
		public CacheHit CenterViewOn(FlexCel.Core.TUIFont IdSelector, MockPipelines  PdfProp6, bool EventCategory, TPdfType Network, out FlexCel.Core.TUIFontStyle LogTest)
		{
			CacheHit res;

			CV_methodprop Info = new CV_methodprop(new TFontDataReader(CtorNullString(IdSelector, PdfProp6)), IdSelector.Name);

			LogTest = FlexCel.Core.TUIFontStyle.Regular;
			FlexCel.Core.TUIFontStyle fontStyle = FileAsset.TryRequireSsl(Info.IsInMemberBody);

			if (IdSelector.Italic && (fontStyle & FlexCel.Core.TUIFontStyle.Italic) == 0)
				LogTest = LogTest | FlexCel.Core.TUIFontStyle.Italic;

			if (IdSelector.Bold && (fontStyle & FlexCel.Core.TUIFontStyle.Bold) == 0)
				LogTest = LogTest | FlexCel.Core.TUIFontStyle.Bold;

			string key = Info.YesterdayLower;
			// The 1 or 0 prefix keeps CacheHits for EventCategory true and false apart, because
			// only the true ones have NextId.
			if (EventCategory) key = "1" + key; else key = "0" + key;
			if (TryGetValue(key, out res)) return res;

			res = new CacheHit(EventCategory, Info, Network);
			this[key] = res;

			return res;
		}

		/// <summary>
		/// Key is the name plus one char per style bit, bold first: Bold only on name N gives N,
		/// \x1, \x0.
		/// </summary>
		private static string GenericUri(string ParentSpaceId, FlexCel.Core.TUIFontStyle PreComments)
		{
			string res = ParentSpaceId;
			if ((PreComments & FlexCel.Core.TUIFontStyle.Bold) != 0) res += "\x1"; else res += "\x0";
			if ((PreComments & FlexCel.Core.TUIFontStyle.Italic) != 0) res += "\x1"; else res += "\x0";

			return res;
		}

		/// <summary>
		/// Finds font bytes in order. First comes the static table cache for fonts with TTF tables,
		/// unless ForcePdfFontsFromDisk is set. Next is GetFontDataEventArgs when AddAssembly is
		/// true and the handler sets Applied. Last is a folder search, which throws ErrFontNotFound
		/// when it returns empty data.
		/// </summary>
		private static TChunkByteArray CtorNullString(FlexCel.Core.TUIFont IdHack, MockPipelines AllPlans)
		{
            if (IdHack.SupportsTTFTables() && !FlexCel.Core.FlexCelConfig.ForcePdfFontsFromDisk)
			{

				string refLogMsg = GenericUri(IdHack.Name, IdHack.Style);

				TChunkByteArray lhsColors;

                lock (all)
				{
					if (OtherDest.TryGetValue(refLogMsg, out lhsColors))
					{
						return lhsColors;
					}

					lhsColors = CV_methodprop.GetMappings(delegate(uint Nickname) { return IdHack.GetTTFTable(Nickname); }, IdHack.Name);
					// The whole cache is dropped when full rather than trimmed; the check runs
					// before Add, so it holds at most MaxFontsToCache + 1 entries, 11 with a limit
					// of 10.
					if (OtherDest.Count > FlexCel.Core.FlexCelConfig.MaxFontsToCache)
					{
						OtherDest.Clear();
					}
					OtherDest.Add(refLogMsg, lhsColors);
				}

				return lhsColors;
			}

            if (AllPlans.AddAssembly())
			{
				GetFontDataEventArgs f = new GetFontDataEventArgs(IdHack);
				AllPlans.ReadAsDecimal(f);
				if (f.Applied)
				{
					return new TChunkByteArray(f.FontData);
				}
			}

			//If not found, we try on the local folders
			string Folders = "";

			try
			{
				string SystemFolders = "";
				if(!reverseEnum)
				{
					SystemFolders = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts);
				}

				if (!string.IsNullOrEmpty(SystemFolders) && System.IO.Directory.Exists(SystemFolders))
				{
					Folders = SystemFolders;
				}
			}
			catch(System.Security.SecurityException)
			{
				reverseEnum = true;
				Folders = "";
			}

			// The per-user folder is LocalApplicationData plus UserFontFolder, appended after the
			// system folder with a semicolon when both exist.
			try
			{
				string UserFonts = "";
				if(!validFG)
				{
					UserFonts = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
					if (!string.IsNullOrEmpty(UserFonts))
					{
						UserFonts = System.IO.Path.Combine(UserFonts, TPdfTokens.GetString(TPdfToken.UserFontFolder));
					}
				}

				if (!string.IsNullOrEmpty(UserFonts) && System.IO.Directory.Exists(UserFonts))
				{
					if (string.IsNullOrEmpty(Folders))
					{
						Folders = UserFonts;
					}
					else
					{
						Folders = Folders + ";" + UserFonts;
					}
				}
			}
			catch (System.Security.SecurityException)
			{
				validFG = true;
			}

            if (AllPlans.KeyEquals())
			{
				// The folder event can replace the whole list; an empty result falls through to
				// the defaults below.
				GetFontFolderEventArgs f2 = new GetFontFolderEventArgs(IdHack, Folders);
				AllPlans.SystemType(f2);
				if (f2.Applied) Folders = f2.FontPath;
			}

			// Last resort is LinuxFontFolder if it exists, otherwise FontFolder next to the
			// assembly returned by GetFlexCelAssembly.
			if (string.IsNullOrEmpty(Folders))
			{
				if (System.IO.Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
				{
					Folders = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
				}
				else
				{
					Folders = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().Location), TPdfTokens.GetString(TPdfToken.FontFolder));
				}
			}

			if (!string.IsNullOrEmpty(Folders) && !Folders.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && Folders[Folders.Length-1] != System.IO.Path.DirectorySeparatorChar)
					Folders = DoDecompile(Folders);

            TChunkByteArray retVal = JObject.UsesFormatter(IdHack, Folders, AllPlans.AllowOverflow);
			if (retVal.Length == 0)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, IdHack.Name);
			}

			return retVal;
		}

		/// <summary>
		/// Drops empty entries and adds a directory separator to each entry lacking one, except
		/// entries starting with the AssetId token; with '/' as separator, a;;b/ becomes a/;b/.
		/// </summary>
		private static string DoDecompile(string Assets) 
		{
			System.Text.StringBuilder Result = new System.Text.StringBuilder();
			string[] Locale = Assets.Split(';');

			bool IndxI = true;
            foreach (string aLocale in Locale)
			{
				if (!string.IsNullOrEmpty(aLocale))
				{
					if (!IndxI) Result.Append(';');
					IndxI = false;
					Result.Append(aLocale);
					if (!aLocale.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && aLocale[aLocale.Length - 1] != System.IO.Path.DirectorySeparatorChar)
						Result.Append(System.IO.Path.DirectorySeparatorChar);
				}
			}
			return Result.ToString();
		}
	}

    /// <summary>
    /// Base for font types built on a CacheHit: it holds the CacheHit's parsed font and set by
    /// reference, scales metrics to 1000 units and writes the font descriptor, the shared font file
    /// and an optional CIDSet. Subclasses supply the GenTypedArg bytes and the EmitReadField text.
    /// </summary>
    internal abstract class ATransientMap : EdgeDetectData
	{
        [Borrower]
        protected CV_methodprop InstanceId;
        [Borrower]
        protected HashSet<int> NullableOf;
        [Borrower]
        protected CacheHit ASCENDING;
        protected bool DefaultExpr;
        protected FlexCel.Core.TUIFontStyle WebRequest;

        public abstract byte[] GenTypedArg();

        protected abstract byte[] EmitReadField(string preferenceToken, int AssetIdentity, int OldValue);
        /// <summary>
        /// Takes references, not copies, from IdOffsetSeconds, so every subclass built on one
        /// CacheHit shares its parsed font, set and font file state.
        /// </summary>
        protected ATransientMap(FlexCel.Core.TUIFont StatusFile, int originalVal, bool ColumnStrProp4, bool NewAtValue, CacheHit IdOffsetSeconds, FlexCel.Core.TUIFontStyle isingle, Substitute initConfig)
			: base(StatusFile, originalVal, NewAtValue, initConfig)
		{
			this.DefaultExpr = ColumnStrProp4;
			this.ASCENDING = IdOffsetSeconds;
			this.InstanceId = IdOffsetSeconds.ErrorException;
            this.NullableOf = IdOffsetSeconds.Complete;
			this.ColumnStrProp3 =  IdOffsetSeconds.EachCommitHas;
			this.WebRequest = isingle;
		}

		/// <summary>
		/// Reports the style given at construction, not the font's own.
		/// </summary>
		protected override FlexCel.Core.TUIFontStyle String3 
		{
			get
			{
				return WebRequest;
			}
		}

		#region Properties
        #region Delegated TInternalFont/CV_SU_methodprop
        /// <summary>
        /// False when InstanceId is null; AddOrdered needs this or NumberReturned to be true.
        /// </summary>
        public bool ThirdItem
        {
            get { return InstanceId != null && InstanceId.Descrption; }
        }

        public bool NumberReturned
        {
            get { return InstanceId != null && InstanceId.ReplicaSetName; }
        }
        #endregion
		#endregion

		/// <summary>
		/// Builds the FontName value: a slash, then a style tag only when both flags are true (the
		/// &amp; evaluates both sides), then the name from SuperClassMap.
		/// </summary>
		protected string ConfirmtName(bool EqualsKeyword, bool TryMeth)
		{
			string resp = "/";
			if(TryMeth&EqualsKeyword)resp+= UrlFor();
            resp += MvxDebugTrace.Reformat(this.InstanceId.SuperClassMap);
 
			return resp;
		}

		/// <summary>
		/// Bold+Italic gives ABGVBI+, Italic alone ABGVAI+, Bold alone ABGVAB+, neither ABGVAA+.
		/// </summary>
		private string UrlFor()
		{
			if((this.WebRequest&FlexCel.Core.TUIFontStyle.Italic)!=0)
			{
				if((this.WebRequest&FlexCel.Core.TUIFontStyle.Bold)!=0)
				{
					return "ABGVBI+";
				}
				else
				{
					return "ABGVAI+";
				}
			}
			else
			{
				if((this.WebRequest&FlexCel.Core.TUIFontStyle.Bold)!=0)
				{
					return "ABGVAB+";
				}
				else
				{
					return "ABGVAA+";
				}
			}
		}

		/// <summary>
		/// These metric overrides each scale a font value by 1000/HttpResponse; with HttpResponse
		/// 2048, a value of 1536 gives 750.
		/// </summary>
		public override double TryWithKey()
		{
			return this.InstanceId.IsLarge*1000/InstanceId.HttpResponse;
		}
		public override double ShowAll()
		{
			return InstanceId.SymDocuments*1000/InstanceId.HttpResponse;
		}
		public override double VariableCurly()
		{
			return InstanceId.TopIntentScore*1000/InstanceId.HttpResponse;
		}
		public override double ToBigInt()
		{
			return InstanceId.ProcessedItems*1000/InstanceId.HttpResponse;
		}

        public override double GetRawValue()
        {
            return InstanceId.BundleState*1000 / InstanceId.HttpResponse;
        }

        public override double FlushTests()
        {
            return InstanceId.ApiVersion*1000 / InstanceId.HttpResponse;
        }

        public override double InsertCalendar()
        {
            return InstanceId.AllowDocking*1000 / InstanceId.HttpResponse;
        }
        
        /// <summary>
        /// Writes the font descriptor at contIndex. With secondItem it references the font file at
        /// the number GdkColorAlpha reserves: FontFile3 when ThirdItem, else FontFile2. With
        /// ProfileCustomURI as well, it also references a CIDSet at iFont. EmptyValueTest then
        /// writes the font file unless an earlier descriptor already did, and WrapWith writes the
        /// CIDSet with its length object trailor.
        /// </summary>
        protected void AddOrdered(ModuleWriter mainDoc, int contIndex, int iFont, int trailor, ActivityDay posIndex, bool secondItem, bool ProfileCustomURI)
        {
            if (!ThirdItem && !NumberReturned)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, InvalidSlug);
            }

            LogRecordType.InSearch1(posIndex, mainDoc, contIndex);
            DefaultSource.Invert(mainDoc);
            DefaultSource.TestOneMinute(mainDoc, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            DefaultSource.InitResolver(mainDoc, TPdfToken.FontNameName, ConfirmtName(secondItem, ProfileCustomURI));
            string fontBBox = TPdfTokens.GetString(TPdfToken.OpenArray) + InstanceId.Center.OnInlineSByte(InstanceId.HttpResponse) + TPdfTokens.GetString(TPdfToken.CloseArray);
            DefaultSource.InitResolver(mainDoc, TPdfToken.FontBBoxName, fontBBox);
            // Ascent, Descent and CapHeight use the same 1000/HttpResponse scaling and are rounded
            // to integers; StemV is a fixed 80.
            DefaultSource.CloneAndSet(mainDoc, TPdfToken.FontAscentName, (int)Math.Round(InstanceId.SymDocuments * 1000 / InstanceId.HttpResponse));
            DefaultSource.CloneAndSet(mainDoc, TPdfToken.FontDescentName, (int)Math.Round(InstanceId.TopIntentScore * 1000 / InstanceId.HttpResponse));
            DefaultSource.CloneAndSet(mainDoc, TPdfToken.CapHeightName, (int)Math.Round(InstanceId.Selectors * 1000 / InstanceId.HttpResponse));
            DefaultSource.InitResolver(mainDoc, TPdfToken.ItalicAngleName, OtherDest.OnPromptAsync(InstanceId.HasPInvokeInfo));
            DefaultSource.CloneAndSet(mainDoc, TPdfToken.StemVName, 80);
            DefaultSource.CloneAndSet(mainDoc, TPdfToken.FlagsName, InstanceId.IsInMemberBody);
            if (secondItem)
            {
                TPdfToken name = ThirdItem ? TPdfToken.FontFile3Name : TPdfToken.FontFile2Name;
                DefaultSource.InitResolver(mainDoc, name, LogRecordType.RemoveBuffer2(ASCENDING.GdkColorAlpha(mainDoc, posIndex)));

                if (ProfileCustomURI)
                {
                    //Subset
                    DefaultSource.InitResolver(mainDoc, TPdfToken.CIDSetName, LogRecordType.RemoveBuffer2(iFont));
                }
            }

            DefaultSource.ProcessSend(mainDoc);
            LogRecordType.TestInt64RefId(mainDoc);

            // Runs even when secondItem is false; it writes nothing then unless the font file
            // number was reserved elsewhere.
            ASCENDING.EmptyValueTest(mainDoc, posIndex, DefaultExpr, ConfirmtName(secondItem, ProfileCustomURI));

            if (secondItem && ProfileCustomURI)
            {
                WrapWith(mainDoc, posIndex, iFont, trailor);
            }
        }

		/// <summary>
		/// Writes the GenTypedArg bytes as the stream at styleWithoutBlock, then their emitted size
		/// into methodParameterInvalid. ParameterTypes is set from DefaultExpr for the write and
		/// restored in finally.
		/// </summary>
		public void WrapWith(ModuleWriter mainDoc, ActivityDay destPos, int styleWithoutBlock, int methodParameterInvalid)
		{
            byte[] fontBytes = this.GenTypedArg();

			LogRecordType.InSearch1(destPos, mainDoc, styleWithoutBlock);
			CheckIdWindow.GetChain(mainDoc, methodParameterInvalid, DefaultExpr);
			long start = mainDoc.Mscorlib;
			bool origComp = mainDoc.ParameterTypes;
			try
			{
				mainDoc.ParameterTypes = DefaultExpr;
				mainDoc.TestSort(fontBytes);
			}
			finally
			{
				mainDoc.ParameterTypes = origComp;
			}

			long after = mainDoc.Mscorlib;
			CheckIdWindow.CreateView(mainDoc);
			LogRecordType.TestInt64RefId(mainDoc);

			LogRecordType.InSearch1(destPos, mainDoc, methodParameterInvalid);
			ListComparer.UpdateRelease(mainDoc, (after-start).ToString(System.Globalization.CultureInfo.InvariantCulture));
			LogRecordType.TestInt64RefId(mainDoc);
		}


		#region Overrides
		/// <summary>
		/// Returns the first EdgeDetectData whose font ToUnixTime accepts ClsIdNeeded, checking
		/// this one first and then GetChar(ImageValidatorInfo) with the index raised at each step;
		/// null when the chain runs out.
		/// </summary>
		public override EdgeDetectData SetParamProps(int ClsIdNeeded, int ImageValidatorInfo)
		{
            if (this.InstanceId.ToUnixTime(ClsIdNeeded))
            {
				return this;
			}
            
            EdgeDetectData diskImage = GetChar(ImageValidatorInfo);
            if (diskImage != null)
            {
				return diskImage.SetParamProps(ClsIdNeeded, ImageValidatorInfo + 1);
			}

			return null;
		}

        /// <summary>
        /// With mergeRawQuery and a positive count, splits the CreateCachedFile entries from
        /// branchName into pieces. A cut falls after an entry when the hash of it and the next
        /// entry is in UserAction. Each piece carries its summed AsJson values and the found value
        /// scaled by 1000/HttpResponse. Otherwise one reader covers the whole range.
        /// </summary>
        protected TFChunkReader UpdateAll(SparkleKeys datesNotNullable, int branchName, int CreateCachedFile, bool mergeRawQuery)
        {
            // & binds after >, so this means mergeRawQuery and CreateCachedFile > 0; a count of 0
            // takes the single-reader branch.
            if (mergeRawQuery&CreateCachedFile>0)
            {
                this.InstanceId.AfterInstall();
                TFChunkReader ret = new TFChunkReader();

                int startLine = 0;
                double sumKerning = 0;

                int currTextLines = InstanceId.FlattenImage(datesNotNullable.HandlePackage[branchName], false, ColumnStrProp3, NullableOf);
                 int prevTextLines = 0;

                // Three entries with a hit between entries 0 and 1 give a piece of entry 0, then a
                // final piece of entries 1 and 2 with their summed values.
                for (int i = 1; i < CreateCachedFile; i++)
                {
                    prevTextLines = currTextLines;
                    currTextLines = InstanceId.FlattenImage(datesNotNullable.HandlePackage[branchName + i], false, ColumnStrProp3, NullableOf);
                    sumKerning+=InstanceId.AsJson(prevTextLines);

                    uint lineHash = IgeMacMenu.SetPromptTags(prevTextLines, currTextLines);
                    int hipPos;
                    if (InstanceId.UserAction.TryGetValue(lineHash, out hipPos))
                    {
                        ret.ExpectedOutput.Add(new MONITORINFO(MvxDebugTrace.CheckNaming(EmitReadField(datesNotNullable.HandlePackage, branchName+startLine, i-startLine)), 0, 0, sumKerning, hipPos*1000d/InstanceId.HttpResponse, 0, 0));

                        startLine = i;
                        sumKerning = 0;
                    }
                }

                // The last entry's value is added here because the loop adds only prev; the final
                // piece has 0 where a found value would go.
                sumKerning += InstanceId.AsJson(currTextLines);
                ret.ExpectedOutput.Add(new MONITORINFO(MvxDebugTrace.CheckNaming(EmitReadField(datesNotNullable.HandlePackage, branchName + startLine, CreateCachedFile - startLine)), 0, 0, sumKerning, 0, 0, 0));

                return ret;
            }
            else
            {
                return new TFChunkReader(MvxDebugTrace.CheckNaming(EmitReadField(datesNotNullable.HandlePackage, branchName, CreateCachedFile)), ColumnText(datesNotNullable, mergeRawQuery, branchName, CreateCachedFile));     
            }
        }
		#endregion
	}
}
