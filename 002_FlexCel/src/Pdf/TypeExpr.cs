using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using FlexCel.Core;
#if (MONOTOUCH || XAMARINIOS || __IOS__ || __TVOS__) && !XAMARINMAC && !__WATCHOS__ 
using CoreGraphics;
using UIKit;
#elif (XAMARINMAC || __MAC__) 
#elif SILVERLIGHT
#else
#endif

namespace FlexCel.Pdf
{
	internal class TypeExpr : CecilType
	{
		private int LengthId;
		private bool Compress;
		private long StreamStart;
		private long StreamEnd;
		private ContainerDto Pages;
		internal TBookmarkList Bookmarks;
		internal TPageLayout PageLayout;
		internal TPageLayoutDisplay PageLayoutDisplay;
		internal TPdfDestination OpenDestination;
		internal int CatalogId;
		private LeafVTShape Info;
		private DumpingHandler AcroForm;
		private ScopeEncoder StructTree;
		private HostLogger SignatureWriter;

		internal TypeExpr(bool compress)
		{
			Compress = compress;
			Bookmarks = new TBookmarkList();
		}

		internal static TypeExpr CreateUncompressed(string fontName, Reporting reporting)
		{
			TypeExpr Result = new TypeExpr(false);
			Result.Pages = new ContainerDto(0, fontName, false, reporting);
			return Result;
		}

		internal int InfoId
		{
			get
			{
				return Info.CbSyms;
			}
		}

		internal void BeginDoc(SimpleSource dataStream, LineCurveTool xRef, TPaperDimensions pageSize, TPdfSignature signature, string fontName, Reporting reporting, IPdfTagActions tagActions)
		{
			CatalogId = xRef.ReleaseAll();
			int pagesId = xRef.ReleaseAll();
			Pages = new ContainerDto(pagesId, fontName, Compress, reporting);
			Info = new LeafVTShape();
			SignatureWriter = new HostLogger(signature);
			AcroForm = new DumpingHandler();
			StructTree = new ScopeEncoder();
			BeginPageContents(dataStream, xRef, pageSize);
		}

		internal void EndDoc(SimpleSource dataStream, LineCurveTool xRef, TPdfProperties properties, TPdfSignature signature, bool catalogFlag, TPdfType pdfType, string catalogText, IPdfTagActions tagActions, MouseLLHook attachments)
		{
			EndPageContents(dataStream, xRef, tagActions);
			if (tagActions != null)
			{
				WriteDocumentTags(dataStream, xRef, tagActions);
			}

			TPdfToken pageMode = TPdfToken.None;
			switch (PageLayout)
			{
				case TPageLayout.Outlines:
					pageMode = TPdfToken.UseOutlinesName;
					break;
				case TPageLayout.Thumbs:
					pageMode = TPdfToken.UseThumbsName;
					break;
				case TPageLayout.FullScreen:
					pageMode = TPdfToken.FullScreenName;
					break;
				case TPageLayout.OptionalContent:
					pageMode = TPdfToken.UseOCName;
					break;
				case TPageLayout.AttachmentPanel:
					pageMode = TPdfToken.UseAttachmentsName;
					break;
			}

			TPdfToken layoutName = TPdfToken.None;
			switch (PageLayoutDisplay)
			{
				case TPageLayoutDisplay.SinglePage:
					layoutName = TPdfToken.SinglePageName;
					break;
				case TPageLayoutDisplay.OneColumnContinuous:
					layoutName = TPdfToken.OneColumnName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousLeft:
					layoutName = TPdfToken.TwoColumnLeftName;
					break;
				case TPageLayoutDisplay.TwoColumnContinuousRight:
					layoutName = TPdfToken.TwoColumnRightName;
					break;
				case TPageLayoutDisplay.TwoPageLeft:
					layoutName = TPdfToken.TwoPageLeftName;
					break;
				case TPageLayoutDisplay.TwoPageRight:
					layoutName = TPdfToken.TwoPageRightName;
					break;
			}

			string openAction = null;
			if (OpenDestination != null)
			{
				openAction = GetDestination(OpenDestination);
			}

			int outlinesId = -1;
			if (Bookmarks.Count > 0)
			{
				outlinesId = xRef.ReleaseAll();
			}

			int firstFileSpecId;
			int namesId = WriteAttachmentNames(dataStream, xRef, attachments, pdfType, out firstFileSpecId);
			int afId = -1;
			if (firstFileSpecId > 0 && attachments.CanThrow > 0)
			{
				afId = WriteFileSpecArray(dataStream, xRef, firstFileSpecId, attachments.CanThrow);
			}

			bool tagged = tagActions != null;
			DateTime creationDate = ModuleReader.EmitBranchable();
			int structTreeId = tagged ? StructTree.GoForward(xRef) : -1;
			PrepareResult.StripNamespace(dataStream, xRef, CatalogId, Pages.Label5, outlinesId, SignatureWriter.UseMockAdapter(xRef), AcroForm.DoBulkInsert(dataStream, xRef, SignatureWriter.MoveOffsetTo(dataStream, xRef)), structTreeId, pageMode, layoutName, openAction, tagged, catalogFlag, pdfType, properties, catalogText, creationDate, namesId, afId);
			Pages.MyClassCleanup(dataStream, xRef, SignatureWriter);
			WriteOutlines(dataStream, xRef, outlinesId);
			Info.LinkClicked(dataStream, xRef, properties, creationDate);
			AcroForm.FindNode(dataStream, xRef, SignatureWriter.MoveOffsetTo(dataStream, xRef));
			if (tagged)
			{
				StructTree.AsNumber(dataStream, xRef, Pages, tagActions);
			}
			SignatureWriter.TryReadBoolean(dataStream, xRef, Pages.AssertOutput(signature));
		}

		private int WriteFileSpecArray(SimpleSource dataStream, LineCurveTool xRef, int firstFileSpecId, int fileCount)
		{
			int arrayId = xRef.ReleaseAll();
			SnToolTask.Distinct(xRef, dataStream, arrayId);
			ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.OpenArray));
			for (int i = 0; i < fileCount; i++)
			{
				ProfileFields.GetLogoutUrl(dataStream, SnToolTask.ChangeLinePart(firstFileSpecId + i));
			}
			ProfileFields.GetLogoutUrl(dataStream, ThingService.ScrollToLine(TPdfToken.CloseArray));
			SnToolTask.GetImageBytes(dataStream);
			return arrayId;
		}

		private int WriteAttachmentNames(SimpleSource dataStream, LineCurveTool xRef, MouseLLHook attachments, TPdfType pdfType, out int firstFileSpecId)
		{
			firstFileSpecId = -1;
			if (attachments.CanThrow == 0)
			{
				return -1;
			}

			if (pdfType == TPdfType.PDFA1 || pdfType == TPdfType.PDFA2)
			{
				PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);
			}

			int namesId = xRef.ReleaseAll();
			SnToolTask.Distinct(xRef, dataStream, namesId);
			RecordedEvent.ReadInt64(dataStream);
			int embeddedFilesId = xRef.ReleaseAll();
			RecordedEvent.TestSetup(dataStream, TPdfToken.EmbeddedFilesName, SnToolTask.ChangeLinePart(embeddedFilesId));
			RecordedEvent.AddWorkspace(dataStream);
			SnToolTask.GetImageBytes(dataStream);

			SnToolTask.Distinct(xRef, dataStream, embeddedFilesId);
			RecordedEvent.ReadInt64(dataStream);
			TCoverageContextRule[] entries = attachments.FillDictionary();
			ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.KidsName) + ThingService.ScrollToLine(TPdfToken.OpenArray));
			RecordedEvent.ReadInt64(dataStream);
			firstFileSpecId = xRef.GetFields(entries.Length);
			ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.NamesName));
			ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.OpenArray));
			for (int i = 0; i < entries.Length; i++)
			{
				dataStream.PerformHome(entries[i].FillSelection);
				ProfileFields.GetLogoutUrl(dataStream, " " + SnToolTask.ChangeLinePart(firstFileSpecId + i));
			}
			ProfileFields.GetLogoutUrl(dataStream, ThingService.ScrollToLine(TPdfToken.CloseArray));

			ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.LimitsName));
			ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.OpenArray));
			dataStream.PerformHome(entries[0].FillSelection);
			ProfileFields.CacheLongTime(dataStream, " ");
			dataStream.PerformHome(entries[entries.Length - 1].FillSelection);
			ProfileFields.GetLogoutUrl(dataStream, ThingService.ScrollToLine(TPdfToken.CloseArray));

			RecordedEvent.AddWorkspace(dataStream);
			ProfileFields.GetLogoutUrl(dataStream, ThingService.ScrollToLine(TPdfToken.CloseArray));
			RecordedEvent.AddWorkspace(dataStream);
			SnToolTask.GetImageBytes(dataStream);

			WriteFileSpecs(dataStream, xRef, firstFileSpecId, entries, attachments);
			return namesId;
		}

		private void WriteFileSpecs(SimpleSource dataStream, LineCurveTool xRef, int firstFileSpecId, TCoverageContextRule[] entries, MouseLLHook attachments)
		{
			for (int i = 0; i < entries.Length; i++)
			{
				int fileSpecId = firstFileSpecId + i;
				SnToolTask.Distinct(xRef, dataStream, fileSpecId);
				RecordedEvent.ReadInt64(dataStream);
				RecordedEvent.BindProperties(dataStream, TPdfToken.TypeName, TPdfToken.FilespecName);
				RecordedEvent.AssertUnmap(dataStream, TPdfToken.FName, entries[i].ExplicitRole);
				ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.UFName) + " ");
				dataStream.PerformHome(entries[i].FillSelection);

				AtomicBoolean attachment = attachments[entries[i].ExplicitRole];
				if (!string.IsNullOrEmpty(attachment.XmlnsNamespace))
				{
					RecordedEvent.AssertUnmap(dataStream, TPdfToken.DescName, attachment.XmlnsNamespace);
				}

				int embeddedFileId = xRef.ReleaseAll();
				ProfileFields.CacheLongTime(dataStream, ThingService.ScrollToLine(TPdfToken.EFName));
				RecordedEvent.ReadInt64(dataStream);
				RecordedEvent.TestSetup(dataStream, TPdfToken.FName, SnToolTask.ChangeLinePart(embeddedFileId));
				RecordedEvent.AddWorkspace(dataStream);

				switch (attachment.Invoke)
				{
					case TPdfAttachmentKind.Source:
						RecordedEvent.BindProperties(dataStream, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
						break;
					case TPdfAttachmentKind.Data:
						RecordedEvent.BindProperties(dataStream, TPdfToken.AFRelationshipName, TPdfToken.DataName);
						break;
					case TPdfAttachmentKind.Alternative:
						RecordedEvent.BindProperties(dataStream, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
						break;
					case TPdfAttachmentKind.Supplement:
						RecordedEvent.BindProperties(dataStream, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
						break;
					case TPdfAttachmentKind.Unspecified:
						RecordedEvent.BindProperties(dataStream, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
						break;
				}

				RecordedEvent.AddWorkspace(dataStream);
				SnToolTask.GetImageBytes(dataStream);

				WriteEmbeddedFile(dataStream, xRef, embeddedFileId, entries[i].ExplicitRole, attachment);
			}
		}

		private void WriteEmbeddedFile(SimpleSource dataStream, LineCurveTool xRef, int embeddedFileId, string fileName, AtomicBoolean attachment)
		{
			SnToolTask.Distinct(xRef, dataStream, embeddedFileId);
			int lengthId = xRef.ReleaseAll();
			int paramsId = xRef.ReleaseAll();

			List<TPdfToken> keys = new List<TPdfToken>();
			List<string> values = new List<string>();
			keys.Add(TPdfToken.TypeName);
			values.Add(ThingService.ScrollToLine(TPdfToken.EmbeddedFileName));
			if (!string.IsNullOrEmpty(attachment.Scanner))
			{
				keys.Add(TPdfToken.SubtypeName);
				values.Add("/" + Endpoint.DoInsert(attachment.Scanner));
			}
			keys.Add(TPdfToken.ParamsName);
			values.Add(SnToolTask.ChangeLinePart(paramsId));

			InvalidLogger.GetByInput(dataStream, lengthId, Compress, keys.ToArray(), values.ToArray());
			long startPos = dataStream.MappedType;
			bool savedCompress = dataStream.NodeValue;
			long uncompressedSize;
			long endPos;
			try
			{
				dataStream.NodeValue = Compress;
				TPdfAttachmentWriter writer = new TPdfAttachmentWriter(fileName, dataStream);
				attachment.InnerFactory.Invoke(writer);
				uncompressedSize = writer.BytesWritten;
			}
			finally
			{
				dataStream.NodeValue = savedCompress;
			}
			endPos = dataStream.MappedType;
			InvalidLogger.SumAggregate(dataStream);
			SnToolTask.GetImageBytes(dataStream);

			SnToolTask.Distinct(xRef, dataStream, lengthId);
			ProfileFields.GetLogoutUrl(dataStream, (endPos - startPos).ToString(CultureInfo.InvariantCulture));
			SnToolTask.GetImageBytes(dataStream);

			WriteEmbeddedFileParams(dataStream, xRef, paramsId, attachment, uncompressedSize);
		}

		private void WriteEmbeddedFileParams(SimpleSource dataStream, LineCurveTool xRef, int paramsId, AtomicBoolean attachment, long fileSize)
		{
			SnToolTask.Distinct(xRef, dataStream, paramsId);
			RecordedEvent.ReadInt64(dataStream);
			RecordedEvent.TestSetup(dataStream, TPdfToken.SizeName, LoggedEndpoint.IsInPartial(fileSize));
			if (attachment.LogicalMask > DateTime.MinValue)
			{
				RecordedEvent.TestSetup(dataStream, TPdfToken.ModDateName, ModuleReader.PutBlockList(attachment.LogicalMask));
			}
			RecordedEvent.AddWorkspace(dataStream);
			SnToolTask.GetImageBytes(dataStream);
		}

		internal void FinishSignature(SimpleSource dataStream)
		{
			SignatureWriter.GetSecondaries(dataStream);
		}

		internal void EndPageContents(SimpleSource dataStream, LineCurveTool xRef, IPdfTagActions tagActions)
		{
			dataStream.IsElement();
			dataStream.NodeValue = false;
			StreamEnd = dataStream.MappedType;
			InvalidLogger.SumAggregate(dataStream);
			SnToolTask.GetImageBytes(dataStream);

			SnToolTask.Distinct(xRef, dataStream, LengthId);
			ProfileFields.GetLogoutUrl(dataStream, (StreamEnd - StreamStart).ToString(CultureInfo.InvariantCulture));
			SnToolTask.GetImageBytes(dataStream);

			if (tagActions != null)
			{
				WritePageTags(dataStream, xRef, tagActions);
			}
		}

		private void WritePageTags(SimpleSource dataStream, LineCurveTool xRef, IPdfTagActions tagActions)
		{
			dataStream.ProcessItems(xRef);
			TYPTYPE tagWriter = new TYPTYPE(dataStream, xRef, StructTree, Pages.ViewEngine(Pages.IndexSize));
			tagActions.TagsInPage(Pages.IndexSize, tagWriter);
			int nextId = tagWriter.OnLayerRemoved();
			Pages.ReadEnum(nextId);
			dataStream.LockingTest(xRef);
		}

		private void WriteDocumentTags(SimpleSource dataStream, LineCurveTool xRef, IPdfTagActions tagActions)
		{
			dataStream.ProcessItems(xRef);
			MockEndPoint tagWriter = new MockEndPoint(dataStream, xRef, StructTree);
			tagActions.TagsTeardown(tagWriter);
			dataStream.LockingTest(xRef);
		}

		private void BeginPageContents(SimpleSource dataStream, LineCurveTool xRef, TPaperDimensions pageSize)
		{
			int pageId = xRef.ReleaseAll();
			int contentsId = xRef.ReleaseAll();
			Pages.GetTriggerKeys(pageId, contentsId, pageSize);
			SnToolTask.Distinct(xRef, dataStream, contentsId);
			LengthId = xRef.ReleaseAll();
			InvalidLogger.IsGeneral(dataStream, LengthId, Compress);
			dataStream.NodeValue = Compress;
			StreamStart = dataStream.MappedType;
		}

		internal void NewPage(SimpleSource dataStream, LineCurveTool xRef, TPaperDimensions pageSize, IPdfTagActions tagActions)
		{
			EndPageContents(dataStream, xRef, tagActions);
			BeginPageContents(dataStream, xRef, pageSize);
		}

		internal string GetDestination(TPdfDestination destination)
		{
			string pageRef = SnToolTask.ChangeLinePart(Pages.ViewEngine(destination.PageNumber));
			switch (destination.ZoomOptions)
			{
				case TZoomOptions.Fit:
					return ThingService.ScrollToLine(TPdfToken.OpenArray) + pageRef + ThingService.ScrollToLine(TPdfToken.FitName) + ThingService.ScrollToLine(TPdfToken.CloseArray);
				case TZoomOptions.FitH:
					return ThingService.ScrollToLine(TPdfToken.OpenArray) + pageRef + ThingService.ScrollToLine(TPdfToken.FitHName) + " null" + ThingService.ScrollToLine(TPdfToken.CloseArray);
				case TZoomOptions.FitV:
					return ThingService.ScrollToLine(TPdfToken.OpenArray) + pageRef + ThingService.ScrollToLine(TPdfToken.FitVName) + " null" + ThingService.ScrollToLine(TPdfToken.CloseArray);
				case TZoomOptions.Zoom:
					return ThingService.ScrollToLine(TPdfToken.OpenArray) + pageRef + ThingService.ScrollToLine(TPdfToken.XYZName) + " " + FormatCoord(destination.X) + " " + FormatCoord(destination.Y) + " " + FormatCoord(destination.Zoom) + ThingService.ScrollToLine(TPdfToken.CloseArray);
				default:
					return ThingService.ScrollToLine(TPdfToken.OpenArray) + pageRef + ThingService.ScrollToLine(TPdfToken.XYZName) + " null null null" + ThingService.ScrollToLine(TPdfToken.CloseArray);
			}
		}

		private string FormatCoord(double value)
		{
			if (value < 0)
			{
				return "null";
			}
			return LoggedEndpoint.ActivateItem(value);
		}

		internal void WriteBookmarks(SimpleSource dataStream, LineCurveTool xRef, TBookmarkList bookmarks, int parentId, int currentId, ref int firstId, ref int lastId, ref int count)
		{
			int prevId = -1;
			for (int i = 0; i < bookmarks.Count; i++)
			{
				TBookmark bookmark = bookmarks[i];
				count = count + 1;
				int nextId = -1;
				if (i < bookmarks.Count - 1)
				{
					nextId = xRef.ReleaseAll();
				}

				lastId = currentId;
				if (firstId == -1)
				{
					firstId = currentId;
				}

				int firstChildId = -1;
				int lastChildId = -1;
				int childCount = 0;
				if (bookmark.Forced.Count > 0)
				{
					firstChildId = xRef.ReleaseAll();
					int childLastId = -1;
					WriteBookmarks(dataStream, xRef, bookmark.Forced, currentId, firstChildId, ref firstId, ref childLastId, ref childCount);
					if (!bookmark.ChildrenCollapsed)
					{
						count = count + childCount;
					}
					lastChildId = childLastId;
				}

				SnToolTask.Distinct(xRef, dataStream, currentId);
				RecordedEvent.ReadInt64(dataStream);
				RecordedEvent.AssertUnmap(dataStream, TPdfToken.TitleName, bookmark.Title);
				RecordedEvent.TestSetup(dataStream, TPdfToken.ParentName, SnToolTask.ChangeLinePart(parentId));
				if (prevId >= 0)
				{
					RecordedEvent.TestSetup(dataStream, TPdfToken.PrevName, SnToolTask.ChangeLinePart(prevId));
				}
				if (nextId >= 0)
				{
					RecordedEvent.TestSetup(dataStream, TPdfToken.NextName, SnToolTask.ChangeLinePart(nextId));
				}
				if (firstChildId >= 0)
				{
					RecordedEvent.TestSetup(dataStream, TPdfToken.FirstName, SnToolTask.ChangeLinePart(firstChildId));
				}
				if (lastChildId >= 0)
				{
					RecordedEvent.TestSetup(dataStream, TPdfToken.LastName, SnToolTask.ChangeLinePart(lastChildId));
				}
				if (childCount > 0)
				{
					if (bookmark.ChildrenCollapsed)
					{
						RecordedEvent.StartScript(dataStream, TPdfToken.CountName, -childCount);
					}
					else
					{
						RecordedEvent.StartScript(dataStream, TPdfToken.CountName, childCount);
					}
				}
				if (bookmark.Destination != null)
				{
					RecordedEvent.TestSetup(dataStream, TPdfToken.DestName, GetDestination(bookmark.Destination));
				}
				if (bookmark.TextColor.R != 0 || bookmark.TextColor.G != 0 || bookmark.TextColor.B != 0)
				{
					RecordedEvent.TestSetup(dataStream, TPdfToken.CName, ThingService.ScrollToLine(TPdfToken.OpenArray) + LoggedEndpoint.BeginRemoval(bookmark.TextColor) + ThingService.ScrollToLine(TPdfToken.CloseArray));
				}
				if (bookmark.TextStyle != TBookmarkStyle.None)
				{
					int flags = 0;
					if ((bookmark.TextStyle & TBookmarkStyle.Italic) != 0)
					{
						flags |= 1;
					}
					if ((bookmark.TextStyle & TBookmarkStyle.Bold) != 0)
					{
						flags |= 2;
					}
					RecordedEvent.StartScript(dataStream, TPdfToken.FName, flags);
				}
				RecordedEvent.AddWorkspace(dataStream);
				SnToolTask.GetImageBytes(dataStream);

				prevId = currentId;
				currentId = nextId;
			}
		}

		internal void WriteOutlines(SimpleSource dataStream, LineCurveTool xRef, int outlinesId)
		{
			if (outlinesId < 0)
			{
				return;
			}

			int firstId = -1;
			int lastId = -1;
			int firstBookmarkId = xRef.ReleaseAll();
			int count = 0;
			WriteBookmarks(dataStream, xRef, Bookmarks, outlinesId, firstBookmarkId, ref firstId, ref lastId, ref count);

			SnToolTask.Distinct(xRef, dataStream, outlinesId);
			RecordedEvent.ReadInt64(dataStream);
			if (firstId >= 0)
			{
				RecordedEvent.TestSetup(dataStream, TPdfToken.FirstName, SnToolTask.ChangeLinePart(firstId));
				RecordedEvent.TestSetup(dataStream, TPdfToken.LastName, SnToolTask.ChangeLinePart(lastId));
			}
			if (count > 0)
			{
				RecordedEvent.StartScript(dataStream, TPdfToken.CountName, count);
			}
			RecordedEvent.AddWorkspace(dataStream);
			SnToolTask.GetImageBytes(dataStream);
		}

		internal OpType GetFont(SimpleSource dataStream, TFontMapping fontMapping, TUIFont font, bool fontFlag, TFontEmbed fontEmbed, TFontSubset fontSubset, bool unicodeFlag, TPdfType pdfType, OpenIdElement fontEvents, ref string fontName)
		{
			return Pages.Decompile(dataStream, fontMapping, font, fontFlag, fontEmbed, fontSubset, unicodeFlag, pdfType, fontEvents, ref fontName);
		}

		internal OpType FindFont(TFontMapping fontMapping, TUIFont font, bool fontFlag, TFontEmbed fontEmbed, TFontSubset fontSubset, bool unicodeFlag, TPdfType pdfType, OpenIdElement fontEvents)
		{
			return Pages.SyncUpBase(fontMapping, font, fontFlag, fontEmbed, fontSubset, unicodeFlag, pdfType, fontEvents);
		}

		internal void DrawImage(SimpleSource dataStream, TUIImage image, Stream imageData, long imageDataPos, bool imageFlag, TUIRectangle coords)
		{
			Pages.IsCorEval(dataStream, image, imageData, imageDataPos, imageFlag, coords);
		}

		internal void SetHatchBrush(SimpleSource dataStream, TUIHatchBrush brush)
		{
			Pages.EmptyBlob(dataStream, brush);
		}

		internal void SetTextureBrush(SimpleSource dataStream, TUITextureBrush brush, double[] matrix)
		{
			Pages.FixupData(dataStream, brush, matrix);
		}

		internal void SetLinearGradientBrush(SimpleSource dataStream, TUILinearGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, string suffix)
		{
			Pages.HandlerSetsFor(dataStream, brush, rect, clipRect, suffix);
		}

		internal void SetPathGradientBrush(SimpleSource dataStream, TUIPathGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, TPointF center, string suffix)
		{
			Pages.BadContentType(dataStream, brush, rect, clipRect, center, suffix);
		}

		private void WriteResource(SimpleSource dataStream, int objId, TPdfToken resourceType, UserInfo userInfo, string resourceName)
		{
			Pages.ExecuteView(dataStream, objId, resourceType, userInfo, resourceName);
		}

		internal void SelectResource(SimpleSource dataStream, int objId, TPdfToken resourceType)
		{
			WriteResource(dataStream, objId, resourceType, new UserInfo(null, null), null);
		}

		internal void AddLink(double x, double y, double width, double height, string url)
		{
			Pages.InsertBatch(x, y, width, height, url);
		}

		internal void AddPageLink(double x, double y, double width, double height, int page, double destX, double destY)
		{
			Pages.OutputJson2(x, y, width, height, page, destX, destY);
		}

		internal void AddComment(double x, double y, double width, double height, string comment, TPdfCommentProperties properties)
		{
			Pages.IsJsonType(x, y, width, height, comment, properties);
		}

		internal void ResetPageData()
		{
			Pages.DeleteImpl();
		}
	}
}
