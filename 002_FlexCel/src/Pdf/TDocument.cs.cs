/*
 * Writes a PDF document's object structure one page at a time: LayersChanged sets up the shared
 * page, info, signature, catalog and tag helpers and opens the first page stream, GetPlugins
 * closes the current page and opens the next, and GetArgArray closes the last page and writes the
 * catalog, outlines, attachments, info and signature objects. Page content and resources go
 * through the Pages object, and the rendering methods only forward to it. Object ids are taken
 * from the XRef passed in, and the same ComponentDTO and CatchClause must be passed to every call.
 * Bookmarks gathered in UnitNormalizer, the layout fields and the open destination are read only
 * when GetArgArray runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Implements a document processor for PDF. This class is not public.
    /// </summary>
    internal class ModelObject3:SeatTypeName
	{
        /// <summary>
        /// Id of the object that holds the length of the open page content stream; BeginPage takes
        /// it and InSearch3 writes the length into it.
        /// </summary>
        private int StreamLengthId;
        /// <summary>
        /// Chosen once in the constructor; used for page content streams and embedded file streams.
        /// </summary>
        private readonly bool Compress;
        /// <summary>
        /// Output positions just after the page stream header and at its end; their difference is
        /// the stream length written by InSearch3.
        /// </summary>
        private long StreamStart;
        private long StreamEnd;

		#region Variables
        /// <summary>
        /// Set by ObjectFromYaml or by LayersChanged; all page, font, image, brush and annotation
        /// calls go through it.
        /// </summary>
        private YieldReturn Pages;
		/// <summary>
		/// Top-level bookmarks; Test0x0 writes them as the outline tree when GetArgArray runs.
		/// </summary>
		internal TBookmarkList UnitNormalizer;
        /// <summary>
        /// Created in LayersChanged, so Bounds and GetArgArray need that call first.
        /// </summary>
        private FromDouble Info;
		internal TPageLayout Modulus;
		internal TPageLayoutDisplay TheBehavior;
		/// <summary>
		/// When set, GetArgArray turns it into the open action string with PromptForAuth.
		/// </summary>
		internal TPdfDestination SeqRange4;
		/// <summary>
		/// Holds the first id LayersChanged takes from XRef, later handed to
		/// ReadPreference.Negation.
		/// </summary>
		internal int MaxSize;
        private MemberLookup CatalogEntries;
        private InsightWindow TagTree;
        private LoggingFeature Signer;
		#endregion

        #region Constructors
        /// <summary>
        /// Only sets the compression choice and an empty bookmark list; LayersChanged must run
        /// before anything is written.
        /// </summary>
        internal ModelObject3(bool CompressStreams)
		{
            Compress = CompressStreams;
			UnitNormalizer = new TBookmarkList();
        }

        /// <summary>
        /// Builds an instance that only has Pages, created with stream position 0 and compression
        /// off; Info, Signer and the other helpers stay unset.
        /// </summary>
        internal static ModelObject3 ObjectFromYaml(DraftOrderItem PageOptions, ThingOne PageHandler)
        {
            return new ModelObject3(false)
            {
                Pages = new YieldReturn(0, PageOptions, false, PageHandler)
            };
        }
        #endregion

        #region Public Properties
        internal int Bounds
		{
			get
			{
                // Info is only assigned in LayersChanged, so this is valid after that call.
                return Info.LastBottom;
			}
		}
		#endregion

        #region Writings
        /// <summary>
        /// Takes two ids first, one kept in MaxSize and one given to the pages object, then creates
        /// fresh helpers and opens the first page with BeginPage. TagActions is not used here; it
        /// is passed to later calls.
        /// </summary>
        internal void LayersChanged(ComponentDTO DataStream, CatchClause XRef, TPaperDimensions PaperSize, TPdfSignature Signature, DraftOrderItem PageOptions, ThingOne PageHandler, IPdfTagActions TagActions)
		{
            MaxSize = XRef.TestMin();
            int streamsPos = XRef.TestMin();
            Pages = new YieldReturn(streamsPos, PageOptions, Compress, PageHandler);
            Info = new FromDouble();
            Signer = new LoggingFeature(Signature);
			CatalogEntries = new MemberLookup();
			TagTree = new InsightWindow();


            BeginPage(DataStream, XRef, PaperSize);
		}

        internal void GetArgArray(ComponentDTO DataStream, CatchClause XRef, TPdfProperties Properties, TPdfSignature Signature, bool CatalogOption, TPdfType PdfType, string CatalogText, IPdfTagActions TagActions, TypeClass Attachments)
        {
            // The last page stream is still open, so it is closed first, writing its tags when
            // TagActions is set.
            InSearch3(DataStream, XRef, TagActions);
            if (TagActions != null) WriteTagRoots(DataStream, XRef, TagActions);

            // Maps the page mode to its name token; any value without a case leaves None.
            TPdfToken pageLayout = TPdfToken.None;
            switch (Modulus)
            {
                case TPageLayout.Outlines:
                    pageLayout = TPdfToken.UseOutlinesName;
                    break;

                case TPageLayout.Thumbs:
                    pageLayout = TPdfToken.UseThumbsName;
                    break;

                case TPageLayout.FullScreen:
                    pageLayout = TPdfToken.FullScreenName;
                    break;

                case TPageLayout.OptionalContent:
                    pageLayout = TPdfToken.UseOCName;
                    break;

                case TPageLayout.AttachmentPanel:
                    pageLayout = TPdfToken.UseAttachmentsName;
                    break;

                default:
                    //Do nothing
                    break;
            }

            // Maps the page layout the same way; values without a case leave None.
            TPdfToken pageLayoutDisplay = TPdfToken.None;
            switch (TheBehavior)
            {
                case TPageLayoutDisplay.SinglePage:
                    pageLayoutDisplay = TPdfToken.SinglePageName;
                    break;

                case TPageLayoutDisplay.OneColumnContinuous:
                    pageLayoutDisplay = TPdfToken.OneColumnName;
                    break;

                case TPageLayoutDisplay.TwoColumnContinuousLeft:
                    pageLayoutDisplay = TPdfToken.TwoColumnLeftName;
                    break;

                case TPageLayoutDisplay.TwoColumnContinuousRight:
                    pageLayoutDisplay = TPdfToken.TwoColumnRightName;
                    break;

                case TPageLayoutDisplay.TwoPageLeft:
                    pageLayoutDisplay = TPdfToken.TwoPageLeftName;
                    break;

                case TPageLayoutDisplay.TwoPageRight:
                    pageLayoutDisplay = TPdfToken.TwoPageRightName;
                    break;

                default:
                    //Do nothing
                    break;
            }

            string openAction = null;
            if (SeqRange4 != null) openAction = PromptForAuth(SeqRange4);

            // The outline root id is taken only when there are bookmarks, so bkRoot stays -1
            // otherwise and Test0x0 then writes nothing.
            int bkRoot = -1;

            if (UnitNormalizer.Count > 0) bkRoot = XRef.TestMin();

            int AFRoot = -1;
            int numFiles;
            // numFiles receives AddEntries' FirstNameRoot output, the id of the first file
            // specification, or -1 without attachments; it is passed on as FirstFileRoot, with
            // CurrentHealth as the file count.
            AFRoot = AddEntries(DataStream, XRef, Attachments, PdfType, out numFiles);
            int attachmentArrRoot = -1;
            if (numFiles > 0 && Attachments.CurrentHealth > 0)
                attachmentArrRoot = WriteAttachmentArray(DataStream, XRef, numFiles, Attachments.CurrentHealth);

            bool hasInteractiveForm = TagActions != null;
            // One creation date is taken here so the catalog and the info dictionary receive the
            // same value.
            DateTime creationDate = NullOptimizer.TestBsonMinKey();
            int fieldsRoot = hasInteractiveForm ? TagTree.WriteJson(XRef) : -1;
            // Writes the catalog with the ids gathered above; the objects they point to are
            // written after this call.
            ReadPreference.Negation(DataStream, XRef,
                                    MaxSize, Pages.Rewriter, bkRoot, Signer.ResumeTriggers(XRef),
                                    CatalogEntries.BindSkip(DataStream, XRef, Signer.SaveToFile(DataStream, XRef)),
                                    fieldsRoot, pageLayout, pageLayoutDisplay, openAction,
                                    hasInteractiveForm, CatalogOption, PdfType, Properties, CatalogText, creationDate,
                                    AFRoot, attachmentArrRoot);

            // The page tree, outlines, info, catalog extras and field tree are written after the
            // catalog, and the signature step runs last with the pages' data for the signature.
            Pages.HttpContext(DataStream, XRef, Signer);
            Test0x0(DataStream, XRef, bkRoot);
            Info.AddBeforeStop(DataStream, XRef, Properties, creationDate);
            CatalogEntries.UploadStreams(DataStream, XRef, Signer.SaveToFile(DataStream, XRef));
            if (hasInteractiveForm) TagTree.EmitToField(DataStream, XRef, Pages, TagActions);

            Signer.EventsEmitted(DataStream, XRef, Pages.MoveArea(Signature));

		}


		
        /// <summary>
        /// Writes one object holding an array of references to FileCount consecutive ids starting
        /// at FirstFileRoot; for example 20 and 3 give references to 20, 21 and 22. Returns the new
        /// object's id.
        /// </summary>
        private int WriteAttachmentArray(ComponentDTO DataStream, CatchClause XRef, int FirstFileRoot, int FileCount)
		{
			int realAttachRoot = XRef.TestMin();

            // Each object is written between GeneralDTO.Test0x0x0 with its id and
            // GeneralDTO.CreatePointer.
            GeneralDTO.Test0x0x0(XRef, DataStream, realAttachRoot);
			SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.OpenArray));
            for (int i = 0; i < FileCount; i++)
                SeatsReserved.DeleteFold2(DataStream, GeneralDTO.GetKeyNames(FirstFileRoot + i));

			SeatsReserved.DeleteFold2(DataStream, TGsubTable.IsVisible(TPdfToken.CloseArray));
            GeneralDTO.CreatePointer(DataStream);

			return realAttachRoot;
		}


		/// <summary>
		/// Writes the embedded files name tree and then every file specification; returns the name
		/// tree root id, or -1 with FirstNameRoot -1 when there are no attachments.
		/// </summary>
		private int AddEntries(ComponentDTO DataStream, CatchClause XRef, TypeClass Attachments, TPdfType PdfType, out int FirstNameRoot)
		{
			FirstNameRoot = -1;
            // With zero attachments no objects are written and no ids are taken.
            if (Attachments.CurrentHealth == 0) return -1;

			// Attachments are refused for PDF/A-1 and PDF/A-2 output by throwing before anything
			// is written.
			if (PdfType == TPdfType.PDFA1 || PdfType == TPdfType.PDFA2)
			{
				PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);
			}

            // The root object holds only an EmbeddedFiles reference to the next object.
            int nameTreeRoot = XRef.TestMin();
            GeneralDTO.Test0x0x0(XRef, DataStream, nameTreeRoot);
			AQueryClause.RegisterLocal(DataStream);

            int embdeddedFilesRoot = XRef.TestMin();
            AQueryClause.IntersectWith(DataStream, TPdfToken.EmbeddedFilesName, GeneralDTO.GetKeyNames(embdeddedFilesRoot));
            AQueryClause.FindMembers(DataStream);

            GeneralDTO.CreatePointer(DataStream);
            GeneralDTO.Test0x0x0(XRef, DataStream, embdeddedFilesRoot);
            AQueryClause.RegisterLocal(DataStream);


            //Names
            TAttachmentName[] Names = Attachments.OnProcessExit();
            // The second object holds one kid, an inline dictionary with the Names and Limits
            // arrays; each RegisterLocal is matched by a later FindMembers.
            SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.KidsName) + TGsubTable.IsVisible(TPdfToken.OpenArray));
            AQueryClause.RegisterLocal(DataStream);
            // Takes one id per name as a block, so file specification i always has id
            // FirstNameRoot + i.
            FirstNameRoot = XRef.RouteWhatever(Names.Length);
            SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.NamesName));
            SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.OpenArray));

			// Each entry is the name string followed by a reference to its file specification.
			for (int i = 0; i < Names.Length; i++)
			{
                DataStream.FindTreeNode(Names[i].PdfString);
                SeatsReserved.DeleteFold2(DataStream, " " + GeneralDTO.GetKeyNames(FirstNameRoot + i));
			}
			SeatsReserved.DeleteFold2(DataStream, TGsubTable.IsVisible(TPdfToken.CloseArray));

			//Limits
			SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.LimitsName));
			SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.OpenArray));
            // Limits uses the first and last entries of Names, so the order of the array from
            // OnProcessExit sets these bounds.
            DataStream.FindTreeNode(Names[0].PdfString);
            SeatsReserved.ModifyBy(DataStream, " ");
            DataStream.FindTreeNode(Names[Names.Length - 1].PdfString);
            SeatsReserved.DeleteFold2(DataStream, TGsubTable.IsVisible(TPdfToken.CloseArray));
            AQueryClause.FindMembers(DataStream);
			// Closes the Kids array, then the dictionary of the embedded files object.
			SeatsReserved.DeleteFold2(DataStream, TGsubTable.IsVisible(TPdfToken.CloseArray));
            AQueryClause.FindMembers(DataStream);

            //Names dict
            GeneralDTO.CreatePointer(DataStream);

            WriteFileSpecs(DataStream, XRef, FirstNameRoot, Names, Attachments);

            return nameTreeRoot;
		}

        /// <summary>
        /// Writes one file specification per name at FirstRoot + i, with the name as F and as a PDF
        /// string in UF, an optional description, an EF entry pointing at the file stream and the
        /// relationship kind, then writes that stream.
        /// </summary>
        private void WriteFileSpecs(ComponentDTO DataStream, CatchClause XRef, int FirstRoot, TAttachmentName[] Names, TypeClass Attachments)
		{
			for (int i = 0; i < Names.Length; i++)
			{
				int fieldSpecRoot = FirstRoot + i;

                GeneralDTO.Test0x0x0(XRef, DataStream, fieldSpecRoot);
                AQueryClause.RegisterLocal(DataStream);
                AQueryClause.IsComAttribute(DataStream, TPdfToken.TypeName, TPdfToken.FilespecName);
                AQueryClause.RemoveHandlers(DataStream, TPdfToken.FName, Names[i].Name);

                SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.UFName) + " ");
                DataStream.FindTreeNode(Names[i].PdfString);

                // The attachment is looked up by the same name used in the name tree.
                Source2 fileData = Attachments[Names[i].Name];

				// The description is written only when it is not null or empty.
				if (!string.IsNullOrEmpty(fileData.AvgSentiment))
				{
                    AQueryClause.RemoveHandlers(DataStream, TPdfToken.DescName, fileData.AvgSentiment);
				}

                // The stream id is taken before the dictionary is closed so EF can refer to it.
                int streamRoot = XRef.TestMin();
                SeatsReserved.ModifyBy(DataStream, TGsubTable.IsVisible(TPdfToken.EFName));
                AQueryClause.RegisterLocal(DataStream);
                AQueryClause.IntersectWith(DataStream, TPdfToken.FName, GeneralDTO.GetKeyNames(streamRoot));
                AQueryClause.FindMembers(DataStream);

				// A kind with no case here writes no AFRelationship entry.
				switch (fileData.IDENTIFIER)
				{
					case TPdfAttachmentKind.Source:
                        AQueryClause.IsComAttribute(DataStream, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
						break;

					case TPdfAttachmentKind.Data:
                        AQueryClause.IsComAttribute(DataStream, TPdfToken.AFRelationshipName, TPdfToken.DataName);
						break;

					case TPdfAttachmentKind.Alternative:
                        AQueryClause.IsComAttribute(DataStream, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
						break;

					case TPdfAttachmentKind.Supplement:
                        AQueryClause.IsComAttribute(DataStream, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
						break;

					case TPdfAttachmentKind.Unspecified:
                        AQueryClause.IsComAttribute(DataStream, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
						break;
				}
                AQueryClause.FindMembers(DataStream);
                GeneralDTO.CreatePointer(DataStream);
                WriteEmbeddedFile(DataStream, XRef, streamRoot, Names[i].Name, fileData);
			}
        }

        /// <summary>
        /// Writes the embedded file stream at FileRoot, the object holding its stored length, and
        /// its parameter dictionary; both later ids are taken before the stream header, since the
        /// header refers to them.
        /// </summary>
        private void WriteEmbeddedFile(ComponentDTO DataStream, CatchClause XRef, int FileRoot, string FileName, Source2 FileData)
		{
            GeneralDTO.Test0x0x0(XRef, DataStream, FileRoot);
            int fileStreamRoot = XRef.TestMin();
            int fsDictRoot = XRef.TestMin();

            List<TPdfToken> fileStreamKeys = new List<TPdfToken>();
            List<string> fileStreamArgs = new List<string>();
            fileStreamKeys.Add(TPdfToken.TypeName);
            fileStreamArgs.Add(TGsubTable.IsVisible(TPdfToken.EmbeddedFileName));
			// A subtype is written only when set, as a name built from the value by
			// TextMap.AppendItem.
			if (!string.IsNullOrEmpty(FileData.ErrorException))
			{
                fileStreamKeys.Add(TPdfToken.SubtypeName);
                fileStreamArgs.Add("/" + TextMap.AppendItem(FileData.ErrorException));
			}
            fileStreamKeys.Add(TPdfToken.ParamsName);
            fileStreamArgs.Add(GeneralDTO.GetKeyNames(fsDictRoot));
            AuthModule.AsNotFound(DataStream, fileStreamRoot, Compress, fileStreamKeys.ToArray(), fileStreamArgs.ToArray());

			// The start position is taken after the stream header, so the length counts only the
			// body.
			long streamStart = DataStream.PagePos;
            // The output's ResponseText flag is set to Compress for the file body and restored in
            // finally, so an exception from the writer leaves the old value in place.
            bool prevRedir = DataStream.ResponseText;

			long length;
			try
			{
                DataStream.ResponseText = Compress;
				TPdfAttachmentWriter fileWriter = new TPdfAttachmentWriter(FileName, DataStream);
                FileData.Th32ProcessID(fileWriter);
				// length is the count reported by the attachment writer, while the stored length
				// below is the change in output position; for example 1000 bytes written that take
				// 300 bytes in the output give a Size of 1000 and a stored length of 300.
				length = fileWriter.BytesWritten;
			}
			finally
			{
                DataStream.ResponseText = prevRedir;
			}

			long streamEnd = DataStream.PagePos;

            AuthModule.AddBlockMap(DataStream);
            GeneralDTO.CreatePointer(DataStream);


            // The stored length is written as its own object after the stream, since it is known
            // only once the body is done.
            GeneralDTO.Test0x0x0(XRef, DataStream, fileStreamRoot);
            SeatsReserved.DeleteFold2(DataStream, (streamEnd - streamStart).ToString(CultureInfo.InvariantCulture));
            GeneralDTO.CreatePointer(DataStream);

            WriteFileParams(DataStream, XRef, fsDictRoot, FileData, length);
		}

        /// <summary>
        /// Writes Size and, only when the date is later than DateTime.MinValue, ModDate; a default
        /// date leaves ModDate out.
        /// </summary>
        private void WriteFileParams(ComponentDTO DataStream, CatchClause XRef, int ParamsRoot, Source2 FileData, long FileSize)
		{
            GeneralDTO.Test0x0x0(XRef, DataStream, ParamsRoot);
            AQueryClause.RegisterLocal(DataStream);
            AQueryClause.IntersectWith(DataStream, TPdfToken.SizeName, JsonSchemaNode.ReadNull(FileSize));
            if (FileData.Opcast > DateTime.MinValue) AQueryClause.IntersectWith(DataStream, TPdfToken.ModDateName, NullOptimizer.SetRegisters(FileData.Opcast));
            AQueryClause.FindMembers(DataStream);
            GeneralDTO.CreatePointer(DataStream);
        }

        /// <summary>
        /// Forwards the output to the signature helper; Signer is set only in LayersChanged.
        /// </summary>
        internal void Test2x0x0(ComponentDTO DataStream)
        {
            Signer.CheckMethod(DataStream);
        }

        /// <summary>
        /// Ends the open page stream: compression is switched off, the end position recorded, the
        /// stream object closed, and the length StreamEnd - StreamStart written into the
        /// StreamLengthId object that BeginPage reserved; for example start 500 and end 1800 write
        /// 1300. Page tags follow when TagActions is set.
        /// </summary>
        internal void InSearch3(ComponentDTO DataStream, CatchClause XRef, IPdfTagActions TagActions)
        {
            DataStream.ExecuteReader();
            DataStream.ResponseText = false;
            StreamEnd = DataStream.PagePos;
            AuthModule.AddBlockMap(DataStream);
            GeneralDTO.CreatePointer(DataStream);

            GeneralDTO.Test0x0x0(XRef, DataStream, StreamLengthId);
            SeatsReserved.DeleteFold2(DataStream, (StreamEnd - StreamStart).ToString(CultureInfo.InvariantCulture));
            GeneralDTO.CreatePointer(DataStream);
            if (TagActions != null)
            {
                WritePageTags(DataStream, XRef, TagActions);
            }
        }

        /// <summary>
        /// Runs the tag actions for the current page between DataStream.TypesEqual and ItemEqual3,
        /// passing them a writer built for that page's reference, then gives the id the writer
        /// returns to the pages object.
        /// </summary>
        private void WritePageTags(ComponentDTO DataStream, CatchClause XRef, IPdfTagActions TagActions)

		{
            DataStream.TypesEqual(XRef);
            DtoType ridx = new DtoType(DataStream, XRef, TagTree, Pages.VersionHeader(Pages.SiteUrl));

            TagActions.TagsInPage(Pages.SiteUrl, ridx);
            int formsRoot = ridx.PeekReturnsVal();
            Pages.HasPrimDecls(formsRoot);

            DataStream.ItemEqual3(XRef);
        }

        /// <summary>
        /// Runs the tag actions' teardown once, with a writer bound to the field tree, between the
        /// same pair of output calls.
        /// </summary>
        private void WriteTagRoots(ComponentDTO DataStream, CatchClause XRef, IPdfTagActions TagActions)
        {
            DataStream.TypesEqual(XRef);
            FakePolicy1 seedFields = new FakePolicy1(DataStream, XRef, TagTree);
            TagActions.TagsTeardown(seedFields);
            DataStream.ItemEqual3(XRef);
        }

        /// <summary>
        /// Takes ids for the page and its content stream, registers both with the pages object, and
        /// starts the stream object; StreamLengthId is taken for the length, which InSearch3 writes
        /// once the page ends.
        /// </summary>
        private void BeginPage(ComponentDTO DataStream, CatchClause XRef, TPaperDimensions PaperSize)
		{
			int lastPageHeader = XRef.TestMin();
			int streamRoot = XRef.TestMin();
			Pages.WriteToBuffer(lastPageHeader, streamRoot, PaperSize);

			GeneralDTO.Test0x0x0(XRef, DataStream, streamRoot);
			StreamLengthId = XRef.TestMin();
            AuthModule.IsGenericType(DataStream, StreamLengthId, Compress);
            // Compression is set to Compress only after the stream header, and StreamStart is
            // taken after it, so the length covers the body alone.
            DataStream.ResponseText = Compress;
			StreamStart = DataStream.PagePos;

		}

		
        /// <summary>
        /// Ends the current page and opens the next one; the order matters, since both use the same
        /// StreamStart and StreamLengthId fields.
        /// </summary>
        internal void GetPlugins(ComponentDTO DataStream, CatchClause XRef, TPaperDimensions PaperSize, IPdfTagActions TagActions)
		{
			InSearch3(DataStream, XRef, TagActions);
			BeginPage(DataStream, XRef, PaperSize);
		}


        /// <summary>
        /// Builds a destination array string: a reference to the target page and a fit token, with
        /// null for values that are left unchanged.
        /// </summary>
        internal string PromptForAuth(TPdfDestination Destination)
		{
			string pageRef = GeneralDTO.GetKeyNames(Pages.VersionHeader(Destination.PageNumber));
			switch (Destination.ZoomOptions)
			{
				case TZoomOptions.Fit:
					return TGsubTable.IsVisible(TPdfToken.OpenArray) + pageRef + TGsubTable.IsVisible(TPdfToken.FitName) + TGsubTable.IsVisible(TPdfToken.CloseArray);

				case TZoomOptions.FitH:
					return TGsubTable.IsVisible(TPdfToken.OpenArray) + pageRef + TGsubTable.IsVisible(TPdfToken.FitHName) + " null" + TGsubTable.IsVisible(TPdfToken.CloseArray);

				case TZoomOptions.FitV:
					return TGsubTable.IsVisible(TPdfToken.OpenArray) + pageRef + TGsubTable.IsVisible(TPdfToken.FitVName) + " null" + TGsubTable.IsVisible(TPdfToken.CloseArray);

				// Zoom writes X, Y and zoom, each through FormatDestValue, so a negative one
				// becomes null.
				case TZoomOptions.Zoom:
					return TGsubTable.IsVisible(TPdfToken.OpenArray) + pageRef + TGsubTable.IsVisible(TPdfToken.XYZName) + " "
						+ FormatDestValue(Destination.X) + " "
						+ FormatDestValue(Destination.Y) + " "
						+ FormatDestValue(Destination.Zoom) + TGsubTable.IsVisible(TPdfToken.CloseArray);

				// XYZ and any other value give an XYZ destination with all three values null.
				default: //TZoomOptions.XYZ:
					return TGsubTable.IsVisible(TPdfToken.OpenArray) + pageRef + TGsubTable.IsVisible(TPdfToken.XYZName) + " null null null" + TGsubTable.IsVisible(TPdfToken.CloseArray);
		}
		}
		
        /// <summary>
        /// Negative values mean no value: -1 gives "null", while 0 is written as a number.
        /// </summary>
        private string FormatDestValue(double Value)
		{
			if (Value < 0) return "null";
			return JsonSchemaNode.SetModuleProps(Value);
		}
        #endregion

        #region Bookmarks

        /// <summary>
        /// Writes one level of outline items, recursing into children first. Ids chain siblings:
        /// the next id is taken before the current item is written, so Next can refer to it, and
        /// prevHeader gives Prev. FirstRoot is set only while -1, LastRoot ends as the last item
        /// written, and OpenCount gains one per item plus its visible descendants.
        /// </summary>
        internal void TryReadNull(ComponentDTO DataStream, CatchClause XRef, TBookmarkList Bookmarks, int ParentRoot, int BookRoot, ref int FirstRoot, ref int LastRoot, ref int OpenCount)
        {
            int prevHeader = -1;

            for (int i = 0; i < Bookmarks.Count; i++)
            {
                TBookmark bookmark = Bookmarks[i];
                OpenCount = OpenCount + 1;
                int nextBookRoot = -1;
                // The last sibling takes no next id, so it gets no Next entry and the loop ends
                // with BookRoot -1.
                if (i < Bookmarks.Count - 1)
                    nextBookRoot = XRef.TestMin();

                LastRoot = BookRoot;
                if (FirstRoot == -1)
                	FirstRoot = BookRoot;

                int FirstChildRoot = -1;
                int lastChildRoot = -1;
                int count = 0;
                if (bookmark.WatchSlowMsg.Count > 0)
                {
                    FirstChildRoot = XRef.TestMin();

                    int Dummy = -1;
                    // FirstRoot is already set at this point, so the recursive call leaves it;
                    // Dummy receives the last child's id.
                    TryReadNull(DataStream, XRef, bookmark.WatchSlowMsg, BookRoot, FirstChildRoot, ref FirstRoot, ref Dummy, ref count);
                    // Collapsed children still give a Count, but add nothing to the parent's
                    // visible total; for example three expanded children add 1 + 3 = 4 to
                    // OpenCount, and collapsed they add 1.
                    if (!bookmark.ChildrenCollapsed) OpenCount += count;

                    lastChildRoot = Dummy;
                }

                GeneralDTO.Test0x0x0(XRef, DataStream, BookRoot);
                AQueryClause.RegisterLocal(DataStream);
                AQueryClause.RemoveHandlers(DataStream, TPdfToken.TitleName, bookmark.Title);
                AQueryClause.IntersectWith(DataStream, TPdfToken.ParentName, GeneralDTO.GetKeyNames(ParentRoot));
                if (prevHeader >= 0)
                    AQueryClause.IntersectWith(DataStream, TPdfToken.PrevName, GeneralDTO.GetKeyNames(prevHeader));
                if (nextBookRoot >= 0)
                    AQueryClause.IntersectWith(DataStream, TPdfToken.NextName, GeneralDTO.GetKeyNames(nextBookRoot));
                if (FirstChildRoot >= 0)
                {
                    AQueryClause.IntersectWith(DataStream, TPdfToken.FirstName, GeneralDTO.GetKeyNames(FirstChildRoot));
                    AQueryClause.IntersectWith(DataStream, TPdfToken.LastName, GeneralDTO.GetKeyNames(lastChildRoot));
                }

                // Count is negative when the children are collapsed; for example three children
                // give -3 collapsed and 3 expanded.
                if (count > 0)
                {
                    if (bookmark.ChildrenCollapsed)
                    {
                        AQueryClause.TryGetIndex(DataStream, TPdfToken.CountName, -count);
                    }
                    else
                    {
                        AQueryClause.TryGetIndex(DataStream, TPdfToken.CountName, count);
                    }
                }

                if (bookmark.Destination  != null)
                    AQueryClause.IntersectWith(DataStream, TPdfToken.DestName, PromptForAuth(bookmark.Destination));

                // A colour is written only when at least one channel is nonzero, so pure black
                // writes no C entry.
                if (bookmark.TextColor.R != 0 || bookmark.TextColor.G != 0 || bookmark.TextColor.B != 0)
                    AQueryClause.IntersectWith(DataStream, TPdfToken.CName, TGsubTable.IsVisible(TPdfToken.OpenArray) + JsonSchemaNode.LocalTimeTest(bookmark.TextColor) + TGsubTable.IsVisible(TPdfToken.CloseArray));

                // The style is written as flags under the same key token as a file name: italic 1,
                // bold 2, both 3.
                if (bookmark.TextStyle != TBookmarkStyle.None)
                {
                    int result  = 0; 
                    if ((bookmark.TextStyle & TBookmarkStyle.Italic) !=0 )
                    {
						result |= 1;
                    }
                    if ((bookmark.TextStyle & TBookmarkStyle.Bold) != 0)
                    {
                        result |= 2;
                    }
                    AQueryClause.TryGetIndex(DataStream, TPdfToken.FName, result);
                }

                AQueryClause.FindMembers(DataStream);
                GeneralDTO.CreatePointer(DataStream);
                prevHeader = BookRoot;
                BookRoot = nextBookRoot;
            }
        }

        /// <summary>
        /// Writes the outline root dictionary with First, Last and the visible item count; a
        /// negative OutlinesRoot, as when there are no bookmarks, writes nothing.
        /// </summary>
        internal void Test0x0(ComponentDTO DataStream, CatchClause XRef, int OutlinesRoot)
        {
            if (OutlinesRoot < 0) return;
            int FirstChildRoot = -1;
            int lastChildRoot = -1;

            // Id for the first top-level item, taken before the items are written.
            int archiveRoot = XRef.TestMin();
            int count = 0;
            TryReadNull(DataStream, XRef, UnitNormalizer, OutlinesRoot, archiveRoot, ref FirstChildRoot, ref lastChildRoot, ref count);

            GeneralDTO.Test0x0x0(XRef, DataStream, OutlinesRoot);
            AQueryClause.RegisterLocal(DataStream);
            if (FirstChildRoot >= 0)
            {
                AQueryClause.IntersectWith(DataStream, TPdfToken.FirstName, GeneralDTO.GetKeyNames(FirstChildRoot));
                AQueryClause.IntersectWith(DataStream, TPdfToken.LastName, GeneralDTO.GetKeyNames(lastChildRoot));
            }

            if (count > 0)
            {
                AQueryClause.TryGetIndex(DataStream, TPdfToken.CountName, count);
            }

            AQueryClause.FindMembers(DataStream);
            GeneralDTO.CreatePointer(DataStream);
        }

        #endregion

        #region Rendering

        /// <summary>
        /// This and the rendering methods below forward straight to the pages object, which owns
        /// fonts, images, brushes and annotations.
        /// </summary>
        internal ContentTypes ToLanguage(ComponentDTO DataStream, TFontMapping FontMapping, TUIFont Font, bool IsUnicode,
            TFontEmbed EmbedFonts, TFontSubset SubsetFonts, bool UseKerning, TPdfType PdfType, Constructor FontEvents, ref RegExNode FontCache, bool Fallback, out double LineGap)
        {
            return Pages.AddFunction(DataStream, FontMapping, Font, IsUnicode, EmbedFonts, SubsetFonts, UseKerning, PdfType, FontEvents, ref FontCache, Fallback, out LineGap);
        }

        internal ContentTypes AdvanceStage(TFontMapping FontMapping, TUIFont Font, bool IsUnicode, TFontEmbed EmbedFonts, TFontSubset SubsetFonts, bool UseKerning, TPdfType PdfType, Constructor FontEvents)
        {
            return Pages.AddOrOverwrite(FontMapping, Font, IsUnicode, EmbedFonts, SubsetFonts, UseKerning, PdfType, FontEvents);
        }

        internal void TestSort(ComponentDTO DataStream, TUIImage Image, Stream ImageData, long ImageId, bool Cached, TUIRectangle Rect)
        {
            Pages.NewLines1(DataStream, Image, ImageData, ImageId, Cached, Rect);
        }

        internal void IsFound(ComponentDTO DataStream, TUIHatchBrush Brush)
        {
            Pages.SizeRequest(DataStream, Brush);
        }

        internal void WriteInternal(ComponentDTO DataStream, TUITextureBrush Brush, double[] Transform)
        {
            Pages.ComputeStart(DataStream, Brush, Transform);
        }

        internal void ToUint(ComponentDTO DataStream, TUILinearGradientBrush Brush,
            TUIRectangle Rect, TUIRectangle ClipRect, string DrawOp)
        {
            Pages.ShouldBeEmpty(DataStream, Brush, Rect, ClipRect, DrawOp);
        }

        internal void TestIsPixel(ComponentDTO DataStream, TUIPathGradientBrush Brush, TUIRectangle Rect, TUIRectangle ClipRect, TPointF Center, string DrawOp)
        {
            Pages.SendHelpPage(DataStream, Brush, Rect, ClipRect, Center, DrawOp);
        }

        private void AddAnnotation(ComponentDTO DataStream, int ObjectId, TPdfToken Kind, NulloBehavior Data, string Text)
        {
            Pages.RenameFile(DataStream, ObjectId, Kind, Data, Text);
        }

        /// <summary>
        /// Adds an annotation with a NulloBehavior of two nulls and null text.
        /// </summary>
        internal void CommentHeader(ComponentDTO DataStream, int ObjectId, TPdfToken Kind)
		{
			AddAnnotation(DataStream, ObjectId, Kind, new NulloBehavior(null, null), null);
		}

        internal void TestPushTwice(double X1, double Y1, double X2, double Y2, string Text)
        {
            Pages.IsAddEvent(X1, Y1, X2, Y2, Text);
        }

        internal void TestOneString(double X1, double Y1, double X2, double Y2, int Page, double DestX, double DestY)
        {
            Pages.UpdateMetadata(X1, Y1, X2, Y2, Page, DestX, DestY);
        }

        internal void RemoveSegment(double X1, double Y1, double X2, double Y2, string Text, TPdfCommentProperties Properties)
        {
            Pages.IntersectEdges(X1, Y1, X2, Y2, Text, Properties);
        }


        internal void IsWordBorder()
        {
            Pages.TryHandle();
        }




        #endregion
    }
}
