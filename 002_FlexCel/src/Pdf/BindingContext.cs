using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// This class holds the PDF context while writing it. It saves information like the current indirect references, the current page to avoid having
    /// them in every method, and possibly leaks of memory when writing.
    /// </summary>
#if MONOTOUCH
	[Foundation.Preserve(AllMembers=true)]		
#endif
    internal class BindingContext: BufferPool
    {
        int PageRootRef;
        readonly bool WinLosses;

        long objStart;
        long StartTime;        

        OneRowTable xref;        

        /// <summary>
        /// Holds bookmarks for the document.
        /// If we don't want any bookmarks, just make it an empty list.
        /// This list is owned by the outer finishing code, and can't be modified once start 
        /// writing the file, unless the bookmarks will be fixed later.
        /// </summary>
        internal TBookmarkList Percent;  //Can only be modified by the outer writer object.

        /// <summary>
        /// The forth parameter to the PDF viewer. See the PDF reference for more info.
        /// </summary>
        internal TPageLayout Finders;

        /// <summary>
        /// The fifth parameter to the PDF viewer. See the PDF reference for more info.
        /// </summary>
        internal TPageLayoutDisplay HeaderNames;

        /// <summary>
        /// Should we open at a specific destination?
        /// </summary>
        internal TPdfDestination BotToUser;

        internal int Ptable;

        TimeOfDay TfPos1;

        EnumSpec SelfId; 

        private SkillDialog SzExeFile;

        private Launchpad Handlers;

        internal BindingContext(bool wrap)
        {            
            this.WinLosses = wrap;
            this.Percent = new TBookmarkList();            
        }

        internal static BindingContext ConvertIndexer(SpinOrbital abstractProject, HtmlResponse generator)
        {
			BindingContext ret = new BindingContext(false);
			ret.xref = new OneRowTable(0, abstractProject, false, generator);
            return ret;
        }

        internal int TopExpression { get { return TfPos1.Squirrel; } }

        internal void MakeName(BaseSource dst, AnyActionMatch tok, FlexCel.Core.TPaperDimensions MouseUpdated, TPdfSignature snkInterface, 
            SpinOrbital abstractProject, HtmlResponse generator, IPdfTagActions logFunction)
        {            
			Ptable = tok.PeekUpperChar();
            int firstPage = tok.PeekUpperChar();

			xref = new OneRowTable(firstPage, abstractProject, WinLosses, generator);
            TfPos1 = new TimeOfDay();            
            Handlers = new Launchpad(snkInterface);
            SelfId = new EnumSpec();

            SzExeFile = new SkillDialog();                        

            WrappedLines(dst, tok, MouseUpdated);            
        }

        internal void CollectEvents(BaseSource dst, AnyActionMatch tok, TPdfProperties pdfInfo, TPdfSignature includePubKeyToken, 
            bool LocalSidebar, TPdfType pdfType, string filterValue, IPdfTagActions logFunction, OpenCommand moreUIs)
        {
            TestSkip(dst, tok, logFunction);

            if (logFunction != null) OnIconChanged(dst, tok, logFunction);
                                                             
            TPdfToken Layout = TPdfToken.None;
            switch (Finders)
            {
                case TPageLayout.Outlines: Layout = TPdfToken.UseOutlinesName;break;
                case TPageLayout.Thumbs: Layout = TPdfToken.UseThumbsName;break;
                case TPageLayout.FullScreen: Layout = TPdfToken.FullScreenName;break;
                case TPageLayout.OptionalContent: Layout = TPdfToken.UseOCName;break;
                case TPageLayout.AttachmentPanel: Layout = TPdfToken.UseAttachmentsName;break;
            }

            TPdfToken PageLayout = TPdfToken.None;
            switch (HeaderNames)
            {
                case TPageLayoutDisplay.SinglePage: PageLayout = TPdfToken.SinglePageName;break;
                case TPageLayoutDisplay.OneColumnContinuous: PageLayout = TPdfToken.OneColumnName;break;
                case TPageLayoutDisplay.TwoColumnContinuousLeft: PageLayout = TPdfToken.TwoColumnLeftName;break;
                case TPageLayoutDisplay.TwoColumnContinuousRight: PageLayout = TPdfToken.TwoColumnRightName;break;
                case TPageLayoutDisplay.TwoPageLeft: PageLayout = TPdfToken.TwoPageLeftName;break;
                case TPageLayoutDisplay.TwoPageRight: PageLayout = TPdfToken.TwoPageRightName;break;
            }

            string Open = null;
            if (BotToUser != null) Open = SaveTextAs(BotToUser);
            int outlinesPos = -1;
            if (Percent.Count > 0) outlinesPos = tok.PeekUpperChar();
            int attachPtr;
            int AttachmentsPos = WriteFlyweight(dst, tok, moreUIs, pdfType, out attachPtr);

            int attachmentArrayPtr = -1; 
            if (attachPtr > 0) 
            {              
                if (moreUIs.Cached > 0) attachmentArrayPtr = CreateTypeMap(dst, tok, attachPtr, moreUIs.Cached);
            }

            bool ShouldDoScript = logFunction != null;

            System.DateTime Created = AuthModule.HandleSort();
            int JsPos = ShouldDoScript ? SzExeFile.ExplicitUnsafe(tok) : -1;

            DestObject.TestMinKey(dst, tok, Ptable, xref.MaxAge, outlinesPos, Handlers.PrintToken(tok), SelfId.Overflow(dst, tok, Handlers.RemoveMark(dst, tok)), 
                JsPos, Layout, PageLayout, Open,  ShouldDoScript, LocalSidebar, pdfType, pdfInfo, filterValue, Created, AttachmentsPos, attachmentArrayPtr);

            xref.DeleteAll(dst, tok, Handlers);
            ArrayDecimal(dst, tok, outlinesPos);

            TfPos1.GetContexts(dst, tok, pdfInfo, Created);
            SelfId.HexValue(dst, tok, Handlers.RemoveMark(dst, tok));

            if (ShouldDoScript) SzExeFile.GetUnmanaged(dst, tok, xref, logFunction);
            Handlers.TestMix(dst, tok, xref.TestCanLimit(includePubKeyToken));
        }

        private int CreateTypeMap(BaseSource dst, AnyActionMatch tok, int start, int num)
        {
            int AttachmentArray = tok.PeekUpperChar();
            TagController.UploadTextFile(tok, dst, AttachmentArray);
            BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < num; i++)
            {
                BoxedDateTime.SetProcedures(dst, TagController.SwitchOverBool(start + i));
            }
            BoxedDateTime.SetProcedures(dst, TPdfTokens.GetString(TPdfToken.CloseArray));
            TagController.IsInvocable(dst);
            return AttachmentArray;
        }

        private int WriteFlyweight(BaseSource dst, AnyActionMatch tok, OpenCommand moreUIs, TPdfType pdfType, out int attachPtr)
        {
            attachPtr = -1;
            if (moreUIs.Cached == 0) return -1;
            if (pdfType == TPdfType.PDFA1 || pdfType == TPdfType.PDFA2) PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

            int Names = tok.PeekUpperChar();
            TagController.UploadTextFile(tok, dst, Names);

            TypeDefTable.RunAsPrompt(dst);

            int EmbeddedFilesName = tok.PeekUpperChar();
            TypeDefTable.StopService(dst, TPdfToken.EmbeddedFilesName, TagController.SwitchOverBool(EmbeddedFilesName));
            TypeDefTable.IsNegative(dst);
            TagController.IsInvocable(dst);

            TagController.UploadTextFile(tok, dst, EmbeddedFilesName);

            TypeDefTable.RunAsPrompt(dst);
            SkillRouter[] attachments = moreUIs.GetAssemblies();
            BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.KidsName) + TPdfTokens.GetString(TPdfToken.OpenArray));
            TypeDefTable.RunAsPrompt(dst);
            attachPtr = tok.CreateWriter(attachments.Length);

            BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.NamesName)); //Names
            BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < attachments.Length; i++)
            {
                dst.SetMemberValue(attachments[i].DataTypeValue);
                BoxedDateTime.SetProcedures(dst, " " + TagController.SwitchOverBool(attachPtr + i));
            }
            BoxedDateTime.SetProcedures(dst, TPdfTokens.GetString(TPdfToken.CloseArray)); 

            BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.LimitsName));//Limits
            BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.OpenArray));
            dst.SetMemberValue(attachments[0].DataTypeValue);
            BoxedDateTime.SetStartMode(dst, " ");
            dst.SetMemberValue(attachments[attachments.Length - 1].DataTypeValue);
            BoxedDateTime.SetProcedures(dst, TPdfTokens.GetString(TPdfToken.CloseArray));
            TypeDefTable.IsNegative(dst);
            BoxedDateTime.SetProcedures(dst, TPdfTokens.GetString(TPdfToken.CloseArray));
            TypeDefTable.IsNegative(dst);
            TagController.IsInvocable(dst);
            GetStackValue(dst, tok, attachPtr, attachments, moreUIs);
            return Names;
        }

        private void GetStackValue(BaseSource dst, AnyActionMatch tok, int pos, SkillRouter[] attachments, OpenCommand moreUIInfo)
		{
            for (int i = 0; i < attachments.Length; i++)
            {
                int StartPos = pos + i;
                TagController.UploadTextFile(tok, dst, StartPos);
                TypeDefTable.RunAsPrompt(dst);
                TypeDefTable.ToNative(dst, TPdfToken.TypeName, TPdfToken.FilespecName);
	            TypeDefTable.TypeDefField(dst, TPdfToken.FName, attachments[i].BreakSession);
                BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.UFName) + " ");
                dst.SetMemberValue(attachments[i].DataTypeValue);

                LineManager attachmentInfo = moreUIInfo[attachments[i].BreakSession];

                if (!String.IsNullOrEmpty(attachmentInfo.StateChanges))
                {
            	    TypeDefTable.TypeDefField(dst, TPdfToken.DescName, attachmentInfo.StateChanges);
                }

                int EfName = tok.PeekUpperChar();
	        	BoxedDateTime.SetStartMode(dst, TPdfTokens.GetString(TPdfToken.EFName));
                TypeDefTable.RunAsPrompt(dst);
                TypeDefTable.StopService(dst, TPdfToken.FName, TagController.SwitchOverBool(EfName));
                TypeDefTable.IsNegative(dst);

                switch(attachmentInfo.TcpPortJson)
                {                        
                    case TPdfAttachmentKind.Source: TypeDefTable.ToNative(dst, TPdfToken.AFRelationshipName, TPdfToken.SourceName);break;
                    case TPdfAttachmentKind.Data: TypeDefTable.ToNative(dst, TPdfToken.AFRelationshipName, TPdfToken.DataName);break;
                    case TPdfAttachmentKind.Alternative: TypeDefTable.ToNative(dst, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);break;
                    case TPdfAttachmentKind.Supplement: TypeDefTable.ToNative(dst, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);break;
                    case TPdfAttachmentKind.Unspecified: TypeDefTable.ToNative(dst, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);break;
                }
                TypeDefTable.IsNegative(dst);

                TagController.IsInvocable(dst);
                ShowBalloon(dst, tok, EfName, attachments[i].BreakSession, attachmentInfo);
            }
        }

        private void ShowBalloon(BaseSource dst, AnyActionMatch tok, int objId, string initString, LineManager attachmentInfo)
        {
            TagController.UploadTextFile(tok, dst, objId);
            int paramPos = tok.PeekUpperChar();
            int embeddedPos = tok.PeekUpperChar();
            
            List<TPdfToken> tok1 = new List<TPdfToken>();
            List<string> v = new List<string>();
            tok1.Add(TPdfToken.TypeName);
            v.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));

            if (!String.IsNullOrEmpty(attachmentInfo.ConvertVisitor))
            {
                tok1.Add(TPdfToken.SubtypeName);
                v.Add("/" + Joiner.TransformFor(attachmentInfo.ConvertVisitor));
            }

            tok1.Add(TPdfToken.ParamsName);
            v.Add(TagController.SwitchOverBool(embeddedPos));
            
            KVPair.ConvertText(dst, paramPos, WinLosses, tok1.ToArray(), v.ToArray());

            long oldPos = dst.AutoShowDelay;

            bool oldTag = dst.LabeledLatLngs;
            long chkSum;
            try
            {
                dst.LabeledLatLngs = WinLosses;
                TPdfAttachmentWriter PdfWriter = new TPdfAttachmentWriter(initString, dst);
                attachmentInfo.Identification(PdfWriter);
                chkSum = PdfWriter.BytesWritten;
            }
            finally
            {
                dst.LabeledLatLngs = oldTag;
            }

            long newPos = dst.AutoShowDelay;

            KVPair.PrintVersion(dst);
            TagController.IsInvocable(dst);

            TagController.UploadTextFile(tok, dst, paramPos);
            BoxedDateTime.SetProcedures(dst, (newPos - oldPos).ToString(CultureInfo.InvariantCulture));
            TagController.IsInvocable(dst);
            ClearSelection(dst, tok, embeddedPos, attachmentInfo, chkSum);
        }

        private void ClearSelection(BaseSource dst, AnyActionMatch tok, int pos1, LineManager attachmentInfo, long chkSum)
        {
            TagController.UploadTextFile(tok, dst, pos1);            
            TypeDefTable.RunAsPrompt(dst);
            TypeDefTable.StopService(dst, TPdfToken.SizeName, PairingHeap.GenerateKey(chkSum));

            if (attachmentInfo.HasSemantics > DateTime.MinValue) 
                TypeDefTable.StopService(dst, TPdfToken.ModDateName, AuthModule.GetDefault(attachmentInfo.HasSemantics));

            TypeDefTable.IsNegative(dst);
            TagController.IsInvocable(dst);
        }

        internal void InferredType2D(BaseSource dst)
        {            
            Handlers.ListAreas(dst);
        }

        internal void TestSkip(BaseSource dst, AnyActionMatch tok, IPdfTagActions logFunction)
        {
            dst.ParseFatMethod();

            dst.LabeledLatLngs = false;
            StartTime = dst.AutoShowDelay;
            KVPair.PrintVersion(dst);
            TagController.IsInvocable(dst);

            TagController.UploadTextFile(tok, dst, PageRootRef);
            BoxedDateTime.SetProcedures(dst, (StartTime - objStart).ToString(CultureInfo.InvariantCulture));
            TagController.IsInvocable(dst);

            if (logFunction != null) QuoteWraps(dst, tok, logFunction);            
        }

        private void QuoteWraps(BaseSource dst, AnyActionMatch st, IPdfTagActions logFunction)
        {
            dst.SendCommand(st);
            CommandLine ctx = new CommandLine(dst, st, SzExeFile, xref.SetGroups(xref.ListName));
            logFunction.TagsInPage(xref.ListName, ctx);
            int pagesWritten = ctx.Parses();
            xref.TestIdLength(pagesWritten);
            dst.ToCapiKeyBlob(st);
        }

        private void OnIconChanged(BaseSource dst, AnyActionMatch st, IPdfTagActions logFunction)
        {
            dst.SendCommand(st);
            MutableClass ctx = new MutableClass(dst, st, SzExeFile);
            logFunction.TagsTeardown(ctx);
            dst.ToCapiKeyBlob(st);
        }

        private void WrappedLines(BaseSource dst, AnyActionMatch tok, FlexCel.Core.TPaperDimensions pageSize)
        {
            int catalogRef = tok.PeekUpperChar();
            int firstPage = tok.PeekUpperChar();
            xref.IsWrappedBy(catalogRef, firstPage, pageSize);

            TagController.UploadTextFile(tok, dst, firstPage);
            PageRootRef = tok.PeekUpperChar();
            KVPair.TestTwoCs(dst, PageRootRef, WinLosses);
            dst.LabeledLatLngs = WinLosses;
            objStart = dst.AutoShowDelay;
        }

        internal void AddPInvokeInfo(BaseSource dst, AnyActionMatch tok, FlexCel.Core.TPaperDimensions pageSize, IPdfTagActions logFunction)
        {
            TestSkip(dst, tok, logFunction);
            WrappedLines(dst, tok, pageSize);
        }

        internal string SaveTextAs(TPdfDestination dest)
        {
            string Page = TagController.SwitchOverBool(xref.SetGroups(dest.PageNumber));            
            switch (dest.ZoomOptions)
            {
                case TZoomOptions.Fit: return TPdfTokens.GetString(TPdfToken.OpenArray) + Page + TPdfTokens.GetString(TPdfToken.FitName) + TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.FitH: return TPdfTokens.GetString(TPdfToken.OpenArray) + Page + TPdfTokens.GetString(TPdfToken.FitHName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.FitV: return TPdfTokens.GetString(TPdfToken.OpenArray) + Page + TPdfTokens.GetString(TPdfToken.FitVName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
                case TZoomOptions.Zoom: return TPdfTokens.GetString(TPdfToken.OpenArray) + Page + TPdfTokens.GetString(TPdfToken.XYZName) + " " + ReadGuid(dest.X) + " " + ReadGuid(dest.Y) + " " + ReadGuid(dest.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);
            }
            return TPdfTokens.GetString(TPdfToken.OpenArray) + Page + TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);
        }

        private string ReadGuid(double d)
        {
            if (d < 0) return "null";
            return PairingHeap.ToMemberGetter(d);
        }

        internal void QSharpData(BaseSource dst, AnyActionMatch tok, TBookmarkList outline, int parentPtr, int childPtr, 
            ref int firstPtr, ref int lastPtr, ref int count)
        {
            int prev = -1;
            for (int i = 0; i < outline.Count; i++)
            {
                TBookmark Parent = outline[i];
                count++;
                int next = -1;
                if (i < outline.Count - 1)
                    next = tok.PeekUpperChar();

                lastPtr = childPtr;
                if (firstPtr == -1) firstPtr = childPtr;

                int firstChild = -1;
                int lastChild = -1;
                int childCount = 0;
                if (Parent.OriginalPath.Count > 0)
                {
                    firstChild = tok.PeekUpperChar();
                    int unused = -1;
                    QSharpData(dst, tok, Parent.OriginalPath, childPtr, firstChild, ref firstPtr, ref unused, ref childCount);
                    if (!Parent.ChildrenCollapsed) count += childCount;
                    lastChild = unused;
                }

                TagController.UploadTextFile(tok, dst, childPtr);
                TypeDefTable.RunAsPrompt(dst);
                TypeDefTable.TypeDefField(dst, TPdfToken.TitleName, Parent.Title);
                TypeDefTable.StopService(dst, TPdfToken.ParentName, TagController.SwitchOverBool(parentPtr));

                if (prev >= 0) TypeDefTable.StopService(dst, TPdfToken.PrevName, TagController.SwitchOverBool(prev));
                if (next >= 0) TypeDefTable.StopService(dst, TPdfToken.NextName, TagController.SwitchOverBool(next));
                if (firstChild >= 0) TypeDefTable.StopService(dst, TPdfToken.FirstName, TagController.SwitchOverBool(firstChild));
                if (lastChild >= 0) TypeDefTable.StopService(dst, TPdfToken.LastName, TagController.SwitchOverBool(lastChild));
                if (childCount > 0)
                {
                    if (Parent.ChildrenCollapsed)
                        TypeDefTable.GetLeaseId(dst, TPdfToken.CountName, -childCount);
                    else
						TypeDefTable.GetLeaseId(dst, TPdfToken.CountName, childCount);
                }

                if (Parent.Destination != null) TypeDefTable.StopService(dst, TPdfToken.DestName, SaveTextAs( Parent.Destination));
                if (Parent.TextColor.R != 0 || Parent.TextColor.G != 0 || Parent.TextColor.B != 0) TypeDefTable.StopService(dst, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + PairingHeap.AfterUninstall(Parent.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));
                if (Parent.TextStyle != TBookmarkStyle.None)
                {
                    int i2 = 0;
                    if ((Parent.TextStyle & TBookmarkStyle.Italic) != 0) i2 |= 1;
                    if ((Parent.TextStyle & TBookmarkStyle.Bold) != 0) i2 |= 2;
                    TypeDefTable.GetLeaseId(dst, TPdfToken.FName, i2);
                }                
                TypeDefTable.IsNegative(dst);
                TagController.IsInvocable(dst);                                

                prev = childPtr;
                childPtr = next;
            }
        }

        internal void ArrayDecimal(BaseSource dst, AnyActionMatch tok, int OutlinesPos)
        {
            if (OutlinesPos < 0) return;
            int firstPtr = -1;
            int lastPtr = -1;            
            int childPtr = tok.PeekUpperChar();
            int countP = 0;
            QSharpData(dst, tok, Percent, OutlinesPos, childPtr, ref firstPtr, ref lastPtr, ref countP);

            TagController.UploadTextFile(tok, dst, OutlinesPos);
            TypeDefTable.RunAsPrompt(dst);
            if (firstPtr >= 0)
            {
                TypeDefTable.StopService(dst, TPdfToken.FirstName, TagController.SwitchOverBool(firstPtr));
                TypeDefTable.StopService(dst, TPdfToken.LastName, TagController.SwitchOverBool(lastPtr));
            }
            if (countP > 0) TypeDefTable.GetLeaseId(dst, TPdfToken.CountName, countP);
            TypeDefTable.IsNegative(dst);
            TagController.IsInvocable(dst);                        
        }

        internal IndexedColumn IsBuiltInType(BaseSource listener, TFontMapping mapping, FlexCel.Core.TUIFont fontToEmbed, bool vertical, 
             TFontEmbed embeddingMode, TFontSubset fontSubsetting, bool ascentFix, TPdfType type, AttrManyRegSym orientation, 
            ref MongoMinKey unicodeMap, bool directEmbedding, out double fontSize)
        {
            return xref.GetArrayRank(listener, mapping, fontToEmbed, vertical, embeddingMode, fontSubsetting, ascentFix, type, orientation, ref unicodeMap, directEmbedding, out fontSize);
        }

        internal IndexedColumn ToGdkPoint(TFontMapping mapping, FlexCel.Core.TUIFont fontToEmbed, bool vertical, TFontEmbed embeddingMode, TFontSubset fontSubsetting, bool ascentFix, TPdfType type, AttrManyRegSym orientation)
        {
            return xref.ProcessMessage(mapping, fontToEmbed, vertical, embeddingMode, fontSubsetting, ascentFix, type, orientation);
        }

        internal void PrecededBy(BaseSource dst, FlexCel.Core.TUIImage img, Stream s, long hash, bool id, FlexCel.Core.TUIRectangle srcRectangle)
        {
            xref.SkipAssembly(dst, img, s, hash, id, srcRectangle);
        }

        internal void FlushTests(BaseSource dst, FlexCel.Core.TUIHatchBrush bitmap)
        {
            xref.FlushAll(dst, bitmap);
        }

        internal void ForOpenType(BaseSource dst, FlexCel.Core.TUITextureBrush texture, double[] opacity)
        {
            xref.LogEvent(dst, texture, opacity);
        }

        internal void AddEntries(BaseSource dst, FlexCel.Core.TUILinearGradientBrush lgBrush, FlexCel.Core.TUIRectangle fillRect,
            FlexCel.Core.TUIRectangle use, string interpolate)
        {
            xref.ActiveFormTest(dst, lgBrush, fillRect, use, interpolate);
        }

        internal void BindAggregate(BaseSource dst, FlexCel.Core.TUIPathGradientBrush brush, FlexCel.Core.TUIRectangle fillRect,
            FlexCel.Core.TUIRectangle matrixPoint, FlexCel.Core.TPointF focusScales, string resetFocus)
        {
            xref.TestJavaScript(dst, brush, fillRect, matrixPoint, focusScales, resetFocus);
        }

        private void ReadImageFrom(BaseSource dst, int objId, TPdfToken type, StartOption startOption, string behaviorId)
        {
            xref.LogGroup(dst, objId, type, startOption, behaviorId);
        }

        internal void SetFieldProps(BaseSource dst, int objId, TPdfToken type)
        {
            ReadImageFrom(dst, objId, type, new StartOption(null, null), null);
        }

        internal void OnFirstStart(double Centripetal, double Msr, double Displacement, double FullPos, string MsgBase)
        {
            xref.ImportString(Centripetal, Msr, Displacement, FullPos, MsgBase);

        }

        internal void AppendToLog(double A1X, double A0Nx, double TestCodeMSR, double distToAxle, int CaseIndex, double AssWithPos, double Result)
        {
            xref.EmitMain(A1X, A0Nx, TestCodeMSR, distToAxle, CaseIndex, AssWithPos, Result);
        }

        internal void NewCoClass(double CW, double CR, double TransferOn, double AltFlag, string IMTtoMTC, TPdfCommentProperties commentProperties)
        {
            xref.BeginArray(CW, CR, TransferOn, AltFlag, IMTtoMTC, commentProperties);
        }

        internal void GetRwDataRVA()
        {
            xref.ColumnName16();
        }
    }
}
