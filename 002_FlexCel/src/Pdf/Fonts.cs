/*
 * Finds font files on disk and maps a family name plus bold/italic style to a file path, falling
 * back to other styles when the exact one is missing. It also tracks per-font PDF output state,
 * and chooses which concrete font object to build for a requested font. DailyCalendar rescans
 * folders only when a lookup misses, and throttles repeated scans. ElementType hands out object
 * ids lazily and writes the font stream plus its XMP metadata at most once, only after an id
 * exists. CodeWScope.CreateConstant picks the subclass from the replacement mode, embedding choice
 * and licence flags, and calls itself again with a replacement font when the licence action asks
 * for one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Reflection;
using System.Security.Cryptography;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Dictionary whose string indexer returns null for a missing key instead of throwing, so
	/// callers test the result against null.
	/// </summary>
	internal class Compiler:Dictionary<string, string>
	{
		/// <summary>
		/// A true flag makes keys match without regard to case (ordinal); false keeps ordinal
		/// case-sensitive matching.
		/// </summary>
		internal Compiler(bool InsertSQL):base(InsertSQL ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal){}
		internal string this[string FormsService]
		{
			get
			{
				string Result = null;
				if (TryGetValue(FormsService, out Result))
					return Result;
				return null;
			}
			set
			{
				base[FormsService] = value;
			}
		}
	}

	/// <summary>
	/// Cache from font name and style to font file path, filled by scanning folders on demand.
	/// </summary>
	internal class DailyCalendar
	{
		/// <summary>
		/// Case-insensitive map from the key built by ToLines (name plus two style marker chars) to
		/// the full path of the font file.
		/// </summary>
		private Compiler OnceOnly;
		/// <summary>
		/// Case-sensitive set of file names already processed (values stay null); a file whose name
		/// was seen before is skipped, even in another folder.
		/// </summary>
		private Compiler PackManager;
		//We can't relay on the insertion order, so we need to build a preference list.
		private static readonly TUIFontStyle[] CopyIdElement = new []{TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic};
		private static readonly TUIFontStyle[] ContactsGrid = new []{TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic};
		private static readonly TUIFontStyle[] EXTERN = new []{TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold};
		private static readonly TUIFontStyle[] Section = new []{TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular};

		internal DailyCalendar()
		{
			OnceOnly = new Compiler(true);
			PackManager = new Compiler(false);
		}

        /// <summary>
        /// Builds the lookup key by appending one char for Bold and one for Italic, '\x01' when set
        /// and '\0' when not; e.g. "Arial" with Bold gives "Arial" + '\x01' + '\0'.
        /// </summary>
        private static string ToLines(string OptionalInput, TUIFontStyle Constraints)
        {
			string Result = OptionalInput;
			if ((Constraints & TUIFontStyle.Bold) != 0) Result += '\x01'; else Result += '\0';
			if ((Constraints & TUIFontStyle.Italic) != 0) Result += '\x01'; else Result += '\0';
			return Result;
        }

		/// <summary>
		/// Looks up the file for a name and style, scanning the folders in PageCount on a miss,
		/// then trying the other three styles in a fixed order; returns null if none is found.
		/// </summary>
		internal string LoadConfig(string PageCount, string Derived, TUIFontStyle PassedModules)
		{
			string Result = OnceOnly[ToLines(Derived, PassedModules)];
			if (Result == null)
			{
				// Scans only after a miss, and ReadOptions may skip even that because of its
				// throttle.
				ReadOptions(PageCount, Derived);
				Result = OnceOnly[ToLines(Derived, PassedModules)];
			}

			//if we didn't have the font we were looking for, substitute with one of different style.
			if (Result == null)
			{
				TUIFontStyle[] Prefs;
				// The requested style is never in its own fallback list: BoldItalic tries Bold,
				// Italic, Regular; Italic tries BoldItalic, Regular, Bold; Bold tries BoldItalic,
				// Regular, Italic; Regular tries Bold, Italic, BoldItalic.
				if ((PassedModules & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic)) Prefs = Section;
				else if ((PassedModules & TUIFontStyle.Italic) != 0) Prefs =  EXTERN;
				else if ((PassedModules & TUIFontStyle.Bold) != 0) Prefs = ContactsGrid;
				else Prefs= CopyIdElement; 

				foreach (TUIFontStyle NewStyle in Prefs)
				{
					Result = OnceOnly[ToLines(Derived, NewStyle)];
					if (Result != null) return Result;
				}
			}

			return Result;
		}


		/// <summary>
		/// These fields belong to each instance, so each instance has its own throttle.
		/// </summary>
		private System.DateTime Route = System.DateTime.MinValue;
		private string Primitive = null;
		/// <summary>
		/// Throttled rescan: it is skipped when the same folder list (compared without regard to
		/// case) was scanned less than 1500 seconds ago, so repeated misses for absent fonts don't
		/// rescan disk each time.
		/// </summary>
		private void ReadOptions(string HasOutput, string IsoDateLocal)
		{
			if (DateTime.Now - Route < TimeSpan.FromSeconds(1500) && string.Equals(HasOutput, Primitive, StringComparison.OrdinalIgnoreCase)) return;
			TestReconnect(HasOutput, "*.?t?");
			// Timestamp and folder list are updated only after TestReconnect returns, so a scan
			// that throws is not recorded and will be retried.
			Route = DateTime.Now;
			Primitive = HasOutput;
		}


		/// <summary>
		/// CornerRadius is a ';'-separated folder list; empty entries are skipped. A missing
		/// folder, or one with no file matching the pattern, throws.
		/// </summary>
		private void TestReconnect(string CornerRadius, string PartitionKey)
		{
			string[] FolderList = CornerRadius.Split(new []{';'});

			foreach (string FileName in FolderList)
			{
				if (String.IsNullOrEmpty(FileName)) continue;

				if (!Directory.Exists(FileName))
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, FileName);

				DirectoryInfo di = new DirectoryInfo(FileName);
				FileInfo[] Fonts = di.GetFiles(PartitionKey, SearchOption.AllDirectories); //We have to get the files here, so files in the root folder can be overwritten by files in the subfolder.
				if (Fonts.Length == 0)
					FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, FileName, PartitionKey);

				// A single reader instance is reused for every file in this folder.
				HttpMangler FontData = new HttpMangler();
				foreach (FileInfo Font in Fonts)
				{
					string Ext = Font.Extension.ToLowerInvariant();
					// The search pattern can match more than font files, so the extension is
					// checked again here.
					if (Ext == ".ttc" || Ext == ".otf" || Ext == ".ttf")
					{
						if (!PackManager.ContainsKey(Font.Name))
						{
							// The name is recorded before parsing, so a file that fails to parse
							// is not retried on later scans.
							PackManager.Add(Font.Name, null); //so we don't look for duplicate font names.
							try
							{
								ScenarioSetup(Font.FullName, FontData);
							}
							catch (Exception ex)
							{
								// A corrupt font file only emits a trace message and the scan goes
								// on with the next file.
								if (FlexCelTrace.Condition) FlexCelTrace.LineBreak(new TPdfCorruptFontInFontFolderError(ex.Message, Font.FullName));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens the file read-only while allowing other writers, parses it, and registers every
		/// name it declares while the stream is still open.
		/// </summary>
		private void ScenarioSetup(string DateTime2, HttpMangler MatchCaseText)
		{
			using (FileStream Fs = new FileStream(DateTime2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				MatchCaseText.ReadFileRecord(Fs);
				Test3x3(DateTime2, MatchCaseText);
			}
		}

		private void Test3x3(string KeyVals, HttpMangler SourceIds)
		{
			foreach(FakeProcessor TM in MediaRange.DeleteAll(SourceIds))
			{
				foreach(string Name in TM.FnDo9)
				{
					// Every name of every entry in the file is stored under that entry's style,
					// pointing at this path; a key set later replaces the earlier path.
					OnceOnly[ToLines(Name, FakeProcessor.PreProcessLine(TM.CellRenderer))] = KeyVals;
				}
			}
		}
	}

	/// <summary>
	/// Per-font PDF output state: object id, optional glyph map, and a one-shot writer for the font
	/// file stream and its metadata.
	/// </summary>
	internal class ElementType
	{
		private int Serializers;
		private bool Pixels;
		public TPdfType  ExecuteSubject;
		internal RootNamespace PreMaster;
		internal readonly MediaRange BlendMode;
		internal HashSet<int> ReturnVariable = new HashSet<int>();

		internal ElementType(bool HttpOnly, MediaRange Translation, TPdfType RunningVersion)
		{
			// -1 means no object id has been assigned yet; Pixels records whether the stream has
			// already been written.
			Serializers = -1;
			if (HttpOnly) 
			{
				// The glyph map exists only when HttpOnly is true, and is seeded with an entry for
				// 0 before any other. Every method that checks PreMaster for null treats its
				// absence as "no remapping".
				PreMaster = new RootNamespace(); 
				PreMaster.GetImports(0,0);
			}
			BlendMode = Translation;
			ExecuteSubject = RunningVersion;
			Pixels = false;
		}

		/// <summary>
		/// Assigns the object id on the first call and returns the same id afterwards.
		/// </summary>
		internal int OnAgeChanged(ValueMapping PostField, MetroImage CollectionType)
		{
			if (Serializers == -1) Serializers = CollectionType.GetAccessors();
			return Serializers;
		}

		/// <summary>
		/// Writes the font file stream object once, followed by its length object and the metadata
		/// objects. It does nothing if already written, or if OnAgeChanged never assigned an id.
		/// </summary>
		internal void GetImageBytes(ValueMapping NumberOfErrors, MetroImage Numerator, bool SchemaProvider, string NumberOfFiles)
		{
			if (Pixels) return;
			if (Serializers == -1) return; //can only output the font if it was written.
			Pixels = true;

			// Two new ids are reserved: ENT for the length value written after the stream, and
			// cmapName for the metadata object written by StopSSH.
			int ENT = Numerator.GetAccessors();
			int cmapName = Numerator.GetAccessors();
			QueryCommand.GetString(Numerator, NumberOfErrors, Serializers);
			ConfigB FontObject = BlendMode.SimplifyMacros(PreMaster);

			TPdfToken[] Step2;
			string[] Method;
			// When DefaultToken is set, the dictionary also gets a Subtype of CIDFontType0C next
			// to Length1 and Metadata.
			if (BlendMode.DefaultToken)
			{
				Step2 = new []{TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName};
				Method = new []{FontObject.FriendId.ToString(CultureInfo.InvariantCulture), QueryCommand.Intercept(cmapName), AfterPipeline.DeleteObject(TPdfToken.CIDFontType0CName)};
			}
			else
			{
				Step2 = new []{TPdfToken.Length1Name, TPdfToken.MetadataName};
				Method = new []{FontObject.FriendId.ToString(CultureInfo.InvariantCulture), QueryCommand.Intercept(cmapName)};
			}

			ViewModel4.TestBAsA(NumberOfErrors, ENT, SchemaProvider, Step2, Method);
			// The stream length is the difference in SegmentsCount before and after the bytes are
			// written.
			long StreamStart = NumberOfErrors.SegmentsCount;

			bool OldBinary = NumberOfErrors.Hidden;
			try
			{
				// The Hidden setting is changed only while the font bytes are written, and
				// restored in finally even if writing throws.
				NumberOfErrors.Hidden = SchemaProvider;
				FontObject.Absolute(delegate(byte[] ObjectName){NumberOfErrors.GetArrayRank(ObjectName);});
			}
			finally
			{
				NumberOfErrors.Hidden = OldBinary;
			}
			long StreamLength = NumberOfErrors.SegmentsCount;

			ViewModel4.GetILProcessor(NumberOfErrors);
			QueryCommand.GetUsername(NumberOfErrors);
			

			QueryCommand.GetString(Numerator, NumberOfErrors, ENT);
			DataElement.IsRunningOnMac(NumberOfErrors, (StreamLength - StreamStart).ToString(CultureInfo.InvariantCulture));  //Length2 may or may not be there, so we don't have it at start
			QueryCommand.GetUsername(NumberOfErrors);

			// Metadata goes out only after the font stream and its length object are complete.
			StopSSH(NumberOfErrors, Numerator, cmapName, NumberOfFiles);		
		}

		/// <summary>
		/// Writes the XMP metadata stream object (Type Metadata, Subtype XML) under id Library,
		/// then its length as a separate object.
		/// </summary>
		private void StopSSH(ValueMapping ParentControls, MetroImage MarkerColor, int Library, string DatabaseReset)
		{
			QueryCommand.GetString(MarkerColor, ParentControls, Library);

			int Metadata = MarkerColor.GetAccessors();
			ViewModel4.TestBAsA(ParentControls, Metadata, false, new []{TPdfToken.TypeName, TPdfToken.SubtypeName}, new [] { AfterPipeline.DeleteObject(TPdfToken.MetadataName), AfterPipeline.DeleteObject(TPdfToken.XMLName)});
			
			long StreamStart = ParentControls.SegmentsCount;
			bool OldBinary = ParentControls.Hidden;
			try
			{
				// Metadata is always written with Hidden off, whatever the caller's setting was.
				ParentControls.Hidden = false;
				ForAllSettings(ParentControls, DatabaseReset);
			}
			finally
			{
				ParentControls.Hidden = OldBinary;
			}
			long StreamLength = ParentControls.SegmentsCount;

			ViewModel4.GetILProcessor(ParentControls);
			QueryCommand.GetUsername(ParentControls);

			QueryCommand.GetString(MarkerColor, ParentControls, Metadata);
			DataElement.IsRunningOnMac(ParentControls, (StreamLength - StreamStart).ToString(CultureInfo.InvariantCulture));  //Length2 may or may not be there, so we don't have it at start
			QueryCommand.GetUsername(ParentControls);	
		}

		//Based on the Adobe XMP Specification January 2004
		private void ForAllSettings(ValueMapping Language, string OptionValues)
		{
			// Emits dc:title from OptionValues, dc:rights, xmpRights:Marked as True, Owner and
			// UsageTerms, taking the last three values from BlendMode.
			using (System.Xml.XmlWriter xmlWriter = TypeNameObject.ReadSections(Language))
			{
				TypeNameObject.AddInstance(xmlWriter);

				string dcPrefix = TypeNameObject.SetILMap(xmlWriter, "dc", "http://purl.org/dc/elements/1.1/");
				// dc:title and dc:rights are always output, even as empty elements, this is because is better to have something, even if it is totally useless, that having the Document Information dictionary entries still being outdated.

				//  Title
				TypeNameObject.SetupInput(OptionValues, "title", xmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);
				TypeNameObject.SetupInput(BlendMode.OptionalInput, "rights", xmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", dcPrefix);

				xmlWriter.WriteEndElement();

				string xmpRightsPrefix = TypeNameObject.SetILMap(xmlWriter, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");

				xmlWriter.WriteElementString("Marked", xmpRightsPrefix, "True");

				//  Copyright
				TypeNameObject.Unlock(BlendMode.MovedItems, "Owner", xmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRightsPrefix);
			
				//  Rights Notice
				TypeNameObject.SetupInput(BlendMode.NonceContext, "UsageTerms", xmlWriter, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", xmpRightsPrefix);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();

			
				xmlWriter.WriteEndElement();
				
			}

			// Called after the using block has disposed the XML writer, so the packet is finished
			// once everything is written.
			TypeNameObject.WithCookie(Language);
			
		}



		/// <summary>
		/// Maps a character code through BlendMode and records the result in the glyph map the
		/// first time it is seen; returns 0 when there is no glyph map.
		/// </summary>
		internal int Substitute12(int Percent)
		{
			if (PreMaster == null) return 0;

			int Returned = BlendMode.AsyncCall(Percent, true, ExecuteSubject, ReturnVariable);
			// Only a new entry is added, so the DestItem from the first occurrence is kept.
			if (!PreMaster.TestMultiply(Returned)) PreMaster.SetSpherical(Returned, PreMaster.Upsert, new DestItem(Percent));
			return Returned;
		}

		/// <summary>
		/// Returns the existing mapping for MediaBlocks, or assigns it the next free value
		/// PreMaster.Upsert. Without a glyph map the input comes back unchanged.
		/// </summary>
		internal int HashPublicKey(int MediaBlocks, DestItem ControlPoints)
		{
			if (PreMaster == null) return MediaBlocks;

			int EffectiveRAs;
			if (PreMaster.NoSemiColon1(MediaBlocks, out EffectiveRAs)) 
				return EffectiveRAs;
			else
			{
				int Result = PreMaster.Upsert;
				PreMaster.SetSpherical(MediaBlocks, Result, ControlPoints);
				return Result;
			}
		}


		internal int ParseFormData()
		{
			return PreMaster.ShouldBeTrue();
		}
	}

	/// <summary>
	/// Base for concrete PDF fonts; holds the resource number, style, shared font settings and a
	/// cached fallback font.
	/// </summary>
	internal abstract class CodeWScope
	{
		protected int Labels;
		protected string Defined; //this may be different than BaseFontName in case of fonts with "+" in the name.
		protected TUIFontStyle LastRealChar;
		protected bool AutoHide;
		protected int OauthVersion;
		protected TPdfType NumFails;

		[ProgramBase]
		protected CodeWScope Rsclean;
		/// <summary>
		/// Source of fallback fonts; when null, TryGetValue returns null.
		/// </summary>
		protected ColorBgra ThrowSym;
		internal bool Lengths;
		internal abstract LineCurveTool UpdateOpacity(LogDelegate IntValue, int Protected, int FillColor, bool CurrentContent);
		public abstract CodeWScope BuildTextMap(int SelectionLayer, int ModuleCompiled);
		public abstract double SetParent(LogDelegate HasConstant, bool Headliner, int DifferentProp, int Mapped3);
		public abstract double AssertName(); 
		public abstract double DockTarget();
		public abstract double GetListRoot();
		public abstract double TraceData();
		public abstract double Logout();
		public abstract double TestDistinctS();
		public abstract double GenTypedArgs();
		public abstract void HandleAsync(ValueMapping WholeSalePrice, MetroImage IsLaunchingNew);

		/// <summary>
		/// Name as given when the font was created.
		/// </summary>
		public string AddingSnapshot
		{
			get{return Defined;}
		}

		/// <summary>
		/// Removes spaces and compares against the standard names while ignoring case, using the
		/// current culture; e.g. "Times New Roman" becomes "TimesNewRoman".
		/// </summary>
		private static bool GetBlockSpan(string ForToken)
		{
			ForToken = ForToken.Replace(" ", string.Empty);
			return string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ForToken, AfterPipeline.DeleteObject(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);

		}

		/// <summary>
		/// A positive TextMarkers asks ThrowSym for a new fallback font every time. Zero or less
		/// returns the cached one, creating it on first use, and passes it to EndWritePages on
		/// every such call.
		/// </summary>
		protected CodeWScope TryGetValue(int TextMarkers)
		{
			if (TextMarkers > 0) return ThrowSym != null ? ThrowSym.ToPhysicalPath(TextMarkers, LastRealChar, AutoHide) : null;

			if (Rsclean == null && ThrowSym != null) Rsclean = ThrowSym.ToPhysicalPath(TextMarkers, LastRealChar, AutoHide);
			if (ThrowSym != null) ThrowSym.EndWritePages(Rsclean);
			return Rsclean;
		}


		/// <summary>
		/// Turns a style into a word used in the faux-style message; Bold and Italic together gives
		/// "BoldItalic".
		/// </summary>
		private static string LoadScript(TUIFontStyle FloatValue)
		{
			if ((FloatValue & TUIFontStyle.Bold) != 0)
			{
				if ((FloatValue & TUIFontStyle.Italic) != 0) return "BoldItalic";
				return "Bold";
			}

			if ((FloatValue & TUIFontStyle.Italic) != 0) return "Italic";
			return "Regular";
		}

		/// <summary>
		/// Factory choosing the font class. When no PDF type is set and RewriteHtml is off, the
		/// mapping mode may send the font to the built-in replacement class. Otherwise the font is
		/// loaded, and licence rules may redirect to a substitute font from TimeSeconds.
		/// </summary>
		internal static CodeWScope CreateConstant(TFontMapping OrderType, TUIFont IsSorted, bool RewriteHtml, int OperatorToken, TFontEmbed CallbackHash,
			TFontSubset OperatorName, bool ContextColumn, bool OpenImpl, TPdfType IsDisplayClass, CalendarEvent Candidates, PpidGeneration WhileToken,  ColorBgra Memento, EnumClass TimeSeconds)
		{
			// ReplaceAllFonts always takes the replacement path; ReplaceStandardFonts takes it
			// only when GetBlockSpan recognises the name.
			if (IsDisplayClass == TPdfType.None && !RewriteHtml && (OrderType == TFontMapping.ReplaceAllFonts || (OrderType == TFontMapping.ReplaceStandardFonts && GetBlockSpan(IsSorted.Name))))
				return new ManProcSymMips(IsSorted, OperatorToken, OpenImpl, Memento);

			TUIFontStyle Unsupported;  
			ElementType Result = WhileToken.GetCorlib(IsSorted, Candidates, OperatorName == TFontSubset.Subset, IsDisplayClass, out Unsupported);
			// A non-Regular Unsupported value means the loader could not supply that style; this
			// only emits a trace message.
			if (Unsupported != TUIFontStyle.Regular && FlexCelTrace.Condition) FlexCelTrace.LineBreak(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, IsSorted.Name, LoadScript(Unsupported)), IsSorted.Name, Unsupported));

			bool WhileStatusOk;
			// This path builds an Update; the licence check uses the requested PDF type, not the
			// loaded font's.
			if (RewriteHtml || Result.BlendMode.CleanUp())
			{
				ReadAsDecimal(Result.BlendMode, IsDisplayClass, IsSorted.Name, TimeSeconds.DefSym, out WhileStatusOk);

				// Substitution builds the replacement font at the same size and style and runs the
				// whole factory again with a fresh EnumClass.
				if (WhileStatusOk)
					return CreateConstant(OrderType, TUIFont.Create(TimeSeconds.NewDictionary(), IsSorted.SizeInPoints, IsSorted.Style), RewriteHtml, OperatorToken, CallbackHash, OperatorName, ContextColumn, OpenImpl, IsDisplayClass, 
						Candidates, WhileToken, Memento, EnumClass.OnOrderUpdated());

				return new Update(IsSorted, OperatorToken, OperatorName, ContextColumn, OpenImpl, Result, Unsupported, Memento);
			}

// ReSharper disable once RedundantAssignment
			bool CheckSorted = CallbackHash == TFontEmbed.Embed || Result.BlendMode.InsertReadable(CallbackHash);
			// An embed event handler, when present, can override the embedding decision computed
			// so far.
			if (Candidates.GetFiles())
			{
				FontEmbedEventArgs e = new FontEmbedEventArgs(IsSorted, CheckSorted);
				Candidates.BinaryWrite(e);
				CheckSorted = e.Embed;
			}

			// Any PDF type other than None forces embedding, overriding the event handler.
			if (IsDisplayClass != TPdfType.None) CheckSorted = true;
			WhileStatusOk = false;
			// The licence check runs only when embedding; otherwise WhileStatusOk stays false and
			// no substitution happens.
			if (CheckSorted) ReadAsDecimal(Result.BlendMode, Result.ExecuteSubject, IsSorted.Name, TimeSeconds.DefSym, out WhileStatusOk);

			if (WhileStatusOk)
				return CreateConstant(OrderType, TUIFont.Create(TimeSeconds.NewDictionary(), IsSorted.SizeInPoints, IsSorted.Style), RewriteHtml, OperatorToken, CallbackHash, OperatorName, ContextColumn, OpenImpl, IsDisplayClass, 
					Candidates, WhileToken, Memento, EnumClass.OnOrderUpdated());

			return new JsonTokenType(IsSorted, OperatorToken, CheckSorted, OperatorName, ContextColumn, OpenImpl, Result, Unsupported, Memento);
		}

		/// <summary>
		/// Applies the unlicensed-font action when the font is flagged (TextName). Replace sets
		/// MapPath and traces. Ignore throws under a PDF type and otherwise only traces. Error, or
		/// any other value, throws.
		/// </summary>
		private static void ReadAsDecimal(MediaRange SendQueueSize, TPdfType MissingElement, string DroppedDups, TUnlicensedFontAction ProviderHelper, out bool MapPath)
		{
			MapPath = false;
			if (!SendQueueSize.TextName) return;
			switch (ProviderHelper)
			{
				case TUnlicensedFontAction.Replace:
					MapPath = true;
					if (FlexCelTrace.Condition) FlexCelTrace.LineBreak(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, DroppedDups), DroppedDups));
					return;
				case TUnlicensedFontAction.Ignore:
					if (MissingElement != TPdfType.None)
					{
						FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, DroppedDups);
						return;
					}
					if (FlexCelTrace.Condition) FlexCelTrace.LineBreak(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, DroppedDups), DroppedDups));
					return;
				case TUnlicensedFontAction.Error:
				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, DroppedDups);
					return;
			}
		}

		/// <summary>
		/// OauthVersion starts at 0, meaning no object id yet; Lengths starts false until
		/// PreventInput1 marks the font used.
		/// </summary>
		protected CodeWScope(TUIFont HttpSource, int TestStreamName, bool IsParameter, ColorBgra AllRules)
		{
			Defined = HttpSource.Name;
			AutoHide = IsParameter;
			LastRealChar = HttpSource.Style;
			ThrowSym = AllRules;
			Labels = TestStreamName;
			Lengths = false;
		}

		/// <summary>
		/// Writes the resource name (prefix plus Labels) and a reference to the font object,
		/// assigning its id on first use.
		/// </summary>
		public virtual void MultipleDots(ValueMapping Capped, MetroImage AsBsonDateTime)
		{
			DataElement.MergeStatus(Capped, AfterPipeline.DeleteObject(TPdfToken.FontPrefix) + Labels.ToString(CultureInfo.InvariantCulture) + " ");
			
			if (OauthVersion <= 0) OauthVersion = AsBsonDateTime.GetAccessors();
			QueryCommand.Logical3(Capped, OauthVersion);
		}

		/// <summary>
		/// Emits the select-font operator with a size clamped by ChildQuery. Deletions holds the
		/// last string emitted, so a repeat of the same font and size writes nothing.
		/// </summary>
		public void PreventInput1(ValueMapping IsInValidState, double DisposingField, ref string Deletions)
		{
			Lengths = true;
			string Prepared = AfterPipeline.DeleteObject(TPdfToken.FontPrefix) + Labels.ToString(CultureInfo.InvariantCulture) + " " + MemberRefTable.ChildQuery(DisposingField) + " " + AfterPipeline.DeleteObject(TPdfToken.CommandFont);
			if (Deletions == Prepared) return;
			Deletions = Prepared;
			DataElement.IsRunningOnMac(IsInValidState, Prepared);
		}

		/// <summary>
		/// True when the style has Italic; Annotations below does the same for Bold.
		/// </summary>
		public bool ErrorContext
		{
			get{return (LastRealChar & TUIFontStyle.Italic) != 0;}
		}
		
		public bool Annotations
		{
			get{return (LastRealChar & TUIFontStyle.Bold) != 0;}
		}

	}
}
