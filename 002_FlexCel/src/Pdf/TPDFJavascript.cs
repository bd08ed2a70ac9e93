/*
 * Manages fonts for PDF output. SourceFlags hands out one GrantType per font key and flag. It gets
 * the font bytes from the font's own tables, from a GetFontData handler or from font files in
 * folders, and keeps a process-wide cache of table data. Each GrantType takes its object number on
 * the first TestExists call and records value mappings through Denominator when created with the
 * flag. On MakeArray it writes the font stream, an object holding that stream's length, and an XMP
 * metadata stream with its own length object. NetworkSender is a plain dictionary with a list
 * created on demand.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Helper classes
	internal sealed class NetworkSender : System.Collections.Generic.Dictionary<string,IndexedColumn>
	{
		#region Internal properties
		/// <summary>
		/// LastDateTime stays null until Deregister replaces it with a new list, dropping any
		/// earlier one.
		/// </summary>
		internal System.Collections.Generic.List<string> LastDateTime;
        #endregion
        #region Constructors
        public NetworkSender()
        {
        }

        #endregion

        #region Methods
        internal void Deregister()
		{
			LastDateTime = new System.Collections.Generic.List<string>();
		}
		#endregion
	}
    #endregion
}

namespace FlexCel.Pdf
{
    using FlexCel.Core;

    #region GrantType class
    internal class GrantType
    {
        /// <summary>
        /// -1 means no object number yet; TestExists sets it once, and MakeArray does nothing while
        /// it is -1.
        /// </summary>
        private int Establised = -1;
        /// <summary>
        /// Set when MakeArray runs, so the font stream is written at most once per entry.
        /// </summary>
        private bool Darken = false;

        public TPdfType RepoHookWrite;
        internal readonly DerivedNew BarWaiter;
        internal ResultPair Denominator;
        internal System.Collections.Generic.HashSet<int> ViewCode = new System.Collections.Generic.HashSet<int>();

        internal GrantType(bool SeatName, DerivedNew EmailAddress, TPdfType NotAvailable)
        {
            // Without this flag Denominator stays null. MethodTests then returns 0, OtherMethod
            // returns its input, and GetMatch reports an internal error.
            if (SeatName)
            {
                Denominator = new ResultPair();
                Denominator.RecordLogging(0, 0);
            }

            BarWaiter = EmailAddress;
            RepoHookWrite = NotAvailable;
            Darken = false;
        }

        internal int TestExists(BaseSource ScrollViewer, AnyActionMatch ResizePalette)
        {
            // Only the first call takes a number; later calls return the same one, so every
            // reference to this font points at one object.
            if (Establised == -1)
                Establised = ResizePalette.PeekUpperChar();

            return Establised;
        }

        internal void MakeArray(BaseSource Typeface, AnyActionMatch Screen, bool Subdomain, string ShowEventIndex)
        {
            if (Darken || Establised == -1) return;
            Darken = true;

            // Length1 names the object that will later hold the written stream size, and Length2
            // names the metadata object that DefineSection writes.
            int Length1 = Screen.PeekUpperChar();
            int Length2 = Screen.PeekUpperChar();

            TagController.UploadTextFile(Screen, Typeface, Establised);
            TChunkByteArray Bytes;
            TPdfToken[] Tokens;
            string[] Contents;
            // The bytes come from BarWaiter.WriteValue given Denominator, which is null when the
            // constructor flag was false.
            Bytes = BarWaiter.WriteValue(Denominator);
            // The Length1 key carries the byte count as text and Metadata points to Length2;
            // Subtype CIDFontType0C is added only when IndentXml is set.
            if (BarWaiter.IndentXml)
            {
                Tokens = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName };
                Contents = new string[3] { Bytes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture), TagController.SwitchOverBool(Length2), TPdfTokens.GetString(TPdfToken.CIDFontType0CName) };
            }
            else
            {
                Tokens = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
                Contents = new string[2] { Bytes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture), TagController.SwitchOverBool(Length2) };
            }
            KVPair.ConvertText(Typeface, Length1, Subdomain, Tokens, Contents);
            
            // Positions before and after the stream body give the number of bytes actually
            // written; for example, 1000 and 1450 make the length object say 450.
            long AfterDict = Typeface.AutoShowDelay;

			bool BeforeEncryption = Typeface.LabeledLatLngs;
            // LabeledLatLngs is switched to Subdomain only while the bytes are written, and the
            // finally block restores it even if writing throws.
            try
            {
                Typeface.LabeledLatLngs = Subdomain;
                Bytes.Walk(delegate(byte[] Dispatcher) { Typeface.SetMemberValue(Dispatcher); });
            }
            finally
            {
                Typeface.LabeledLatLngs = BeforeEncryption;
            }            
            long AfterStream = Typeface.AutoShowDelay;

            KVPair.PrintVersion(Typeface);

            TagController.IsInvocable(Typeface);

            // The length object can only be written here, after the stream, because its value is
            // known only now.
            TagController.UploadTextFile(Screen, Typeface, Length1); //Length1 data
            BoxedDateTime.SetProcedures(Typeface, (AfterStream - AfterDict).ToString(System.Globalization.CultureInfo.InvariantCulture));
            TagController.IsInvocable(Typeface);

			// Metadata is written last, under the number taken above.
			DefineSection(Typeface, Screen, Length2, ShowEventIndex);
        }

        private void DefineSection(BaseSource ExpectedType, AnyActionMatch Anonymous, int Thumbnail, string Channels)
		{
            TagController.UploadTextFile(Anonymous, ExpectedType, Thumbnail);

			// A third number for the metadata stream's own length object, following the same
			// pattern as the font stream.
			int MetadataStreamNumber = Anonymous.PeekUpperChar();

            KVPair.ConvertText(ExpectedType, MetadataStreamNumber, false, new TPdfToken[] { TPdfToken.TypeName, TPdfToken.SubtypeName },
					      new string[2] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName)});


            long AfterDict = ExpectedType.AutoShowDelay;

			bool BeforeEncryption = ExpectedType.LabeledLatLngs;
			try
			{
				// The metadata body is written with LabeledLatLngs off whatever the caller's
				// setting, and the old value is restored afterwards.
				ExpectedType.LabeledLatLngs = false;
                OpenService(ExpectedType, Channels);
			}
			finally
			{
				ExpectedType.LabeledLatLngs = BeforeEncryption;
			}
			
			long AfterStream = ExpectedType.AutoShowDelay;

			KVPair.PrintVersion(ExpectedType);

            TagController.IsInvocable(ExpectedType);

            TagController.UploadTextFile(Anonymous, ExpectedType, MetadataStreamNumber); //metadata data
            BoxedDateTime.SetProcedures(ExpectedType, (AfterStream - AfterDict).ToString(System.Globalization.CultureInfo.InvariantCulture));
            TagController.IsInvocable(ExpectedType);
		}

        private void OpenService(BaseSource Template, string SubNarf)
        {
            // Unread runs only after the using block has disposed the writer.
            using (System.Xml.XmlWriter xmlw = ModelBind.WriteMaxKey(Template))
            {
                ModelBind.ParsePageRange(xmlw);

                // The Dublin Core title comes from the caller and the rights from
                // BarWaiter.Constraints; the xmpRights block marks the content and adds Owner and
                // UsageTerms from BarWaiter.
                string DCPrefix = ModelBind.GetPayLoad(xmlw, "dc", "http://purl.org/dc/elements/1.1/");

                ModelBind.SetAlias(SubNarf, "title", xmlw,"http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCPrefix);
                ModelBind.SetAlias(BarWaiter.Constraints, "rights", xmlw,"http://www.w3.org/1999/02/22-rdf-syntax-ns#", DCPrefix);

                xmlw.WriteEndElement();//</rdf:Description>

                string XmpRightsPrefix = ModelBind.GetPayLoad(xmlw, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
                xmlw.WriteElementString("Marked", XmpRightsPrefix, "True");
                ModelBind.ListTemplates(BarWaiter.RemoteTrim, "Owner", xmlw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", XmpRightsPrefix);
                ModelBind.SetAlias(BarWaiter.TryEnd, "UsageTerms", xmlw, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", XmpRightsPrefix);
                xmlw.WriteEndElement(); //rdf Alt

                xmlw.WriteEndElement(); //UsageTerms

                xmlw.WriteEndElement(); //rdf Description
            }

            ModelBind.Unread(Template);
        }

        internal int MethodTests(int ResetPalette)
        {

            // Without Denominator no mapping is kept, and 0 stands for every input.
            if (Denominator == null) return 0; 

            // The value from SetModifiers is recorded once: if Denominator does not yet hold it,
            // it is added with the current TopMessage and the original input.
            int IDs = this.BarWaiter.SetModifiers(ResetPalette, true, RepoHookWrite, ViewCode);
	        if (!Denominator.ParseCondition(IDs))
	        {
		        Denominator.CanCutOrCopy(IDs, Denominator.TopMessage, new SeatQuantity(ResetPalette));
	        }
	        return IDs;
        }
        internal int OtherMethod(int Headliner, SeatQuantity EntityType)
        {

            if (Denominator == null) return Headliner;
            int Found;
	        // A known input returns its stored value; otherwise the current TopMessage becomes the
	        // new value and is recorded with EntityType.
	        if (Denominator.MarkTaskTest(Headliner, out Found))
	        {
		        return Found;
	        }

            int NewW = Denominator.TopMessage;
	        Denominator.CanCutOrCopy(Headliner, NewW, EntityType);

	        return NewW;
        }

        internal int GetMatch()
        {
			// Only entries built with the constructor flag set can answer this; others raise
			// ErrInternal.
			if (Denominator == null)
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			return Denominator.PasswordPrompt();
        }

    }
    #endregion

    #region Font cache
    /// <summary>
    /// Holds a list of gui fonts used in the document.
    /// </summary>
    internal sealed class SourceFlags : System.Collections.Generic.Dictionary<string, GrantType>
    {
		/// <summary>
		/// Becomes true after a SecurityException on the system fonts folder, and from then on that
		/// folder is no longer queried.
		/// </summary>
		private static bool YyErrorCode = false;
        /// <summary>
        /// Same rule for the per-user folder under LocalApplicationData.
        /// </summary>
        private static bool MetaReadRoles = false;
        /// <summary>
        /// TTF table data shared by all instances, keyed by font name plus style and guarded by
        /// Convertor.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, TChunkByteArray> OpenFoldings = new System.Collections.Generic.Dictionary<string, TChunkByteArray>();
		private static readonly object Convertor = new object();

		/// <summary>
		/// MainQueue returns the bold and italic that the caller asked for but the font data does
		/// not report; for example, a bold request on a font reporting only Regular gives Bold.
		/// </summary>
		public GrantType AppendCount(TUIFont Extrainfo, HtmlResponse MaxTimeToLive, bool OutputCount, TPdfType IsGenericTask, out TUIFontStyle MainQueue)
        {
            GrantType Result;
			
			DerivedNew DFont = new DerivedNew(new TFontDataReader(AssignSetting(Extrainfo, MaxTimeToLive)), Extrainfo.Name);
            
			MainQueue = TUIFontStyle.Regular;
            TUIFontStyle SupportedStyles = DefTypeParser.ListAllAsync(DFont.CreatedType);

            if (Extrainfo.Italic && (SupportedStyles & TUIFontStyle.Italic) == 0) MainQueue |= TUIFontStyle.Italic;
            if (Extrainfo.Bold && (SupportedStyles & TUIFontStyle.Bold) == 0) MainQueue |= TUIFontStyle.Bold;
			string LockType = DFont.LockType;
            // The key is prefixed with 1 or 0 for the flag, so one font with and without the flag
            // gets two separate entries.
            if (OutputCount) LockType = "1" + LockType;
            else LockType = "0" + LockType;
            if (TryGetValue(LockType, out Result)) return Result;

            Result = new GrantType(OutputCount, DFont, IsGenericTask);
            this[LockType] = Result;
            return Result;

        }
		private static string ParseObject(string TypeId, TUIFontStyle Capacity)
        {
            string Result = TypeId;
            // Each style bit adds one character, char 1 for on and char 0 for off; for example,
            // bold but not italic Arial becomes Arial followed by char 1 and char 0.
            if ((Capacity & TUIFontStyle.Bold) != 0) Result += "\u0001"; else Result += "\u0000";
            if ((Capacity & TUIFontStyle.Italic) != 0) Result += "\u0001"; else Result += "\u0000";
            return Result;
        }

		private static TChunkByteArray AssignSetting(TUIFont AllowsAmount, HtmlResponse AskForEndTime)
		{
			// Sources are tried in order: the font's own TTF tables unless ForcePdfFontsFromDisk
			// is set, then the GetFontData handler, then files found in font folders.
			if (AllowsAmount.SupportsTTFTables() && !FlexCelConfig.ForcePdfFontsFromDisk)
			{
                string TTFID = ParseObject(AllowsAmount.Name, AllowsAmount.Style);

				TChunkByteArray Chunk;
				lock (Convertor)
                {
                    if (OpenFoldings.TryGetValue(TTFID, out Chunk)) return Chunk;

                    Chunk = DerivedNew.IsCorlib(delegate(uint SpecialVersion) { return AllowsAmount.GetTTFTable(SpecialVersion); }, AllowsAmount.Name);

                    // When the cache has grown past MaxFontsToCache, it is emptied completely
                    // rather than trimmed, and then the new entry is added.
                    if (OpenFoldings.Count > FlexCelConfig.MaxFontsToCache) OpenFoldings.Clear();
                    OpenFoldings.Add(TTFID, Chunk);
                }

				return Chunk;
			}

			// If a handler supplies data and sets Applied, that data is used and no folder is
			// searched.
			if (AskForEndTime.GetQueryAsync())
			{
				GetFontDataEventArgs FontData = new GetFontDataEventArgs(AllowsAmount);
				AskForEndTime.GetFileName(FontData);
				if (FontData.Applied) return new TChunkByteArray(FontData.FontData);
			}

			String FontFolder = "";
            try
            {
                string SystemRootFolder = "";
                // The folder list is separated by semicolons: the system Fonts folder first, then
                // UserFontFolder under local application data, each included only if it exists.
                if (!YyErrorCode) SystemRootFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                if (!string.IsNullOrEmpty(SystemRootFolder) && System.IO.Directory.Exists(SystemRootFolder)) FontFolder = SystemRootFolder;
            }
            catch (System.Security.SecurityException)
            {
                YyErrorCode = true;
                FontFolder = "";
            }
            try
            {
                string UserLocation = "";
                if (!MetaReadRoles)
                {
                    UserLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (!string.IsNullOrEmpty(UserLocation))
                    {
                        UserLocation = System.IO.Path.Combine(UserLocation, TPdfTokens.GetString(TPdfToken.UserFontFolder));
                    }
                }
                if (!string.IsNullOrEmpty(UserLocation) && System.IO.Directory.Exists(UserLocation))
                {
                    if (string.IsNullOrEmpty(FontFolder)) FontFolder = UserLocation;
                    else FontFolder = FontFolder + ";" + UserLocation;
                }

            }
            catch (System.Security.SecurityException)
            {
                MetaReadRoles = true;
            }


			// A GetFontFolder handler may replace the whole list it was given.
			if (AskForEndTime.RaiseError())
			{
				GetFontFolderEventArgs FontPath = new GetFontFolderEventArgs(AllowsAmount, FontFolder);
				AskForEndTime.SetImportAlias(FontPath);
				if (FontPath.Applied) FontFolder = FontPath.FontPath;
			}

			// Fallback when no folder was found: the LinuxFontFolder path if it exists, otherwise
			// the FontFolder subfolder beside the FlexCel assembly.
			if (string.IsNullOrEmpty(FontFolder))
			{
				if (System.IO.Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
				{
					FontFolder = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
				}
				else
				{
					FontFolder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(AssemblyHelper.GetFlexCelAssembly().Location), TPdfTokens.GetString(TPdfToken.FontFolder));
				}
			}

			// Entries get trailing separators only when the whole string neither starts with
			// AssetId nor already ends in a separator.
			if (!string.IsNullOrEmpty(FontFolder) && !FontFolder.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && FontFolder[FontFolder.Length-1] != System.IO.Path.DirectorySeparatorChar)
				FontFolder = GetPrimaryKey(FontFolder);

			TChunkByteArray Result = MinimalCorlib.TryGetEntry(AllowsAmount, FontFolder, AskForEndTime.MaxSideLength);
			// An empty result is reported as ErrFontNotFound with the font name.
			if (Result.Length == 0)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, AllowsAmount.Name);
			}
			return Result;
		}

		private static string GetPrimaryKey(string CommandScript)
		{
			System.Text.StringBuilder Result = new System.Text.StringBuilder();

			// Empty entries are dropped, and each kept entry not starting with AssetId gets a
			// trailing separator; with / as the separator, /a;;/b/ becomes /a/;/b/.
			string[] Folders = CommandScript.Split(';');
			bool MoreFoldersExist = false;
			foreach (string Folder in Folders)
			{
				if (!string.IsNullOrEmpty(Folder))
				{
					if (MoreFoldersExist) Result.Append(';');
					MoreFoldersExist = true;

					Result.Append(Folder);
					if (!Folder.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && Folder[Folder.Length-1] != System.IO.Path.DirectorySeparatorChar)
					{
						Result.Append(System.IO.Path.DirectorySeparatorChar);
					}
				}
			}
			return Result.ToString();
		}

    }
    #endregion

}
