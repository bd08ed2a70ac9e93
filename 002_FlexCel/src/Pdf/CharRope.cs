/*
 * Writes the document-level parts of a PDF around its pages: it opens and closes each page's
 * content stream, and at the end writes the document entries (layout, page mode, open action,
 * outline and attachment references), the bookmark outline tree, embedded file attachments with
 * their name tree, and optional structure tags. AddDefaults must run first, since it builds the
 * page, font and structure helpers the other methods use and opens the first page. HttpHeadAsync
 * then closes one page and opens the next, and EmitDefaults closes the last page and writes
 * everything else. A page's content length is not known while the page is written, so it is
 * measured from output positions and written afterwards into a separate reserved object. Most
 * drawing, font, image and annotation calls are forwarded unchanged to the object held in rpd.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;
using FlexCel.Pdf.Internal;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Keeps per-document state between calls, such as the open page stream's start position, the
	/// offset waiting for its length, and the bookmark and view settings read by EmitDefaults.
	/// </summary>
	internal class CharRope : DateTimeEx
	{
		/// <summary>
		/// Offset of the object that receives the current page's content length; PresetData sets it
		/// and CleanupExpired fills it once the page is written.
		/// </summary>
		private int lengthObjOffset;
		/// <summary>
		/// Value given to context.BrushWidth while page contents and attachment streams are
		/// written, and passed to the DestValue calls that start those streams.
		/// </summary>
		private readonly bool encodingLinked;
		/// <summary>
		/// Output position (context.KnownKeys) right after the current page's content stream was
		/// opened.
		/// </summary>
		private long cTicks = 0;
		/// <summary>
		/// Output position where the current page's content stream ended; pTicks - cTicks is the
		/// length written.
		/// </summary>
		private long pTicks = 0;
		private GetMoreMessage rpd;
		internal TBookmarkList Bookmarks;
		internal TPageLayout Layout;
		internal TPageLayoutDisplay PageMode;
		internal TPdfDestination OpenAction;
		/// <summary>
		/// First offset obtained in AddDefaults; it is later passed to GenericWriter.InitConnect.
		/// </summary>
		internal int pagesSectionLength;
		private DebuggerTarget interactivePages;
		private CustomDateTime fonts;
		private RootNode pagesRoot;
		private MessageSender tw;

		/// <summary>
		/// Only Bookmarks is created here; the helpers used for page and document output are built
		/// by AddDefaults.
		/// </summary>
		internal CharRope(bool encodingLinked)
		{
			this.encodingLinked = encodingLinked;
			this.Bookmarks = new TBookmarkList();
		}

		/// <summary>
		/// Builds an instance whose only helper is rpd, created with offset 0 and the encoding flag
		/// off; interactivePages, fonts and pagesRoot stay null, so methods that use them need
		/// AddDefaults first.
		/// </summary>
		internal static CharRope GetInstanceNoAuthor(TrackedSegment stream, ModuleRefTable cache)
		{
			return new CharRope(false)
			{
				rpd = new GetMoreMessage(0, stream, false, cache)
			};
		}

		/// <summary>
		/// Reads interactivePages.CharBuffer, so it only works after AddDefaults has set
		/// interactivePages.
		/// </summary>
		internal int HashSet
		{ get { return interactivePages.CharBuffer; } }

		/// <summary>
		/// The two offsets are taken in this order, so the first becomes pagesSectionLength and the
		/// second goes to the new GetMoreMessage; PresetData then opens the first page's content
		/// stream.
		/// </summary>
		internal void AddDefaults(MD5Wrapper context, NilExpr workbook, TPaperDimensions paperDimensions, TPdfSignature imprint,
			TrackedSegment stream, ModuleRefTable cache, IPdfTagActions tagActions)
		{
			pagesSectionLength = workbook.ToHtmlString();
			int pagesRootOffset = workbook.ToHtmlString();
			rpd = new GetMoreMessage(pagesRootOffset, stream, encodingLinked, cache);

			interactivePages = new DebuggerTarget();
			tw = new MessageSender(imprint);
			fonts = new CustomDateTime();

			pagesRoot = new RootNode();

			PresetData(context, workbook, paperDimensions);

		}

		/// <summary>
		/// Bookmark and destination offsets are obtained before GenericWriter.InitConnect so it can
		/// refer to them, while their objects are written later by ReadAllTags and
		/// pagesRoot.ShiftByte; attachments are written in full before it.
		/// </summary>
		internal void EmitDefaults(MD5Wrapper context, NilExpr workbook, TPdfProperties options, TPdfSignature imprint, bool encrypted,
			TPdfType compatibility, string debugInformation, IPdfTagActions tagActions,WebPair resources)
		{
			// The page in progress is closed first, since its content stream is still open.
			CleanupExpired(context, workbook, tagActions);
			// Document structure tags are written only for tagged output; a null tagActions means
			// untagged.
			if (tagActions != null)
				SaveDocumentTags(context, workbook, tagActions);

			// Layout picks the outline, thumbnail, full-screen, optional-content or attachment
			// panel token; any other value leaves None.
			TPdfToken layout = TPdfToken.None;
			switch (Layout)
			{
				case TPageLayout.Outlines:
					layout = TPdfToken.UseOutlinesName;
					break;
				case TPageLayout.Thumbs:
					layout = TPdfToken.UseThumbsName;
					break;
				case TPageLayout.FullScreen:
					layout = TPdfToken.FullScreenName;
					break;
				case TPageLayout.OptionalContent:
					layout = TPdfToken.UseOCName;
					break;
				case TPageLayout.AttachmentPanel:
					layout = TPdfToken.UseAttachmentsName;
					break;
			}


			// PageMode maps to the single-page, column or two-page tokens; values not listed stay
			// None.
			TPdfToken pageMode = TPdfToken.None;
			switch (PageMode)
			{
				case TPageLayoutDisplay.SinglePage:
					pageMode = TPdfToken.SinglePageName;
					break;

				case TPageLayoutDisplay.OneColumnContinuous:
					pageMode = TPdfToken.OneColumnName;
					break;

				case TPageLayoutDisplay.TwoColumnContinuousLeft:
					pageMode = TPdfToken.TwoColumnLeftName;
					break;

				case TPageLayoutDisplay.TwoColumnContinuousRight:
					pageMode = TPdfToken.TwoColumnRightName;
					break;

				case TPageLayoutDisplay.TwoPageLeft:
					pageMode = TPdfToken.TwoPageLeftName;
					break;

				case TPageLayoutDisplay.TwoPageRight:
					pageMode = TPdfToken.TwoPageRightName;
					break;
			}

			string openAct = null;
			if (OpenAction != null)
				openAct = DestinationString(OpenAction);

			// -1 means no outline; ReadAllTags writes nothing when it receives a negative root.
			int bookmarksRoot = -1;
			if (Bookmarks.Count > 0)
				bookmarksRoot = workbook.ToHtmlString();

			int embeddedRoot;
			// SaveAttachments returns -1 in both results when resources holds no files; otherwise
			// embeddedRoot is the first of the consecutive file specification offsets.
			int attachments = SaveAttachments(context, workbook, resources, compatibility, out embeddedRoot);
			int definitionListRoot = -1;
			// The associated-files array is written only when attachments exist and SerializerType
			// is positive, and it refers to the file specifications starting at embeddedRoot.
			if (embeddedRoot > 0 && resources.SerializerType > 0)
				definitionListRoot = SaveAssociatedFiles(context, workbook, embeddedRoot, resources.SerializerType);

			bool tagged = tagActions != null;
			// One timestamp is taken and passed to both GenericWriter.InitConnect and
			// interactivePages.TestFeeze, so both get the same value.
			DateTime now = BaseAuto.IsSendBlocked();
			// A destination offset comes from pagesRoot only for tagged output;
			// pagesRoot.ShiftByte is later called under the same condition.
			int destsRoot = tagged ? pagesRoot.ForMessage(workbook) : -1;

			GenericWriter.InitConnect(context, workbook, pagesSectionLength, rpd.JsonData, bookmarksRoot, tw.SetOutput(workbook), fonts.TestEmptyArray(context, workbook, tw.ContainsGetter(context, workbook)), 
				destsRoot, layout, pageMode, openAct, tagged,  encrypted, compatibility, options, debugInformation, now, attachments, definitionListRoot);

			rpd.MockMethod(context, workbook, tw);

			// Bookmarks are written only now, into the root offset already passed to InitConnect.
			ReadAllTags(context, workbook, bookmarksRoot);

			interactivePages.TestFeeze(context, workbook, options, now);
			fonts.Diagnostics(context, workbook, tw.ContainsGetter(context,workbook));

			if (tagged)
				pagesRoot.ShiftByte(context, workbook, rpd, tagActions);
			tw.TestBsonString(context, workbook, rpd.SetRequisition(imprint));
		}

		/// <summary>
		/// Writes an array object of references to fileCount consecutive offsets starting at
		/// firstFilespecOffset and returns the array's own offset. Example: 40 and a count of 3
		/// give references to 40, 41 and 42.
		/// </summary>
		private int SaveAssociatedFiles(MD5Wrapper context, NilExpr workbook, int firstFilespecOffset, int fileCount)
		{
			int associatedFilesOffset = workbook.ToHtmlString();
			ConstantFold.AddKeyword(workbook, context, associatedFilesOffset);
			MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < fileCount; i++)
			{
				MdbReader.ToTimeSpan(context, ConstantFold.WithSerializer(firstFilespecOffset + i));
			}
			MdbReader.ToTimeSpan(context, TPdfTokens.GetString(TPdfToken.CloseArray));
			ConstantFold.UndoLast(context);
			return associatedFilesOffset;
		}

		/// <summary>
		/// Writes a dictionary whose EmbeddedFiles entry points to a names object, then that names
		/// object with one Kids entry holding a Names array of name and reference pairs plus
		/// Limits, and finally each file specification through SaveList. Throws for PDF/A-1 and
		/// PDF/A-2 output.
		/// </summary>
		private int SaveAttachments(MD5Wrapper context, NilExpr workbook, WebPair resources, TPdfType compatibility, out int embeddedRoot)
		{
			embeddedRoot = -1;

			if (resources.SerializerType == 0)
				return -1;

			if (compatibility == TPdfType.PDFA1 || compatibility == TPdfType.PDFA2)
				PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

			int filespecsOffset = workbook.ToHtmlString();
            
			ConstantFold.AddKeyword(workbook, context, filespecsOffset);
			// Each HttpBootstrap.TryGetByFirst here is matched by a later RollbackTo, and each
			// ConstantFold.AddKeyword by UndoLast; the nesting must stay balanced when entries are
			// added.
			HttpBootstrap.TryGetByFirst(context);

			int embeddedFilesNamesRoot = workbook.ToHtmlString();
			HttpBootstrap.AsInLastLine(context, TPdfToken.EmbeddedFilesName, ConstantFold.WithSerializer(embeddedFilesNamesRoot));
			HttpBootstrap.RollbackTo(context);
			ConstantFold.UndoLast(context);

			ConstantFold.AddKeyword(workbook, context, embeddedFilesNamesRoot);
			HttpBootstrap.TryGetByFirst(context);
			CaptureGui[] r = resources.AddRoute();

			MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.KidsName) + TPdfTokens.GetString(TPdfToken.OpenArray));
			HttpBootstrap.TryGetByFirst(context);

			// Obtains r.Length offsets at once; the Names array and SaveList address them as
			// embeddedRoot + i, so they are treated as consecutive. Example: embeddedRoot 50 with
			// three files gives 50, 51 and 52.
			embeddedRoot = workbook.GeoNearAs(r.Length);
			MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.NamesName));
			MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < r.Length; i++)
			{
				context.ConvertInvoke(r[i].JobName);
				MdbReader.ToTimeSpan(context, " " + ConstantFold.WithSerializer(embeddedRoot + i));
			}
			MdbReader.ToTimeSpan(context, TPdfTokens.GetString(TPdfToken.CloseArray));

			MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.LimitsName));
			MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.OpenArray));
			// Limits use the first and last entries of r in the order AddRoute returned them.
			context.ConvertInvoke(r[0].JobName);
			MdbReader.PersistCommit(context, " ");
			context.ConvertInvoke(r[r.Length - 1].JobName);

			MdbReader.ToTimeSpan(context, TPdfTokens.GetString(TPdfToken.CloseArray));

			// These two RollbackTo calls match the TryGetByFirst calls at the Kids entry and at
			// the names object, with the Kids array closed between them.
			HttpBootstrap.RollbackTo(context);
			MdbReader.ToTimeSpan(context, TPdfTokens.GetString(TPdfToken.CloseArray));
			HttpBootstrap.RollbackTo(context);
			ConstantFold.UndoLast(context);

			SaveList(context, workbook, embeddedRoot, r, resources);
			
			return filespecsOffset;
		}

		/// <summary>
		/// For each file writes the file specification at filespecsOffset + i with Type, F from
		/// Adjustments, UF from JobName, an optional Desc, an EF entry pointing to a newly obtained
		/// stream offset, and an AFRelationship for its kind; SaveAttachment then writes that
		/// stream.
		/// </summary>
		private void SaveList(MD5Wrapper context, NilExpr name, int filespecsOffset, CaptureGui[] r, WebPair resources)
		{
			for (int i = 0; i < r.Length; i++)
			{
				int thisFilespecsOffset = filespecsOffset + i;

				ConstantFold.AddKeyword(name, context, thisFilespecsOffset);
				HttpBootstrap.TryGetByFirst(context);

				HttpBootstrap.GetStream(context, TPdfToken.TypeName, TPdfToken.FilespecName);
				HttpBootstrap.ExistsImpl(context, TPdfToken.FName, r[i].Adjustments);
				MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.UFName) + " ");
				context.ConvertInvoke(r[i].JobName);

				// The attachment is looked up by its Adjustments value, the same value written as
				// the F entry.
				DummyTypes file = resources[r[i].Adjustments];
				if (!string.IsNullOrEmpty(file.InjectNodes))
					HttpBootstrap.ExistsImpl(context, TPdfToken.DescName, file.InjectNodes);

				int dicOffset = name.ToHtmlString();
				MdbReader.PersistCommit(context, TPdfTokens.GetString(TPdfToken.EFName));
				HttpBootstrap.TryGetByFirst(context);
				HttpBootstrap.AsInLastLine(context, TPdfToken.FName, ConstantFold.WithSerializer(dicOffset));
				HttpBootstrap.RollbackTo(context);

				// A kind outside the five listed values writes no AFRelationship entry.
				switch (file.RString)
				{
					case TPdfAttachmentKind.Source:
						HttpBootstrap.GetStream(context, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
						break;
					case TPdfAttachmentKind.Data:
						HttpBootstrap.GetStream(context, TPdfToken.AFRelationshipName, TPdfToken.DataName);
						break;
					case TPdfAttachmentKind.Alternative:
						HttpBootstrap.GetStream(context, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
						break;
					case TPdfAttachmentKind.Supplement:
						HttpBootstrap.GetStream(context, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
						break;
					case TPdfAttachmentKind.Unspecified:
						HttpBootstrap.GetStream(context, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
						break;
				}

				HttpBootstrap.RollbackTo(context);
				ConstantFold.UndoLast(context);

				SaveAttachment(context, name, dicOffset, r[i].Adjustments, file);
			}
		}



		/// <summary>
		/// Writes the embedded file stream at streamOffset. Its Length entry points to a separate
		/// offset because the size is known only after the content is written, and a Params offset
		/// is obtained here and filled by SaveAttachmentParams.
		/// </summary>
		private void SaveAttachment(MD5Wrapper context, NilExpr fileStream, int streamOffset, string attachedFileName, DummyTypes file)
		{

			ConstantFold.AddKeyword(fileStream, context, streamOffset);
			int lengthOffset = fileStream.ToHtmlString();
			int paramsOffset = fileStream.ToHtmlString();
			List<TPdfToken> streamTokens = new List<TPdfToken>();
			List<string> streamVals = new List<string>();
			streamTokens.Add(TPdfToken.TypeName);
			streamVals.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));
			if (!string.IsNullOrEmpty(file.HttpEntity))
			{
				streamTokens.Add(TPdfToken.SubtypeName);
				// Subtype is added only when HttpEntity is non-empty, prefixed with a slash to
				// form a PDF name.
				streamVals.Add("/" + ConsoleRunner.CreateTemplate(file.HttpEntity));
			}
			streamTokens.Add(TPdfToken.ParamsName);
			streamVals.Add(ConstantFold.WithSerializer(paramsOffset));
			DestValue.ReadAsDateTime(context, lengthOffset, encodingLinked, streamTokens.ToArray(), streamVals.ToArray());

			// Positions are read before and after the content so the number of bytes written to
			// the output can be computed.
			long streamStart = context.KnownKeys;
			bool oldEncryptionValue = context.BrushWidth;
			long contentLength;
			// BrushWidth is set to encodingLinked only while the file is written and restored in
			// finally, so an exception from WriteShort leaves the caller's setting in place.
			try
			{
				context.BrushWidth = encodingLinked;
				TPdfAttachmentWriter w = new TPdfAttachmentWriter(attachedFileName, context);
				file.WriteShort(w);

				contentLength = w.BytesWritten;
			}
			finally
			{
				context.BrushWidth = oldEncryptionValue;
			}
			long streamEnd = context.KnownKeys;
			DestValue.LogLevelTest(context);
			ConstantFold.UndoLast(context);

			ConstantFold.AddKeyword(fileStream, context, lengthOffset);
			// Length is the output span, e.g. start 2000 and end 2750 give 750, while
			// contentLength from the writer goes into Params as Size.
			MdbReader.ToTimeSpan(context, (streamEnd - streamStart).ToString(CultureInfo.InvariantCulture));
			ConstantFold.UndoLast(context);

			SaveAttachmentParams(context, fileStream, paramsOffset, file, contentLength);
		}

		/// <summary>
		/// Writes the Params dictionary with Size and, when Defaults is later than
		/// DateTime.MinValue, a ModDate; an unset date omits it.
		/// </summary>
		private void SaveAttachmentParams(MD5Wrapper context, NilExpr s, int paramsStreamOffset, DummyTypes file, long contentLength)
		{

			ConstantFold.AddKeyword(s, context, paramsStreamOffset);
			HttpBootstrap.TryGetByFirst(context);

			HttpBootstrap.AsInLastLine(context, TPdfToken.SizeName, AddWriter.OnRowDeleting(contentLength));
			if (file.Defaults > DateTime.MinValue)
				HttpBootstrap.AsInLastLine(context, TPdfToken.ModDateName, BaseAuto.TestIndexer(file.Defaults));
			HttpBootstrap.RollbackTo(context);
			ConstantFold.UndoLast(context);
		}

		/// <summary>
		/// Recursively writes one level of outline items. next holds the current item's offset; the
		/// following sibling's offset is obtained before the item is written so Next can point to
		/// it, and the last sibling gets none. first and last receive this level's first and last
		/// offsets, and currOpen counts visible items: each item adds one, and its descendants add
		/// only if it is not collapsed. Example: two items, the first with three expanded children,
		/// give 5.
		/// </summary>
		internal void CheckMethod(MD5Wrapper context, NilExpr workbook, TBookmarkList item, int bmParent, int next, ref int first, ref int last, ref int currOpen)
		{
			int prevOffset = -1;
			for (int i = 0; i < item.Count; i++)
			{
				TBookmark bm = item[i];
				currOpen++;

				int nextOffset = -1;
				if (i < item.Count - 1)
					nextOffset = workbook.ToHtmlString();

				last = next;
				if (first == -1)
					first = next;


				int firstChildOffset = -1;
				int lastChildOffset = -1;
				int childrenOpen = 0;
				if (bm.MinSpin.Count > 0)
				{
					firstChildOffset = workbook.ToHtmlString();
					int nextChildOffset = -1;
					// Children use this item's offset as Parent. first is already set, so the
					// recursion leaves it alone, while nextChildOffset ends as the last child's
					// offset.
					CheckMethod(context, workbook, bm.MinSpin, next, firstChildOffset, ref first, ref nextChildOffset, ref childrenOpen);
					if (!bm.ChildrenCollapsed)
						currOpen += childrenOpen;
					lastChildOffset = nextChildOffset;
				}

				ConstantFold.AddKeyword(workbook, context, next);
				HttpBootstrap.TryGetByFirst(context);

				HttpBootstrap.ExistsImpl(context, TPdfToken.TitleName, bm.Title);

				HttpBootstrap.AsInLastLine(context, TPdfToken.ParentName, ConstantFold.WithSerializer(bmParent));

				if (prevOffset >= 0)
					HttpBootstrap.AsInLastLine(context, TPdfToken.PrevName, ConstantFold.WithSerializer(prevOffset));
                if (nextOffset >= 0)
					HttpBootstrap.AsInLastLine(context, TPdfToken.NextName, ConstantFold.WithSerializer(nextOffset));
                if (firstChildOffset >= 0)
					HttpBootstrap.AsInLastLine(context, TPdfToken.FirstName, ConstantFold.WithSerializer(firstChildOffset));
                if (lastChildOffset >= 0)
					HttpBootstrap.AsInLastLine(context, TPdfToken.LastName, ConstantFold.WithSerializer(lastChildOffset));
				// A collapsed item stores its visible descendant count negated, e.g. -3 for three
				// hidden children, as PDF does for closed outline entries.
				if (childrenOpen > 0)
				{
					if (bm.ChildrenCollapsed)
						HttpBootstrap.ReadInternal(context, TPdfToken.CountName, -childrenOpen);
					else
						HttpBootstrap.ReadInternal(context, TPdfToken.CountName, childrenOpen);
				}
				if (bm.Destination != null)
					HttpBootstrap.AsInLastLine(context, TPdfToken.DestName, DestinationString(bm.Destination));

				// Black (0,0,0) writes no C entry.
				if (bm.TextColor.R != 0 || bm.TextColor.G != 0 || bm.TextColor.B != 0)
					HttpBootstrap.AsInLastLine(context, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) 
						+ AddWriter.AddCollection(bm.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));

				// F flags are 1 for italic and 2 for bold, so bold italic gives 3.
				if (bm.TextStyle != TBookmarkStyle.None)
				{
					int style = 0;
					if ((bm.TextStyle & TBookmarkStyle.Italic) != 0)
						style |= 1;
					if ((bm.TextStyle & TBookmarkStyle.Bold) != 0)
						style |= 2;
					HttpBootstrap.ReadInternal(context, TPdfToken.FName, style);
				}
				HttpBootstrap.RollbackTo(context);
				ConstantFold.UndoLast(context);
				// This item becomes Prev of the next sibling, whose offset was obtained above.
				prevOffset = next;

				next = nextOffset;

			}
		}

		/// <summary>
		/// Writes the outline items under bmRoot, then the root object's First, Last and Count;
		/// does nothing when bmRoot is negative.
		/// </summary>
		internal void ReadAllTags(MD5Wrapper context, NilExpr workbook, int bmRoot)
		{
			if (bmRoot < 0)
				return;

			int first = -1;
			int last = -1;
			int currOpen = 0;

			// The first top-level item's offset is obtained here because CheckMethod expects its
			// caller to supply the current item's offset.
			int next = workbook.ToHtmlString();
			CheckMethod(context, workbook, Bookmarks, bmRoot, next, ref first, ref last, ref currOpen);

			ConstantFold.AddKeyword(workbook, context, bmRoot);
			HttpBootstrap.TryGetByFirst(context);


			if (first >= 0)
			{
				HttpBootstrap.AsInLastLine(context, TPdfToken.FirstName, ConstantFold.WithSerializer(first));
				HttpBootstrap.AsInLastLine(context, TPdfToken.LastName, ConstantFold.WithSerializer(last));
			}                    
            if (currOpen > 0)
				HttpBootstrap.ReadInternal(context, TPdfToken.CountName, currOpen);

			HttpBootstrap.RollbackTo(context);
			ConstantFold.UndoLast(context);

		}
      
		internal void CanProcess1(MD5Wrapper context)
		{
			tw.MapCreator(context);
		}

		/// <summary>
		/// Closes the current page's content stream: BrushWidth is turned off, the end position
		/// goes to pTicks, and pTicks - cTicks is written into the lengthObjOffset object from
		/// PresetData. Example: cTicks 1200 and pTicks 4200 write 3000. Page tags follow for tagged
		/// output.
		/// </summary>
		internal void CleanupExpired(MD5Wrapper context, NilExpr workbook, IPdfTagActions tagActions)
		{
			context.LoadResponses();

			context.BrushWidth = false;

			pTicks = context.KnownKeys;
			DestValue.LogLevelTest(context);
			ConstantFold.UndoLast(context);

			ConstantFold.AddKeyword(workbook, context, lengthObjOffset);
			MdbReader.ToTimeSpan(context, (pTicks - cTicks).ToString(CultureInfo.InvariantCulture));
			ConstantFold.UndoLast(context);


			if (tagActions != null)
				SavePageTags(context, workbook, tagActions);
		}

		/// <summary>
		/// Writes the current page's structure tags: the Slink32 writer is tied to the offset
		/// rpd.AddDefines gives for rpd.IterationCount, tagActions fills it, and the offset from
		/// RecenterView is passed back to rpd.StartNow. SetClassLayout and GzipEchoValue bracket
		/// the work.
		/// </summary>
		private void SavePageTags(MD5Wrapper context, NilExpr workbook, IPdfTagActions tagActions)
		{
			context.SetClassLayout(workbook);
			Slink32 pageTagWriter = new Slink32(context, workbook, pagesRoot, rpd.AddDefines(rpd.IterationCount));

			tagActions.TagsInPage(rpd.IterationCount, pageTagWriter);
			

			int offset = pageTagWriter.RecenterView();
			rpd.StartNow(offset);
			context.GzipEchoValue(workbook);
		}


		/// <summary>
		/// Same bracketing as SavePageTags, but for document-level tags written through an
		/// MdbWriter on pagesRoot.
		/// </summary>
		private void SaveDocumentTags(MD5Wrapper context, NilExpr workbook, IPdfTagActions tagActions)
		{
			context.SetClassLayout(workbook);
			MdbWriter outlineWriter = new MdbWriter(context, workbook, pagesRoot);
			tagActions.TagsTeardown(outlineWriter);
			context.GzipEchoValue(workbook);

		}

		/// <summary>
		/// Opens the next page: obtains page and content offsets, hands them with paperDimensions
		/// to rpd.CreateCustom, starts the content stream whose length goes to the newly obtained
		/// lengthObjOffset, and records the start position in cTicks. The stream stays open until
		/// CleanupExpired closes it.
		/// </summary>
		private void PresetData(MD5Wrapper context, NilExpr workbook, TPaperDimensions paperDimensions)
		{
			int firstPageOffset = workbook.ToHtmlString();
			int contentOffset = workbook.ToHtmlString();

			rpd.CreateCustom(firstPageOffset, contentOffset, paperDimensions);

			ConstantFold.AddKeyword(workbook, context, contentOffset);
			lengthObjOffset = workbook.ToHtmlString();
			DestValue.BluePng(context, lengthObjOffset, encodingLinked);

			context.BrushWidth = encodingLinked;
			cTicks = context.KnownKeys;
		}

		/// <summary>
		/// Moves to a new page; closing before opening keeps one content stream open at a time.
		/// </summary>
		internal void HttpHeadAsync(MD5Wrapper context, NilExpr workbook, TPaperDimensions paperDimensions, IPdfTagActions tagActions)
		{
			CleanupExpired(context, workbook, tagActions);

			PresetData(context, workbook, paperDimensions);
		}

		/// <summary>
		/// Builds a PDF destination array for the destination's page: Fit, FitH or FitV with null
		/// for the unused coordinate, XYZ with X, Y and Zoom for Zoom, and XYZ with all three null
		/// for any other option.
		/// </summary>
		internal string DestinationString(TPdfDestination d)
		{
			string pageStr = ConstantFold.WithSerializer(rpd.AddDefines(d.PageNumber));
			switch (d.ZoomOptions)
			{
				case TZoomOptions.Fit:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageStr + TPdfTokens.GetString(TPdfToken.FitName) + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.FitH:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageStr + TPdfTokens.GetString(TPdfToken.FitHName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.FitV:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageStr + TPdfTokens.GetString(TPdfToken.FitVName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.Zoom:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageStr + TPdfTokens.GetString(TPdfToken.XYZName) + " " + TryDefaultFor(d.X) + " " + TryDefaultFor(d.Y) + " " + TryDefaultFor(d.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);
				default:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + pageStr + TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// Negative values become null, which in an XYZ destination keeps the viewer's current
		/// value; others are formatted by AddWriter.TestHours. Example: X -1 and Y 700 give null
		/// and the formatted 700.
		/// </summary>
		private string TryDefaultFor(double value)
		{
			if (value < 0) return "null";
			return AddWriter.TestHours(value);
		}

		/// <summary>
		/// Forwards to rpd.EnterFaulted; cachedArp and pageValue pass through as ref and out, so
		/// the caller sees whatever rpd sets.
		/// </summary>
		internal IdMap0 EvalOrExpr(MD5Wrapper context, TFontMapping keyname, TUIFont timestamp, bool before, TFontEmbed tableSize, TFontSubset msg, bool args, TPdfType meta, TailWriter pastMessages, ref BindingContext cachedArp
			, bool stableId, out double pageValue)
		{
			return rpd.EnterFaulted(context, keyname, timestamp, before, tableSize, msg, args, meta, pastMessages, ref cachedArp, stableId, out pageValue);
		}

		internal IdMap0 FindPrevious(TFontMapping fontMapping, TUIFont font, bool flag, TFontEmbed fontEmbed, TFontSubset fontSubset, bool secondFlag, TPdfType pdfType, TailWriter writer)
		{
			return rpd.WriteAclRoles(fontMapping, font, flag, fontEmbed, fontSubset, secondFlag, pdfType, writer);
		}

		internal void TestSaturation(MD5Wrapper context, TUIImage image, Stream imageData, long imageLength, bool flag, TUIRectangle coords)
		{
			rpd.UpsertMany(context, image, imageData, imageLength, flag, coords);
		}
      
		internal void AddResult(MD5Wrapper context, TUIHatchBrush brush)
		{
			rpd.TestIPv4(context, brush);
		}

		internal void CheckedHandler(MD5Wrapper context, TUITextureBrush brush, double[] matrix)
		{
			rpd.VoidTest(context, brush, matrix);
		}

		internal void HandleMaximize(MD5Wrapper context, TUILinearGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, string srcName)
		{
			rpd.TestEditGreen(context, brush, rect, clipRect, srcName);
		}

		internal void Update(MD5Wrapper context, TUIPathGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, TPointF center, string srcName)
		{
			rpd.ReduceBigInt(context, brush, rect, clipRect, center, srcName);
		}

		private void AddAction(MD5Wrapper context, int target, TPdfToken token, RegistryImport action, string name)
		{
			rpd.VisitBinding(context, target, token, action, name);
		}

		/// <summary>
		/// Registers an action for target with an empty RegistryImport (both arguments null) and no
		/// name, through AddAction and rpd.VisitBinding.
		/// </summary>
		internal void MarkAsInvalid(MD5Wrapper context, int target, TPdfToken token)
		{
			AddAction(context, target, token, new RegistryImport(null, null), null);
		}

		internal void TryGetKey(double x, double y, double width, double height, string text)
		{
			rpd.ProcessRequest(x, y, width, height, text);
		}

		internal void MaskGamma(double x, double y, double width, double height, int index, double value1, double value2)
		{
			rpd.AsWithEndCount(x, y, width, height, index, value1, value2);
		}

		internal void VisitTag(double x, double y, double width, double height, string text, TPdfCommentProperties properties)
		{
			rpd.IsSymbolFont(x, y, width, height, text, properties);
		}

		/// <summary>
		/// Forwards to rpd.GetPassword with no arguments.
		/// </summary>
		internal void GetComment()
		{
			rpd.GetPassword();
		}
	}
}
