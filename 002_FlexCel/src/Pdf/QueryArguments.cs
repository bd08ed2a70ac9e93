/*
 * Holds document-wide state for PDF output and writes the objects that belong to the whole
 * document rather than to one page. AcquireContext must run first: it reserves object numbers,
 * builds the helper objects and opens the first stream through ForwardReply. SortChildren closes
 * the open stream with GetFloatValue and opens the next one. GetLocation closes the last stream,
 * then writes the layout, destination, attachment name tree, bookmark outline and the remaining
 * helper objects. Most other members pass their arguments straight to the BooksService held in
 * TheHttpRequest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Contains variables needed by the document to persist into the file.
	/// </summary>
	internal class QueryArguments: DocProto
	{
		#region Private Members
		/// <summary>
		/// Object number reserved in ForwardReply; GetFloatValue later writes the byte length of
		/// the stream opened there as the body of this object.
		/// </summary>
		private int FooBar;
		
		/// <summary>
		/// Flag given at construction; it is applied to NodeView while a stream is open and is
		/// passed to BooksService, IoCConstruct and TestDropDups.
		/// </summary>
		bool Before;
		/// <summary>
		/// Output position (Partitions) taken right after ForwardReply opens a stream;
		/// GetFloatValue subtracts it from the end position.
		/// </summary>
		long Cres3;
		/// <summary>
		/// Top-level bookmarks; when the list is empty, GetLocation reserves no outline object and
		/// ColorLiterals writes nothing.
		/// </summary>
		internal TBookmarkList ThrowException = new TBookmarkList();

		/// <summary>
		/// These three are read only by GetLocation; a null TheFilter means no destination string
		/// is built.
		/// </summary>
		internal TPageLayout WorkProfile; 
		internal TPageLayoutDisplay NegativeOne;
		internal TPdfDestination TheFilter;

		/// <summary>
		/// First number reserved in AcquireContext, later handed to FnExpr.TestSaveC; it stays 0
		/// until AcquireContext runs.
		/// </summary>
		internal int AclWrite = 0;

		/// <summary>
		/// Output position where the open stream ended, captured in GetFloatValue.
		/// </summary>
		private long Optimize;
		/// <summary>
		/// The helpers below stay null until AcquireContext creates them; TestBackground creates
		/// only TheHttpRequest.
		/// </summary>
		private BooksService TheHttpRequest;
		private Genders Hidden;
		private RepositoryStub HasSetter;
		private ScriptResult Newest;
		private MarkerBookmark XmlData;
		#endregion

		/// <summary>
		/// Only stores the flag; the instance cannot write anything until AcquireContext has
		/// created the helpers.
		/// </summary>
		internal QueryArguments(bool WriteLineImpl)
			: base()
		{
			Before = WriteLineImpl;
		}

		#region Internals
		/// <summary>
		/// Builds an instance with the flag off and only TheHttpRequest set, passing 0 where
		/// AcquireContext would pass a reserved number; every other helper stays null.
		/// </summary>
		internal static QueryArguments TestBackground(string OrderOfLoading, Wireup Writers)
		{
			return new QueryArguments(false) { TheHttpRequest = new BooksService(0, OrderOfLoading, false, Writers), };
		}

		/// <summary>
		/// Reads from the Genders object that AcquireContext creates, so it needs that call first.
		/// </summary>
		internal int CanAdd
		{
			get { return Hidden.ReadDeferred; }
		}

		/// <summary>
		/// Must be the first writing call. It reserves two numbers in order, keeping the first in
		/// AclWrite and giving the second to BooksService, then creates the helpers and lets
		/// ForwardReply open the first stream; changing the order changes which numbers these
		/// objects receive.
		/// </summary>
		internal void AcquireContext(LeafVFTPath StartColor, ChunkedCons ExtraParsers, TPaperDimensions IsExpando, TPdfSignature ReaderType, string StoreColor, Wireup DefaultCursor, IPdfTagActions RelatedSymbols)
		{
			AclWrite = ExtraParsers.GetNestedType();
			int NameColor = ExtraParsers.GetNestedType();

			TheHttpRequest = new BooksService(NameColor, StoreColor, Before, DefaultCursor);
			Hidden = new Genders();
			XmlData = new MarkerBookmark(ReaderType);
			HasSetter = new RepositoryStub();
			Newest = new ScriptResult();

			ForwardReply(StartColor, ExtraParsers, IsExpando);
		}
		#endregion

		internal void GetLocation(LeafVFTPath SelectedThread, ChunkedCons MappedId, TPdfProperties ExceptionText, TPdfSignature AllowDropOrder, bool ResultUrl, TPdfType ErrorSubcode, string ChildPopup, IPdfTagActions IsDead, RequestStream OAuthTokens)
		{
			//Object count must be the first object, but we do not know how many XRefs we will have until later.
			GetFloatValue(SelectedThread, MappedId, IsDead); //This ALWAYS goes first

			// Tag actions are applied only after the last stream has been closed above.
			if (IsDead != null)
			{
				AddLeft(SelectedThread, MappedId, IsDead);
			}

			TPdfToken pageLayout = TPdfToken.None;
			switch (WorkProfile)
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
					pageLayout = TPdfToken.None;
					break;
			}

			// This switch has no default, so unlisted display values leave the token as None.
			TPdfToken pageLayoutDisplay = TPdfToken.None;
			switch (NegativeOne)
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
			}

			string destinationXYZ = null;
			if (TheFilter != null) destinationXYZ = Quantize(TheFilter);


			// -1 means there is no outline; ColorLiterals then returns without writing.
			int allBookmarksP = -1;
			if (ThrowException.Count > 0) allBookmarksP = MappedId.GetNestedType();

			// CreateTypeList returns the embedded files table object or -1, and sets numTypeListP
			// to the number of the first file specification object, or -1 when there are none.
			int numTypeListP;
			int embeddedFilesP = CreateTypeList(SelectedThread, MappedId, OAuthTokens, ErrorSubcode, out numTypeListP); 

			// AddFirst then writes one array object that references every file specification.
			int xValuesP = -1;
			if (numTypeListP > 0 && OAuthTokens.CustomProperty > 0) 
				xValuesP = AddFirst(SelectedThread, MappedId, numTypeListP, OAuthTokens.CustomProperty);

			bool writingBookmarks = (IsDead != null);
			// The date is taken once so that TestSaveC and GetMantissa write the same save time.
			DateTime saveDate = WriteMode.TestEndOfFile();
			int tagsP = writingBookmarks ? Newest.ApplyWrappers(MappedId) : -1;

			// Arguments are evaluated left to right, so VariablesTest1, DependsOnMsmq and
			// UpdateAnchors all run before TestSaveC itself.
			FnExpr.TestSaveC(SelectedThread, MappedId, AclWrite, TheHttpRequest.TheEncoders, allBookmarksP, XmlData.VariablesTest1(MappedId), 
				HasSetter.UpdateAnchors(SelectedThread, MappedId, XmlData.DependsOnMsmq(SelectedThread, MappedId)), tagsP, pageLayout, pageLayoutDisplay, 
				destinationXYZ, writingBookmarks, ResultUrl, ErrorSubcode, ExceptionText, ChildPopup, saveDate, embeddedFilesP, xValuesP);

			// From here the remaining objects are written: the BooksService data, the outline, the
			// Genders object with the same save date, and then the other helpers.
			TheHttpRequest.EmitExposers(SelectedThread, MappedId, XmlData);

			ColorLiterals(SelectedThread, MappedId, allBookmarksP);
			Hidden.GetMantissa(SelectedThread, MappedId, ExceptionText, saveDate);

			HasSetter.TestMySql109(SelectedThread, MappedId, XmlData.DependsOnMsmq(SelectedThread, MappedId));

			if (writingBookmarks) Newest.SetTagCache(SelectedThread, MappedId, TheHttpRequest, IsDead);

			XmlData.TestDBRef(SelectedThread, MappedId, TheHttpRequest.NewArray(AllowDropOrder));
		}
		#region Save
		/// <summary>
		/// Writes object starP as an array of PaymentId references to consecutive objects starting
		/// at Extent, and returns starP; for example, Extent 40 and PaymentId 3 give references to
		/// objects 40, 41 and 42.
		/// </summary>
		private int AddFirst(LeafVFTPath NameComparer, ChunkedCons RotationY, int Extent, int PaymentId)
		{
			int starP = RotationY.GetNestedType();
			PortableServer.SetHeader(RotationY, NameComparer, starP);
			ImportExpr.AddAssemblies(NameComparer, TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < PaymentId; i++)
			{
				ImportExpr.AnimateShow(NameComparer, "" + PortableServer.Unprotect(Extent + i));
			}

			ImportExpr.AnimateShow(NameComparer, TPdfTokens.GetString(TPdfToken.CloseArray));
			PortableServer.TryStart(NameComparer);
			return starP;
		}
		#region Attachments

		/// <summary>
		/// Returns -1 with CreationTime -1 when FormatterType has no attachments, and throws for
		/// PDF/A-1 and PDF/A-2. Otherwise it writes the table object with an EmbeddedFiles
		/// reference, then the names object: a Kids array holding one inline dictionary whose Names
		/// array pairs each entry's Sources value with its file specification reference, and whose
		/// Limits hold the first and last entries. IsDelimiter then writes every file
		/// specification, and the table number is returned.
		/// </summary>
		private int CreateTypeList(LeafVFTPath BarValue2, ChunkedCons AutoHideSize, RequestStream FormatterType, TPdfType Replacement, out int CreationTime)
		{
			CreationTime = -1;
			if (FormatterType.CustomProperty == 0) return -1; //no ebmedded files

			if (Replacement == TPdfType.PDFA1 || Replacement == TPdfType.PDFA2)
			{
				//Other files are allowed in free space in pdf/a2, but we would need to specify
				//a FileName dictionary to reach them. This needs more paying atention
				PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);
			}

			int tableP = AutoHideSize.GetNestedType(); //Embedded file table.
			PortableServer.SetHeader(AutoHideSize, BarValue2, tableP);

			PolicyServer.IsLower(BarValue2); //We will not compress this dictionary.
			// This number is reserved before it is written so that the table object can already
			// refer to it.
			int namesTableP = AutoHideSize.GetNestedType();
			PolicyServer.EnterIdle(BarValue2, TPdfToken.EmbeddedFilesName, PortableServer.Unprotect(namesTableP));

			PolicyServer.SendAll(BarValue2);
			PortableServer.TryStart(BarValue2);

			PortableServer.SetHeader(AutoHideSize, BarValue2, namesTableP);
			PolicyServer.IsLower(BarValue2); //Never compress this dictionary.

			Content[] att = FormatterType.Route6();
			ImportExpr.AddAssemblies(BarValue2, TPdfTokens.GetString(TPdfToken.KidsName) + TPdfTokens.GetString(TPdfToken.OpenArray));

			PolicyServer.IsLower(BarValue2); //Not compress array.

			// Reserves one number per attachment; IsDelimiter addresses attachment i as
			// CreationTime + i, so the block is used as consecutive numbers.
			CreationTime = AutoHideSize.PushAllWrapped(att.Length);

			ImportExpr.AddAssemblies(BarValue2, TPdfTokens.GetString(TPdfToken.NamesName));
			ImportExpr.AddAssemblies(BarValue2, TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < att.Length; i++)
			{
				BarValue2.Benefits(att[i].Sources);
				ImportExpr.AnimateShow(BarValue2, " " + PortableServer.Unprotect(CreationTime + i));
			}
			ImportExpr.AnimateShow(BarValue2, TPdfTokens.GetString(TPdfToken.CloseArray));

			ImportExpr.AddAssemblies(BarValue2, TPdfTokens.GetString(TPdfToken.LimitsName));
			ImportExpr.AddAssemblies(BarValue2, TPdfTokens.GetString(TPdfToken.OpenArray));
			// Limits uses the first and last entries of att in the order Route6 returned them, so
			// att must not be empty at this point.
			BarValue2.Benefits(att[0].Sources);
			ImportExpr.AddAssemblies(BarValue2, " ");
			BarValue2.Benefits(att[att.Length - 1].Sources);
			ImportExpr.AnimateShow(BarValue2, TPdfTokens.GetString(TPdfToken.CloseArray));

			// The first SendAll closes the inline kid dictionary, the next array close ends Kids,
			// and the second SendAll closes the names dictionary.
			PolicyServer.SendAll(BarValue2);

			ImportExpr.AnimateShow(BarValue2, TPdfTokens.GetString(TPdfToken.CloseArray));

			PolicyServer.SendAll(BarValue2);
			PortableServer.TryStart(BarValue2);

			IsDelimiter(BarValue2, AutoHideSize, CreationTime, att, FormatterType);

			return tableP;
		}

		/// <summary>
		/// Writes one file specification object per attachment, numbered NumPages + i. The
		/// attachment data is looked up in IsResuming by the IsEnabled key. A Desc entry is added
		/// only when GroupPopup is non-empty, and an AFRelationship entry only for the five listed
		/// kinds. PutPageImpl then writes the embedded file object that the EF dictionary
		/// references.
		/// </summary>
		private void IsDelimiter(LeafVFTPath AdditionalInfo, ChunkedCons BrushWidth, int NumPages, Content[] MarkMap, RequestStream IsResuming)
		{
			for (int i = 0; i < MarkMap.Length; i++)
			{
				int thisAttachmentP = NumPages + i;
				PortableServer.SetHeader(BrushWidth, AdditionalInfo, thisAttachmentP);

				PolicyServer.IsLower(AdditionalInfo); //Not compress this dictionary.
				PolicyServer.CreateFrom(AdditionalInfo, TPdfToken.TypeName, TPdfToken.FilespecName);

				PolicyServer.IsBaseType(AdditionalInfo, TPdfToken.FName, MarkMap[i].IsEnabled);
				ImportExpr.AddAssemblies(AdditionalInfo, TPdfTokens.GetString(TPdfToken.UFName) + " ");
				AdditionalInfo.Benefits(MarkMap[i].Sources);

				SurfaceDiff att = IsResuming[MarkMap[i].IsEnabled];

				if (!string.IsNullOrEmpty(att.GroupPopup)) PolicyServer.IsBaseType(AdditionalInfo, TPdfToken.DescName, att.GroupPopup);

				int acrobatBugP = BrushWidth.GetNestedType(); //This has to be an indirect reference to work with acrobat. If not nothing will be displayed on acrobat 8 or 9

				ImportExpr.AddAssemblies(AdditionalInfo, TPdfTokens.GetString(TPdfToken.EFName));
				PolicyServer.IsLower(AdditionalInfo); //Never compress this dictionary.
				PolicyServer.EnterIdle(AdditionalInfo, TPdfToken.FName, PortableServer.Unprotect(acrobatBugP));
				PolicyServer.SendAll(AdditionalInfo);


				// Any other kind writes no AFRelationship entry.
				switch (att.UniqueChains)
				{
					case TPdfAttachmentKind.Source:
						PolicyServer.CreateFrom(AdditionalInfo, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
						break;
					case TPdfAttachmentKind.Data:
						PolicyServer.CreateFrom(AdditionalInfo, TPdfToken.AFRelationshipName, TPdfToken.DataName);
						break;
					case TPdfAttachmentKind.Alternative:
						PolicyServer.CreateFrom(AdditionalInfo, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
						break;
					case TPdfAttachmentKind.Supplement:
						PolicyServer.CreateFrom(AdditionalInfo, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
						break;
					case TPdfAttachmentKind.Unspecified:
						PolicyServer.CreateFrom(AdditionalInfo, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
						break;
					default:
						break;
				}

				PolicyServer.SendAll(AdditionalInfo);
				PortableServer.TryStart(AdditionalInfo);
				// This is called after TryStart has ended the file specification, because
				// PutPageImpl starts its own object with SetHeader.
				PutPageImpl(AdditionalInfo, BrushWidth, acrobatBugP, MarkMap[i].IsEnabled, att);
			}
		}

		/// <summary>
		/// Writes the embedded file stream as object ImplClassName, then the byte span it took as
		/// object refStreamP, then the Params dictionary as object paramsP through SetCondition.
		/// </summary>
		private void PutPageImpl(LeafVFTPath IntProperty2, ChunkedCons XmlNamespace, int ImplClassName, string CurrentResults, SurfaceDiff CorArrayValue)
		{
			PortableServer.SetHeader(XmlNamespace, IntProperty2, ImplClassName);
			int refStreamP = XmlNamespace.GetNestedType(); //file itself
			int paramsP = XmlNamespace.GetNestedType(); //data to put in refStream and paramsP


            // Parallel lists: entry k of lst is a key and entry k of lstValue is its value, so
            // both must grow together.
            List<TPdfToken> lst = new List<TPdfToken>();
            List<string> lstValue = new List<string>();

		    lst.Add(TPdfToken.TypeName);
            lstValue.Add(TPdfTokens.GetString(TPdfToken.EmbeddedFileName));

			// The Subtype entry is added only when TableName is set.
			if (!string.IsNullOrEmpty(CorArrayValue.TableName))
			{
                lst.Add(TPdfToken.SubtypeName);
                lstValue.Add("/" + SqlQuery.DestroyIcon(CorArrayValue.TableName)); //Don't localize
			}
            lst.Add(TPdfToken.ParamsName);
            lstValue.Add(PortableServer.Unprotect(paramsP));

            SetupFixture.TestDropDups(IntProperty2, refStreamP, Before, lst.ToArray(), lstValue.ToArray());

			// The positions before and after the data give the stored length; for example, 1000
			// and 1850 write 850 into refStreamP.
			long filesStart = IntProperty2.Partitions;
			bool setting = IntProperty2.NodeView;
			long fileLength;
			// NodeView is switched to Before only while the attachment is written, and the finally
			// block restores the caller's value even if the writer throws.
			try
			{
				IntProperty2.NodeView = Before;
				TPdfAttachmentWriter pw = new TPdfAttachmentWriter(CurrentResults, IntProperty2);
				CorArrayValue.SuspensionHost(pw);
				// fileLength is the writer's own count; SetCondition writes it as Size, separate
				// from the position span written to refStreamP.
				fileLength = pw.BytesWritten;
			}
			finally
			{
				IntProperty2.NodeView = setting;
			}

			long pageEnd = IntProperty2.Partitions;
			SetupFixture.GetEngine(IntProperty2);
			PortableServer.TryStart(IntProperty2); //End object obj

			PortableServer.SetHeader(XmlNamespace, IntProperty2, refStreamP);
			ImportExpr.AnimateShow(IntProperty2, (pageEnd - filesStart).ToString(CultureInfo.InvariantCulture));
			PortableServer.TryStart(IntProperty2); //End object obj

			SetCondition(IntProperty2, XmlNamespace, paramsP, CorArrayValue, fileLength);
		}

		/// <summary>
		/// Writes the Params dictionary as object Millis. Size is always written, and ModDate only
		/// when SizeOfData is later than DateTime.MinValue, so an unset date is left out.
		/// </summary>
		private void SetCondition(LeafVFTPath IsolationLevel, ChunkedCons ExplicitHeight, int Millis, SurfaceDiff Int32Null, long BackContent)
		{
			PortableServer.SetHeader(ExplicitHeight, IsolationLevel, Millis);

			PolicyServer.IsLower(IsolationLevel);
			PolicyServer.EnterIdle(IsolationLevel, TPdfToken.SizeName, BigInt.ActiveBuffer1(BackContent));
			if (Int32Null.SizeOfData > DateTime.MinValue)
			{
				PolicyServer.EnterIdle(IsolationLevel, TPdfToken.ModDateName, WriteMode.AddFault(Int32Null.SizeOfData));
			}
			PolicyServer.SendAll(IsolationLevel);
			PortableServer.TryStart(IsolationLevel);
		}
		#endregion
		#endregion

		#region Helper Methods
		internal void BatchInsert(LeafVFTPath ScrollOffset)
		{
			XmlData.GetRanges(ScrollOffset);
		}
		/// <summary>
		/// Closes the stream that ForwardReply opened. It resets NodeView to false, records the end
		/// position in Optimize, ends the stream and its object, then writes object FooBar holding
		/// Optimize - Cres3; for example, a start of 1000 and an end of 5200 give 4200. When tag
		/// actions are given, GetDbCommand then records them.
		/// </summary>
		internal void GetFloatValue(LeafVFTPath GlobalReadLock, ChunkedCons Somethings, IPdfTagActions IndexValue)
		{
			GlobalReadLock.TestMapRegex();

			GlobalReadLock.NodeView = false;
			Optimize = GlobalReadLock.Partitions;
			SetupFixture.GetEngine(GlobalReadLock);
			PortableServer.TryStart(GlobalReadLock); //Stream temporarily buffers in body stream

			PortableServer.SetHeader(Somethings, GlobalReadLock, FooBar);
			ImportExpr.AnimateShow(GlobalReadLock, (Optimize - Cres3).ToString(CultureInfo.InvariantCulture));
			PortableServer.TryStart(GlobalReadLock); //Need start/end obj because xref may be waiting to write.
			if (IndexValue != null)
			{
				GetDbCommand(GlobalReadLock, Somethings, IndexValue);
			}
		}

		/// <summary>
		/// Between GetSqlDbType and UnloadAssembly, this builds an OpenIdStrings for the number
		/// GetSortMode returns for DeltaSinceLast (the same lookup Quantize uses for page numbers).
		/// It lets the tag actions fill that object and hands the FindBigWord1 result to
		/// ExecuteScalar.
		/// </summary>
		private void GetDbCommand(LeafVFTPath ConnectionType, ChunkedCons Pathname, IPdfTagActions IsAnsiClass)
		{
			ConnectionType.GetSqlDbType(Pathname);
			OpenIdStrings av = new OpenIdStrings(ConnectionType, Pathname, Newest, TheHttpRequest.GetSortMode(TheHttpRequest.DeltaSinceLast));
			IsAnsiClass.TagsInPage(TheHttpRequest.DeltaSinceLast, av);
			int processInfoP = av.FindBigWord1();
			TheHttpRequest.ExecuteScalar(processInfoP);
			ConnectionType.UnloadAssembly(Pathname);
		}

		/// <summary>
		/// Uses the same bracketing as GetDbCommand but gives a TypeParameter to TagsTeardown;
		/// GetLocation calls it once, after the last stream is closed.
		/// </summary>
		private void AddLeft(LeafVFTPath ResourceHash, ChunkedCons PropertyFunc, IPdfTagActions DateTime2)
		{
			ResourceHash.GetSqlDbType(PropertyFunc);
			TypeParameter w = new TypeParameter(ResourceHash, PropertyFunc, Newest);
			DateTime2.TagsTeardown(w);
			ResourceHash.UnloadAssembly(PropertyFunc);
		}

		/// <summary>
		/// Opens the next stream. It reserves two numbers and passes them with the paper size to
		/// AllowAccess, starts object b, reserves FooBar for the length, starts the stream and
		/// stores its start position in Cres3. Object b stays open until GetFloatValue ends it.
		/// </summary>
		private void ForwardReply(LeafVFTPath IsSparse, ChunkedCons OperatorType, TPaperDimensions NameChanged)
		{
			int CacheControl = OperatorType.GetNestedType();
			int b = OperatorType.GetNestedType();

			TheHttpRequest.AllowAccess(CacheControl, b, NameChanged);

			PortableServer.SetHeader(OperatorType, IsSparse, b);
			FooBar = OperatorType.GetNestedType();
			SetupFixture.IoCConstruct(IsSparse, FooBar, Before);
			IsSparse.NodeView = Before;
			Cres3 = IsSparse.Partitions;
		}

		/// <summary>
		/// The order matters: ForwardReply overwrites FooBar and Cres3, and GetFloatValue still
		/// needs their old values to finish the current stream.
		/// </summary>
		internal void SortChildren(LeafVFTPath VaryByType, ChunkedCons MainBus, TPaperDimensions Posted, IPdfTagActions CamelCaseText)
		{
			GetFloatValue(VaryByType, MainBus, CamelCaseText);
			ForwardReply(VaryByType, MainBus, Posted);
		}

		/// <summary>
		/// Builds a destination array string from the page's object reference and the zoom mode.
		/// Fit takes no numbers, FitH and FitV take null, Zoom writes XYZ with X, Y and zoom, and
		/// any other mode writes XYZ with three nulls.
		/// </summary>
		internal string Quantize(TPdfDestination Invoker)
		{
			int pageP = TheHttpRequest.GetSortMode(Invoker.PageNumber);

			string vt = PortableServer.Unprotect(pageP);
			switch (Invoker.ZoomOptions)
			{
				case TZoomOptions.Fit:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + vt + TPdfTokens.GetString(TPdfToken.FitName) + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.FitH:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + vt + TPdfTokens.GetString(TPdfToken.FitHName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.FitV:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + vt + TPdfTokens.GetString(TPdfToken.FitVName) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
				case TZoomOptions.Zoom:
					return TPdfTokens.GetString(TPdfToken.OpenArray) + vt + TPdfTokens.GetString(TPdfToken.XYZName) + " " + AddEnvelope(Invoker.X) + " " + AddEnvelope(Invoker.Y) + " " + AddEnvelope(Invoker.Zoom) + TPdfTokens.GetString(TPdfToken.CloseArray);
				default: //Keep unchanged
					return TPdfTokens.GetString(TPdfToken.OpenArray) + vt + TPdfTokens.GetString(TPdfToken.XYZName) + " null null null" + TPdfTokens.GetString(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// Negative values become null, which leaves that value unchanged when the destination is
		/// used; for example, X -1, Y 700 and zoom 1.5 give null only for X.
		/// </summary>
		private string AddEnvelope(double IsParameter)
		{
			if (IsParameter < 0) return "null";
			return BigInt.Substitute(IsParameter);
		}

		#region Bookmarks
        /// <summary>
        /// Writes one level of bookmarks and recurses into children. PrivateGetter is the number
        /// already reserved for the first item, and LastChangeDate is the parent. AutoSelect
        /// receives the first item's number (set only while it is still -1), MoveLayerUp receives
        /// the last item's number, and AsBsonMaxKey counts the items plus their visible
        /// descendants.
        /// </summary>
        internal void Input7(LeafVFTPath Accept, ChunkedCons Subtract, TBookmarkList Caption, int LastChangeDate, int PrivateGetter, ref int AutoSelect, ref int MoveLayerUp, ref int AsBsonMaxKey)
		{
			int prev = -1;
			for (int i = 0; i < Caption.Count; i++)
			{
				TBookmark bm = Caption[i];
			    AsBsonMaxKey++;

				int nextP = -1;
				// The last sibling reserves nothing, so its nextP stays -1, it gets no Next entry,
				// and the loop ends with nothing left reserved.
				if (i < Caption.Count - 1) nextP = Subtract.GetNestedType();

				MoveLayerUp = PrivateGetter;
				if (AutoSelect == -1) AutoSelect = PrivateGetter;

				int firstP = -1;
				int lastP = -1;
				int childCount = 0;
				// Children are written completely before this item's object starts. An expanded
				// item with 3 leaf children adds 4 to AsBsonMaxKey and writes Count 3; a collapsed
				// one adds 1 and writes Count -3.
				if (bm.TcpClient.Count > 0)
				{
					firstP = Subtract.GetNestedType();
					int lastChildP = -1;
					Input7(Accept, Subtract, bm.TcpClient, PrivateGetter, firstP, ref AutoSelect, ref lastChildP, ref childCount);
					if (!bm.ChildrenCollapsed) AsBsonMaxKey += childCount;
					lastP = lastChildP;
				}

				PortableServer.SetHeader(Subtract, Accept, PrivateGetter);
				PolicyServer.IsLower(Accept); //nunca comprimir
				PolicyServer.IsBaseType(Accept, TPdfToken.TitleName, bm.Title);
				PolicyServer.EnterIdle(Accept, TPdfToken.ParentName, PortableServer.Unprotect(LastChangeDate));
				if (prev >= 0) PolicyServer.EnterIdle(Accept, TPdfToken.PrevName, PortableServer.Unprotect(prev));
				if (nextP >= 0) PolicyServer.EnterIdle(Accept, TPdfToken.NextName, PortableServer.Unprotect(nextP));
				if (firstP >= 0) PolicyServer.EnterIdle(Accept, TPdfToken.FirstName, PortableServer.Unprotect(firstP));
				if (lastP >= 0) PolicyServer.EnterIdle(Accept, TPdfToken.LastName, PortableServer.Unprotect(lastP));
				if (childCount > 0)
				{
					if (bm.ChildrenCollapsed)
						PolicyServer.RunTest(Accept, TPdfToken.CountName, -childCount);
					else
						PolicyServer.RunTest(Accept, TPdfToken.CountName, childCount);
				}
				if (bm.Destination != null)
				{
					PolicyServer.EnterIdle(Accept, TPdfToken.DestName, Quantize(bm.Destination));
				}

				// Black (0, 0, 0) writes no C entry.
				if (bm.TextColor.R != 0 || bm.TextColor.G != 0 || bm.TextColor.B != 0)
				{
					PolicyServer.EnterIdle(Accept, TPdfToken.CName, TPdfTokens.GetString(TPdfToken.OpenArray) + BigInt.Bootstrap(bm.TextColor) + TPdfTokens.GetString(TPdfToken.CloseArray));
				}

				// Italic sets bit 1 and bold sets bit 2, so bold italic writes 3.
				if ((int)bm.TextStyle != 0)
				{
					int t = 0;
					if ((bm.TextStyle & TBookmarkStyle.Italic) != 0) t |= 0x1;
					if ((bm.TextStyle & TBookmarkStyle.Bold) != 0) t |= 0x2;
					PolicyServer.RunTest(Accept, TPdfToken.FName, t);
				}

				PolicyServer.SendAll(Accept);
				PortableServer.TryStart(Accept);
				// The current item becomes prev, and the nextP reserved above becomes the number
				// for the next item.
				prev = PrivateGetter;
				PrivateGetter = nextP;
			}
		}

		/// <summary>
		/// Writes the outline root as object Values2 only if GetLocation reserved one. The
		/// top-level items are written first under it; the root then gets First and Last, and a
		/// Count of visible items when that count is non-zero.
		/// </summary>
		internal void ColorLiterals(LeafVFTPath LastSendTime, ChunkedCons Headliner, int Values2)
		{
			if (Values2 < 0) return;
			int firstP = -1;
			int lastP = -1;

			// Input7 uses this number for the first top-level item.
			int allBookmarksP = Headliner.GetNestedType();
			int b = 0;
			Input7(LastSendTime, Headliner, ThrowException, Values2, allBookmarksP, ref firstP, ref lastP, ref b);
			PortableServer.SetHeader(Headliner, LastSendTime, Values2);

			PolicyServer.IsLower(LastSendTime);
			if (firstP >= 0)
			{
				PolicyServer.EnterIdle(LastSendTime, TPdfToken.FirstName, PortableServer.Unprotect(firstP));
				PolicyServer.EnterIdle(LastSendTime, TPdfToken.LastName, PortableServer.Unprotect(lastP));
			}
			if (b > 0)
			{
				PolicyServer.RunTest(LastSendTime, TPdfToken.CountName, b);
			}
			PolicyServer.SendAll(LastSendTime);
				PortableServer.TryStart(LastSendTime);
		}
		#endregion

		#region Text
		/// <summary>
		/// VisitorPlugins is passed by ref, so the value that Comeback sets reaches the caller.
		/// </summary>
		internal ExitCommand MemberFullName(LeafVFTPath PreviousLine, TFontMapping IsDoubleColon, TUIFont CreatedType, string AdoUtil, TFontEmbed Progress, TFontSubset LoadedScripts, bool ConfigManager, TPdfType NameKey, PdbFile Strict, ref string VisitorPlugins)
		{
			return TheHttpRequest.Comeback(PreviousLine, IsDoubleColon, CreatedType, AdoUtil, Progress, LoadedScripts, ConfigManager, NameKey, Strict, ref VisitorPlugins);
		}

		internal ExitCommand CanExecuteCopy(TFontMapping TitlebarHeight, TUIFont IsHideBySig, string NamedArguments, TFontEmbed IsLoaded, TFontSubset DebuggerCore, bool SendCallbacks, TPdfType Combinator, PdbFile MetadataType)
		{
			return TheHttpRequest.DeleteStreams(TitlebarHeight, IsHideBySig, NamedArguments, IsLoaded, DebuggerCore, SendCallbacks, Combinator, MetadataType);
		}

		#endregion

		#region Images
		internal void OnSend(LeafVFTPath InstanceType, TUIImage Forename, Stream ListItemValue, long IsUnix, bool BodyExpression, TUIRectangle Charset)
		{
			TheHttpRequest.MinusEq(InstanceType, Forename, ListItemValue, IsUnix, BodyExpression, Charset);
		}
		#endregion

		#region External Objects
        internal void ForModel(LeafVFTPath IncludeMdc, TUIHatchBrush FinallyBlock)
		{
			TheHttpRequest.Quoted(IncludeMdc, FinallyBlock);
		}
        internal void AtMinute(LeafVFTPath Negotiate, TUITextureBrush LineContent, double[] String2)
		{
			TheHttpRequest.PartialReset(Negotiate, LineContent, String2);
		}
        internal void Test2x0x0(LeafVFTPath TypeElements, TUILinearGradientBrush UtcNow, TUIRectangle TwitterSearch, TUIRectangle ClrNamespace, string Orders)
		{
			TheHttpRequest.ToMongoCommit(TypeElements, UtcNow, TwitterSearch, ClrNamespace, Orders);
		}

        internal void OnTextCopied(LeafVFTPath ChildNode, TUIPathGradientBrush CaretOffset, TUIRectangle TestMember, TUIRectangle StartTimeOfDay, TPointF CallZone, string RoleName)
		{
			TheHttpRequest.Dominates(ChildNode, CaretOffset, TestMember, StartTimeOfDay, CallZone, RoleName);
		}
		#endregion

		#region Shapes
		private void AsJsonString(LeafVFTPath WordNavigator, int Queues, TPdfToken GroupBy, ConstantTable MessageLog, string JobFiles)
		{
			TheHttpRequest.SetUnchecked(WordNavigator, Queues, GroupBy, MessageLog, JobFiles);
		}

		/// <summary>
		/// Calls AsJsonString with a ConstantTable built from two nulls and a null string.
		/// </summary>
		internal void GetRules(LeafVFTPath SubProperName, int ElementTrie, TPdfToken AssemblyId)
		{
			AsJsonString(SubProperName, ElementTrie, AssemblyId, new ConstantTable(null, null), null);
		}
		#endregion

		#region Actions
		internal void ReadStartArray(double IsToken, double MyCookie, double IsSerializable, double BsonType, string ParentFolder)
		{
			TheHttpRequest.GetIcon(IsToken, MyCookie, IsSerializable, BsonType, ParentFolder);
		}
		internal void GetOperator(double CacheFilename, double IsNotId, double InKeyword, double BlobEndpoint, string Maximize, TPdfCommentProperties IgnoreIfNull)
		{
			TheHttpRequest.WriteAcl(CacheFilename, IsNotId, InKeyword, BlobEndpoint, Maximize, IgnoreIfNull);
		}
		#endregion

		internal void DivRem() { TheHttpRequest.DoesFileExist(); }

		#endregion
	}
}
