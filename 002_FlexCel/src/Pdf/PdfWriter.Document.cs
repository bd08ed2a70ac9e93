/*
 * Writes the document-level end of a PDF after its pages. WriteDocument emits the attachment
 * objects, the catalog, the outline, the information dictionary, the permissions and form objects
 * and the cross reference table, in that order, and then disposes the output. Object numbers come
 * from NextObj ahead of writing. That lets a dictionary refer to objects written after it: the
 * outline root, each bookmark's siblings and children, and each embedded file's stream, length and
 * params. Objects are written one after another, never nested, so a referred object always starts
 * after the referring one ends. Attachment data is produced only while WriteDocument runs: each
 * provider is called then and writes straight into FOut.
 */
using System;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// The document-level parts of the file: its properties, PDF/A type and version, bookmarks, attached files and
	/// signature. The writers of the outlines, destinations and embedded files are those of the first commit's
	/// document class (TryCatch.cs), joined here.
	/// </summary>
	public partial class PdfWriter
	{
		#region Document settings
		private TPdfProperties FProperties = new TPdfProperties();
		private TPdfSignature Signature;
		internal TAttachments Attachments = new TAttachments();
		private readonly TBookmarkList FBookmarks = new TBookmarkList();
		private TAcroForm Forms;
		private TPdfPerms Perms;
		private TPdfInfo Info;
		private bool LastPage;

		/// <summary>
		/// Title, author, subject, keywords, creator and language of the file, written to its information dictionary
		/// and its XMP metadata.
		/// </summary>
		public TPdfProperties Properties
		{
			get { return FProperties; }
			// Never null: the setter replaces null with an empty property set, so the writers can
			// read it without checks.
			set { FProperties = value ?? new TPdfProperties(); }
		}

		/// <summary>
		/// Whether the file is a plain PDF or a PDF/A file (with an output intent and the PDF/A identification in its
		/// metadata). Set it before <see cref="BeginDoc"/>.
		/// </summary>
		public TPdfType PdfType { get; set; }

		/// <summary>
		/// The version written in the header of the file. A signed file is at least 1.7; from 2.0 on no information
		/// dictionary is written (the metadata holds the properties). Set it before <see cref="BeginDoc"/>.
		/// </summary>
		public TPdfVersion PdfVersion { get; set; }

		/// <summary>
		/// What the viewer shows beside the pages when it opens the file (the catalog's /PageMode).
		/// </summary>
		public TPageLayout PageLayout { get; set; }

		/// <summary>
		/// The outline of the file: each bookmark with its destination and its children.
		/// </summary>
		public TBookmarkList Bookmarks
		{
			get { return FBookmarks; }
		}

		/// <summary>
		/// The number of pages started so far.
		/// </summary>
		internal int PagesWritten
		{
			get { return PageCount; }
		}

		/// <summary>
		/// Signs the file with <paramref name="aSignature"/>, or leaves it unsigned when it is null. It must be
		/// called before <see cref="BeginDoc"/>.
		/// </summary>
		public void Sign(TPdfSignature aSignature)
		{
			// A non-null FOut means output has begun. PdfStream takes its signature only in its
			// constructor, so a later signature is refused.
			if (FOut != null) PdfMessages.ThrowException(PdfErr.ErrTryingToSignStartedDocument);
			Signature = aSignature;
		}

		/// <summary>
		/// Embeds a file in the document. <paramref name="provider"/> is called when the file is written, at
		/// <see cref="EndDoc"/>, and writes the data to the <see cref="TPdfAttachmentWriter"/> or returns a stream
		/// that holds it. A file of the same name replaces the one added before. PDF/A-1 and PDF/A-2 files can't
		/// hold attachments.
		/// </summary>
		public void AttachFile(string fileName, string description, string mimeType, DateTime creationDate, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate provider)
		{
			Attachments.Add(fileName, description, mimeType, creationDate, kind, provider);
		}

		#endregion

		#region Objects
		internal int ReserveObjIds(int count)
		{
			// A count of zero or less reserves nothing and returns -1, the value callers use for
			// "no object".
			if (count <= 0) return -1;
			// Callers address the block as the returned number plus 0 to count-1, for example 10,
			// 11 and 12 for a count of 3. So no other number may be taken between these calls.
			int ret = NextObj(); //This new object number is for first item.
			for (int i = 1; i < count; i++)
			{
				NextObj();
			}
			return ret;
		}
		#endregion

		#region Outlines and attachments
		/// <summary>
		/// Writes, after the pages, the catalog and the objects it names (attached files, outlines, form and
		/// permissions, output intent and metadata), the information dictionary, the cross reference table and, last,
		/// the signature; in the order of the first commit's TryCatch.LanguageParse.
		/// </summary>
		private void WriteDocument()
		{
			// TPageLayout values without a case keep None, and that is what the catalog gets.
			TPdfToken Layout = TPdfToken.None;
			switch (PageLayout)
			{
				case TPageLayout.Outlines:
					Layout = TPdfToken.UseOutlinesName; 
					break;
				case TPageLayout.Thumbs:
					Layout = TPdfToken.UseThumbsName;
					break;
				case TPageLayout.FullScreen:
					Layout = TPdfToken.FullScreenName;
					break;
				case TPageLayout.OptionalContent:
					Layout = TPdfToken.UseOCName;
					break;
				case TPageLayout.AttachmentPanel:
					Layout = TPdfToken.UseAttachmentsName;
					break;
			}

			// The outline root's number is reserved here because the catalog refers to it, while
			// WriteOutlines writes that object only afterwards. -1 tells both calls that there are
			// no bookmarks.
			int OutlinesNumber = -1;
			if (Bookmarks.Count > 0)
			{
				OutlinesNumber = NextObj();
			}

			int FilesPos;
			// Assertion gets the id of the dictionary that holds the embedded files name tree, or
			// -1 with no attachments. FilesPos gets the first of the consecutive file spec ids.
			int Assertion = WriteEmbeddedFiles(FOut, this, Attachments, PdfType, out FilesPos);

			int ImageId = -1;
			// This second array lists the same file specs by reference. ImageId stays -1 when
			// there is nothing attached.
			if (FilesPos > 0 && Attachments.Count > 0)
			{
				ImageId = WriteFileSpecArray(FOut, this, FilesPos, Attachments.Count);
			}

			DateTime SecurityLayerLabel = WriteHtml.InjectYield();
			// A new identifier for each file: its "D" text goes to the catalog and the Guid itself
			// to WriteXRef, so both carry one value.
			Guid fileId = Guid.NewGuid();
			// The catalog takes the number after the attachment objects. It gets the form and
			// permission ids from GetObjId before Perms.Write and Forms.WriteForm write those
			// objects below.
			int catalogId = NextObj();
			TPdfCatalog.WriteCatalog(FOut, this, catalogId, PagesId, OutlinesNumber, Forms.GetObjId(this), Perms.GetObjId(FOut, this, Forms.LineNumbers(FOut, this)),
				Tagger != null ? Tagger.RootId : -1, Layout, Tagger != null, PdfType != TPdfType.Standard, PdfType, Properties, fileId.ToString("D"), SecurityLayerLabel, Assertion, ImageId);

			WriteOutlines(FOut, this, OutlinesNumber);

			int infoId = -1;
			// From 2.0 on, infoId stays -1 when passed to WriteXRef.
			if (PdfVersion < TPdfVersion.v20)
			{
				Info.Write(FOut, this, Properties, SecurityLayerLabel);
				infoId = Info.ObjId;
			}

			Perms.Write(FOut, this, Forms.LineNumbers(FOut, this));
			// The form gets the object id of the page that TAcroForm.GetSignaturePage picks from
			// the signature and the page count, plus one before GetPageId.
			Forms.WriteForm(FOut, this, GetPageId(TAcroForm.GetSignaturePage(Signature, PageCount) + 1));

			// The cross reference table is written after every object above has been written.
			WriteXRef(catalogId, infoId, fileId);
			Forms.TestMethod(FOut);
			// For a signed file, disposing disposes the signer and closes the signing stream. FOut
			// becomes null, which is the state Sign checks.
			FOut.Dispose();
			FOut = null;
		}

	    /// <summary>
	    /// Writes one array object with a reference per line, from ArchiveOutputNumber to
	    /// ArchiveOutputNumber + ArchiveTypes - 1; for example, 12 and 3 give 12, 13 and 14.
	    /// Returns the array's own number.
	    /// </summary>
	    private int WriteFileSpecArray(PdfStream DataStream, PdfWriter XRef, int ArchiveOutputNumber, int ArchiveTypes)
        {
            int IconNum = XRef.NextObj();
            ObjectWriter.BeginObj(XRef, DataStream, IconNum);
            PdfText.Write(DataStream, TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < ArchiveTypes; i++)
            {
                PdfText.WriteLine(DataStream, ObjectWriter.GetReference(ArchiveOutputNumber + i));
            }
            PdfText.WriteLine(DataStream, TPdfTokens.GetString(TPdfToken.CloseArray)); 

            ObjectWriter.EndObj(DataStream);
            return IconNum;
        }

        /// <summary>
        /// Writes a dictionary whose /EmbeddedFiles entry points to a names dictionary, then that
        /// names dictionary pairing each attachment's name with its file spec, then the specs and
        /// their streams. Returns the first dictionary's id, or -1 with no attachments.
        /// </summary>
        private int WriteEmbeddedFiles(PdfStream DataStream, PdfWriter XRef, TAttachments ObjectModel, TPdfType PdfType, out int firstArchiveId)
        {
            firstArchiveId = -1;
	        if (ObjectModel.Count == 0)
	        {
	            return -1;
	        }

            // The PDF/A check is reached only when something is attached; an empty list passes
            // with any type.
            if (PdfType == TPdfType.PDFA1 || PdfType == TPdfType.PDFA2)
            {
                PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);
            }

            int CrosstabFilesRef = XRef.NextObj();
            ObjectWriter.BeginObj(XRef, DataStream, CrosstabFilesRef);
            PdfDict.WriteStart(DataStream);

            // Reserved while the first dictionary is open so it can refer to the names dictionary.
            // That dictionary is written only after EndObj.
            int BumpNum = XRef.NextObj();
            PdfDict.WriteProp(DataStream, TPdfToken.EmbeddedFilesName, ObjectWriter.GetReference(BumpNum));

            PdfDict.WriteEnd(DataStream);
            ObjectWriter.EndObj(DataStream);

            ObjectWriter.BeginObj(XRef, DataStream, BumpNum);
            TAttachmentName[] Attachments = ObjectModel.GetNames();
            PdfDict.WriteStart(DataStream);

            // The spec ids are reserved before the /Names array because the array refers to each
            // one. Pair i uses firstArchiveId + i, and WriteFileSpecs writes member i under the
            // same number.
            firstArchiveId = XRef.ReserveObjIds(Attachments.Length);

            PdfText.Write(DataStream, TPdfTokens.GetString(TPdfToken.NamesName));
            PdfText.Write(DataStream, TPdfTokens.GetString(TPdfToken.OpenArray));

            for (int i = 0; i < Attachments.Length; i++)
            {
                // The key is written from the entry's PdfString, followed on the same line by a
                // space and the reference.
                DataStream.Write(Attachments[i].PdfString);
                PdfText.WriteLine(DataStream, " " + ObjectWriter.GetReference(firstArchiveId+i));
            }

            PdfText.WriteLine(DataStream, TPdfTokens.GetString(TPdfToken.CloseArray));
            PdfDict.WriteEnd(DataStream);
            ObjectWriter.EndObj(DataStream);

            WriteFileSpecs(DataStream, XRef, firstArchiveId, Attachments, ObjectModel);
			return CrosstabFilesRef;
        }

        /// <summary>
        /// For each member, writes its file spec dictionary and then its stream. Member i gets the
        /// number firstArchiveOutputNumber + i that the caller reserved.
        /// </summary>
        void WriteFileSpecs(PdfStream DataStream, PdfWriter XRef, 
            int firstArchiveOutputNumber, TAttachmentName[] Members, TAttachments PdfObjectModel)
        {
            for (int i = 0; i < Members.Length; i++)
            {
                int ArchiveOutputNumber = firstArchiveOutputNumber + i;
                ObjectWriter.BeginObj(XRef, DataStream, ArchiveOutputNumber);
                PdfDict.WriteStart(DataStream);

                PdfDict.WriteTokenProp(DataStream, TPdfToken.TypeName, TPdfToken.FilespecName);
                PdfDict.ScanGetter(DataStream, TPdfToken.FName, Members[i].Name);

                PdfText.Write(DataStream, TPdfTokens.GetString(TPdfToken.UFName) + " ");
                DataStream.Write(Members[i].PdfString); 

                // Description, kind, MIME type, date and provider are looked up by the member's
                // name.
                TAttachmentInfo EntryInfo = PdfObjectModel[Members[i].Name];

                // A null or empty description leaves out /Desc.
                if (!String.IsNullOrEmpty(EntryInfo.Description))
                {
                    PdfDict.ScanGetter(DataStream, TPdfToken.DescName, EntryInfo.Description);
                }
                
                // The stream's number is reserved now because /EF refers to it, while the stream
                // is written only after this dictionary ends.
                int ArchiveFormEnv = XRef.NextObj();
                PdfText.Write(DataStream, TPdfTokens.GetString(TPdfToken.EFName));

                PdfDict.WriteStart(DataStream);
                PdfDict.WriteProp(DataStream, TPdfToken.FName, ObjectWriter.GetReference(ArchiveFormEnv));
                
                PdfDict.WriteEnd(DataStream);

                // Each kind maps to its own /AFRelationship name; a kind without a case writes no
                // such entry.
                switch (EntryInfo.Kind)
                {
                    case TPdfAttachmentKind.Source:
                        PdfDict.WriteTokenProp(DataStream, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
                        break;

                    case TPdfAttachmentKind.Data:
                        PdfDict.WriteTokenProp(DataStream, TPdfToken.AFRelationshipName, TPdfToken.DataName);
                        break;

                    case TPdfAttachmentKind.Alternative:
                        PdfDict.WriteTokenProp(DataStream, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
                        break;

                    case TPdfAttachmentKind.Supplement:
                        PdfDict.WriteTokenProp(DataStream, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
                        break;

					case TPdfAttachmentKind.Unspecified:
                        PdfDict.WriteTokenProp(DataStream, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
                        break;
                }
                PdfDict.WriteEnd(DataStream);
            
                ObjectWriter.EndObj(DataStream);
                
                // Called after EndObj because objects can't nest; the stream reuses the number
                // already placed in /EF.
                WriteEmbeddedFile(DataStream, XRef, ArchiveFormEnv, Members[i].Name, EntryInfo);
            }
        }

        /// <summary>
        /// Writes one file's stream. Its /Length and /Params objects get numbers before the
        /// dictionary refers to them. Their values, the stream length and the byte count, are known
        /// only after the provider has run.
        /// </summary>
        private void WriteEmbeddedFile(PdfStream DataStream, PdfWriter XRef, int StreamNumber, string FileURL, TAttachmentInfo EntryInfo)
        {
            ObjectWriter.BeginObj(XRef, DataStream, StreamNumber);
            int ArchiveLength = XRef.NextObj();
            int ArchiveCheck = XRef.NextObj();
#pragma warning disable 612, 618
            System.Collections.Generic.List<TPdfToken> Names = new System.Collections.Generic.List<TPdfToken>();
            System.Collections.Generic.List<string> Vals = new System.Collections.Generic.List<string>();
#pragma warning restore 612, 618
            Names.Add(TPdfToken.TypeName);
            Vals.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));
            if (!String.IsNullOrEmpty(EntryInfo.MimeType))
            {
                Names.Add(TPdfToken.SubtypeName);
                // The MIME type is escaped by PdfName.TestWrite: "text/plain" becomes
                // "/text#2Fplain", as '/' is a delimiter and is written as hex 2F.
                Vals.Add("/" + PdfName.TestWrite(EntryInfo.MimeType));                
            }
            Names.Add(TPdfToken.ParamsName);
            Vals.Add(ObjectWriter.GetReference(ArchiveCheck));

            // PdfStream writes the file's bytes as they come (uncompressed).
            PdfStreamBlock.ParseArguments(DataStream, ArchiveLength, false, Names.ToArray(), Vals.ToArray());
            
            // The position just after the stream keyword's line feed, where the data begins.
            long LenPos = DataStream.Position;

            long BytesWritten; 
            long DataEnd; 
            TPdfAttachmentWriter DoWrite = new TPdfAttachmentWriter(FileURL, DataStream);
            // A stream returned by the provider is copied, unless the provider wrote the data itself.
            using (Stream Data = EntryInfo.Provider(DoWrite))
            {
                // If the provider both wrote data and returned a stream, the stream is only
                // disposed, not copied.
                if (Data != null && DoWrite.BytesWritten == 0) DoWrite.Write(Data);
            }
            // Counted by the attachment writer; it becomes /Size in the params object.
            BytesWritten = DoWrite.BytesWritten;

            // Taken before WriteStreamEnd so the closing line feed is left out. For example,
            // LenPos 1000 and DataEnd 1250 give /Length 250.
            DataEnd = DataStream.Position;

            PdfStreamBlock.WriteStreamEnd(DataStream);

            ObjectWriter.EndObj(DataStream);

            ObjectWriter.BeginObj(XRef, DataStream, ArchiveLength);
            PdfText.WriteLine(DataStream, (DataEnd - LenPos).ToString(CultureInfo.InvariantCulture));
            ObjectWriter.EndObj(DataStream);

            WriteEmbeddedFileParams(DataStream, XRef, ArchiveCheck, EntryInfo, BytesWritten);
        }

        /// <summary>
        /// Writes the /Params dictionary. /Size is the byte count, and the entry's CreationDate
        /// goes under /ModDate as WriteHtml.DeleteIndices writes it.
        /// </summary>
        private void WriteEmbeddedFileParams(PdfStream DataStream, PdfWriter XRef, int ParamsNumber, TAttachmentInfo EntryInfo, long FileSize)
        {
            ObjectWriter.BeginObj(XRef, DataStream, ParamsNumber);
            PdfDict.WriteStart(DataStream);

            PdfDict.WriteProp(DataStream, TPdfToken.SizeName, PdfConvert.LongToString(FileSize));

			// DateTime.MinValue, the default of an unset date, leaves the date out.
			if (EntryInfo.CreationDate > DateTime.MinValue)
			{
				PdfDict.WriteProp(DataStream, TPdfToken.ModDateName, WriteHtml.DeleteIndices(EntryInfo.CreationDate));
			}

            PdfDict.WriteEnd(DataStream);
            ObjectWriter.EndObj(DataStream); 
        }

        /// <summary>
        /// Builds an explicit destination array from the page's object reference and the fit mode.
        /// </summary>
        internal string GetDestination(TPdfDestination Destination)
        {
            string PageRef = ObjectWriter.GetReference(GetPageId(Destination.PageNumber));
            string OpenArray = TPdfTokens.GetString(TPdfToken.OpenArray);
            string CloseArray = TPdfTokens.GetString(TPdfToken.CloseArray);

            switch (Destination.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.FitName) + CloseArray;

                case TZoomOptions.FitH:
                    // A null for the top coordinate in FitH, or the left one in FitV, leaves that
                    // coordinate as the viewer has it.
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.FitHName) + " null" + CloseArray;

                case TZoomOptions.FitV:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.FitVName) + " null" + CloseArray;

                case TZoomOptions.Zoom:
                    // Each negative value becomes null. For example, X = -1, Y = 500 and Zoom = 2
                    // give null, then Y and Zoom as PdfConvert.DoubleToString writes them.
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.XYZName)
                        + " " + ZoomCoordinate(Destination.X)
                        + " " + ZoomCoordinate(Destination.Y)
                        + " " + ZoomCoordinate(Destination.Zoom) + CloseArray;

                // Any other option writes XYZ with three nulls, keeping the viewer's position and
                // zoom.
                default:
                    return OpenArray + PageRef + TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + CloseArray;
            }
        }

        private string ZoomCoordinate(double Value)
        {
            // A negative value marks an unset coordinate; zero passes through as a number.
            if (Value < 0) return "null";
            return PdfConvert.DoubleToString(Value);
        }

        /// <summary>
        /// Writes one level of bookmarks, each parent's children recursively before the parent's
        /// own object. BookmarkNumber is the id reserved for the level's first bookmark; each next
        /// sibling's id is reserved while the previous one is written, so /Prev and /Next can be
        /// filled. FirstNumber is set once, LastNumber ends at the level's last id, and OpenCount
        /// gains one per bookmark plus the counts of expanded children.
        /// </summary>
        internal void WriteBookmarks(PdfStream DataStream, PdfWriter XRef, TBookmarkList Bookmarks, int ParentNumber, int BookmarkNumber, ref int FirstNumber, ref int LastNumber, ref int OpenCount)
        {
            int PrevNumber = -1;
            for (int i = 0; i < Bookmarks.Count; i++)
            {
                TBookmark Bookmark = Bookmarks[i];
                // Every bookmark at this level is visible at its parent's level; whether its
                // children are is decided below.
                OpenCount++;

                int NextNumber = -1;
                // The last sibling reserves nothing, so it has no /Next, and BookmarkNumber
                // becomes -1 only as the loop ends.
                if (i < Bookmarks.Count - 1)
                {
                    NextNumber = XRef.NextObj();
                }

                LastNumber = BookmarkNumber;
                // Only the first top-level bookmark sets this: the recursion gets the same ref
                // after it is set, so children leave it as it is.
                if (FirstNumber == -1)
                {
                    FirstNumber = BookmarkNumber;
                }

                int FirstChildNumber = -1;
                int LastChildNumber = -1;
                int ChildCount = 0;
                if (Bookmark.OriginalPath.Count > 0)
                {
                    // Children get their own ChildLast and ChildCount, so they don't change this
                    // level's LastNumber or OpenCount.
                    FirstChildNumber = XRef.NextObj();
                    int ChildLast = -1;
                    WriteBookmarks(DataStream, XRef, Bookmark.OriginalPath, BookmarkNumber, FirstChildNumber, ref FirstNumber, ref ChildLast, ref ChildCount);
                    // For example, a bookmark with two leaf children adds 1 + 2 = 3 to OpenCount
                    // when expanded and 1 when collapsed; its /Count is 2 or -2.
                    if (!Bookmark.ChildrenCollapsed)
                    {
                        OpenCount += ChildCount;
                    }
                    LastChildNumber = ChildLast;
                }

                ObjectWriter.BeginObj(XRef, DataStream, BookmarkNumber);
                PdfDict.WriteStart(DataStream);
                PdfDict.ScanGetter(DataStream, TPdfToken.TitleName, Bookmark.Title);
                PdfDict.WriteProp(DataStream, TPdfToken.ParentName, ObjectWriter.GetReference(ParentNumber));

                if (PrevNumber >= 0)
                {
                    PdfDict.WriteProp(DataStream, TPdfToken.PrevName, ObjectWriter.GetReference(PrevNumber));
                }
                if (NextNumber >= 0)
                {
                    PdfDict.WriteProp(DataStream, TPdfToken.NextName, ObjectWriter.GetReference(NextNumber));
                }
                if (FirstChildNumber >= 0)
                {
                    PdfDict.WriteProp(DataStream, TPdfToken.FirstName, ObjectWriter.GetReference(FirstChildNumber));
                }
                if (LastChildNumber >= 0)
                {
                    PdfDict.WriteProp(DataStream, TPdfToken.LastName, ObjectWriter.GetReference(LastChildNumber));
                }

                if (ChildCount > 0)
                {
                    if (Bookmark.ChildrenCollapsed)
                    {
                        PdfDict.WriteIntProp(DataStream, TPdfToken.CountName, -ChildCount);
                    }
                    else
                    {
                        PdfDict.WriteIntProp(DataStream, TPdfToken.CountName, ChildCount);
                    }
                }

                if (Bookmark.Destination != null)
                {
                    PdfDict.WriteProp(DataStream, TPdfToken.DestName, GetDestination(Bookmark.Destination));
                }

                // Black, the all-zero color, writes no /C entry.
                if (Bookmark.TextColor.R != 0 || Bookmark.TextColor.G != 0 || Bookmark.TextColor.B != 0)
                {
                    PdfDict.WriteProp(DataStream, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + PdfConvert.ColorToString(Bookmark.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));
                }

                if (Bookmark.TextStyle != TBookmarkStyle.None)
                {
                    // Italic is bit value 1 and bold is 2, so bold italic writes /F 3.
                    int StyleFlags = 0;
                    if ((Bookmark.TextStyle & TBookmarkStyle.Italic) != 0) StyleFlags |= 1;
                    if ((Bookmark.TextStyle & TBookmarkStyle.Bold) != 0) StyleFlags |= 2;
                    PdfDict.WriteIntProp(DataStream, TPdfToken.FName, StyleFlags);
                }

                PdfDict.WriteEnd(DataStream);
                ObjectWriter.EndObj(DataStream);

                PrevNumber = BookmarkNumber;
                // The id reserved above for the next sibling is the one that sibling is written
                // under.
                BookmarkNumber = NextNumber;
            }
        }

        /// <summary>
        /// Writes the outline root under the number WriteDocument reserved, after all its
        /// bookmarks. Does nothing when that number is negative.
        /// </summary>
        internal void WriteOutlines(PdfStream DataStream, PdfWriter XRef, int OutlinesNumber)
        {
            if (OutlinesNumber < 0) return;

            int FirstNumber = -1;
            int LastNumber = -1;
            // The first top-level id is reserved here. The root's /First and /Last come back from
            // WriteBookmarks through FirstNumber and LastNumber.
            int FirstBookmarkNumber = XRef.NextObj();
            int OpenCount = 0;
            WriteBookmarks(DataStream, XRef, Bookmarks, OutlinesNumber, FirstBookmarkNumber, ref FirstNumber, ref LastNumber, ref OpenCount);

            ObjectWriter.BeginObj(XRef, DataStream, OutlinesNumber);
            PdfDict.WriteStart(DataStream);
            if (FirstNumber >= 0)
            {
                PdfDict.WriteProp(DataStream, TPdfToken.FirstName, ObjectWriter.GetReference(FirstNumber));
                PdfDict.WriteProp(DataStream, TPdfToken.LastName, ObjectWriter.GetReference(LastNumber));
            }

            // For example, two top-level bookmarks, the first with two expanded children, give
            // /Count 4; zero writes no /Count.
            if (OpenCount > 0)
            {
                PdfDict.WriteIntProp(DataStream, TPdfToken.CountName, OpenCount);
            }

            PdfDict.WriteEnd(DataStream);
            ObjectWriter.EndObj(DataStream);
        }
		#endregion
	}
}
