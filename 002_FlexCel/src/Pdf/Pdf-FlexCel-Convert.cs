/*
 * Writes the document-level parts of a PDF around the page content: the catalog with page mode,
 * page layout and open destination, the bookmark outline tree, an embedded-files name tree with a
 * file specification and stream for each attachment, and the trailer. ParentModel holds the
 * numbers and helper objects shared by one export. TimeDecode must run first: it builds the
 * helpers and, through TestForeignKey, opens the first stream. CalculateTotal runs last to close
 * that stream and write everything else. Numbers from ReadingMode.AssertJArray serve as object
 * ids: each object is written between FragmentEffect.DeleteLayer with its number and
 * FragmentEffect.InlineDefaults, and FragmentEffect.HandleDrop turns a number into a reference to
 * it.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Security;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;


namespace FlexCel.Pdf
{
	#region TPdfExporterCalc
	
	/// <summary>
	/// Per-export writer state; most drawing and font calls are forwarded to NextPosition, while
	/// the structural objects are written here.
	/// </summary>
	internal class ParentModel: CV_ptrtype
	{		
		#region variables
		/// <summary>
		/// Number of the object that receives the byte length of the stream opened in
		/// TestForeignKey; ClearImpl writes that length into it.
		/// </summary>
		private int TitleProperty;		
		/// <summary>
		/// Fixed at construction; copied into the writer's RParToken before stream data and passed
		/// to every helper that starts a stream.
		/// </summary>
		private bool StateCollapsed;
		/// <summary>
		/// Writer position (WasProcessed) right after the current stream was opened; ClearImpl
		/// subtracts it from TheCall to get the stream length.
		/// </summary>
		private long Event8;
		/// <summary>
		/// Writer position when ClearImpl closed the current stream.
		/// </summary>
		private long TheCall;
		private ScopeEncoder NextPosition;
		/// <summary>
		/// Top-level bookmarks; when the list is empty, CalculateTotal writes no outline tree at
		/// all.
		/// </summary>
		internal TBookmarkList WrappedBusMock;	
		/// <summary>
		/// Chosen panel mode, turned into a catalog name in CalculateTotal; values without a case
		/// there give TPdfToken.None.
		/// </summary>
		internal TPageLayout OpenId20;
		/// <summary>
		/// Chosen page layout, mapped the same way as OpenId20.
		/// </summary>
		internal TPageLayoutDisplay SendStream;
		/// <summary>
		/// Optional destination shown when the document opens; null means none is written.
		/// </summary>
		internal TPdfDestination DerivedClass;
		/// <summary>
		/// First number taken in TimeDecode, later handed to EmbossData.RunBottles.
		/// </summary>
		internal int Thickness;
		private DocumentLine LPWStr;
		private Launchpad NextFireTime;
		private ArraySeq_char REGION; //Widget and annotations associated with each page.
		private Backreference Parms;

		#endregion

		#region constructors
			internal ParentModel(bool SymMethod):base()
		{		
			StateCollapsed = SymMethod;
			WrappedBusMock = new TBookmarkList();	//cannot be static. Since we are saving to a field in object trace (FGetXref). 
		}

		/// <summary>
		/// Builds a model whose only helper is a ScopeEncoder with number 0; LPWStr, Parms,
		/// NextFireTime and REGION stay null, so only methods that go through NextPosition work on
		/// it.
		/// </summary>
		internal static ParentModel CalcChunkNum(string UrlPrefix, CommandBuilder AssemblyNames)
		{
			return new ParentModel(false){NextPosition = new ScopeEncoder(0, UrlPrefix, false, AssemblyNames)};
		}
		#endregion

		#region properties
		/// <summary>
		/// Reads from LPWStr, which exists only after TimeDecode has run.
		/// </summary>
		internal int Annotations
		{
			get {return LPWStr.SignalReset;}
		}
		#endregion

		/// <summary>
		/// Must run before any other writing. The order of the two AssertJArray calls decides which
		/// number becomes Thickness and which goes to the ScopeEncoder. The helper objects are
		/// recreated here, so state from an earlier run is dropped.
		/// </summary>
		internal void TimeDecode(FloatParser ServerInstance, ReadingMode ObjectIdValue, TPaperDimensions SomeString, TPdfSignature RecurMismatch,
			string County, CommandBuilder EmptyTemplate, IPdfTagActions SnapshotAge)
		{
			Thickness = ObjectIdValue.AssertJArray();
			int Wave2 = ObjectIdValue.AssertJArray();
			NextPosition = new ScopeEncoder(Wave2, County, StateCollapsed, EmptyTemplate);
			LPWStr = new DocumentLine();
			Parms = new Backreference(RecurMismatch);			
			NextFireTime = new Launchpad();
			REGION = new ArraySeq_char();//we need the annotations array and resources for each page to create a duplicated dictionary (so that there is only one copy in the file).
			// Runs last because it opens the first stream and records its start position in
			// Event8.
			TestForeignKey(ServerInstance, ObjectIdValue, SomeString);
		}


		internal void CalculateTotal(FloatParser LocalFileName, ReadingMode SizeOnDisk, TPdfProperties QuoteChar, TPdfSignature AddressFamily, bool RequestedScope, TPdfType Issued, string ByteCount, IPdfTagActions ValuePlusTwo, MvxCommand NavigateUri)
		{			
			// Closes the stream still open from TestForeignKey or FindControl and writes its
			// length; every later object has to come after that stream is finished.
			ClearImpl(LocalFileName, SizeOnDisk, ValuePlusTwo);

			if (ValuePlusTwo != null)
			{
				// Runs after ClearImpl, so the last page's tag data has already been passed to
				// AssertMap.
				CreateFactory(LocalFileName, SizeOnDisk, ValuePlusTwo);
			}

			// Example: OpenId20 = TPageLayout.Thumbs gives UseThumbsName; a mode with no case
			// keeps None.
			TPdfToken PageLayout = TPdfToken.None;
			switch (OpenId20)
			{
				case TPageLayout.Outlines: PageLayout = TPdfToken.UseOutlinesName; break;
				case TPageLayout.Thumbs: PageLayout = TPdfToken.UseThumbsName; break;
				case TPageLayout.FullScreen: PageLayout = TPdfToken.FullScreenName; break;
				case TPageLayout.OptionalContent: PageLayout = TPdfToken.UseOCName; break;
				case TPageLayout.AttachmentPanel: PageLayout = TPdfToken.UseAttachmentsName; break;
			}

			TPdfToken LayoutDisplay = TPdfToken.None;
			switch (SendStream)
			{
				case TPageLayoutDisplay.SinglePage: LayoutDisplay = TPdfToken.SinglePageName; break;
				case TPageLayoutDisplay.OneColumnContinuous: LayoutDisplay = TPdfToken.OneColumnName; break;
				case TPageLayoutDisplay.TwoColumnContinuousLeft: LayoutDisplay = TPdfToken.TwoColumnLeftName; break;
				case TPageLayoutDisplay.TwoColumnContinuousRight: LayoutDisplay = TPdfToken.TwoColumnRightName; break;
				case TPageLayoutDisplay.TwoPageLeft: LayoutDisplay = TPdfToken.TwoPageLeftName; break;
				case TPageLayoutDisplay.TwoPageRight: LayoutDisplay = TPdfToken.TwoPageRightName; break;		
			}

			// Stays null when no open destination is set.
			string strStartPage = null;
			if (DerivedClass != null) 
			{
				strStartPage = GetLineIndent(DerivedClass);
			}

			// Stays -1 when there are no bookmarks; AsWrite then writes nothing.
			int HasCheckClient = -1;
			if (WrappedBusMock.Count > 0)
			{
				HasCheckClient = SizeOnDisk.AssertJArray();
			}

			int HasErrors;
			// Returns the number of the embedded-files names object, or -1; HasErrors receives the
			// first file-specification number.
			int HasPagesDataColumnInfo = BuildSpec(LocalFileName, SizeOnDisk, NavigateUri, Issued, out HasErrors);

			int HasD8BytesLine = -1;
			// Example: first file specification 10 and three attachments gives an array object
			// holding references to 10, 11 and 12.
			if (HasErrors > 0 && NavigateUri.InstanceCache > 0)
			{
				HasD8BytesLine = ScrollDown(LocalFileName, SizeOnDisk, HasErrors, NavigateUri.InstanceCache);
			}

			bool DebugInfoFlag = ValuePlusTwo != null;
			DateTime CurrentDate = Directive.SetCookies();
			// The number from REGION is taken only when tag actions were given; otherwise -1 is
			// passed on.
			int HasTask20100607Test = (DebugInfoFlag) ? REGION.IsAddEvent(SizeOnDisk): -1;

			// Every number the catalog refers to is fixed before this call; the referenced objects
			// are written afterwards.
			EmbossData.RunBottles(LocalFileName, SizeOnDisk, Thickness, NextPosition.InputDocument, 
				HasCheckClient, Parms.CompileFormat(SizeOnDisk), NextFireTime.DoExecuteAsGet(LocalFileName, SizeOnDisk, Parms.AddRows(LocalFileName, SizeOnDisk)), HasTask20100607Test, PageLayout, LayoutDisplay, 
				strStartPage, DebugInfoFlag, RequestedScope, Issued, QuoteChar, ByteCount, CurrentDate, HasPagesDataColumnInfo, HasD8BytesLine);
			
			NextPosition.Test3655Case2(LocalFileName, SizeOnDisk, Parms);	//we will write the pages above here.
						
			// Outlines come after the pages, so page numbers used by destinations are already
			// mapped in NextPosition.
			AsWrite(LocalFileName, SizeOnDisk, HasCheckClient);
			LPWStr.OnLeave1(LocalFileName, SizeOnDisk, QuoteChar, CurrentDate);
			NextFireTime.SetPassword(LocalFileName, SizeOnDisk, Parms.AddRows(LocalFileName, SizeOnDisk));
			if (DebugInfoFlag)
			{
				REGION.TypedCreate(LocalFileName, SizeOnDisk, NextPosition, ValuePlusTwo);
			}

			// Last step, after every other object has been written.
			Parms.DoEvents(LocalFileName, SizeOnDisk, NextPosition.TestAsObjectId(AddressFamily));
		}

		/// <summary>
		/// Writes one object holding an array of BeginRegexType consecutive references starting at
		/// Inventory, and returns that object's number.
		/// </summary>
		private int ScrollDown(FloatParser StartYear, ReadingMode PublicAccess, int Inventory, int BeginRegexType)
		{					
			int MoveLeft = PublicAccess.AssertJArray();
			FragmentEffect.DeleteLayer(PublicAccess, StartYear, MoveLeft);
			LineCurveTool.LogProc(StartYear, Output1.FullUrl(TPdfToken.OpenArray));
			for (int e = 0; e < BeginRegexType; e++)
			{
				LineCurveTool.RemoveChild(StartYear, FragmentEffect.HandleDrop(Inventory + e));
			}
			LineCurveTool.RemoveChild(StartYear, Output1.FullUrl(TPdfToken.CloseArray));

			FragmentEffect.InlineDefaults(StartYear);
			return MoveLeft;
		}

		/// <summary>
		/// Returns -1 and sets DoNewLine to -1 when InstanceCache is 0. Otherwise it writes a names
		/// object pointing to an EmbeddedFiles tree, then the tree node itself, then the file
		/// specifications, and returns the names object's number.
		/// </summary>
		private int BuildSpec(FloatParser ExtentWidth, ReadingMode CurrentLocale, MvxCommand IsRemoveOn, TPdfType IsSuccess, out int DoNewLine)
		{
			DoNewLine = -1;
			if (IsRemoveOn.InstanceCache == 0) return -1;

			// PDF/A-1 and PDF/A-2 output do not accept attachments, so this throws before anything
			// is written.
			if (IsSuccess == TPdfType.PDFA1 || IsSuccess == TPdfType.PDFA2)
				PdfMessages.ThrowException(PdfErr.CannotAttachFilesInPDFA1OrA2);

			int IsTaken = CurrentLocale.AssertJArray();
			FragmentEffect.DeleteLayer(CurrentLocale, ExtentWidth, IsTaken);
			MemberAccess.EnsurePositive(ExtentWidth);

			int G3fixPos = CurrentLocale.AssertJArray();
			MemberAccess.GetMean(ExtentWidth, TPdfToken.EmbeddedFilesName, FragmentEffect.HandleDrop(G3fixPos));
			MemberAccess.StartComment(ExtentWidth);
			FragmentEffect.InlineDefaults(ExtentWidth);
			FragmentEffect.DeleteLayer(CurrentLocale, ExtentWidth, G3fixPos);

			MemberAccess.EnsurePositive(ExtentWidth);
			SparkleChange[] Attachments = IsRemoveOn.AddMethodName();
			// The tree root holds a single child node, opened inline inside the Kids array.
			LineCurveTool.LogProc(ExtentWidth, Output1.FullUrl(TPdfToken.KidsName) + Output1.FullUrl(TPdfToken.OpenArray));
			MemberAccess.EnsurePositive(ExtentWidth);
			// Reserves one number per attachment; file specification i gets DoNewLine + i.
			DoNewLine = CurrentLocale.DrawGradient(Attachments.Length);
			LineCurveTool.LogProc(ExtentWidth, Output1.FullUrl(TPdfToken.NamesName));
			LineCurveTool.LogProc(ExtentWidth, Output1.FullUrl(TPdfToken.OpenArray));
			for (int i = 0; i < Attachments.Length; i++)
			{
				ExtentWidth.TestWithin(Attachments[i].HasAwait);
				// Each entry is the attachment name bytes followed by a reference to its file
				// specification.
				LineCurveTool.RemoveChild(ExtentWidth, " " + FragmentEffect.HandleDrop(DoNewLine + i));
			}
			LineCurveTool.RemoveChild(ExtentWidth, Output1.FullUrl(TPdfToken.CloseArray));
			// Limits takes the first and last names in the order AddMethodName returned them.
			LineCurveTool.LogProc(ExtentWidth, Output1.FullUrl(TPdfToken.LimitsName));
			LineCurveTool.LogProc(ExtentWidth, Output1.FullUrl(TPdfToken.OpenArray));
			ExtentWidth.TestWithin(Attachments[0].HasAwait);
			LineCurveTool.LogProc(ExtentWidth, " ");
			ExtentWidth.TestWithin(Attachments[Attachments.Length - 1].HasAwait);
			LineCurveTool.RemoveChild(ExtentWidth, Output1.FullUrl(TPdfToken.CloseArray));
			MemberAccess.StartComment(ExtentWidth);
			LineCurveTool.RemoveChild(ExtentWidth, Output1.FullUrl(TPdfToken.CloseArray));
			MemberAccess.StartComment(ExtentWidth);
			FragmentEffect.InlineDefaults(ExtentWidth);
			// Writes the file specifications whose numbers were just used in the Names array.
			PointInCanvas(ExtentWidth, CurrentLocale, DoNewLine, Attachments, IsRemoveOn);
			return IsTaken;
		}

		/// <summary>
		/// For each attachment, writes file specification Mimetypes + i with its name as both F and
		/// UF, an optional description, an EF entry pointing to a newly numbered stream, and an
		/// AFRelationship. Then TestNullValue writes that stream.
		/// </summary>
		private void PointInCanvas(FloatParser CursorId, ReadingMode Steppers, int Mimetypes, SparkleChange[] IsExpando, MvxCommand AFloat)
		{
			for (int i = 0; i < IsExpando.Length; i++)
			{
				int PosnDefs = Mimetypes + i;
				FragmentEffect.DeleteLayer(Steppers, CursorId, PosnDefs);
				MemberAccess.EnsurePositive(CursorId);
				MemberAccess.AddEffect(CursorId, TPdfToken.TypeName, TPdfToken.FilespecName);
				MemberAccess.InsertAddEnd(CursorId, TPdfToken.FName, IsExpando[i].TextboxResult);
				LineCurveTool.LogProc(CursorId, Output1.FullUrl(TPdfToken.UFName) + " ");
				CursorId.TestWithin(IsExpando[i].HasAwait);

				// Details are looked up in the collection by the attachment's name.
				SiblingType MaxOccurs = AFloat[IsExpando[i].TextboxResult];
				if (!string.IsNullOrEmpty(MaxOccurs.StartTimeout))
				{
					MemberAccess.InsertAddEnd(CursorId, TPdfToken.DescName, MaxOccurs.StartTimeout);
				}

				int MaxOccurs2 = Steppers.AssertJArray();
				LineCurveTool.LogProc(CursorId, Output1.FullUrl(TPdfToken.EFName));
				MemberAccess.EnsurePositive(CursorId);
				MemberAccess.GetMean(CursorId, TPdfToken.FName, FragmentEffect.HandleDrop(MaxOccurs2));
				MemberAccess.StartComment(CursorId);

				// A kind without a case here writes no AFRelationship key.
				switch (MaxOccurs.StackTraces)
				{
					case TPdfAttachmentKind.Source:
						MemberAccess.AddEffect(CursorId, TPdfToken.AFRelationshipName, TPdfToken.SourceName);
						break;
					case TPdfAttachmentKind.Data:
						MemberAccess.AddEffect(CursorId, TPdfToken.AFRelationshipName, TPdfToken.DataName);
						break;
					case TPdfAttachmentKind.Alternative:
						MemberAccess.AddEffect(CursorId, TPdfToken.AFRelationshipName, TPdfToken.AlternativeName);
						break;
					case TPdfAttachmentKind.Supplement:
						MemberAccess.AddEffect(CursorId, TPdfToken.AFRelationshipName, TPdfToken.SupplementName);
						break;
					case TPdfAttachmentKind.Unspecified:
						MemberAccess.AddEffect(CursorId, TPdfToken.AFRelationshipName, TPdfToken.UnspecifiedName);
						break;
				}
				MemberAccess.StartComment(CursorId);
				FragmentEffect.InlineDefaults(CursorId);
				TestNullValue(CursorId, Steppers, MaxOccurs2, IsExpando[i].TextboxResult, MaxOccurs);
			}
		}

		/// <summary>
		/// Writes the embedded-file stream SwitchToken and takes two new numbers: ActName for the
		/// object holding the stream's byte length, and StateName for its parameters dictionary.
		/// </summary>
		private void TestNullValue(FloatParser ByteValue, ReadingMode TableMappings, int SwitchToken, string Authorization, SiblingType LayoutNames)
		{
			FragmentEffect.DeleteLayer(TableMappings, ByteValue, SwitchToken);
			int ActName = TableMappings.AssertJArray();
			int StateName = TableMappings.AssertJArray();
			List<TPdfToken> OkStatus = new List<TPdfToken>();
			List<string> Token = new List<string>();


			OkStatus.Add(TPdfToken.TypeName); Token.Add(Output1.FullUrl(TPdfToken.EmbeddedFileName));

			if (!string.IsNullOrEmpty(LayoutNames.AdditionMask))
			{
				// The Subtype key is added only when a MIME type is set, converted with
				// CreateTypeMap and prefixed with a slash.
				OkStatus.Add(TPdfToken.SubtypeName); Token.Add("/" + Exceptions.CreateTypeMap(LayoutNames.AdditionMask));
			}

			OkStatus.Add(TPdfToken.ParamsName); Token.Add(FragmentEffect.HandleDrop(StateName));
			GuidGenerator.SelectNode(ByteValue, ActName, StateCollapsed, OkStatus.ToArray(), Token.ToArray());		
			// Writer positions taken before and after the data give the stored length. Example:
			// 1000 before and 1420 after writes 420 into object ActName.
			long BuiltinFlag = ByteValue.WasProcessed;
			bool Pt = ByteValue.RParToken;
			long OutputStream;
			long NamesTokens;
			// The finally block puts RParToken back even when the caller's writer callback throws.
			try
			{
				ByteValue.RParToken = StateCollapsed; //we write here raw compressed data.
				TPdfAttachmentWriter Argvars = new TPdfAttachmentWriter(Authorization, ByteValue);
				LayoutNames.AliasManager.Invoke(Argvars);
				// Byte count reported by the attachment writer; this becomes the Size parameter,
				// while the file length comes from the positions.
				OutputStream = Argvars.BytesWritten;
			}
			finally
			{
				ByteValue.RParToken = Pt;
			}

			NamesTokens = ByteValue.WasProcessed;
			GuidGenerator.WithAttribute(ByteValue);		
			FragmentEffect.InlineDefaults(ByteValue);

			// The length object is written after the stream, once the length is known.
			FragmentEffect.DeleteLayer(TableMappings, ByteValue, ActName);
			LineCurveTool.RemoveChild(ByteValue, (NamesTokens - BuiltinFlag).ToString(CultureInfo.InvariantCulture));

			FragmentEffect.InlineDefaults(ByteValue);
			WrappedLines(ByteValue, TableMappings, StateName, LayoutNames, OutputStream);
		}

		/// <summary>
		/// Writes the parameters dictionary with the attachment size and, when the date is later
		/// than DateTime.MinValue, its modification date.
		/// </summary>
		private void WrappedLines(FloatParser IsPointer, ReadingMode NextSibling, int HasParams, SiblingType AcceptLanguage, long BehaviorId)
		{
			FragmentEffect.DeleteLayer(NextSibling, IsPointer, HasParams);
			MemberAccess.EnsurePositive(IsPointer);
			MemberAccess.GetMean(IsPointer, TPdfToken.SizeName, PoolFiber.WithOverrides(BehaviorId));
			if (AcceptLanguage.NoSpec > DateTime.MinValue) MemberAccess.GetMean(IsPointer, TPdfToken.ModDateName, Directive.Int128Mul(AcceptLanguage.NoSpec));
			MemberAccess.StartComment(IsPointer);
			FragmentEffect.InlineDefaults(IsPointer);
		}

		/// <summary>
		/// Forwarded to Parms, which exists only after TimeDecode.
		/// </summary>
		internal void FormatLabel(FloatParser CompleteCalled)
		{
			Parms.RightBalance(CompleteCalled);
		}

		
		/// <summary>
		/// Closes the current stream and writes its length into object TitleProperty. Example:
		/// Event8 = 500 and TheCall = 8500 writes 8000.
		/// </summary>
		internal void ClearImpl(FloatParser SomeInt, ReadingMode TokenEndpoint, IPdfTagActions NotEqual)
		{
			// RParToken is reset before the stream is ended, so the objects that follow are
			// written without the stream flag.
			SomeInt.SetEventProps();
			SomeInt.RParToken = false;
			TheCall = SomeInt.WasProcessed;
			GuidGenerator.WithAttribute(SomeInt); //startxref			
			FragmentEffect.InlineDefaults(SomeInt);

			FragmentEffect.DeleteLayer(TokenEndpoint, SomeInt, TitleProperty);
			LineCurveTool.RemoveChild(SomeInt, (TheCall - Event8).ToString(CultureInfo.InvariantCulture));
			FragmentEffect.InlineDefaults(SomeInt);
			
			if (NotEqual != null)
			{
				// Tag data for the page whose stream just closed is written right after it.
				AssertMap(SomeInt, TokenEndpoint, NotEqual);
			}
		}

		/// <summary>
		/// The numbers written by LookupGroup are reported back through AsyncContinue; the
		/// GetArgNames and OnRowChanged calls enclose the writing.
		/// </summary>
		private void AssertMap(FloatParser JoinConditions, ReadingMode ReadSymbols, IPdfTagActions IsAddOn)
		{
			JoinConditions.GetArgNames(ReadSymbols);
			LookupGroup Actparams = new LookupGroup(JoinConditions, ReadSymbols, REGION, NextPosition.Replace5(NextPosition.NotIncluded));
			IsAddOn.TagsInPage(NextPosition.NotIncluded, Actparams);
			int _prevOb = Actparams.InlineAssembly();
			NextPosition.AsyncContinue(_prevOb); //show only actually written objects in xref table.			
			JoinConditions.OnRowChanged(ReadSymbols);
		}

		/// <summary>
		/// Final tag output. It shares REGION with AssertMap and is enclosed by the same pair of
		/// writer calls.
		/// </summary>
		private void CreateFactory(FloatParser ClientPassword, ReadingMode JobGroup, IPdfTagActions DateOfBirth)
		{
			ClientPassword.GetArgNames(JobGroup);
			SpecificWriter Collapse = new SpecificWriter(ClientPassword, JobGroup, REGION);
			DateOfBirth.TagsTeardown(Collapse);
			ClientPassword.OnRowChanged(JobGroup);
		}
	
		//Trailer, Catalog, xref
		private void TestForeignKey(FloatParser ToolItem, ReadingMode OtherMethods, TPaperDimensions LastChangeDate)
		{		
			// Two new numbers go to NextPosition.IntParse with the paper size, and the second one
			// is opened as an object here. TitleProperty has to be set before ClearImpl later uses
			// it to write the length.
			int RegisterClientFlag = OtherMethods.AssertJArray();
			int Prev = OtherMethods.AssertJArray();
			NextPosition.IntParse(RegisterClientFlag, Prev, LastChangeDate);
			FragmentEffect.DeleteLayer(OtherMethods, ToolItem, Prev);
			TitleProperty = OtherMethods.AssertJArray();
			GuidGenerator.GetBlobIndex(ToolItem, TitleProperty, StateCollapsed);
			ToolItem.RParToken = StateCollapsed;			
			// The start position is recorded after the flag is set, so the length counts only
			// stream data.
			Event8 = ToolItem.WasProcessed;
		}

		/// <summary>
		/// Closes the running stream, then starts a new one with fresh numbers; used between pages.
		/// </summary>
		internal void FindControl(FloatParser PocoProperty, ReadingMode Backend, TPaperDimensions MinVersion, IPdfTagActions MetaWriteRole)
		{
			ClearImpl(PocoProperty, Backend, MetaWriteRole);
			TestForeignKey(PocoProperty, Backend, MinVersion);
		}

		/// <summary>
		/// Builds a destination array whose first element is a reference to the page's object,
		/// found through Replace5. FitH and FitV leave their coordinate as null. Zoom writes X, Y
		/// and zoom, and any other option writes XYZ with all three set to null.
		/// </summary>
		internal string GetLineIndent(TPdfDestination BuiltinType)
		{
			string PageRef = FragmentEffect.HandleDrop(NextPosition.Replace5(BuiltinType.PageNumber));

			switch (BuiltinType.ZoomOptions)
			{
				case TZoomOptions.Fit:
					return Output1.FullUrl(TPdfToken.OpenArray) + PageRef + Output1.FullUrl(TPdfToken.FitName) + Output1.FullUrl(TPdfToken.CloseArray);
				case TZoomOptions.FitH:
					return Output1.FullUrl(TPdfToken.OpenArray) + PageRef + Output1.FullUrl(TPdfToken.FitHName) + " null" + Output1.FullUrl(TPdfToken.CloseArray);
				case TZoomOptions.FitV:
					return Output1.FullUrl(TPdfToken.OpenArray) + PageRef + Output1.FullUrl(TPdfToken.FitVName) + " null" + Output1.FullUrl(TPdfToken.CloseArray);
				case TZoomOptions.Zoom:
					return Output1.FullUrl(TPdfToken.OpenArray) + PageRef + Output1.FullUrl(TPdfToken.XYZName) + " " + ConvertTypeIs(BuiltinType.X) + " " + ConvertTypeIs(BuiltinType.Y) + " " + ConvertTypeIs(BuiltinType.Zoom) + Output1.FullUrl(TPdfToken.CloseArray);
				default:
					return Output1.FullUrl(TPdfToken.OpenArray) + PageRef + Output1.FullUrl(TPdfToken.XYZName) + " null null null" + Output1.FullUrl(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// A negative value becomes null, which in an XYZ destination leaves that coordinate
		/// unchanged; other values are formatted by PoolFiber.TestFunction.
		/// </summary>
		private string ConvertTypeIs(double SomeSource)
		{
			if (SomeSource < 0) return "null";

			return PoolFiber.TestFunction(SomeSource);
		} 

		/// <summary>
		/// Writes one level of outline items with IsListening as the first item's number and
		/// HasUsers as the parent. On return, WithHeader holds the first item's number and
		/// IsReadonly the last. RealMethodName grows by the number of visible items, including
		/// expanded descendants. Example: two items whose first has one expanded child adds 3.
		/// </summary>
		internal void ToUnixTime(FloatParser DetailKey, ReadingMode FilterChain, TBookmarkList Nickname, int HasUsers, int IsListening, ref int WithHeader, ref int IsReadonly, ref int RealMethodName)
		{		
			int HasTypes = -1;
		
			for (int i = 0; i < Nickname.Count; i++)
			{
				TBookmark UseBigIntegerIfNumber = Nickname[i];
				RealMethodName = RealMethodName + 1; //id of the bookmark.

				int HasResults = -1;										   
				// The last item takes no next number, so it gets no Next key.
				if (i < Nickname.Count - 1) HasResults = FilterChain.AssertJArray(); //ob next;
								
				IsReadonly = IsListening;
				// Only the first item of the level sets WithHeader, because it stays -1 until
				// then.
				if (WithHeader == -1) WithHeader = IsListening;
				int HasFor = -1;
				int HasItems = -1;
				int ObHasCond = 0;
				if (UseBigIntegerIfNumber.ChunkSize.Count > 0)
				{
					HasFor = FilterChain.AssertJArray(); //ob first;
					int HasJoins = -1;
					// Children are written before their parent, which passes its own number as
					// their parent. HasJoins receives the last child's number and ObHasCond their
					// visible count.
					ToUnixTime(DetailKey, FilterChain, UseBigIntegerIfNumber.ChunkSize, IsListening, HasFor, ref WithHeader, ref HasJoins, ref ObHasCond);	
					//RealMethodName was incremented above.
					if (!UseBigIntegerIfNumber.ChildrenCollapsed) RealMethodName = RealMethodName + ObHasCond;
					HasItems = HasJoins;
				}

				FragmentEffect.DeleteLayer(FilterChain, DetailKey, IsListening);
				MemberAccess.EnsurePositive(DetailKey);
				MemberAccess.InsertAddEnd(DetailKey, TPdfToken.TitleName, UseBigIntegerIfNumber.Title);
				MemberAccess.GetMean(DetailKey, TPdfToken.ParentName, FragmentEffect.HandleDrop(HasUsers));
				if (HasTypes >= 0) MemberAccess.GetMean(DetailKey, TPdfToken.PrevName, FragmentEffect.HandleDrop(HasTypes));
				if (HasResults >= 0) MemberAccess.GetMean(DetailKey, TPdfToken.NextName, FragmentEffect.HandleDrop(HasResults));
				if (HasFor >= 0) MemberAccess.GetMean(DetailKey, TPdfToken.FirstName, FragmentEffect.HandleDrop(HasFor));
				if (HasItems >= 0) MemberAccess.GetMean(DetailKey, TPdfToken.LastName, FragmentEffect.HandleDrop(HasItems));
				// A collapsed item stores its descendant count as a negative number, which marks
				// it as closed; its descendants are not added to RealMethodName.
				if (ObHasCond > 0)
				{
					if (UseBigIntegerIfNumber.ChildrenCollapsed) MemberAccess.Capture(DetailKey, TPdfToken.CountName, -ObHasCond);
					else MemberAccess.Capture(DetailKey, TPdfToken.CountName, ObHasCond);
				}

				if (UseBigIntegerIfNumber.Destination != null) MemberAccess.GetMean(DetailKey, TPdfToken.DestName, GetLineIndent(UseBigIntegerIfNumber.Destination));
				// Black text gets no C entry.
				if ((UseBigIntegerIfNumber.TextColor.R != 0) || (UseBigIntegerIfNumber.TextColor.G != 0) || (UseBigIntegerIfNumber.TextColor.B != 0))
				{
					MemberAccess.GetMean(DetailKey, TPdfToken.CName, Output1.FullUrl(TPdfToken.OpenArray) + PoolFiber.ScrollIntoView(UseBigIntegerIfNumber.TextColor) +  Output1.FullUrl(TPdfToken.CloseArray));
				}

				if (UseBigIntegerIfNumber.TextStyle != TBookmarkStyle.Normal)
				{
					int BdSize = 0;
					// Italic sets bit 1 and bold sets bit 2, so bold italic writes 3.
					if ((UseBigIntegerIfNumber.TextStyle & TBookmarkStyle.Italic) != 0) BdSize |= 0x01;
					if ((UseBigIntegerIfNumber.TextStyle & TBookmarkStyle.Bold) != 0) BdSize |= 0x02;
					MemberAccess.Capture(DetailKey, TPdfToken.FName, BdSize);
				}	
				MemberAccess.StartComment(DetailKey);
				FragmentEffect.InlineDefaults(DetailKey);

				// The current item becomes the next item's Prev, and the reserved next number
				// becomes the next item's own number.
				HasTypes = IsListening;
				IsListening = HasResults;
			}	
		}

		/// <summary>
		/// Writes the outline root Departures after its items: First and Last only when there was
		/// at least one item, and Count only when it is above zero. A negative Departures writes
		/// nothing.
		/// </summary>
		internal void AsWrite(FloatParser BindingCreator, ReadingMode OrderBy, int Departures)
		{
			if (Departures < 0)
				return;

			int HasIfs = -1;										   
			int HasDataTable = -1;
			int HasLocation = OrderBy.AssertJArray();
			int HasResults = 0;
			ToUnixTime(BindingCreator, OrderBy, WrappedBusMock, Departures, HasLocation, ref HasIfs, ref HasDataTable, ref HasResults);
			FragmentEffect.DeleteLayer(OrderBy, BindingCreator, Departures);
			MemberAccess.EnsurePositive(BindingCreator);

			if (HasIfs >= 0)
			{
				MemberAccess.GetMean(BindingCreator, TPdfToken.FirstName, FragmentEffect.HandleDrop(HasIfs));
				MemberAccess.GetMean(BindingCreator, TPdfToken.LastName, FragmentEffect.HandleDrop(HasDataTable));
			}

			if (HasResults > 0)
			{
				MemberAccess.Capture(BindingCreator, TPdfToken.CountName, HasResults);
			}

			MemberAccess.StartComment(BindingCreator);
			FragmentEffect.InlineDefaults(BindingCreator);			
		}

		#region EmbeddingTypes
		/// <summary>
		/// Forwarded to NextPosition; Recipient may be changed by it.
		/// </summary>
		internal MySubSource AssertMapCore(FloatParser Visitor, TFontMapping NavPage3, TUIFont BindableWidth, string CommitCalled, 
			TFontEmbed EraseSelection, TFontSubset IsDynamic, bool InlineElement, TPdfType DumbName, FileTable Decorator, ref string Recipient)
		{
			return NextPosition.GetAndSet(Visitor, NavPage3, BindableWidth, CommitCalled, EraseSelection, IsDynamic, InlineElement, DumbName, Decorator, ref Recipient);
		}
		#endregion

		#region Public Interface
		/// <summary>
		/// Forwarded to NextPosition together with the font and embedding options.
		/// </summary>
		internal MySubSource InputType(TFontMapping OrderItem, TUIFont Params, string MidName, TFontEmbed ExtraParam, TFontSubset RegisterMap, bool SubName, TPdfType CallLocation, FileTable UrlPath)
		{
			return NextPosition.Require(OrderItem, Params, MidName, ExtraParam, RegisterMap, SubName, CallLocation, UrlPath);
		}

		/// <summary>
		/// Image writing is forwarded to NextPosition with the stream and its length.
		/// </summary>
		internal void SetModuleProps(FloatParser SessionId, TUIImage IsArbiterOnly, Stream InPath, long CanceledText, bool NewRangeStop, TUIRectangle Primitive)
		{
			NextPosition.SetIDList(SessionId, IsArbiterOnly, InPath, CanceledText, NewRangeStop, Primitive);
		}

		internal void GetFlagsValues(FloatParser BackgroundFill, TUIHatchBrush IsInMemberBody)
		{
			NextPosition.TomorrowAt(BackgroundFill, IsInMemberBody);
		}

		internal void EnterCallback(FloatParser Unsafe, TUITextureBrush XriResolver, double[] Department)
		{
			NextPosition.TestRoundtrip(Unsafe, XriResolver, Department);
		}

		internal void AppendHeaders(FloatParser Requires, TUILinearGradientBrush HasThis, TUIRectangle LineContent, TUIRectangle CalendarName, string PixelGrid)
		{
			NextPosition.ItemStar1(Requires, HasThis, LineContent, CalendarName, PixelGrid);
		}

		internal void FillList(FloatParser TopBlock, TUIPathGradientBrush ToolBar, TUIRectangle FullNames, TUIRectangle Assemblies, TPointF RawBytes, string MemberType)
		{
			NextPosition.PutRecord(TopBlock, ToolBar, FullNames, Assemblies, RawBytes, MemberType);
		}

		/// <summary>
		/// Forwarded to NextPosition along with the number and token given.
		/// </summary>
		private void SelectMedia(FloatParser UnsavedValue, int ReplicaSetName, TPdfToken InitCount, AQueryClause MoreBlarg, string AllowEmpty)
		{
			NextPosition.GetUsingList(UnsavedValue, ReplicaSetName, InitCount, MoreBlarg, AllowEmpty);
		}

		/// <summary>
		/// Passes an AQueryClause built from two nulls and a null string.
		/// </summary>
		internal void Subsumes(FloatParser EnumProperty, int ExpiresUtc, TPdfToken IntoVariable)
		{
			SelectMedia(EnumProperty, ExpiresUtc, IntoVariable, new AQueryClause(null, null), null);
		}

		internal void CompileFile(double DefaultTag, double Imports, double BundleInit, double Picture, string IDoWork)
		{
			NextPosition.Unnormalize(DefaultTag, Imports, BundleInit, Picture, IDoWork);
		}

		internal void HasFlag(double CastTypeToken, double FieldOfView, double IsComplete, double ShowAsPopup, int ChildRules,
			double IgnoreAreaUrl, double SaveAs)
		{
			NextPosition.ReadCallSite(CastTypeToken, FieldOfView, IsComplete, ShowAsPopup, ChildRules, IgnoreAreaUrl, SaveAs);
		}

		internal void TestMatches(double Cronexpression, double NoWildcardUri, double IsSparse, double DelaySign, string LockOnInsert, TPdfCommentProperties Heading)
		{
			NextPosition.ToLinkedList(Cronexpression, NoWildcardUri, IsSparse, DelaySign, LockOnInsert, Heading);
		}

		/// <summary>
		/// Forwarded to NextPosition, with no other state changed here.
		/// </summary>
		internal void CreateLayer()
		{
			NextPosition.CheckNumeric();
		}
		#endregion
	}

	#region DbTypeLookup
	/// <summary>
	/// Writes the trailer dictionary and the startxref footer.
	/// </summary>
	static class DbTypeLookup
	{
		/// <summary>
		/// Writes the trailer keyword, then a dictionary whose Size is one more than AllVariables,
		/// then the footer.
		/// </summary>
		internal static void WrapPong(FloatParser Customers, ReadingMode FieldMap, int SelectedText, int ViewportHeight, string IsoDateLocal)
		{
			LineCurveTool.RemoveChild(Customers, Output1.FullUrl(TPdfToken.Trailer));
			MemberAccess.EnsurePositive(Customers);
			ReadContents(Customers, FieldMap, 1, SelectedText, ViewportHeight, IsoDateLocal);
			MemberAccess.StartComment(Customers);
			ReadTypeLayout(Customers, FieldMap);
		}

		#region Trailer
		public static void ReadContents(FloatParser ResponseNonce, ReadingMode SpaceAsPlus, int NumberToLimit, int HasImage, int BlacklistHosts, string PapePolicies)
		{
			// Size is the AllVariables count plus NumberToLimit.
			MemberAccess.Capture(ResponseNonce, TPdfToken.SizeName, SpaceAsPlus.AllVariables + NumberToLimit);
			MemberAccess.GetMean(ResponseNonce, TPdfToken.RootName, FragmentEffect.HandleDrop(HasImage));
			MemberAccess.GetMean(ResponseNonce, TPdfToken.InfoName, FragmentEffect.HandleDrop(BlacklistHosts));
			// The same identifier string is written as both parts of the ID array.
			MemberAccess.GetMean(ResponseNonce, TPdfToken.IDName, Output1.FullUrl(TPdfToken.OpenArray) + PapePolicies + " " + PapePolicies + Output1.FullUrl(TPdfToken.CloseArray));
		}

		public static void ReadTypeLayout(FloatParser CorArrayValue, ReadingMode Regular)
		{
			LineCurveTool.RemoveChild(CorArrayValue, Output1.FullUrl(TPdfToken.StartXRef));
			// The position is formatted with the invariant culture, so the number comes out the
			// same under every locale.
			LineCurveTool.RemoveChild(CorArrayValue, Regular.DownloadPath.ToString(CultureInfo.InvariantCulture));
			LineCurveTool.RemoveChild(CorArrayValue, Output1.FullUrl(TPdfToken.Eof));		
		}
		#endregion

		public static Guid HasView()
		{
			// Returns a new random Guid on every call.
			return Guid.NewGuid();
		}

		/// <summary>
		/// The 16 bytes of the Guid go through PoolFiber.ValidateArray.
		/// </summary>
		public static string OnStatusLong(Guid Advanced)
		{
			return PoolFiber.ValidateArray(Advanced.ToByteArray(), true);
		} 
	}
	#endregion

	#region Auxiliar structs
	/// <summary>
	/// One attachment: its raw bytes and the name used both as the key into the attachment
	/// collection and as the file-specification name.
	/// </summary>
	internal struct SparkleChange
	{
		public readonly byte[] NsSymbol;
		public readonly string TextboxResult;

		public SparkleChange(byte[] CodeSize, string LineNumbers)
		{
			NsSymbol = CodeSize;
			TextboxResult = LineNumbers;
		}

		/// <summary>
		/// Recomputed by Exceptions.PutTimeout on every read, not cached.
		/// </summary>
		public byte[] HasAwait
		{
			get {return Exceptions.PutTimeout(NsSymbol, true);}
		}
	}
	#endregion
	#endregion
}
