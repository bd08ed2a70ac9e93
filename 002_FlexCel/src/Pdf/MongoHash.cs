/*
 * Writes the document-level objects of a PDF around the page contents. Escape1 takes the first
 * ids, creates the IndexEntry and helper writers, and opens the first page's contents stream.
 * Route0 closes that stream and opens the next page. ValidateHour closes the last page and then
 * writes tag definitions, embedded files, the catalog, pages, bookmarks, info, metadata, the
 * structure tree and the form. BeginContents and HttpUrl share ContentsLengthId and the stream
 * offsets, so each BeginContents must be matched by exactly one HttpUrl before another page
 * starts.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.Pdf 
{
	/// <summary>
	/// Writes the document level objects of a PDF file: catalog, contents, bookmarks, attachments and structure tree.
	/// </summary>
	internal class MongoHash: CheckboxAuto
	{
		#region Variables
        /// <summary>
        /// Object that holds the length of the current contents stream.
        /// </summary>
        private int ContentsLengthId;

        /// <summary>
        /// When true, contents and embedded-file streams are written with writer.IsComImport set.
        /// The flag is also passed to IndexEntry and to the stream headers.
        /// </summary>
        private bool Compress;

        /// <summary>
        /// Offset to the start of the current contents stream.
        /// </summary>
        private long ContentsStreamStart;
        
        /// <summary>
        /// Offset to the end of the current contents stream.
        /// </summary>
        private long ContentsStreamEnd;

        /// <summary>
        /// Created in Escape1 with the pages id; most page-level calls in the General region are
        /// forwarded to it.
        /// </summary>
        private IndexEntry Document;
        
        /// <summary>
        /// When this list is non-empty, ValidateHour takes an outlines id and RunTestMethod writes
        /// the whole bookmark tree from it.
        /// </summary>
        internal TBookmarkList InheritDemand;

        /// <summary>
        /// Only Outlines, Thumbs and FullScreen map to a catalog token; any other value leaves the
        /// token as TPdfToken.None.
        /// </summary>
        internal TPageLayout DbPathEnv;
        /// <summary>
        /// The first id taken in Escape1, before the pages id. It is handed to
        /// TPdfCatalog.WriteCatalog as its first id.
        /// </summary>
        internal int DeadLetter;

        private TokenReader Info;

        private LongConstant Metadata;

        private TGdefTable StructTree;

        private PluginFixture AcroForm;

		#endregion

        internal MongoHash(bool aCompress)
        {
            Compress = aCompress;
            InheritDemand = new TBookmarkList();
        }

        /// <summary>
        /// Builds an instance with compression off and an IndexEntry whose id is 0, without running
        /// Escape1. Info, AcroForm, Metadata and StructTree therefore stay null on this instance.
        /// </summary>
        internal static MongoHash MultiplyMethod(string title, NameValue catalogDictionary)
        {
            return new MongoHash(false) {Document = new IndexEntry(0, title, false, catalogDictionary)};
        }

		/// <summary>
		/// Total objects
		/// </summary>
        internal int IsEverAssigned
		{
			// Reads Info.EndElement, so Escape1 must have run first.
			get
			{
                return Info.EndElement;
			}
		}

		/// <summary>
		/// Order matters here: DeadLetter is taken before PagesId, and the helper objects must
		/// exist before BeginContents opens the first page's contents stream.
		/// </summary>
		internal void Escape1(Factory writer, NewLineType counter, FlexCel.Core.TPaperDimensions pageSize, TPdfSignature aSignature, string Title, NameValue TrailerPairs, IPdfTagActions tags)
		{
            DeadLetter = counter.AvailableSeats();

            int PagesId = counter.AvailableSeats();
            Document = new IndexEntry(PagesId, Title, Compress, TrailerPairs);

			Info = new TokenReader();
			AcroForm = new PluginFixture(aSignature);
			Metadata = new LongConstant();
			StructTree = new TGdefTable();

			BeginContents(writer, counter, pageSize);
		}
		
        internal void ValidateHour(Factory writer, NewLineType counter, TPdfProperties aDocument, TPdfSignature aSignature, bool writeAnnotsAsArray, TPdfType pdfType, string PdfID, IPdfTagActions tags, MethodAction attachments)
		{
            // Closes the last page's contents stream, and also writes its structure tree when tags
            // is non-null. This has to happen before any document-level object is written.
            HttpUrl(writer, counter, tags);
            if (tags != null)
                WriteTagDefinitions(writer, counter, tags);

			TPdfToken PageLayout = TPdfToken.None;
			switch (this.DbPathEnv)
			{
				case TPageLayout.Outlines: 
					PageLayout = TPdfToken.UseOutlinesName;
					break;
				case TPageLayout.Thumbs:
					PageLayout = TPdfToken.UseThumbsName;
					break;
				case TPageLayout.FullScreen:
					PageLayout = TPdfToken.FullScreenName;
					break;
			}

			// -1 means no outlines. Both the catalog and RunTestMethod treat a negative id as
			// "skip".
			int Outlines = -1;
			if (this.InheritDemand.Count >  0)
				Outlines= counter.AvailableSeats();
			
			int FirstFileSpec;
			// Embedded files are written before the catalog because the catalog needs NamesPos,
			// which stays -1 when there are no attachments.
			int NamesPos = WriteEmbeddedFiles(writer, counter, attachments, pdfType, out FirstFileSpec);

			int FileAttachment = -1;
            // The associated-files array is written only when at least one file spec id was taken
            // and at least one attachment is present.
            if (FirstFileSpec > 0 && attachments.Printer > 0)
				FileAttachment = WriteAssociatedFiles(writer, counter, FirstFileSpec, attachments.Printer);
			
			bool includesTags = !(tags == null);
				
			DateTime dt = CoreTick.CurrentType();
			// The struct tree root id is taken only for tagged output; -1 tells the catalog that
			// there is none. The catalog then goes first, followed by the pages and the other
			// objects it refers to.
			int structTreePos = includesTags ? StructTree.AddSuffix(counter) : -1;
			
			/************************Write the Catalog Dictionary********************/
            TPdfCatalog.WriteCatalog(writer, counter, DeadLetter, Document.XmlOpenTag, Outlines, AcroForm.CreateGet(counter), Metadata.TestColor(writer, counter, AcroForm.WrapNotHandled(writer, counter)), structTreePos, PageLayout, includesTags, writeAnnotsAsArray, pdfType, aDocument, PdfID, dt, NamesPos, FileAttachment);
			/************************End Catalog Dictionary********************/

			Document.WriteInternal(writer, counter, AcroForm);
            // Does nothing when Outlines is -1.
            RunTestMethod(writer, counter, Outlines);
            Info.TaggedError(writer, counter, aDocument, dt);
            Metadata.FindWord4(writer, counter, AcroForm.WrapNotHandled(writer, counter));
            // The structure tree is written only for tagged output. It uses Document to resolve
            // its page references.
            if (includesTags)
                StructTree.DefineEvent(writer, counter, Document, tags);

            AcroForm.GetOnUnix(writer, counter, Document.NormalizeCase(aSignature));
		}

        /// <summary>
        /// Writes a standalone array of references to the file spec objects. For example,
        /// FirstFileSpec 20 with FileCount 3 gives references to ids 20, 21 and 22. The return
        /// value is the array's own id.
        /// </summary>
        private int WriteAssociatedFiles(Factory writer, NewLineType counter, int FirstFileSpec, int FileCount)
        {
            int ArrayPos = counter.AvailableSeats();
            ViewRenderer.GetValueAsLong(counter, writer, ArrayPos);
            SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.OpenArray));
            for (int i = 0; i < FileCount; i++)
            {
                SimpleNode.QueryWithJoin(writer, ViewRenderer.DelayBind(FirstFileSpec + i));
            }
            SimpleNode.QueryWithJoin(writer, ParameterUtils.GenLocal(TPdfToken.CloseArray));
            ViewRenderer.DoCompare(writer);
            return ArrayPos;
        }

        /// <summary>
        /// Returns -1 and leaves FirstFileSpec at -1 when there are no attachments. Attachments in
        /// PDF/A-1 or PDF/A-2 output throw instead. Otherwise it writes a Names dictionary that
        /// points at an EmbeddedFiles name tree. That tree has a single node in its /Kids array,
        /// holding the /Names pairs and /Limits. The method returns the Names dictionary id.
        /// </summary>
        private int WriteEmbeddedFiles(Factory writer, NewLineType counter, MethodAction attachments, TPdfType pdfType, out int FirstFileSpec)
        {
            FirstFileSpec = -1;
            if (attachments.Printer == 0) return -1;

            if (pdfType == TPdfType.PDFA1 || pdfType == TPdfType.PDFA2)
                PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

            int NamesPos = counter.AvailableSeats();
            ViewRenderer.GetValueAsLong(counter, writer, NamesPos);
            PathIsAbsolute.AddProfile(writer);
            int EmbeddedFilesPos = counter.AvailableSeats();
            PathIsAbsolute.HomeIs(writer, TPdfToken.EmbeddedFilesName, ViewRenderer.DelayBind(EmbeddedFilesPos));
            PathIsAbsolute.AsInt32Test(writer);
            ViewRenderer.DoCompare(writer);

            ViewRenderer.GetValueAsLong(counter, writer, EmbeddedFilesPos);
            PathIsAbsolute.AddProfile(writer);

            SuspensionHost[] OrderItems = attachments.GetInnermost();

            SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.KidsName) + ParameterUtils.GenLocal(TPdfToken.OpenArray));
            PathIsAbsolute.AddProfile(writer);

            // One call takes a block of ids, one per attachment. File spec i always uses
            // FirstFileSpec + i, and the same numbering is used by WriteEmbededFileTrees and
            // WriteAssociatedFiles.
            FirstFileSpec = counter.TestVersion123(OrderItems.Length);

            SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.NamesName));
            SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.OpenArray));
            for (int i = 0; i < OrderItems.Length; i++)
            {
                // Each /Names entry is the attachment name followed by a reference to its file
                // spec, in the order of OrderItems.
                writer.ToHumanCase(OrderItems[i].IsInUpdate);
                SimpleNode.QueryWithJoin(writer, " " + ViewRenderer.DelayBind(FirstFileSpec + i));
            }
            SimpleNode.QueryWithJoin(writer, ParameterUtils.GenLocal(TPdfToken.CloseArray));

            SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.LimitsName));
            SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.OpenArray));
            // /Limits takes the first and last elements of OrderItems. It only matches the /Names
            // pairs when that array is in the order they were written, which it is here.
            // OrderItems is never empty at this point, because a zero count returned earlier.
            writer.ToHumanCase(OrderItems[0].IsInUpdate);
            SimpleNode.MakeUop(writer, " ");
            writer.ToHumanCase(OrderItems[OrderItems.Length - 1].IsInUpdate);
            SimpleNode.QueryWithJoin(writer, ParameterUtils.GenLocal(TPdfToken.CloseArray));

            PathIsAbsolute.AsInt32Test(writer);
            SimpleNode.QueryWithJoin(writer, ParameterUtils.GenLocal(TPdfToken.CloseArray));
            PathIsAbsolute.AsInt32Test(writer);
            ViewRenderer.DoCompare(writer);

            WriteEmbededFileTrees(writer, counter, FirstFileSpec, OrderItems, attachments);
            return NamesPos;
        }

        /// <summary>
        /// For each attachment, writes a Filespec dictionary with /F, /UF, an optional /Desc, an
        /// /EF entry pointing at a newly taken stream id, and an /AFRelationship value chosen from
        /// the attachment kind. It then writes that stream.
        /// </summary>
        private void WriteEmbededFileTrees(Factory writer, NewLineType counter, int FirstFileSpec, SuspensionHost[] Array, MethodAction attachments)
        {
            for (int i = 0; i < Array.Length; i++)
            {
                int FileSpec = FirstFileSpec + i;

                ViewRenderer.GetValueAsLong(counter, writer, FileSpec);
                PathIsAbsolute.AddProfile(writer);
                PathIsAbsolute.ElementSizeOf(writer, TPdfToken.TypeName, TPdfToken.FilespecName);
                PathIsAbsolute.GivenForm(writer, TPdfToken.FName, Array[i].Resource3);
                SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.UFName) + " ");
                writer.ToHumanCase(Array[i].IsInUpdate);

                // The full attachment data is looked up by its name, Resource3.
                HttpFile anAttachment = attachments[Array[i].Resource3];

                if (!string.IsNullOrEmpty(anAttachment.Unnecessary))
                {
                    PathIsAbsolute.GivenForm(writer, TPdfToken.DescName, anAttachment.Unnecessary);
                }

                int Data = counter.AvailableSeats();
                SimpleNode.MakeUop(writer, ParameterUtils.GenLocal(TPdfToken.EFName));
                PathIsAbsolute.AddProfile(writer);
                PathIsAbsolute.HomeIs(writer, TPdfToken.FName, ViewRenderer.DelayBind(Data));
                PathIsAbsolute.AsInt32Test(writer);
                // A kind outside these five cases writes no /AFRelationship entry.
                switch (anAttachment.Unescaped)
                {
                    case TPdfAttachmentKind.Source:
                        PathIsAbsolute.ElementSizeOf(writer, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
                        break;
                    case TPdfAttachmentKind.Data:
                        PathIsAbsolute.ElementSizeOf(writer, TPdfToken.AFRelationshipName, TPdfToken.DataName);
                        break;
                    case TPdfAttachmentKind.Alternative:
                        PathIsAbsolute.ElementSizeOf(writer, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
                        break;
                    case TPdfAttachmentKind.Supplement:
                        PathIsAbsolute.ElementSizeOf(writer, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
                        break;
                    case TPdfAttachmentKind.Unspecified:
                        PathIsAbsolute.ElementSizeOf(writer, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
                        break;
                }
                PathIsAbsolute.AsInt32Test(writer);
                ViewRenderer.DoCompare(writer);

                WriteEmbededStreams(writer, counter, Data, Array[i].Resource3, anAttachment);
            }
        }

        /// <summary>
        /// Ids for the stream length and the /Params dictionary are taken before the stream header
        /// is written, so the header can refer to them before their values are known.
        /// </summary>
        private void WriteEmbededStreams(Factory writer, NewLineType counter, int FileStream, string AttachmentName, HttpFile Attachment)
        {
            ViewRenderer.GetValueAsLong(counter, writer, FileStream);

            int StreamsLength = counter.AvailableSeats();
            int Params = counter.AvailableSeats();

            List<TPdfToken> names = new List<TPdfToken>();
            List<string> values = new List<string>();

            names.Add(TPdfToken.TypeName); values.Add(ParameterUtils.GenLocal(TPdfToken.EmbeddedFileName));
            // /Subtype is added only when Functions is non-empty.
            if (!string.IsNullOrEmpty(Attachment.Functions))
            {
                names.Add(TPdfToken.SubtypeName); values.Add("/" + CustomDateTime.OnActivated(Attachment.Functions));
            }

            names.Add(TPdfToken.ParamsName); values.Add(ViewRenderer.DelayBind(Params));
            TFChunkReader.VisitFieldSig(writer, StreamsLength, Compress, names.ToArray(), values.ToArray());

            long start = writer.NullByteArray;

            // The writer's compression state is saved and then restored in finally, so a failing
            // attachment cannot leave the writer in a different mode for the objects that follow.
            bool oldCompressState = writer.IsComImport;

            long Length;
            try
            {
                writer.IsComImport = Compress;
                TPdfAttachmentWriter s = new TPdfAttachmentWriter(AttachmentName, writer);
                Attachment.DefaultShards(s);
                // This byte count comes from the attachment writer and ends up in /Params as
                // /Size. The length object is filled below from the writer offsets end - start;
                // the two are measured separately.
                Length = s.BytesWritten;

            }
            finally
            {
                writer.IsComImport = oldCompressState;
            }
            long end = writer.NullByteArray;

            TFChunkReader.DwordDiv(writer);
            ViewRenderer.DoCompare(writer);

            ViewRenderer.GetValueAsLong(counter, writer, StreamsLength);
            SimpleNode.QueryWithJoin(writer, (end - start).ToString(CultureInfo.InvariantCulture));
            ViewRenderer.DoCompare(writer);

            WriteEmbeddedParams(writer, counter, Params, Attachment, Length);
        }

        /// <summary>
        /// /Size is always written. /ModDate is written only when the attachment date is later than
        /// DateTime.MinValue, so an unset date leaves it out.
        /// </summary>
        private void WriteEmbeddedParams(Factory writer, NewLineType counter, int ParamsPos, HttpFile FileAttachment, long Length)
        {
            ViewRenderer.GetValueAsLong(counter, writer, ParamsPos);
            PathIsAbsolute.AddProfile(writer);
            PathIsAbsolute.HomeIs(writer, TPdfToken.SizeName, HostSettings.AddOnce(Length));
            if (FileAttachment.QuotedString > DateTime.MinValue)
                PathIsAbsolute.HomeIs(writer, TPdfToken.ModDateName, CoreTick.PushPosition(FileAttachment.QuotedString));

            PathIsAbsolute.AsInt32Test(writer);
            ViewRenderer.DoCompare(writer);
        }

        /// <summary>
        /// Forwards to the form helper, which must have been created by Escape1.
        /// </summary>
        internal void ChangeItemKey(Factory writer)
        {
            AcroForm.WithOptional(writer);
        }

        #region Contents
        /// <summary>
        /// Closes the contents stream of the current page and writes its length.
        /// </summary>
        internal void HttpUrl(Factory writer, NewLineType counter, IPdfTagActions tags)
        {
            // Compression is turned off before the end offset is read and the stream is closed, so
            // the stream terminator and the length object that follow are written uncompressed.
            writer.CaptureOfThis();
            writer.IsComImport = false;
            ContentsStreamEnd = writer.NullByteArray;
            TFChunkReader.DwordDiv(writer);
            ViewRenderer.DoCompare(writer);

            ViewRenderer.GetValueAsLong(counter, writer, ContentsLengthId);
            // The length is the byte span of the stream data: a stream started at offset 1200 and
            // ended at 1850 records 650.
            SimpleNode.QueryWithJoin(writer, (ContentsStreamEnd - ContentsStreamStart).ToString(CultureInfo.InvariantCulture));
            ViewRenderer.DoCompare(writer);

            // Each page's structure tree is written right after its contents, while
            // Document.AddComments still refers to that page.
            if (tags != null)
                WriteStructTree(writer, counter, tags);
        }

        private void WriteStructTree(Factory writer, NewLineType counter, IPdfTagActions tags)
        {
            // The tag objects are written between AtomDollar2 and InsertMessage, which bracket
            // them apart from the page contents.
            writer.AtomDollar2(counter);

            OrderExpired aWriter = new OrderExpired(writer, counter, StructTree, Document.FixWhitespace(Document.AddComments));
            tags.TagsInPage(Document.AddComments, aWriter);
            // The id returned by the tag writer is stored on the current page through
            // Document.PopulateObject.
            int StructTreePos = aWriter.AddField();

            Document.PopulateObject(StructTreePos);

            writer.InsertMessage(counter);
        }

        private void WriteTagDefinitions(Factory writer, NewLineType counter, IPdfTagActions tags)
        {
            writer.AtomDollar2(counter);

            Shopper aWriter = new Shopper(writer, counter, StructTree);
            // Tag definitions are written once, from ValidateHour, before the catalog, using the
            // same StructTree as the per-page trees.
            tags.TagsTeardown(aWriter);

            writer.InsertMessage(counter);
        }

        /// <summary>
        /// Starts a new page and opens its contents stream.
        /// </summary>
        private void BeginContents(Factory writer, NewLineType counter, FlexCel.Core.TPaperDimensions pageSize)
        {
            // The page id and contents id are taken together, so a page always refers to the
            // contents id taken right after it.
            int PageId = counter.AvailableSeats();
            int ContentsId = counter.AvailableSeats();
            Document.GetPinvokeMap(PageId, ContentsId, pageSize);

            ViewRenderer.GetValueAsLong(counter, writer, ContentsId);
            // The length id is taken after the contents object starts, because the length is known
            // only when HttpUrl closes the stream.
            ContentsLengthId = counter.AvailableSeats();
            TFChunkReader.WriteXml(writer, ContentsLengthId, Compress);
            writer.IsComImport = Compress;
            // The start offset is read after compression is switched on, so the span from here to
            // ContentsStreamEnd covers just the stream data.
            ContentsStreamStart = writer.NullByteArray;
        }

        /// <summary>
        /// Page break: closes the current contents stream (and its structure tree) and opens the
        /// next one. It is valid only between Escape1 and ValidateHour.
        /// </summary>
        internal void Route0(Factory writer, NewLineType counter, FlexCel.Core.TPaperDimensions pageSize, IPdfTagActions tags)
        {
            HttpUrl(writer, counter, tags);
            BeginContents(writer, counter, pageSize);
        }
		#endregion

        #region Bookmarks
        /// <summary>
        /// Returns the reference for the destination.
        /// </summary>
        /// <param name="dest"></param>
        /// <returns></returns>
        internal string CheckIsFaulted(TPdfDestination dest)
        {
            // The destination page number is mapped through Document before it is referenced.
            int writtenPage = Document.FixWhitespace(dest.PageNumber);
            string pageNumber = ViewRenderer.DelayBind(writtenPage);
            // Fit gives [page /Fit]; FitH and FitV add one null parameter; every other zoom option
            // falls through to /XYZ with three nulls.
            switch (dest.ZoomOptions)
            {
                case TZoomOptions.Fit:
                    return ParameterUtils.GenLocal(TPdfToken.OpenArray) + pageNumber + ParameterUtils.GenLocal(TPdfToken.FitName) + ParameterUtils.GenLocal(TPdfToken.CloseArray);
                case TZoomOptions.FitH:
                    return ParameterUtils.GenLocal(TPdfToken.OpenArray) + pageNumber + ParameterUtils.GenLocal(TPdfToken.FitHName) + " null" + ParameterUtils.GenLocal(TPdfToken.CloseArray);
                case TZoomOptions.FitV:
                    return ParameterUtils.GenLocal(TPdfToken.OpenArray) + pageNumber + ParameterUtils.GenLocal(TPdfToken.FitVName) + " null" + ParameterUtils.GenLocal(TPdfToken.CloseArray);
            }
            return ParameterUtils.GenLocal(TPdfToken.OpenArray) + pageNumber + ParameterUtils.GenLocal(TPdfToken.XYZName) + " null null null" + ParameterUtils.GenLocal(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Recursively writes one level of outline items. The caller supplies the id of the first
        /// item, and each later sibling's id is taken before the current item is written, so /Next
        /// can point at it. Children are written before their parent's dictionary so their count is
        /// known. aOpenCount adds one per item, plus that item's visible descendants when it is not
        /// collapsed.
        /// </summary>
        internal void SymbolEqual(Factory writer, NewLineType counter, TBookmarkList list, int parentId, int currentBookmarkPos, ref int aFirst, ref int aLast, ref int aOpenCount)
        {
            int lastSibling = -1;

            for (int i = 0; i < list.Count; i++)
            {
                TBookmark b = list[i];
                
                aOpenCount = aOpenCount + 1;

                int nextSiblingPos = -1;
                // The last item gets no next id, so currentBookmarkPos becomes -1 only after the
                // loop has ended.
                if (i < list.Count - 1)
                    nextSiblingPos = counter.AvailableSeats();

                aLast = currentBookmarkPos;
                if (aFirst == -1)
                    aFirst = currentBookmarkPos;

                int childFirst = -1;
                int childLast = -1;
                int childCount = 0;

                if (b.GetCount.Count > 0)
                {
                    childFirst = counter.AvailableSeats();
                    int lastChild = -1;
                    // aFirst is already set by this level, so the recursive call leaves it
                    // unchanged. Only lastChild and childCount come back from it.
                    SymbolEqual(writer, counter, b.GetCount, currentBookmarkPos, childFirst, ref aFirst, ref lastChild, ref childCount);
                    // Example: a child with three expanded children contributes 4 to childCount,
                    // and a leaf sibling contributes 1, for a total of 5. An expanded parent then
                    // adds 5 on top of its own 1.
                    if (!b.ChildrenCollapsed)
                        aOpenCount = aOpenCount + childCount;
                    childLast = lastChild;
                }

                ViewRenderer.GetValueAsLong(counter, writer, currentBookmarkPos);
                PathIsAbsolute.AddProfile(writer);
                PathIsAbsolute.GivenForm(writer, TPdfToken.TitleName, b.Title);
                PathIsAbsolute.HomeIs(writer, TPdfToken.ParentName, ViewRenderer.DelayBind(parentId));

                if (lastSibling >= 0)
                    PathIsAbsolute.HomeIs(writer, TPdfToken.PrevName, ViewRenderer.DelayBind(lastSibling));

                if (nextSiblingPos >= 0)
                    PathIsAbsolute.HomeIs(writer, TPdfToken.NextName, ViewRenderer.DelayBind(nextSiblingPos));

                if (childFirst >= 0)
                    PathIsAbsolute.HomeIs(writer, TPdfToken.FirstName, ViewRenderer.DelayBind(childFirst));

                if (childLast >= 0)
                    PathIsAbsolute.HomeIs(writer, TPdfToken.LastName, ViewRenderer.DelayBind(childLast));

                if (childCount > 0)
                {
                    // A negative /Count marks a collapsed item; the count is the number of its
                    // visible descendants.
                    if (b.ChildrenCollapsed)
                    {
                        PathIsAbsolute.TestQueryNin(writer, TPdfToken.CountName, -childCount);
                    }
                    else
                    {
                        PathIsAbsolute.TestQueryNin(writer, TPdfToken.CountName, childCount);
                    }
                }
		
                if (b.Destination != null)
                {
                    PathIsAbsolute.HomeIs(writer, TPdfToken.DestName, CheckIsFaulted(b.Destination));
                }

                // /C is written only for a color other than black.
                if (b.TextColor.R != 0 || b.TextColor.G != 0 || b.TextColor.B != 0)
                    PathIsAbsolute.HomeIs(writer, TPdfToken.CName, ParameterUtils.GenLocal(TPdfToken.OpenArray) + HostSettings.SumAggregate(b.TextColor) + ParameterUtils.GenLocal(TPdfToken.CloseArray));
                
                if (b.TextStyle != TBookmarkStyle.Normal)
                {
                    // Italic sets bit 1 and bold sets bit 2, so bold italic writes 3.
                    int aStyle = 0;
                    if ((b.TextStyle & TBookmarkStyle.Italic) != 0)
                        aStyle |= 1;
                    if ((b.TextStyle & TBookmarkStyle.Bold) != 0)
                        aStyle |= 2;
                    PathIsAbsolute.TestQueryNin(writer, TPdfToken.FName, aStyle);
                }

                PathIsAbsolute.AsInt32Test(writer);
                ViewRenderer.DoCompare(writer);
                // The current id becomes the /Prev of the next item, which is written at the id
                // taken earlier as nextSiblingPos.
                lastSibling = currentBookmarkPos;
                currentBookmarkPos = nextSiblingPos;
            }
        }

        /// <summary>
        /// Writes the bookmark tree, then the outlines dictionary itself with /First and /Last, and
        /// with /Count only when some item is visible. A negative OutlinesPos means there are no
        /// bookmarks.
        /// </summary>
        internal void RunTestMethod(Factory writer, NewLineType counter, int OutlinesPos)
        {
            if (OutlinesPos < 0) return;

            int aFirst = -1;
            int aLast = -1;
            int firstBookmarkPos = counter.AvailableSeats();
            int aCount = 0;
            SymbolEqual(writer, counter, InheritDemand, OutlinesPos, firstBookmarkPos, ref aFirst, ref aLast, ref aCount);

            ViewRenderer.GetValueAsLong(counter, writer, OutlinesPos);
            PathIsAbsolute.AddProfile(writer);
            if (aFirst >= 0)
            {
                PathIsAbsolute.HomeIs(writer, TPdfToken.FirstName, ViewRenderer.DelayBind(aFirst));
                PathIsAbsolute.HomeIs(writer, TPdfToken.LastName, ViewRenderer.DelayBind(aLast));
            }
            if (aCount > 0)
                PathIsAbsolute.TestQueryNin(writer, TPdfToken.CountName, aCount);

            PathIsAbsolute.AsInt32Test(writer);
            ViewRenderer.DoCompare(writer);
        }

        #endregion

		#region General

        /// <summary>
        /// The methods in this region pass their arguments straight to Document, so they need
        /// Escape1 or MultiplyMethod to have set it.
        /// </summary>
        internal TValueRecord NamedArgs(Factory writer, TFontMapping mapping, FlexCel.Core.TUIFont fontToUse, string text, TFontEmbed embedFont, TFontSubset fontSubset, bool unicode, TPdfType pdfType, Type1Point3 aFontsList, ref string TTFontName)
        {
            return Document.Negate(writer, mapping, fontToUse, text, embedFont, fontSubset, unicode, pdfType, aFontsList, ref TTFontName);
        }

        internal TValueRecord TestOneE(TFontMapping fontMapping, FlexCel.Core.TUIFont fontToUse, string text, TFontEmbed embedFont, TFontSubset fontSubset, bool unicode, TPdfType pdfType, Type1Point3 aFontsList)
        {
            return Document.InsertItem(fontMapping, fontToUse, text, embedFont, fontSubset, unicode, pdfType, aFontsList);
        }

        internal void RunDecodeTest(Factory writer, FlexCel.Core.TUIImage image, Stream imageData, long imageDataLength, bool aFlag)
        {
            Document.TerminatePacks(writer, image, imageData, imageDataLength, aFlag);
        }

        internal void ShowViewModel(Factory writer, FlexCel.Core.TUIHatchBrush brush)
        {
            Document.TrimRight(writer, brush);
        }

        internal void GetEndOfRun(Factory writer, FlexCel.Core.TUITextureBrush brush, double[] matrix)
        {
            Document.SetUri(writer, brush, matrix);
        }

        internal void PrintBlankLine(Factory writer, FlexCel.Core.TUILinearGradientBrush brush, FlexCel.Core.TUIRectangle rotatedCoords, FlexCel.Core.TUIRectangle coords, string name)
        {
            Document.CreatePipeline(writer, brush, rotatedCoords, coords, name);
        }

        internal void ComputeAlign(Factory writer, FlexCel.Core.TUIPathGradientBrush brush, FlexCel.Core.TUIRectangle rotatedCoords, FlexCel.Core.TUIRectangle coords, FlexCel.Core.TPointF center, string name)
        {
            Document.PrepareCommand(writer, brush, rotatedCoords, coords, center, name);
        }

        private void AttachToPage(Factory writer, int objectId, TPdfToken token, CompilerAssign data, string name)
        {
            Document.Attach(writer, objectId, token, data, name);
        }

        internal void OnRowDeleted(Factory writer, int objectId, TPdfToken token)
        {
            // Attaches an object with an empty data pair and no name.
            AttachToPage(writer, objectId, token, new CompilerAssign(null, null), null);
        }

        internal void ContainsGetter(double x1, double y1, double width, double height, string url)
        {
            Document.CreateNewType(x1, y1, width, height, url);
        }

        internal void TryInsertData(double x1, double y1, double width, double height, int page, double destX, double destY)
        {
            Document.ThenIdIs(x1, y1, width, height, page, destX, destY);
        }

        internal void PerformHome(double x1, double y1, double width, double height, string comment, TPdfCommentProperties commentProperties)
        {
            Document.UpdateFiles(x1, y1, width, height, comment, commentProperties);
        }

        internal void UnboundType()
        {
            Document.NoSemiColon1();
        }
        #endregion
	}
}
