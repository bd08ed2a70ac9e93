/*
 * Turns the XML of a chart part into an in-memory chart model. It pulls elements one at a time
 * from a shared reader and dispatches on each element's name. GetVariables is the entry point: it
 * walks the top level and passes the chartSpace element to EndDocument, which fans out into chart,
 * plot-area, chart-group, series, axis, legend and formatting readers, each filling its own model
 * object. Almost every container reader has the same shape: handle the empty-element case, keep
 * the name from GetToken, advance with VisitBinary, then loop until RepeatTest3 matches that name,
 * switching on HomogenizeImpl and sending unrecognized children to InnerRun. Because every reader
 * shares the one reader position, each branch must move past the element it handled before the
 * loop tests again. Leaf readers fetch attributes before calling ReadAttributes, and most
 * string-to-enumeration readers fall back to a fixed value for unrecognized text.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads info from xml drawingML files.
	/// </summary>
	internal class TableInfo
	{
		/// <summary>
		/// The workbook being loaded. Only BuildKey uses it: it reads the error settings and passes
		/// the workbook as context to the formula parser.
		/// </summary>
		[Borrower]
		readonly ExcelFile Orderer;
		/// <summary>
		/// The pull reader that every method shares. Its position is the only parsing state, so
		/// methods must be called in document order, and each one has to leave the reader past the
		/// element it handled.
		/// </summary>
		[Borrower]
		readonly IntParser TheService;
		/// <summary>
		/// Supplies the printSettings value, resolves the userShapes id through AddMethodName, and
		/// gives the formula parser the value from TestDistinctX.
		/// </summary>
		[Borrower]
		readonly IntegralSet NodesPool;
		/// <summary>
		/// Parses shape properties (spPr) and text properties (txPr and rich) at the current reader
		/// position, on behalf of DoEnsure, SetCharBuffer, ToRoute and ExceptionTest3.
		/// </summary>
		[Borrower]
		readonly GenProxy FromIdProperty;
		/// <summary>
		/// Taken from the reader in the constructor. Its NdProperty is what GetVariables passes to
		/// WithIdentity when reading starts.
		/// </summary>
		[Borrower]
		private readonly FileParameter UsedVariables;
		/// <summary>
		/// Not used for parsing here; it is only forwarded to NodesPool.AddMethodName when a
		/// userShapes element is read.
		/// </summary>
		[Borrower]
		readonly KeyUtil NsSymbolPat;
		/// <summary>
		/// Handed unchanged both to the formula parser in BuildKey and to AddMethodName in PEDump.
		/// </summary>
		readonly int OpcodeBase;

		/// <summary>
		/// Only stores its collaborators. UsedVariables is read from StartYear.FindId, so the
		/// reader must already expose that value when this object is built.
		/// </summary>
		internal TableInfo(IntParser StartYear, ExcelFile ContinueToken, IntegralSet TestClient, GenProxy CanTransform, KeyUtil CurrentSchemas, int UserStateId)
		{
			this.TheService = StartYear;
			this.UsedVariables = TheService.FindId;
			this.Orderer = ContinueToken;
			this.NodesPool = TestClient;
			this.FromIdProperty = CanTransform;
			this.NsSymbolPat = CurrentSchemas;
			this.OpcodeBase = UserStateId;
		}

		/// <summary>
		/// Entry point for one chart part. It positions the reader with WithIdentity and visits the
		/// top-level elements. Only chartSpace is parsed, into SmtpServer; anything else goes to
		/// InnerRun. TryHandleCut runs only after VisitBinary reports that nothing more can be
		/// read.
		/// </summary>
		internal void GetVariables(string CultureNames, ImageWriter SmtpServer)
		{
			TheService.WithIdentity(CultureNames, UsedVariables.NdProperty, false);
			while (TheService.VisitBinary())
			{
				// The chartSpace element is read in full by EndDocument, which returns after its
				// end element, so the outer loop then resumes with whatever follows it.
				if (TheService.HomogenizeImpl() == "chartSpace") EndDocument(SmtpServer);
				else TheService.InnerRun();
			}
			TheService.TryHandleCut();
		}


		/// <summary>
		/// Reads the chartSpace element into NewEventStatus. Its children are dispatched by name,
		/// and each handler moves the reader past its own element. Children with no handler go to
		/// InnerRun, so later elements are still reached.
		/// </summary>
		public void EndDocument(ImageWriter NewEventStatus)
		{
			// The style defaults to 2 before any child is read, so a chart without a style element
			// keeps 2. A style element overwrites it through AsQueryable, which also falls back to
			// 2 when val is missing.
			NewEventStatus.Observable = 2;
			// An empty chartSpace has no children; the reader is advanced past it and only the
			// style default set above remains.
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			// The name kept here is what RepeatTest3 compares against to detect the closing tag.
			// It has to be taken before VisitBinary moves the reader off the opening tag.
			string EndElementName = TheService.GetToken();
			// If the reader cannot advance into the element, the method gives up with only the
			// defaults set instead of looping.
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "date1904":
						{NewEventStatus.VariableRefB = ReadModule();
							break;}
					case "lang":
						{ForOverArray(NewEventStatus);
							break;}
					case "roundedCorners":
						{NewEventStatus.ColorDict = ReadModule();
							break;}
					// The namespaced name and the plain name are both read by AsQueryable, so
					// either form sets the same style value.
					case "http://schemas.microsoft.com/office/drawing/2007/8/2/chart:style":
					case "style":
						{AsQueryable(NewEventStatus);
							break;}
					case "clrMapOvr":
						{AsJsonString(NewEventStatus);
							break;}
					case "pivotSource":
						{RoundingNeeded(NewEventStatus);
							break;}
					case "protection":
						{RunAll(NewEventStatus);
							break;}
					// A new renderer is created for each chart element before it is filled, so a
					// second chart element would replace the first instead of merging into it.
					case "chart":
						{NewEventStatus.Pack2 = new XmlDocRenderer();
							IsOnSurface(NewEventStatus.Pack2);
							break;}
					// spPr and txPr are written through out parameters. A later occurrence
					// therefore replaces an earlier one rather than merging with it.
					case "spPr":
						{DoEnsure(out NewEventStatus.StateExpandUp);
							break;}
					case "txPr":
						{ToRoute(out NewEventStatus.MinSpin);
							break;}
					case "externalData":
						{RemoveTarget(NewEventStatus);
							break;}
					case "printSettings":
						{SetEnabled(NewEventStatus);
							break;}
					case "userShapes":
						{PEDump(NewEventStatus);
							break;}
					case "extLst":
						{LoadAssembly(NewEventStatus);
							break;}
					// Unrecognized children of chartSpace are passed to InnerRun, which keeps the
					// loop moving towards the end element.
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a boolean from the val attribute, falling back to true. The attribute is fetched
		/// before ReadAttributes because it belongs to the current element. Most on/off flags in
		/// this class go through here, so a flag element written without val counts as set.
		/// </summary>
		bool ReadModule()
		{
			bool Result = TheService.TryHandleRedo("val", true);
			TheService.ReadAttributes();
			return Result;
		}

		/// <summary>
		/// Reads val as a double with fallback 0, unscaled. Layout coordinates, trendline offsets
		/// and axis limits are stored exactly as written.
		/// </summary>
		double SendEof()
		{
			double Result = TheService.ForEach("val", 0);
			TheService.ReadAttributes();
			return Result;
		}

		/// <summary>
		/// Reads val as a long with fallback 0. Indexes such as idx, axId and crossAx use it.
		/// </summary>
		long BindGetMember()
		{
			long Result = TheService.ParseThenBy("val", 0);
			TheService.ReadAttributes();
			return Result;
		}

		/// <summary>
		/// Reads val as an int with fallback 0. The clamped angle readers further down build on it.
		/// </summary>
		int GetNames()
		{
			int Result = TheService.RespondNull("val", 0);
			TheService.ReadAttributes();
			return Result;
		}

		/// <summary>
		/// Reads a percentage and returns it as a fraction. For example, val 25 gives 0.25, val -40
		/// gives -0.4, and a missing val gives 0.
		/// </summary>
		double CompileFormat()
		{
			double Result = TheService.ForEach("val", 0);
			TheService.ReadAttributes();

			// The division happens after the read, so the fallback is also divided; it is given in
			// percent just as the file writes it.
			return Result / 100;
		}

		/// <summary>
		/// Like CompileFormat, but with a caller-chosen fallback that is also in percent.
		/// FindOrder(150) with no val returns 1.5; with val 300 it returns 3.
		/// </summary>
		private double FindOrder(int IsCharSetAuto)
		{
			double Result = TheService.ForEach("val", IsCharSetAuto);
			TheService.ReadAttributes();

			return Result / 100;
		}

		/// <summary>
		/// Gap widths: a missing val yields 150 percent, which is returned as 1.5.
		/// </summary>
		double CreateKey()
		{
			return FindOrder(150);
		}

		/// <summary>
		/// The language code is kept as the raw attribute string, without validation or mapping.
		/// </summary>
		void ForOverArray(ImageWriter DeclaredKeys)
		{
			DeclaredKeys.AvailablePorts = TheService.GetAttribute("val");
			TheService.ReadAttributes();
		}

		/// <summary>
		/// The style number falls back to 2 when val is absent, matching the default EndDocument
		/// sets before reading.
		/// </summary>
		void AsQueryable(ImageWriter SUCCEEDED)
		{
			SUCCEEDED.Observable = TheService.RespondNull("val", 2);
			TheService.ReadAttributes();
		}

		/// <summary>
		/// Reads a colour-mapping override. Twelve attributes on the opening tag are each converted
		/// through GenProxy.StealBuffer into a new ScriptFixture. They are read before the empty
		/// check because attributes are only available while the reader is still on the opening
		/// tag.
		/// </summary>
		void AsJsonString(ImageWriter IsAbsoluteUrl)
		{
			IsAbsoluteUrl.PeakWorkingSet = new ScriptFixture();
			IsAbsoluteUrl.PeakWorkingSet.ProbingOnly = (GenProxy.StealBuffer(TheService.GetAttribute("bg1")));
			IsAbsoluteUrl.PeakWorkingSet.BlurEffect = (GenProxy.StealBuffer(TheService.GetAttribute("tx1")));
			IsAbsoluteUrl.PeakWorkingSet.Yellow = (GenProxy.StealBuffer(TheService.GetAttribute("bg2")));
			IsAbsoluteUrl.PeakWorkingSet.SettingList = (GenProxy.StealBuffer(TheService.GetAttribute("tx2")));
			IsAbsoluteUrl.PeakWorkingSet.DumpRequest = (GenProxy.StealBuffer(TheService.GetAttribute("accent1")));
			IsAbsoluteUrl.PeakWorkingSet.NameEscaped = (GenProxy.StealBuffer(TheService.GetAttribute("accent2")));
			IsAbsoluteUrl.PeakWorkingSet.BtnClose = (GenProxy.StealBuffer(TheService.GetAttribute("accent3")));
			IsAbsoluteUrl.PeakWorkingSet.GenericTask = (GenProxy.StealBuffer(TheService.GetAttribute("accent4")));
			IsAbsoluteUrl.PeakWorkingSet.MaxCopyTime = (GenProxy.StealBuffer(TheService.GetAttribute("accent5")));
			IsAbsoluteUrl.PeakWorkingSet.Character = (GenProxy.StealBuffer(TheService.GetAttribute("accent6")));
			IsAbsoluteUrl.PeakWorkingSet.NotMapped1 = (GenProxy.StealBuffer(TheService.GetAttribute("hlink")));
			IsAbsoluteUrl.PeakWorkingSet.Class = (GenProxy.StealBuffer(TheService.GetAttribute("folHlink")));

			// When the override has no children, the attributes already read are all there is.
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// extLst is the only child kept; it is stored on the new object through
				// UsingNamespace.MatchMethod, with a CaseExpr built over the shared reader.
				if (TheService.HomogenizeImpl() == "extLst") UsingNamespace.MatchMethod(ref IsAbsoluteUrl.PeakWorkingSet.HashCodeUpper, new CaseExpr(TheService));
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Reads the pivot source: its name text, its format id, and its extension list.
		/// </summary>
		void RoundingNeeded(ImageWriter DBHost)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			// The target object is created only when the element has content. An empty pivotSource
			// leaves RestRootUrl as it was rather than setting it.
			DBHost.RestRootUrl = new MyIdSerializer();
			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// AsDynamic supplies the element's string content here, as it does for f, v
					// and separator elsewhere in this class.
					case "name":
						DBHost.RestRootUrl.InNsSymbol = TheService.AsDynamic();
						break;
					case "fmtId":
						DBHost.RestRootUrl.Colorizer = TheService.RespondNull("val", 0);
						TheService.ReadAttributes();
						break;
					case "extLst":
						UsingNamespace.MatchMethod(ref DBHost.RestRootUrl.DestWithList, new CaseExpr(TheService));
						break;
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads the protection flags. Each of the five children is a boolean read through
		/// ReadModule, so a child present without val counts as true.
		/// </summary>
		void RunAll(ImageWriter SignReturnTo)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			// As in RoundingNeeded, the object exists only when the element has children. An empty
			// protection element leaves AwaitRole unchanged.
			SignReturnTo.AwaitRole = new AlphaFixture();
			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "chartObject":
						{SignReturnTo.AwaitRole.LogicalTime = ReadModule();
							break;}
					case "data":
						{SignReturnTo.AwaitRole.PricingService = ReadModule();
							break;}
					case "formatting":
						{SignReturnTo.AwaitRole.PropertyTable = ReadModule();
							break;}
					case "selection":
						{SignReturnTo.AwaitRole.CommandInstall = ReadModule();
							break;}
					case "userInterface":
						{SignReturnTo.AwaitRole.NoNewTime = ReadModule();
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}

		}


		/// <summary>
		/// Builds a fresh shape-properties graph, with the nested TShapeProperties and option list
		/// already in place, and lets FromIdProperty fill it from the current spPr using the
		/// TadaFace mask. The result is an out parameter, so any earlier properties on the same
		/// target are discarded.
		/// </summary>
		void DoEnsure(out TObjectProperties IsReadonly)
		{
			IsReadonly = new TObjectProperties();
			IsReadonly.TypeReference = new TShapeProperties();
			IsReadonly.TypeReference.ShapeOptions = new TShapeOptionList();
			// The nested objects must exist before GetStart runs, because GetStart receives the
			// outer object and fills from there.
			this.FromIdProperty.GetStart(IsReadonly, QueryCriteria.TadaFace);
		}

		/// <summary>
		/// The merging counterpart of DoEnsure. It reuses whatever already exists at each level and
		/// creates only the missing parts, so a second spPr for the same data labels adds to the
		/// first instead of replacing it.
		/// </summary>
		void SetCharBuffer(ref TObjectProperties TokenStoreData, bool PageBytes)
		{
			if (TokenStoreData == null) TokenStoreData = new TObjectProperties();
			if (TokenStoreData.TypeReference == null) TokenStoreData.TypeReference = new TShapeProperties();
			if (TokenStoreData.TypeReference.ShapeOptions == null) TokenStoreData.TypeReference.ShapeOptions = new TShapeOptionList();
			
			// The flag selects the mask passed to GetStart. The extension path reached through
			// FirstCall and PopPosition passes true; the ordinary data-label children pass false.
			QueryCriteria Mask = PageBytes ? QueryCriteria.SetCharBuffer : QueryCriteria.BitDirect;
			this.FromIdProperty.GetStart(TokenStoreData, Mask);
		}

		/// <summary>
		/// Reads text properties into a new Derived through EndBeginClear; null is passed as its
		/// second argument.
		/// </summary>
		void ToRoute(out Derived PageRanges)
		{
			PageRanges = new Derived();
			this.FromIdProperty.EndBeginClear(ref PageRanges, null);
		}

		/// <summary>
		/// The externalData element is passed to InnerRun; nothing from it is stored on the target.
		/// </summary>
		void RemoveTarget(ImageWriter TheTextBox)
		{
			TheService.InnerRun();
		}

		/// <summary>
		/// The stored value comes from NodesPool.SetTop; nothing is taken from the element's
		/// attributes or children here.
		/// </summary>
		void SetEnabled(ImageWriter Maximumspeed)
		{
			Maximumspeed.PlusMe = this.NodesPool.SetTop();
		}

		/// <summary>
		/// Reads the userShapes reference. The id attribute is fetched through RebuildTree and
		/// handed, together with NsSymbolPat and OpcodeBase, to NodesPool.AddMethodName, which
		/// receives the new RefTypeExpr as its target.
		/// </summary>
		void PEDump(ImageWriter IsReplicaSet)
		{
			IsReplicaSet.TableCount = new RefTypeExpr();
			// The id must be fetched before ReadAttributes, while the reader is still on this
			// element.
			this.NodesPool.AddMethodName(NsSymbolPat, OpcodeBase, TheService.RebuildTree("id"), IsReplicaSet.TableCount);
			TheService.ReadAttributes();
		}


		/// <summary>
		/// The chartSpace extension list is stored through UsingNamespace.MatchMethod, the same
		/// helper the colour-map override and pivot source use for their own extLst.
		/// </summary>
		void LoadAssembly(ImageWriter NickNames)
		{
			UsingNamespace.MatchMethod(ref NickNames.HwndParent, new CaseExpr(TheService));
		}

		/// <summary>
		/// Reads the chart element: title, 3D view, floor and walls, plot area, legend and display
		/// flags. Each child goes to its own reader and is stored on HomePath.
		/// </summary>
		internal void IsOnSurface(XmlDocRenderer HomePath)
		{
			if (TheService.IsEmptyElement)
			{
                TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// Title, floor, walls, plot area and legend readers all use out parameters, so
					// a repeated element replaces the earlier result.
					case "title":
						{FindPath(out HomePath.ShowScheduled);
							break;}
					case "autoTitleDeleted":
						{HomePath.Intrusive = ReadModule();
							break;}
					case "pivotFmts":
						{BlobSeekTest(out HomePath.RetryLimit);
							break;}
					case "view3D":
						{AssertDynamic(out HomePath.HttpPipe);
							break;}
					// The floor and both walls share one reader because they contain the same
					// children: thickness, spPr, pictureOptions and extLst.
					case "floor":
						{CompareUnary(out HomePath.VSTSResourceId);
							break;}
					case "sideWall":
						{CompareUnary(out HomePath.CatchingUp);
							break;}
					case "backWall":
						{CompareUnary(out HomePath.DataCapture);
							break;}
					case "plotArea":
						{WriteObject(out HomePath.BufferType);
							break;}
					case "legend":
						{CallReadValue(out HomePath.IsLarger);
							break;}
					case "plotVisOnly":
						{HomePath.UnexpectedEOF = ReadModule();
							break;}
					// How blank cells are plotted is mapped by FilteredFilter, which falls back to
					// Zero.
					case "dispBlanksAs":
						{HomePath.LabelToCfNode = FilteredFilter();
							break;}
					case "showDLblsOverMax":
						{HomePath.Anchor = ReadModule();
							break;}
					case "extLst":
						{HomePath.DoJsonEscape(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a title. The out value stays null unless the reader steps into a non-empty
		/// element, so an empty title element yields null rather than an empty title object.
		/// </summary>
		void FindPath(out DepObjFixture PostComments)
		{
			PostComments = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			// The object is created only after VisitBinary succeeds, so every later assignment in
			// the loop has a target.
			PostComments = new DepObjFixture();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "tx":
						{NotNullSubtype(out PostComments.ForceDefault);
							break;}
					case "layout":
						{WaitForTimer(out PostComments.CallFilters);
							break;}
					case "overlay":
						{PostComments.DivisionRole = ReadModule();
							break;}
					case "spPr":
						{DoEnsure(out PostComments.VECTOR);
							break;}
					case "txPr":
						{ToRoute(out PostComments.AccountNumber);
							break;}
					case "extLst":
						{PostComments.CreateInsert(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a tx element, which may hold a cell reference (strRef) or rich text (rich). If
		/// both appear, each is stored in its own field.
		/// </summary>
		void NotNullSubtype(out TypeOfField ParentControls)
		{
			ParentControls = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			// Created after stepping in, so an empty tx yields null.
			ParentControls = new TypeOfField();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "strRef":
						{GetCommand(out ParentControls.OldGossip);
							break;}
					case "rich":
						{ExceptionTest3(out ParentControls.Oldest2);
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a string reference: the formula from f and the cached strings from strCache. An
		/// empty element yields null.
		/// </summary>
		void GetCommand(out ResolveResult BoundType)
		{
			BoundType = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			BoundType = new ResolveResult();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "f":
						{BuildKey(out BoundType.ClientCallback);
							break;}
					case "strCache":
						{DefineSection(out BoundType.IsoDateFormat);
							break;}
					case "extLst":
						{BoundType.MakeReference(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Parses the formula text of an f element. The parser result becomes CurPos; when parsing
		/// fails and errors are not being raised, a fallback value from Combinator.SetItemsSource
		/// is stored instead.
		/// </summary>
		void BuildKey(out LeafUShort CreatedOnUtc)
		{
			// The text is taken first; every later step works on this string only.
			string NamedRange = TheService.AsDynamic();
			CreatedOnUtc = new LeafUShort();

			// Raising an error requires both conditions. With RecoveryMode on, this is false
			// whatever the flags say. With RecoveryMode off, it is true only if
			// ErrorOnXlsxInvalidFormula is set in ErrorActions.
			bool ThrowOnError = !Orderer.RecoveryMode && (Orderer.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidFormula) != 0;
			// The start-formula token is prepended because the stored text lacks it. For example,
			// text Sheet1!A1 reaches the parser with that token in front.
			NamespaceInfo FP = new NamespaceInfo(Orderer, OpcodeBase, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + NamedRange, ThrowOnError, false);
			// The value from NodesPool.TestDistinctX is set on the parser before any parse step
			// runs.
			FP.TestCreation(NodesPool.TestDistinctX());
			try
			{
				// DeleteIfExists runs before ForbiddenIfNot inside the same try block, so a
				// FlexCelException from either one is handled by the catch below.
				FP.DeleteIfExists();
				CreatedOnUtc.CurPos = FP.ForbiddenIfNot();
			}
			catch (FlexCelException)
			{
				// In strict mode the exception propagates to the caller. Otherwise the fallback
				// value below lets loading continue past the bad formula.
				if (ThrowOnError) throw;
				CreatedOnUtc.CurPos = new TimerData(Combinator.SetItemsSource<ConvCast>());
			}
		}

		/// <summary>
		/// Reads a string cache into a list of points. LargeImage is created before the empty
		/// check, so the out value is never null, even for an empty cache.
		/// </summary>
		void DefineSection(out OffOnConverter LargeImage)
		{
			LargeImage = new OffOnConverter();
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			// Points are collected in a list and copied into an array once the loop ends.
			List<SimpleQuery> TagServerIds = new List<SimpleQuery>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// The declared point count is not stored; the number of pt elements read
					// decides the array length.
					case "ptCount":
						{TheService.InnerRun();
							break;}
					// The point is added before it is filled, so ApiTaskAsync fills the last entry
					// in place.
					case "pt":
						{TagServerIds.Add(new SimpleQuery());
							ApiTaskAsync(TagServerIds[TagServerIds.Count - 1]);
							break;}
					case "extLst":
						{LargeImage.ForEachFormat(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
			// Reached only when the element had content. An early return leaves RvaTarget as the
			// constructor set it.
			LargeImage.RvaTarget = TagServerIds.ToArray();
		}

		/// <summary>
		/// Reads one cached string point. The idx attribute is read before the empty check because
		/// it belongs to the opening tag; it falls back to 0.
		/// </summary>
		void ApiTaskAsync(SimpleQuery AcceptChanges)
		{
			AcceptChanges.PackManager = TheService.ParseThenBy("idx", 0);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// The string comes from the v child. If there is more than one, the last one wins.
				if (TheService.HomogenizeImpl() == "v") AcceptChanges.PackageNumber = TheService.AsDynamic();
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Rich text in a tx element is read the same way ToRoute reads txPr: a new Derived filled
		/// through EndBeginClear.
		/// </summary>
		void ExceptionTest3(out Derived ThreadPoolType)
		{
			ThreadPoolType = new Derived();
			this.FromIdProperty.EndBeginClear(ref ThreadPoolType, null);
		}

		/// <summary>
		/// Reads a layout. Only its manualLayout child and its extension list are stored; an empty
		/// layout yields null.
		/// </summary>
		void WaitForTimer(out FakeEvent NewReference)
		{
			NewReference = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			NewReference = new FakeEvent();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "manualLayout":
						{ReadField(out NewReference.GitTokenRoot);
							break;}
					case "extLst":
						{NewReference.GetConstructor(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a manual layout: position and size values plus their modes. The object is created
		/// before the empty check, so the out value is non-null even for an empty element.
		/// </summary>
		void ReadField(out ListComparer FloatProperty)
		{
			// Values not present in the element keep their constructor defaults.
			FloatProperty = new ListComparer();
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "layoutTarget":
						{FloatProperty.NodePool = TestTwoMaxKeys();
							break;}
					case "xMode":
						{FloatProperty.Finance = NumberComplex();
							break;}
					case "yMode":
						{FloatProperty.AMOUNT = NumberComplex();
							break;}
					case "wMode":
						{FloatProperty.ItemsAdded = NumberComplex();
							break;}
					case "hMode":
						{FloatProperty.OldAuthors = NumberComplex();
							break;}
					case "x":
						{FloatProperty.ServerUserKey = SendEof();
							break;}
					case "y":
						{FloatProperty.GoodUri = SendEof();
							break;}
					case "w":
						{FloatProperty.LogBox = SendEof();
							break;}
					case "h":
						{FloatProperty.AccessResult = SendEof();
							break;}
					case "extLst":
						{FloatProperty.InsertChild(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps the layout target. inner gives Dissoc. outer and any other string give Adjustment,
		/// so an unknown value is read as outer.
		/// </summary>
		AnyNode TestTwoMaxKeys()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				// inner is the only value that produces Dissoc.
				case "inner":
					return AnyNode.Dissoc;
				case "outer":
					return AnyNode.Adjustment;
				default:
					return AnyNode.Adjustment;
			}
		}

		/// <summary>
		/// Maps a layout mode. edge gives MaxConstraint; factor and any other string give
		/// ImageWidth.
		/// </summary>
		FubuOwinHost NumberComplex()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "edge":
					return FubuOwinHost.MaxConstraint;
				case "factor":
					return FubuOwinHost.ImageWidth;
				default:
					return FubuOwinHost.ImageWidth;
			}
		}

		/// <summary>
		/// Reads the pivot formats. Only pivotFmt children are kept, and they are appended to the
		/// Javascript list of a new CSharpLanguage. That list is used without a null check, so the
		/// constructor must create it.
		/// </summary>
		void BlobSeekTest(out CSharpLanguage IsByRef)
		{
			IsByRef = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			IsByRef = new CSharpLanguage();
			while (!TheService.RepeatTest3(EndElementName))
			{
				// GetTimeSpan appends to the list itself, and only for non-empty pivotFmt
				// elements.
				if (TheService.HomogenizeImpl() == "pivotFmt") GetTimeSpan(IsByRef.Javascript);
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Reads one pivot format: its index, shape and text properties, marker, data label and
		/// extension list. The new object is added to the list as soon as the reader has stepped
		/// in.
		/// </summary>
		void GetTimeSpan(List<PackageService> BlockStack)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			// An empty pivotFmt returns before this point, so it adds no entry.
			PackageService BlockObj = new PackageService();
			BlockStack.Add(BlockObj);
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "idx":
						{BlockObj.TypeMode = BindGetMember();
							break;}
					case "spPr":
						{DoEnsure(out BlockObj.PreviewPlace);
							break;}
					case "txPr":
						{ToRoute(out BlockObj.ExplicitRole);
							break;}
					case "marker":
						{GetBottomPt(out BlockObj.MemberIdString);
							break;}
					case "dLbl":
						{FindTypeRef(out BlockObj.DirtyBaseText);
							break;}
					case "extLst":
						{BlockObj.AcceptElements(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a marker: symbol, size, shape properties and extension list. An empty marker
		/// yields null.
		/// </summary>
		void GetBottomPt(out CopyDataStruct Reviews)
		{
			Reviews = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			Reviews = new CopyDataStruct();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// One symbol element fills two fields: the marker type that is returned, and
					// the auto flag set through the out argument.
					case "symbol":
						{Reviews.SameBundle = EnumEventProps(out Reviews.Pinvoke);
							break;}
					case "size":
						{Reviews.CurrentRequest = InlineAssembly();
							break;}
					case "spPr":
						{DoEnsure(out Reviews.Undispatched);
							break;}
					case "extLst":
						{Reviews.ConfigureHttp(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps a marker symbol. auto returns None with the flag set to true. Any unknown string
		/// returns None with the flag false. For example, val star gives (Star, false) and val auto
		/// gives (None, true).
		/// </summary>
		TChartMarkerType EnumEventProps(out bool TokenNotFound)
		{
			TokenNotFound = false;
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "circle":
					return TChartMarkerType.Circle;
				case "dash":
					return TChartMarkerType.StandardDeviation;
				case "diamond":
					return TChartMarkerType.Diamond;
				case "dot":
					return TChartMarkerType.DowJones;
				case "none":
					return TChartMarkerType.None;
				case "picture":
					return TChartMarkerType.Image;
				case "plus":
					return TChartMarkerType.Plus;
				case "square":
					return TChartMarkerType.Square;
				case "star":
					return TChartMarkerType.Star;
				case "triangle":
					return TChartMarkerType.Triangle;
				case "x":
					return TChartMarkerType.X;
				// auto is kept apart from none only through the flag; both return the same marker
				// type.
				case "auto":
					TokenNotFound = true;
					return TChartMarkerType.None;
				default:
					return TChartMarkerType.None;
			}
		}

		/// <summary>
		/// Reads a marker size, keeping it within 2 to 72. For example, a missing val gives 5, 0
		/// gives 5, 1 gives 2, 40 stays 40, and 90 gives 72.
		/// </summary>
		int InlineAssembly()
		{
			// The fallback 5 applies when val is missing.
			int Result = TheService.RespondNull("val", 5);
			TheService.ReadAttributes();
			// Zero is replaced before the lower bound is applied, so it becomes 5 instead of 2.
			if (Result == 0) Result = 5;
			if (Result < 2) Result = 2;
			if (Result > 72) Result = 72;
			return Result;
		}

		/// <summary>
		/// Reads one data label. idx, delete, layout and tx are handled here and extLst by
		/// GetOrder; every other child goes to ToBgraColor with false, which fills the shared label
		/// settings in NNumberOfLinks.IListGeneric.
		/// </summary>
		void FindTypeRef(out NoRootModule ShowIcon)
		{
			ShowIcon = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			ShowIcon = new NoRootModule();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "idx":
						{ShowIcon.SubDelimeters = BindGetMember();
							break;}
					case "delete":
						{ShowIcon.CommandClear = ReadModule();
							break;}
					case "layout":
						{WaitForTimer(out ShowIcon.NNumberOfLinks.OutStr);
							break;}
					case "tx":
						{NotNullSubtype(out ShowIcon.NNumberOfLinks.Arrays);
							break;}
					case "extLst":
						{GetOrder(ShowIcon);
							break;}
					default:
						// ToBgraColor covers the settings that single labels and label groups
						// share, so they are parsed in one place.
						ToBgraColor(ref ShowIcon.NNumberOfLinks.IListGeneric, false);
						break;
				}
			}
		}

		/// <summary>
		/// Reads one data-label setting into ForeignKeys and returns. It is called once per child
		/// by the loops in FindTypeRef and GetScanner, and it reads the name through ResizeImpl
		/// rather than HomogenizeImpl. Every branch returns after handling or skipping the element.
		/// </summary>
		void ToBgraColor(ref MongoUtils ForeignKeys, bool ShellVersion)
		{
			// Each case handles exactly one child, so the caller's loop moves to the next sibling
			// after this call.
			switch (TheService.ResizeImpl())
			{
				case "numFmt":
					{UnFrameData(out ForeignKeys.Broadcast);
						return;}
				case "spPr":
					{SetCharBuffer(ref ForeignKeys.RootScope, ShellVersion);
						return;}
				case "txPr":
					{ToRoute(out ForeignKeys.PrepareAck);
						return;}
				case "dLblPos":
					{ForeignKeys.DragStarted = AddTarget();
						return;}
				case "showLegendKey":
					{ForeignKeys.IsDBNullMethod = ReadModule();
						return;}
				case "showVal":
					{ForeignKeys.TargetSize = ReadModule();
						return;}
				case "showCatName":
					{ForeignKeys.LastCallNum = ReadModule();
						return;}
				case "showSerName":
					{ForeignKeys.Primes = ReadModule();
						return;}
				case "showPercent":
					{ForeignKeys.PluginCreator = ReadModule();
						return;}
				case "showBubbleSize":
					{ForeignKeys.LoadFactorPerc = ReadModule();
						return;}
				// The separator is kept as the element's string content, not as an attribute.
				case "separator":
					{ForeignKeys.TextArea = TheService.AsDynamic();
						return;}
				case "showDataLabelsRange":
					{ForeignKeys.MapFunc = ReadModule();
						return;}
				default:
					TheService.InnerRun();
					return;
			}
		}

		/// <summary>
		/// Maps a label position. Any unknown string yields ForceDescr, a value that none of the
		/// listed strings produce.
		/// </summary>
		NonceDataTable AddTarget()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "bestFit":
					return NonceDataTable.ValidTypes;
				case "b":
					return NonceDataTable.LeaveTry;
				case "ctr":
					return NonceDataTable.Hash1;
				case "inBase":
					return NonceDataTable.CaseLabelRole;
				case "inEnd":
					return NonceDataTable.QueryKeywords;
				case "l":
					return NonceDataTable.HTRIGHT;
				case "outEnd":
					return NonceDataTable.LogsCmd;
				case "r":
					return NonceDataTable.AclWrite;
				case "t":
					return NonceDataTable.EndOfDocument;
				// Nine named positions are listed; everything else falls through to ForceDescr.
				default:
					return NonceDataTable.ForceDescr;
			}
		}

		/// <summary>
		/// Reads a number format from two attributes. The out parameter is assigned field by field
		/// without being constructed, which C# only accepts when HashSetList is a value type.
		/// </summary>
		void UnFrameData(out HashSetList IsAutoLayout)
		{
			IsAutoLayout.OpenIdBox = TheService.GetAttribute("formatCode");
			// sourceLinked falls back to false; both attributes are read before ReadAttributes.
			IsAutoLayout.ReadRequestId = TheService.TryHandleRedo("sourceLinked", false);
			TheService.ReadAttributes();
		}

		/// <summary>
		/// Reads the 3D view. The rotation and perspective readers limit their angles to fixed
		/// ranges, and the percentage readers divide by 100. An empty view3D yields null.
		/// </summary>
		void AssertDynamic(out ThreadScope DataSize)
		{
			DataSize = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			DataSize = new ThreadScope();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "rotX":
						{DataSize.ViewProvider = GetDocumentId();
							break;}
					case "hPercent":
						{DataSize.Sizeof = GetTypesString();
							break;}
					case "rotY":
						{DataSize.ProcessedOuput = NodesRemoved();
							break;}
					case "depthPercent":
						{DataSize.MyInputHandler = SeatRow();
							break;}
					case "rAngAx":
						{DataSize.OverheadValid = ReadModule();
							break;}
					case "perspective":
						{DataSize.IsExtension = GetLocalName();
							break;}
					case "extLst":
						{DataSize.ChunkMessage(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Limits the X rotation to -90 through 90. For example, -120 gives -90, 45 stays 45, and
		/// 100 gives 90.
		/// </summary>
		int GetDocumentId()
		{
			int Result = GetNames();
			if (Result < -90) return -90;
			if (Result > 90) return 90;
			return Result;
		}

		/// <summary>
		/// The height percentage becomes a fraction; for example, 150 gives 1.5.
		/// </summary>
		double GetTypesString()
		{
			return CompileFormat();

		}

		/// <summary>
		/// Limits the Y rotation to 0 through 360. For example, -10 gives 0 and 400 gives 360.
		/// </summary>
		int NodesRemoved()
		{
			int Result = GetNames();
			if (Result < 0) return 0;
			if (Result > 360) return 360;
			return Result;
		}

		/// <summary>
		/// The depth percentage becomes a fraction; for example, 200 gives 2.
		/// </summary>
		double SeatRow()
		{
			return CompileFormat();
		}

		/// <summary>
		/// Limits the perspective to 0 through 240. For example, -5 gives 0 and 300 gives 240.
		/// </summary>
		int GetLocalName()
		{
			int Result = GetNames();
			if (Result < 0) return 0;
			if (Result > 240) return 240;
			return Result;
		}

		/// <summary>
		/// Reads a floor or wall: thickness, shape properties, picture options and extension list.
		/// An empty element yields null.
		/// </summary>
		void CompareUnary(out GrantTypes LoadedScripts)
		{
			LoadedScripts = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			LoadedScripts = new GrantTypes();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "thickness":
						{LoadedScripts.LocalCount = SendEof();
							break;}
					case "spPr":
						{DoEnsure(out LoadedScripts.Symbol);
							break;}
					case "pictureOptions":
						{GetDirective(out LoadedScripts.CloseOutput);
							break;}
					case "extLst":
						{LoadedScripts.GetStorageKey(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads picture options: three apply-to flags, the picture format and the stack unit. An
		/// empty element yields null.
		/// </summary>
		void GetDirective(out CV_ptrmode EndDateTime)
		{
			EndDateTime = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			EndDateTime = new CV_ptrmode();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "applyToFront":
						{EndDateTime.LastRead = ReadModule();
							break;}
					case "applyToSides":
						{EndDateTime.MasterTable = ReadModule();
							break;}
					case "applyToEnd":
						{EndDateTime.Overloads = ReadModule();
							break;}
					case "pictureFormat":
						{EndDateTime.ExternAlias = TestDeleteBy();
							break;}
					case "pictureStackUnit":
						{EndDateTime.Navigation = SendEof();
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps the picture format. Unknown strings give the same value as stretch.
		/// </summary>
		AmbrosiaOutput TestDeleteBy()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "stretch":
					return AmbrosiaOutput.ReqStream;
				case "stack":
					return AmbrosiaOutput.Policies;
				case "stackScale":
					return AmbrosiaOutput.ComImport;
				// The fallback matches the stretch case, so unknown text reads as stretch.
				default:
					return AmbrosiaOutput.ReqStream;
			}
		}

		/// <summary>
		/// Reads the plot area. Chart groups are appended in document order to the UpdateAddress
		/// list and axes to the Loading list; both lists are used directly, so SafeRaise must
		/// create them. A plot area with two groups, such as a bar and a line, produces two entries
		/// in that order.
		/// </summary>
		void WriteObject(out SafeRaise Deployments)
		{
			Deployments = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			Deployments = new SafeRaise();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "layout":
						{WaitForTimer(out Deployments.GetConnection);
							break;}
					// Every chart-group reader adds its own object to the list before reading, so
					// even an empty group leaves an entry.
					case "areaChart":
						{GetTestCase(Deployments.UpdateAddress);
							break;}
					case "area3DChart":
						{DeleteClient(Deployments.UpdateAddress);
							break;}
					case "lineChart":
						{Setting(Deployments.UpdateAddress);
							break;}
					case "line3DChart":
						{ReadMinKey(Deployments.UpdateAddress);
							break;}
					case "stockChart":
						{IsPointerImpl(Deployments.UpdateAddress);
							break;}
					case "radarChart":
						{InvokeCallsNth(Deployments.UpdateAddress);
							break;}
					case "scatterChart":
						{WriteText(Deployments.UpdateAddress);
							break;}
					case "pieChart":
						{FindWord1(Deployments.UpdateAddress);
							break;}
					case "pie3DChart":
						{RemoveItem(Deployments.UpdateAddress);
							break;}
					case "doughnutChart":
						{Replay(Deployments.UpdateAddress);
							break;}
					case "barChart":
						{ToSnapshot(Deployments.UpdateAddress);
							break;}
					case "bar3DChart":
						{GetOperation(Deployments.UpdateAddress);
							break;}
					case "ofPieChart":
						{VerifyInternal(Deployments.UpdateAddress);
							break;}
					case "surfaceChart":
						{MapArea(Deployments.UpdateAddress);
							break;}
					case "surface3DChart":
						{AddKeywords(Deployments.UpdateAddress);
							break;}
					case "bubbleChart":
						{MapWithRemap4(Deployments.UpdateAddress);
							break;}
					// Value, category, date and series axes all go into the same Loading list, in
					// document order.
					case "valAx":
						{PeekBsonType(Deployments.Loading);
							break;}
					case "catAx":
						{ItemQuestion2(Deployments.Loading);
							break;}
					case "dateAx":
						{FloatToString(Deployments.Loading);
							break;}
					case "serAx":
						{ScriptExecutor(Deployments.Loading);
							break;}
					case "dTable":
						{LineInserted(out Deployments.Packed);
							break;}
					case "spPr":
						{DoEnsure(out Deployments.MvvmCross);
							break;}
					case "extLst":
						{Deployments.SendIntroCard(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads an area chart group. The group is added to the list before the empty check, so an
		/// empty areaChart still counts. Every child is handed to SetShouldRaise, which handles the
		/// settings area groups share with other chart types.
		/// </summary>
		void GetTestCase(List<DebugType> OAuthConsumers)
		{
			IndexOption AreaChart = new IndexOption();
			// Added before reading, so its position in the list follows document order even if
			// reading stops early.
			OAuthConsumers.Add(AreaChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				TheService.HomogenizeImpl();
				SetShouldRaise(AreaChart);
			}
		}

		/// <summary>
		/// Handles the children common to area and area 3D groups: axis ids, grouping, vary-colors,
		/// series and drop lines. Anything else goes to GetClassMap, which handles data labels and
		/// the extension list or skips the element.
		/// </summary>
		private void SetShouldRaise(CollectionInfo Values4)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "axId":
					ReadEvents(ref Values4.Globals);
					return;
				case "grouping":
					Values4.CommonShPaths = ExpandGitAcl();
					return;
				case "varyColors":
					Values4.ProjectWrite = ReadModule();
					return;
				case "ser":
					CreateProvider(ref Values4.ReloadCounter);
					return;
				case "dropLines":
					RequiresHttps(out Values4.LanguageRow);
					return;
				// The chain continues to GetClassMap, which every chart-group reader uses as its
				// last step.
				default:
					this.GetClassMap(Values4);
					return;
			}
		}

		/// <summary>
		/// Axis ids are appended one at a time, so a group with two axId elements ends up with an
		/// array of two ids.
		/// </summary>
		void ReadEvents(ref long[] Indexed)
		{
			GetCurrentUser(ref Indexed);
		}

		/// <summary>
		/// Appends one value to a nullable array by copying it into an array one element longer.
		/// For example, null plus 4 gives [4], and [3, 7] plus 9 gives [3, 7, 9]. ReadEndArray uses
		/// it too, for the custom split points.
		/// </summary>
		void GetCurrentUser(ref long[] IsCancel)
		{
			if (IsCancel == null) IsCancel = new long[] { BindGetMember() };
			else
			{
				// A new array is built because C# arrays cannot grow; the old contents are copied
				// before the new value is written into the last slot.
				long[] Temp = new long[IsCancel.Length + 1];
				Array.Copy(IsCancel, Temp, IsCancel.Length);
				IsCancel = Temp;
				IsCancel[IsCancel.Length - 1] = BindGetMember();
			}
		}

		/// <summary>
		/// Maps the grouping. Unknown strings give Clustered, the same value as clustered.
		/// </summary>
		TStackedMode ExpandGitAcl()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "percentStacked":
					return TStackedMode.Stacked100;
				case "stacked":
					return TStackedMode.Stacked;
				case "standard":
					return TStackedMode.Standard;
				case "clustered":
					return TStackedMode.Clustered;
				default:
					return TStackedMode.Clustered;
			}
		}

		/// <summary>
		/// Adds one area series. The container is created on the first series. RenderCell receives
		/// a new V1Loader, and the value it returns is the one that BuildNodeModel fills.
		/// </summary>
		void CreateProvider(ref OtherDest<V1Loader> RealObject)
		{
			if (RealObject == null) RealObject = new OtherDest<V1Loader>();
			// The returned object is used, not the argument, so what RenderCell chooses to return
			// decides which instance is filled.
			V1Loader Current = RealObject.RenderCell(new V1Loader());
			BuildNodeModel(Current);
		}

		/// <summary>
		/// Reads an area series. pictureOptions and dPt are handled here; every other child goes to
		/// DeleteCalendar, then TestHourShift, then StubAsset, so the shared series settings are
		/// read in one place.
		/// </summary>
		void BuildNodeModel(V1Loader HasClrType)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;

			// Data points are gathered first and attached only after the loop.
			List<SessionState> PointList = new List<SessionState>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "pictureOptions":
						{GetDirective(out HasClrType.InTransit);
							break;}
					case "dPt":
						{Redraw(PointList);
							break;}
					default:
						this.DeleteCalendar(HasClrType);
						break;
				}
			}

			// ToolbarRight is set only when at least one dPt was read; without points it keeps its
			// previous value.
			if (PointList.Count > 0)
			{
				HasClrType.ToolbarRight = new JoinRec();
				HasClrType.ToolbarRight.PositionStack = PointList.ToArray();
			}
		}

		/// <summary>
		/// Reads one data point into a new entry appended to the list. Empty dPt elements are not
		/// added.
		/// </summary>
		void Redraw(List<SessionState> DelegateToken)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			// The new point is appended first and then filled in place through the last index.
			DelegateToken.Add(new SessionState());
			SessionState ColorPoint = DelegateToken[DelegateToken.Count - 1];
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "idx":
						{ColorPoint.LeftJustify = BindGetMember();
							break;}
					case "invertIfNegative":
						{ColorPoint.PowerAssign = ReadModule();
							break;}
					case "marker":
						{GetBottomPt(out ColorPoint.LockStatement);
							break;}
					case "bubble3D":
						{ColorPoint.BlobType = ReadModule();
							break;}
					case "explosion":
						{ColorPoint.OPERATOR = BindGetMember();
							break;}
					case "spPr":
						{DoEnsure(out ColorPoint.EndValue);
							break;}
					case "pictureOptions":
						{GetDirective(out ColorPoint.Typearg);
							break;}
					case "extLst":
						{ColorPoint.SaveMessage(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Handles trendlines and error bars for series types that allow them, and passes
		/// everything else on to TestHourShift. A trendline is written through an out parameter, so
		/// a second trendline replaces the first. Error bars are appended, so every errBars element
		/// is kept.
		/// </summary>
		void DeleteCalendar(ExtensionBase IssueMarker)
		{
			switch (TheService.HomogenizeImpl())
			{
				// Only the most recent trendline survives, because the field holds a single
				// object.
				case "trendline":
					{TestTimeZone(out IssueMarker.S2dLookupY);
						break;}
				// The array grows by one slot for each errBars element. For example, null becomes
				// length 1 and length 2 becomes length 3; the slot stays null if RegisterSkills
				// finds the element empty.
				case "errBars":
					{int Index = (IssueMarker.CommitAck == null) ? 1 : (IssueMarker.CommitAck.Length + 1);
						Array.Resize(ref IssueMarker.CommitAck,
							Index);
						// RegisterSkills writes straight into the new last slot through out, so no
						// temporary is needed.
						RegisterSkills(out IssueMarker.CommitAck[IssueMarker.CommitAck.Length - 1]);
						break;}
				default:
					this.TestHourShift(IssueMarker);
					break;
			}
		}

		/// <summary>
		/// Reads a trendline: name, type, order, period, forward and backward extension, intercept,
		/// display flags, label and extension list. An empty element yields null.
		/// </summary>
		void TestTimeZone(out NullDispatcher ViewDispatcher)
		{
			ViewDispatcher = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			ViewDispatcher = new NullDispatcher();
			while ((!TheService.RepeatTest3(EndElementName)))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "name":
						{ViewDispatcher.PrettyBody = TheService.AsDynamic();
							break;}
					case "spPr":
						{DoEnsure(out ViewDispatcher.CommentParser);
							break;}
					case "trendlineType":
						{ViewDispatcher.OpenSetType = IsAssignable();
							break;}
					// The polynomial order must be 2 through 6. Out-of-range values are reset to
					// 2, not clamped: 7 becomes 2, 1 becomes 2, and 4 stays 4.
					case "order":
						ViewDispatcher.ShadowSize = GetNames();
						if (ViewDispatcher.ShadowSize < 2 || ViewDispatcher.ShadowSize > 6) ViewDispatcher.ShadowSize = 2;
						break;
					case "period":
						{ViewDispatcher.OverThreshold = BindGetMember();
							// The period is only bounded from below. Values 0 and 1 become 2, and
							// there is no upper limit.
							if (ViewDispatcher.OverThreshold < 2) ViewDispatcher.OverThreshold = 2;
							break;}
					case "forward":
						{ViewDispatcher.LiveUntil = SendEof();
							break;}
					case "backward":
						{ViewDispatcher.StartArray = SendEof();
							break;}
					case "intercept":
						{ViewDispatcher.HelpInvoked = SendEof();
							break;}
					case "dispRSqr":
						{ViewDispatcher.BackwardReader = ReadModule();
							break;}
					case "dispEq":
						{ViewDispatcher.Items = ReadModule();
							break;}
					case "trendlineLbl":
						{SwapSides(out ViewDispatcher.Vertical);
							break;}
					case "extLst":
						{ViewDispatcher.DetermineTopc(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps the trendline type. Unknown strings give the same value as linear.
		/// </summary>
		DefTypeParser IsAssignable()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "exp":
					return DefTypeParser.DwHighDateTime;
				case "linear":
					return DefTypeParser.LogimelnoTrale;
				case "log":
					return DefTypeParser.ValuesSet;
				case "movingAvg":
					return DefTypeParser.Squirrel;
				case "poly":
					return DefTypeParser.Rotation;
				case "power":
					return DefTypeParser.AbandonMessage;
				default:
					return DefTypeParser.LogimelnoTrale;
			}
		}

		/// <summary>
		/// Reads a trendline label: layout, text, number format, shape and text properties, and
		/// extension list. An empty element yields null.
		/// </summary>
		void SwapSides(out AlbumCase IsLocalHoliday)
		{
			IsLocalHoliday = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			IsLocalHoliday = new AlbumCase();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "layout":
						{WaitForTimer(out IsLocalHoliday.GeneralUpper);
							break;}
					case "tx":
						{NotNullSubtype(out IsLocalHoliday.NumJobsFired);
							break;}
					case "numFmt":
						{UnFrameData(out IsLocalHoliday.CacheLock);
							break;}
					case "spPr":
						{DoEnsure(out IsLocalHoliday.CssSettings);
							break;}
					case "txPr":
						{ToRoute(out IsLocalHoliday.OrgRead);
							break;}
					case "extLst":
						{IsLocalHoliday.FixAllTypes(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads one error-bar definition: direction, bar type, value type, end-cap flag, plus and
		/// minus sources, fixed value, shape properties and extension list. An empty element yields
		/// null.
		/// </summary>
		void RegisterSkills(out MsfDirectory AsGuid)
		{
			AsGuid = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			AsGuid = new MsfDirectory();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "errDir":
						{AsGuid.Rsched = ReadContents();
							break;}
					case "errBarType":
						{AsGuid.PUBLIC = BitwiseNot();
							break;}
					case "errValType":
						{AsGuid.EncLog = FromResultType();
							break;}
					case "noEndCap":
						{AsGuid.BestFitMask = ReadModule();
							break;}
					case "plus":
						{FindOperator(out AsGuid.ColumnHandle);
							break;}
					case "minus":
						{FindOperator(out AsGuid.ConfigsJson);
							break;}
					case "val":
						{AsGuid.Resolvers = SendEof();
							break;}
					case "spPr":
						{DoEnsure(out AsGuid.IntKey);
							break;}
					case "extLst":
						{AsGuid.LogOutResponse(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps the error-bar direction. Unknown strings give the same value as x.
		/// </summary>
		NewsSkill ReadContents()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "x":
					return NewsSkill.IsIncrement;
				case "y":
					return NewsSkill.ItemIdReprompt;
				default:
					return NewsSkill.IsIncrement;
			}
		}

		/// <summary>
		/// Maps the error-bar type. Unknown strings give the same value as both.
		/// </summary>
		LogEnabler BitwiseNot()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "both":
					return LogEnabler.WithSuffix;
				case "minus":
					return LogEnabler.GuidString;
				case "plus":
					return LogEnabler.CombineMode;
				default:
					return LogEnabler.WithSuffix;
			}
		}

		/// <summary>
		/// Maps the error-value type. Unknown strings give the same value as fixedVal.
		/// </summary>
		LispReader FromResultType()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "cust":
					return LispReader.OrderPlaced;
				case "fixedVal":
					return LispReader.JobExCount;
				case "percentage":
					return LispReader.Attached;
				case "stdDev":
					return LispReader.WebException;
				case "stdErr":
					return LispReader.MultiStream;
				default:
					return LispReader.JobExCount;
			}
		}

		/// <summary>
		/// Reads the data sources and data labels of a series. Category and x values share one
		/// reader, and values and y values share another. Other children go to StubAsset for the
		/// index, order, title, shape properties and extensions.
		/// </summary>
		void TestHourShift(LabelSym32 IsPublic)
		{
			switch (TheService.HomogenizeImpl())
			{
				// A scatter series uses xVal where other series use cat, so both names fill the
				// same field.
				case "cat":
				case "xVal":
					{StringLength(out IsPublic.CenterBefore);
						break;}
				case "val":
				case "yVal":
					{FindOperator(out IsPublic.Decorator);
						break;}
				case "dLbls":
					{SetILMap(out IsPublic.HasAggregate);
						break;}
				default:
					this.StubAsset(IsPublic);
					break;
			}
		}

		/// <summary>
		/// Reads a category source. Each recognized child replaces ToPath with a new Student tagged
		/// with its kind and holding the parsed reference or literal. The last recognized child
		/// wins, and the result stays null if none is found.
		/// </summary>
		void StringLength(out Student ToPath)
		{
			ToPath = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// The tag passed to Student records which of the five source forms was read,
					// so later code can tell what TestData holds.
					case "multiLvlStrRef":
						{ToPath = new Student(SomeEndpoints.MdNewSlot);
							WriteTypeID(out EventRecord MultiLevelRef);
							ToPath.TestData = MultiLevelRef;
							break;}
					case "numRef":
						{ToPath = new Student(SomeEndpoints.TimezoneField);
							AddBeforeSelf(out EventQuery NumRef);
							ToPath.TestData = NumRef;
							break;}
					case "numLit":
						{ToPath = new Student(SomeEndpoints.Mocks);
							IsCharacter(out EventQuery NumLit);
							ToPath.TestData = NumLit;
							break;}
					case "strRef":
						{ToPath = new Student(SomeEndpoints.EmptyNode);
							GetCommand(out ResolveResult StrRef);
							ToPath.TestData = StrRef;
							break;}
					case "strLit":
						{ToPath = new Student(SomeEndpoints.KeySelector);
							GetBlock(out ResolveResult StrLit);
							ToPath.TestData = StrLit;
							break;}
					// Unrecognized children leave ToPath unchanged.
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a multi-level string reference: its formula, its level cache and its extension
		/// list. An empty element yields null.
		/// </summary>
		void WriteTypeID(out EventRecord BaseDirectory)
		{
			BaseDirectory = null;

			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			BaseDirectory = new EventRecord();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "f":
						{BuildKey(out BaseDirectory.ClientCallback);
							break;}
					case "multiLvlStrCache":
						{VisitAlias(out BaseDirectory.CheckSum);
							break;}
					case "extLst":
						{BaseDirectory.MakeReference(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a multi-level string cache as an array of levels, one per lvl element, in document
		/// order. An empty element yields null.
		/// </summary>
		void VisitAlias(out BranchingType ScheduledAt)
		{
			ScheduledAt = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			ScheduledAt = new BranchingType();
			// Levels are collected in a list and copied into Flash once all children are read.
			List<HttpEntity> Levels = new List<HttpEntity>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "ptCount":
						{TheService.InnerRun();
							break;}
					case "lvl":
						{Levels.Add(new HttpEntity());
							RunWithTimeout(Levels[Levels.Count - 1]);
							break;}
					case "extLst":
						{ScheduledAt.Compose(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
			// Reached only for a non-empty cache, which always gets an array here, even an empty
			// one.
			ScheduledAt.Flash = Levels.ToArray();
		}

		/// <summary>
		/// Reads one level of a multi-level cache. Its pt children are turned into points by
		/// ApiTaskAsync.
		/// </summary>
		void RunWithTimeout(HttpEntity DnsSafeHost)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			List<SimpleQuery> PointList = new List<SimpleQuery>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "pt")
				{
					PointList.Add(new SimpleQuery());
					ApiTaskAsync(PointList[PointList.Count - 1]);
				}
				else TheService.InnerRun();
			}
			// An empty lvl returns early, so Amazon is assigned only when the element had content.
			DnsSafeHost.Amazon = PointList.ToArray();
		}

		/// <summary>
		/// A string literal is stored as a ResolveResult with a cache but no formula. The literal's
		/// points are read by the same code that reads a string cache.
		/// </summary>
		void GetBlock(out ResolveResult ReadEncoding)
		{
			ReadEncoding = new ResolveResult();
			DefineSection(out ReadEncoding.IsoDateFormat);
		}

		/// <summary>
		/// Reads a numeric source, which is either a reference (numRef) or a literal (numLit).
		/// TheoryData records which form was read, true for a reference; Diminfo holds the parsed
		/// data. If both appear, the later one wins.
		/// </summary>
		void FindOperator(out ChannelCurve Political)
		{
			Political = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			Political = new ChannelCurve();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// Plus and minus error values, series values and bubble sizes all use this
					// reader.
					case "numRef":
						{Political.TheoryData = true;
							AddBeforeSelf(out Political.Diminfo);
							break;}
					case "numLit":
						{Political.TheoryData = false;
							IsCharacter(out Political.Diminfo);
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a numeric reference: its formula, its number cache and its extension list. An
		/// empty element yields null.
		/// </summary>
		void AddBeforeSelf(out EventQuery BlobString)
		{
			BlobString = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			BlobString = new EventQuery();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "f":
						{BuildKey(out BlobString.ClientCallback);
							break;}
					case "numCache":
						{FailureSupport(out BlobString.Rights);
							break;}
					case "extLst":
						{BlobString.MakeReference(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// A numeric literal has no formula, so only the cache part is filled, read from the
		/// literal element itself.
		/// </summary>
		void IsCharacter(out EventQuery TheInt1)
		{
			TheInt1 = new EventQuery();
			FailureSupport(out TheInt1.Rights);
		}

		/// <summary>
		/// Reads a number cache: the format code and the points. ptCount is not stored. The points
		/// are sorted with MethodDefSig before being stored, so their order follows that comparer
		/// rather than document order.
		/// </summary>
		void FailureSupport(out MappingEngine RootElement)
		{
			RootElement = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			RootElement = new MappingEngine();

			List<SepiaEffect> PtLim = new List<SepiaEffect>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "formatCode":
						{RootElement.ElseIf = TheService.AsDynamic();
							break;}
					case "ptCount":
						{TheService.InnerRun();
							break;}
					case "pt":
						{IntFromYaml(PtLim);
							break;}
					case "extLst":
						{RootElement.OnCodeChanging(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}

			// Sorting happens once, after every point has been read.
			PtLim.Sort(new MethodDefSig());
			// DevStore stays unset when no pt was found.
			if (PtLim.Count > 0) RootElement.DevStore = PtLim.ToArray();
		}

		/// <summary>
		/// Reads one numeric point. The idx and formatCode attributes are read first because they
		/// sit on the opening tag; the point is added even if the element turns out to be empty.
		/// </summary>
		void IntFromYaml(List<SepiaEffect> PInvokeInfo)
		{
			SepiaEffect Point = new SepiaEffect();
			PInvokeInfo.Add(Point);

			// The index falls back to 0 when missing, so several points without idx would share
			// index 0.
			Point.LITERAL = TheService.ParseThenBy("idx", 0);
			Point.RecordType = TheService.GetAttribute("formatCode");

			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// The value text comes through ToLongString; if there are several v children, the
				// last one wins.
				if (TheService.HomogenizeImpl() == "v") Point.UsFill = TheService.ToLongString();
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// The last step in the series chain. Index and order are longs; tx is read as either a
		/// reference or a plain value; spPr replaces earlier shape properties; extLst is read by
		/// LeftJoin.
		/// </summary>
		void StubAsset(LabelSym32 IsBsonDocument)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "idx":
					IsBsonDocument.MultiThread = BindGetMember();
					return;
				case "order":
					IsBsonDocument.StdInStream = BindGetMember();
					return;
				case "tx":
					IndexOfKey(out IsBsonDocument.XmlnsNamespace);
					return;
				case "spPr":
					this.DoEnsure(out IsBsonDocument.StateReadOnly);
					return;
				case "extLst":
					LeftJoin(IsBsonDocument);
					return;
				default:
					TheService.InnerRun();
					return;
			}
		}

		/// <summary>
		/// Reads a series extension list one ext at a time; CanAdd decides from each ext's uri how
		/// it is read.
		/// </summary>
		void LeftJoin(LabelSym32 Frames)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// Only ext elements are passed on; anything else goes to InnerRun.
				if (TheService.HomogenizeImpl() == "ext") CanAdd(Frames);
				else TheService.InnerRun();
			}

		}

		/// <summary>
		/// The extension uri whose content is read by GetSpanSafe.
		/// </summary>
		const string CfFilteredValuesUri = "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}";

		/// <summary>
		/// Dispatches on the uri attribute. Two known uris are parsed into series fields, and any
		/// other extension is kept through GetValue1 on the series.
		/// </summary>
		void CanAdd(LabelSym32 CurrentEntries)
		{
			switch (TheService.GetAttribute("uri"))
			{
				case CfFilteredValuesUri:
					GetSpanSafe(CurrentEntries);
					break;
				case "{02D57815-91ED-43cb-92C2-25804820EDAC}":
					IsAsynchronous(CurrentEntries);
					break;
				// Extensions with an unknown uri are not parsed but stored on the series through
				// GetValue1.
				default:
					CurrentEntries.GetValue1(new CaseExpr(TheService));
					break;
			}
		}

		/// <summary>
		/// Reads the data-label range extension; only its datalabelsRange child is parsed, and it
		/// is matched by ResizeImpl.
		/// </summary>
		void IsAsynchronous(LabelSym32 WrappedTarget)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// Names inside this extension are matched with ResizeImpl, as in the other
				// extension readers.
				if (TheService.ResizeImpl() == "datalabelsRange") MapIdField(WrappedTarget);
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Reads the data-label range: a formula (f) and a cache of label strings (dlblRangeCache).
		/// </summary>
		void MapIdField(LabelSym32 SegmentCount)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			// The object is created only after stepping in, so an empty range leaves FailOnLoad
			// unchanged.
			SegmentCount.FailOnLoad = new ResolveResult();
			while ((!TheService.RepeatTest3(EndElementName)))
			{
				switch (TheService.ResizeImpl())
				{
					case "f":
						{BuildKey(out SegmentCount.FailOnLoad.ClientCallback);
							break;}
					case "dlblRangeCache":
						{DefineSection(out SegmentCount.FailOnLoad.IsoDateFormat);
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads the fill-inversion extension, passing its invertSolidFillFmt child to
		/// TestSerializeB.
		/// </summary>
		void GetSpanSafe(AjaxError AsRegex)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.ResizeImpl() == "invertSolidFillFmt") TestSerializeB(AsRegex);
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Reads the shape properties inside invertSolidFillFmt and copies only their fill into the
		/// series' inverted fill.
		/// </summary>
		void TestSerializeB(AjaxError RelevantFormat)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// Each spPr here is parsed into a fresh temporary object.
				if (TheService.ResizeImpl() == "spPr")
				{
					DoEnsure(out TObjectProperties RelevantFormat1);
					// The fill is copied only if the series' own spPr was read earlier and created
					// StateReadOnly. When the series has no spPr, the inverted fill is dropped.
					if (RelevantFormat1 != null && RelevantFormat.StateReadOnly != null) RelevantFormat.StateReadOnly.InvertedFill = RelevantFormat1.ShapeFill;
				}
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Reads a series name, either from a cell reference (strRef) or from a direct value (v).
		/// Each branch clears the other field, so exactly one form is kept, and a later child
		/// overrides an earlier one.
		/// </summary>
		void IndexOfKey(out MethodTreeNode OtherIds)
		{
			OtherIds = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			OtherIds = new MethodTreeNode();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "strRef":
						{GetCommand(out OtherIds.IsByRef);
							OtherIds.OptOut = null;
							break;}
					case "v":
						{OtherIds.IsByRef = null;
							OtherIds.OptOut = TheService.AsDynamic();
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// The last fallback for chart groups: data labels go to SetILMap, the extension list is
		/// kept through ResetsDefaults, and everything else goes to InnerRun.
		/// </summary>
		void GetClassMap(DebugType MemberProvider)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "dLbls":
					SetILMap(out MemberProvider.JavaLegacy);
					return;
				case "extLst":
					MemberProvider.ResetsDefaults(new CaseExpr(TheService));
					return;
				default:
					TheService.InnerRun();
					return;
			}
		}

		/// <summary>
		/// Reads a data-label group. The object is created before the empty check, so the out value
		/// is never null. Each dLbl is added to ValidateServer, which must already exist. Other
		/// children go to SeqCountWorks with false.
		/// </summary>
		void SetILMap(out ResourceServer HasLoadError)
		{
			// A new object is assigned on every call, so reading dLbls a second time discards the
			// earlier labels.
			HasLoadError = new ResourceServer();
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// FindTypeRef can yield null for an empty dLbl, and that null is still added
					// to the list.
					case "dLbl":
						FindTypeRef(out NoRootModule SendEntity);
						HasLoadError.ValidateServer.Add(SendEntity);
						break;
					case "delete":
						HasLoadError.Markers = ReadModule();
						break;
					case "extLst":
						IsDbReference(HasLoadError);
						break;
					// Settings shared with single labels are read by SeqCountWorks, which also
					// covers leader lines.
					default:
						SeqCountWorks(ref HasLoadError.Syncpoint, false);
						break;
				}
			}
		}

		/// <summary>
		/// Reads a single label's extension list and passes each ext to TryGetOneEntry.
		/// </summary>
		void GetOrder(NoRootModule BuildingEngine)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "ext") TryGetOneEntry(BuildingEngine);
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Routes one extension of a single label by its uri: the recognized uri is parsed by
		/// FirstCall, and any other one is kept through ParseInternal.
		/// </summary>
		void TryGetOneEntry(NoRootModule IsNotPublic)
		{
			// The same uri string is checked in Unmap2 for label groups.
			if (TheService.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}") FirstCall(IsNotPublic);
			else IsNotPublic.ParseInternal(new CaseExpr(TheService));
		}

		/// <summary>
		/// Reads the content of the recognized label extension. Every child goes to GetScanner with
		/// true, so spPr inside it merges into the label's existing shape properties.
		/// </summary>
		void FirstCall(NoRootModule Backend)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// GetScanner moves past each child on every path, which lets this loop reach the
				// end element.
				GetScanner(ref Backend.NNumberOfLinks, true);
			}
		}

		/// <summary>
		/// Reads one child of the label extension. xForSave is a flag; layout is merged into the
		/// existing layout; everything else is read as a shared label setting by ToBgraColor, with
		/// the caller's flag.
		/// </summary>
		void GetScanner(ref OneExtension MobileUrl, bool CCFormat)
		{
			switch (TheService.ResizeImpl())
			{
				case "xForSave":
					{MobileUrl.QuoteName = ReadModule();
						return;}
				case "layout":
					{WaitForTimer(out FakeEvent NewLayout);
						// Only the height, width and their two modes are copied; x, y, their modes
						// and the layout target from this layout are not kept. Missing layout
						// objects are created, and existing ones are reused.
						if (NewLayout != null && NewLayout.GitTokenRoot != null)
						{
							if (MobileUrl.OutStr == null) MobileUrl.OutStr = new FakeEvent();
							if (MobileUrl.OutStr.GitTokenRoot == null) MobileUrl.OutStr.GitTokenRoot = new ListComparer();
							MobileUrl.OutStr.GitTokenRoot.AccessResult = NewLayout.GitTokenRoot.AccessResult;
							MobileUrl.OutStr.GitTokenRoot.LogBox = NewLayout.GitTokenRoot.LogBox;
							MobileUrl.OutStr.GitTokenRoot.OldAuthors = NewLayout.GitTokenRoot.OldAuthors;
							MobileUrl.OutStr.GitTokenRoot.ItemsAdded = NewLayout.GitTokenRoot.ItemsAdded;

						}
						return;}
				// The flag chooses the mask SetCharBuffer uses when the child is spPr.
				default:
					ToBgraColor(ref MobileUrl.IListGeneric, CCFormat);
					return;
			}
		}

		/// <summary>
		/// Reads a label group's extension list and passes each ext to Unmap2.
		/// </summary>
		void IsDbReference(ResourceServer FieldOfView)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "ext") Unmap2(FieldOfView);
				else TheService.InnerRun();
			}

		}

		/// <summary>
		/// The same uri test as TryGetOneEntry: the recognized extension is parsed by PopPosition,
		/// and other extensions are kept through SetCapped.
		/// </summary>
		void Unmap2(ResourceServer FloatGlobalId)
		{
			if (TheService.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}") PopPosition(FloatGlobalId);
			else FloatGlobalId.SetCapped(new CaseExpr(TheService));
		}

		/// <summary>
		/// Reads the recognized label-group extension. Every child goes to SeqCountWorks with true.
		/// </summary>
		void PopPosition(ResourceServer MatchCase)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				SeqCountWorks(ref MatchCase.Syncpoint, true);
			}
		}

		/// <summary>
		/// Reads the leader-line settings of a label group; any other child goes on to ToBgraColor
		/// with the caller's flag. Every path moves past the element it handled.
		/// </summary>
		void SeqCountWorks(ref GenContext BookName, bool IgnoreFailures)
		{
			switch (TheService.ResizeImpl())
			{
				case "showLeaderLines":
					{BookName.ExistingUrls = ReadModule();
						return;}
				case "leaderLines":
					{RequiresHttps(out BookName.PartialContent);
						return;}
				// Settings shared with single labels land in ClassMeta.
				default:
					ToBgraColor(ref BookName.ClassMeta, IgnoreFailures);
					return;
			}
		}

		/// <summary>
		/// Reads an area 3D group. The only child specific to it is gapDepth; the rest goes to
		/// SetShouldRaise, as for area groups. A missing gapDepth val gives 1.5.
		/// </summary>
		void DeleteClient(List<DebugType> SimpleValue)
		{
			Invoice AreaChart = new Invoice();
			SimpleValue.Add(AreaChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				// Gap depth uses CreateKey, so val 200 gives 2 and a missing val gives 1.5.
				if (TheService.HomogenizeImpl() == "gapDepth") AreaChart.RString = CreateKey();
				else SetShouldRaise(AreaChart);
			}
		}

		/// <summary>
		/// Reads a line chart group: high-low lines, up-down bars, marker and smooth flags, and
		/// through WriteUInt64 the settings line groups share.
		/// </summary>
		void Setting(List<DebugType> IsBsonMaxKey)
		{
			LoggingRule LineChart = new LoggingRule();
			IsBsonMaxKey.Add(LineChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "hiLowLines":
						RequiresHttps(out LineChart.HasElements);
						break;
					case "upDownBars":
						EmptyIf(out LineChart.FForwarder);
						break;
					case "marker":
						LineChart.TryCast = ReadModule();
						break;
					case "smooth":
						LineChart.StreamsStream = ReadModule();
						break;
					default:
						WriteUInt64(LineChart);
						break;
				}
			}
		}

		/// <summary>
		/// Reads up-down bars: gap width, up and down bar formatting, and the extension list. An
		/// empty element yields null.
		/// </summary>
		void EmptyIf(out ItemToMapDto UpVotes)
		{
			UpVotes = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			UpVotes = new ItemToMapDto();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "gapWidth":
						{UpVotes.OffColumnStart = CreateKey();
							break;}
					case "upBars":
						{EqualityTest(out UpVotes.HalfEven);
							break;}
					case "downBars":
						{EqualityTest(out UpVotes.UnitNormalizer);
							break;}
					case "extLst":
						{UpVotes.ReadUsingInfo(new CaseExpr(TheService));
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Up and down bars are read the same way as lines and gridlines, so they share the same
		/// null-versus-empty rules.
		/// </summary>
		void EqualityTest(out TObjectProperties Mapped3)
		{
			RequiresHttps(out Mapped3);
		}

		void WriteUInt64(ServiceBuilder DataWorkQ)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "axId":
					{ReadEvents(ref DataWorkQ.Globals);
						return;}
				case "grouping":
					{DataWorkQ.DefaultConfig = ExpandGitAcl();
						return;}
				case "varyColors":
					{DataWorkQ.OverrunData = ReadModule();
						return;}
				case "ser":
					{TestOneNull(ref DataWorkQ.LogDelegate);
						return;}
				case "dropLines":
					{RequiresHttps(out DataWorkQ.PapePolicies);
						return;}
				default:
					this.GetClassMap(DataWorkQ);
					return;
			}
		}

		/// <summary>
		/// Adds one line series. The container is created on the first series, and the object
		/// RenderCell returns is the one filled.
		/// </summary>
		void TestOneNull(ref OtherDest<FooCommand> IntProperty3)
		{
			if (IntProperty3 == null) IntProperty3 = new OtherDest<FooCommand>();
			FooCommand Current = IntProperty3.RenderCell(new FooCommand());
			ShowNoMeetings(Current);
		}

		/// <summary>
		/// Reads a line series. Marker, data points and smooth are handled here; other children go
		/// to DeleteCalendar, so trendlines, error bars and data sources are read too. Points are
		/// attached only when some were read.
		/// </summary>
		void ShowNoMeetings(FooCommand SecureTcpPort)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			List<SessionState> PointList = new List<SessionState>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "marker":
						GetBottomPt(out SecureTcpPort.IsSending);
						break;
					case "dPt":
						Redraw(PointList);
						break;
					case "smooth":
						SecureTcpPort.OpenAlways = ReadModule();
						break;
					default:
						this.DeleteCalendar(SecureTcpPort);
						break;
				}
			}

			if (PointList.Count > 0)
			{
				SecureTcpPort.ToolbarRight = new JoinRec();
				SecureTcpPort.ToolbarRight.PositionStack = PointList.ToArray();
			}
		}

		void ReadMinKey(List<DebugType> DoubleNull)
		{
			BsonTypeMapper Line3D = new BsonTypeMapper();
			DoubleNull.Add(Line3D);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "gapDepth") Line3D.InvalidMd5 = CreateKey();
				else WriteUInt64(Line3D);
			}
		}

		/// <summary>
		/// Reads a stock chart group. Its series are read as line series through TestOneNull. Drop
		/// lines and high-low lines use RequiresHttps, and up-down bars use EmptyIf.
		/// </summary>
		void IsPointerImpl(List<DebugType> RegexValidator)
		{
			VenuesResponse StockChart = new VenuesResponse();
			RegexValidator.Add(StockChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "ser":
						TestOneNull(ref StockChart.KeyElementEnd);
						break;
					case "dropLines":
						RequiresHttps(out StockChart.FILECHKSMS);
						break;
					case "hiLowLines":
						RequiresHttps(out StockChart.TYPEDBYREF);
						break;
					case "upDownBars":
						EmptyIf(out StockChart.Styles);
						break;
					case "axId":
						ReadEvents(ref StockChart.Globals);
						break;
					default:
						this.GetClassMap(StockChart);
						break;
				}
			}
		}

		/// <summary>
		/// Reads a radar chart group: style, vary-colors, series and axis ids. Other children go to
		/// GetClassMap.
		/// </summary>
		void InvokeCallsNth(List<DebugType> ImageLinks)
		{
			Performer RadarChart = new Performer();
			ImageLinks.Add(RadarChart);

			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "radarStyle":
						RadarChart.UnicodeClass = ComputeStart();
						break;
					case "varyColors":
						RadarChart.TrampType = ReadModule();
						break;
					case "ser":
						PerformEnter(ref RadarChart.DataCrc);
						break;
					case "axId":
						ReadEvents(ref RadarChart.Globals);
						break;
					default:
						this.GetClassMap(RadarChart);
						break;
				}
			}
		}

		/// <summary>
		/// Maps the radar style. Unknown strings give the same value as standard.
		/// </summary>
		RotateZoomData ComputeStart()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "standard":
					return RotateZoomData.Anchors;
				case "marker":
					return RotateZoomData.StoppingCts;
				case "filled":
					return RotateZoomData.FireInstanceId;
				default:
					return RotateZoomData.Anchors;

			}
		}

		/// <summary>
		/// Adds one radar series. The object RenderCell returns is the one filled.
		/// </summary>
		void PerformEnter(ref OtherDest<OperationItem> CastType)
		{
			if (CastType == null) CastType = new OtherDest<OperationItem>();
			OperationItem Current = CastType.RenderCell(new OperationItem());
			LookupIndexers(Current);
		}

		/// <summary>
		/// Reads a radar series. Marker and data points are handled here, and the rest goes
		/// straight to TestHourShift, skipping DeleteCalendar. A trendline or errBars child
		/// therefore reaches StubAsset's default and is passed to InnerRun.
		/// </summary>
		void LookupIndexers(OperationItem PublishedDate)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			List<SessionState> PointList = new List<SessionState>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "marker":
						GetBottomPt(out PublishedDate.OpenFoldings);
						break;
					case "dPt":
						Redraw(PointList);
						break;
					// TestHourShift reads the data sources and labels, and StubAsset covers index,
					// order, title and shape properties.
					default:
						this.TestHourShift(PublishedDate);
						break;
				}
			}

			if (PointList.Count > 0)
			{
				PublishedDate.ToolbarRight = new JoinRec();
				PublishedDate.ToolbarRight.PositionStack = PointList.ToArray();
			}
		}

		/// <summary>
		/// Reads a scatter chart group: style, vary-colors, series and axis ids. Other children go
		/// to GetClassMap.
		/// </summary>
		void WriteText(List<DebugType> ServerCount)
		{
			EqualValidator ScatterChart = new EqualValidator();
			ServerCount.Add(ScatterChart);

			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "scatterStyle":
						ScatterChart.SendAs = RegisterSender();
						break;
					case "varyColors":
						ScatterChart.AllPluginTypes = ReadModule();
						break;
					case "ser":
						GetTagsFull(ref ScatterChart.EventCalls);
						break;
					case "axId":
						ReadEvents(ref ScatterChart.Globals);
						break;
					default:
						this.GetClassMap(ScatterChart);
						break;
				}
			}
		}

		/// <summary>
		/// Maps the scatter style. Unknown strings give the same value as marker.
		/// </summary>
		ColorsFixture RegisterSender()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "none":
					return ColorsFixture.IdentifierBox;
				case "line":
					return ColorsFixture.AutoHideDelay;
				case "lineMarker":
					return ColorsFixture.Middle;
				case "marker":
					return ColorsFixture.SpriteList;
				case "smooth":
					return ColorsFixture.CheckMessages;
				case "smoothMarker":
					return ColorsFixture.LastChain;
				default:
					return ColorsFixture.SpriteList;
			}
		}

		/// <summary>
		/// Adds one scatter series. The object RenderCell returns is the one filled.
		/// </summary>
		void GetTagsFull(ref OtherDest<TStringConstToken> TravelMode)
		{
			if (TravelMode == null) TravelMode = new OtherDest<TStringConstToken>();
			TStringConstToken Current = TravelMode.RenderCell(new TStringConstToken());
			ButtonClick(Current);
		}

		/// <summary>
		/// Reads a scatter series. Marker, data points and smooth are handled here, and the rest
		/// goes through DeleteCalendar. Its xVal and yVal children reach TestHourShift, which reads
		/// them like cat and val.
		/// </summary>
		void ButtonClick(TStringConstToken MenuOrder)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			List<SessionState> PointList = new List<SessionState>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "marker":
						GetBottomPt(out MenuOrder.PriorityField);
						break;
					case "dPt":
						Redraw(PointList);
						break;
					case "smooth":
						MenuOrder.FinishedTokenQ = ReadModule();
						break;
					default:
						this.DeleteCalendar(MenuOrder);
						break;
				}
			}

			if (PointList.Count > 0)
			{
				MenuOrder.ToolbarRight = new JoinRec();
				MenuOrder.ToolbarRight.PositionStack = PointList.ToArray();
			}
		}

		/// <summary>
		/// Reads a pie chart group. firstSliceAng is kept as an int; everything else goes to
		/// CutRange.
		/// </summary>
		void FindWord1(List<DebugType> JobHasFired)
		{
			UrlModel PieChart = new UrlModel();
			JobHasFired.Add(PieChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "firstSliceAng") PieChart.ThePolicy = GetNames();
				else CutRange(PieChart);
			}
		}

		/// <summary>
		/// Handles the children pie-style groups share: vary-colors and series, with GetClassMap as
		/// the fallback. The pie, pie 3D, doughnut and bar-of-pie readers all end here.
		/// </summary>
		void CutRange(FileScanJob SalePrice)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "varyColors":
					SalePrice.QueryLastText = ReadModule();
					return;
				case "ser":
					AddToLog(ref SalePrice.ItemsControl);
					return;
				default:
					this.GetClassMap(SalePrice);
					return;
			}
		}

		/// <summary>
		/// Adds one pie series. The object RenderCell returns is the one filled.
		/// </summary>
		void AddToLog(ref OtherDest<CustomFrame> ModifierToken)
		{
			if (ModifierToken == null) ModifierToken = new OtherDest<CustomFrame>();
			CustomFrame Current = ModifierToken.RenderCell(new CustomFrame());
			ParseArgs(Current);
		}

		/// <summary>
		/// Reads a pie series. explosion is an int and data points are collected here; the rest
		/// goes straight to TestHourShift, so pie series have no trendline or error-bar handling.
		/// </summary>
		void ParseArgs(CustomFrame CounterHelp)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			List<SessionState> PointList = new List<SessionState>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "explosion":
						CounterHelp.CmapEntrySize = GetNames();
						break;
					case "dPt":
						Redraw(PointList);
						break;

					default:
						this.TestHourShift(CounterHelp);
						break;
				}
			}

			if (PointList.Count > 0)
			{
				CounterHelp.ToolbarRight = new JoinRec();
				CounterHelp.ToolbarRight.PositionStack = PointList.ToArray();
			}
		}

		/// <summary>
		/// Reads a pie 3D group. It has no children of its own, so each one goes to CutRange.
		/// </summary>
		void RemoveItem(List<DebugType> NamespaceCount)
		{
			DraftOrderItem Pie3DChart = new DraftOrderItem();
			NamespaceCount.Add(Pie3DChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				TheService.HomogenizeImpl();
				CutRange(Pie3DChart);
			}
		}

		/// <summary>
		/// Reads a doughnut group: first slice angle, hole size, and the pie-group children through
		/// CutRange.
		/// </summary>
		void Replay(List<DebugType> DroppedDups)
		{
			DotChildC DoughnutChart = new DotChildC();
			DroppedDups.Add(DoughnutChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "firstSliceAng":
						DoughnutChart.NewBsonString = GetNames();
						break;
					// The hole size is a percentage with fallback 10. For example, val 50 gives
					// 0.5 and a missing val gives 0.1.
					case "holeSize":
						DoughnutChart.MockLog = FindOrder(10);
						break;
					default:
						this.CutRange(DoughnutChart);
						break;
				}
			}
		}

		/// <summary>
		/// Reads a bar chart group: gap width, overlap, series lines, and through PushColor the bar
		/// settings it shares with bar 3D.
		/// </summary>
		void ToSnapshot(List<DebugType> MediaPath)
		{
			ArraySeq_float BarChart = new ArraySeq_float();
			MediaPath.Add(BarChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "gapWidth":
						BarChart.SecondEvent = CreateKey();
						break;
					// Overlap is a signed percentage returned as a fraction. For example, val -25
					// gives -0.25 and val 100 gives 1.
					case "overlap":
						BarChart.AllTypeMaps = CompileFormat();
						break;
					// Each serLines element adds one entry, so several series-line formats can
					// build up.
					case "serLines":
						StartSSH(BarChart.ServerError);
						break;
					default:
						this.PushColor(BarChart);
						break;
				}
			}
		}

		/// <summary>
		/// Handles the children shared by bar and bar 3D groups: direction, axis ids, grouping,
		/// vary-colors and series. GetClassMap is the fallback.
		/// </summary>
		private void PushColor(OcticonPaths HasTypes)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "barDir":
					HasTypes.Sha1Secret2 = PrintFloat();
					return;
				case "axId":
					ReadEvents(ref HasTypes.Globals);
					return;
				case "grouping":
					HasTypes.MessageTypes = ExpandGitAcl();
					return;
				case "varyColors":
					HasTypes.TheContentType = ReadModule();
					return;
				case "ser":
					IsLockOwner(ref HasTypes.PathSeparator);
					return;
				default:
					this.GetClassMap(HasTypes);
					return;
			}
		}

		/// <summary>
		/// Maps the bar direction. Unknown strings give the same value as col.
		/// </summary>
		OEM_ID PrintFloat()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "bar":
					return OEM_ID.NativeColor;
				case "col":
					return OEM_ID.Bottle;
				default:
					return OEM_ID.Bottle;
			}
		}

		/// <summary>
		/// Adds one bar series. The object RenderCell returns is the one filled.
		/// </summary>
		void IsLockOwner(ref OtherDest<StackPopper> WebMethod)
		{
			if (WebMethod == null) WebMethod = new OtherDest<StackPopper>();
			StackPopper Current = WebMethod.RenderCell(new StackPopper());
			Substitute9(Current);
		}

		/// <summary>
		/// Reads a bar series: invert-if-negative, picture options, data points and shape. Other
		/// children go through DeleteCalendar, so trendlines and error bars are kept.
		/// </summary>
		void Substitute9(StackPopper BuildNumber)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			List<SessionState> PointList = new List<SessionState>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "invertIfNegative":
						BuildNumber.DefaultSize = ReadModule();
						break;
					case "pictureOptions":
						GetDirective(out BuildNumber.ShellVersion);
						break;
					case "dPt":
						Redraw(PointList);
						break;
					case "shape":
						BuildNumber.VerFEBuild = PeekMessage();
						break;
					default:
						this.DeleteCalendar(BuildNumber);
						break;
				}
			}

			if (PointList.Count > 0)
			{
				BuildNumber.ToolbarRight = new JoinRec();
				BuildNumber.ToolbarRight.PositionStack = PointList.ToArray();
			}
		}

		/// <summary>
		/// Maps a bar shape. Unknown strings give the same value as box.
		/// </summary>
		LinearClamped PeekMessage()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "cone":
					return LinearClamped.MissingLog;
				case "coneToMax":
					return LinearClamped.DefaultVersion;
				case "box":
					return LinearClamped.NewPassword;
				case "cylinder":
					return LinearClamped.GenerationId;
				case "pyramid":
					return LinearClamped.ReadEncoding;
				case "pyramidToMax":
					return LinearClamped.ExecutingTask;
				default:
					return LinearClamped.NewPassword;
			}
		}

		/// <summary>
		/// Reads a lines element and appends the result as it comes back from RequiresHttps.
		/// </summary>
		void StartSSH(List<TObjectProperties> SpecialVersion)
		{
			TObjectProperties Current;
			RequiresHttps(out Current);
			// RequiresHttps returns null for a non-empty element without spPr, and that null is
			// appended too.
			SpecialVersion.Add(Current);
		}

		/// <summary>
		/// Reads a bar 3D group: gap width, gap depth and shape, with PushColor as the fallback.
		/// Both gaps use CreateKey, so a missing val gives 1.5.
		/// </summary>
		void GetOperation(List<DebugType> Existing)
		{
			FakeProjection Bar3DChart = new FakeProjection();
			Existing.Add(Bar3DChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "gapWidth":
						Bar3DChart.ReturnUrlKey = CreateKey();
						break;
					case "gapDepth":
						Bar3DChart.ItemChanged = CreateKey();
						break;
					case "shape":
						Bar3DChart.TildeRole = PeekMessage();
						break;
					default:
						this.PushColor(Bar3DChart);
						break;
				}
			}
		}

		/// <summary>
		/// Reads a bar-of-pie or pie-of-pie group: type, gap width, split type and position, custom
		/// split points, second pie size and series lines. Other children go to CutRange.
		/// </summary>
		void VerifyInternal(List<DebugType> SomeBool)
		{
			SomethingC OfPieChart = new SomethingC();
			SomeBool.Add(OfPieChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "ofPieType":
						OfPieChart.AbnormalExit = ForWriter();
						break;
					case "gapWidth":
						OfPieChart.Antelope = CreateKey();
						break;
					case "splitType":
						OfPieChart.Parrot = CountDown();
						break;
					case "splitPos":
						OfPieChart.SomeField = SendEof();
						break;
					case "custSplit":
						ReadEndArray(ref OfPieChart.PrivateString);
						break;
					// The second pie size falls back to 75 percent. For example, a missing val
					// gives 0.75 and val 50 gives 0.5.
					case "secondPieSize":
						OfPieChart.WordCollection = FindOrder(75);
						break;
					case "serLines":
						StartSSH(OfPieChart.WrapperLogger);
						break;
					default:
						this.CutRange(OfPieChart);
						break;
				}
			}
		}

		/// <summary>
		/// Maps the of-pie type. Unknown strings give the same value as pie.
		/// </summary>
		OtherSource ForWriter()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "pie":
					return OtherSource.TypeArgs;
				case "bar":
					return OtherSource.MethodFilters;
				default:
					return OtherSource.TypeArgs;
			}
		}

		/// <summary>
		/// Maps the split type. Unknown strings give the same value as auto.
		/// </summary>
		ArrayHelper CountDown()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "auto":
					return ArrayHelper.Breaking;
				case "cust":
					return ArrayHelper.DecimalType;
				case "percent":
					return ArrayHelper.Automatic;
				case "pos":
					return ArrayHelper.GetMemberCall;
				case "val":
					return ArrayHelper.RepoHookAdmin;
				default:
					return ArrayHelper.Breaking;
			}

		}

		/// <summary>
		/// Reads a custom split. Each secondPiePt index is appended to the array through
		/// GetCurrentUser, so the points stay in document order.
		/// </summary>
		void ReadEndArray(ref long[] PreferTable)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "secondPiePt") GetCurrentUser(ref PreferTable);
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Reads a surface chart group. Band formats are collected into a list and stored only if
		/// there was at least one.
		/// </summary>
		void MapArea(List<DebugType> Counter6)
		{
			TimerType SurfaceChart = new TimerType();
			Counter6.Add(SurfaceChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;

			// The list is passed down to TestUpdateAll, which fills it through RepeatTest2.
			List<LRUCache> NewList = new List<LRUCache>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				TheService.HomogenizeImpl();
				TestUpdateAll(SurfaceChart, NewList);
			}
			// AddressOfRole stays unset when no band format was read.
			if (NewList.Count > 0) SurfaceChart.AddressOfRole = NewList.ToArray();
		}

		/// <summary>
		/// Handles the children shared by surface and surface 3D groups: axis ids, wireframe,
		/// series and band formats. GetClassMap is the fallback.
		/// </summary>
		void TestUpdateAll(PropertyKey MaxRedirects, List<LRUCache> TrueBool)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "axId":
					ReadEvents(ref MaxRedirects.Globals);
					return;
				case "wireframe":
					MaxRedirects.DoUntil = ReadModule();
					return;
				case "ser":
					AddLocations(ref MaxRedirects.StateCounter);
					return;
				case "bandFmts":
					RepeatTest2(TrueBool);
					return;
				default:
					this.GetClassMap(MaxRedirects);
					return;
			}
		}

		/// <summary>
		/// Adds one surface series. The object RenderCell returns is the one filled.
		/// </summary>
		void AddLocations(ref OtherDest<TFChunkChaser> XrdsUrl)
		{
			if (XrdsUrl == null) XrdsUrl = new OtherDest<TFChunkChaser>();
			TFChunkChaser Current = XrdsUrl.RenderCell(new TFChunkChaser());
			ColumnString(Current);
		}

		/// <summary>
		/// Reads a surface series. Every child goes to TestHourShift, so there is no handling of
		/// data points, trendlines or error bars here.
		/// </summary>
		void ColumnString(TFChunkChaser CommandSuffix)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				TheService.HomogenizeImpl();
				TestHourShift(CommandSuffix);
			}
		}

		/// <summary>
		/// Reads the band formats. Each bandFmt is parsed by ValidateChange, and only non-null
		/// results are appended.
		/// </summary>
		void RepeatTest2(List<LRUCache> Version2)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "bandFmt")
				{
					LRUCache Current = null;
					ValidateChange(out Current);
					// An empty bandFmt yields null and is left out, so the list holds only formats
					// with content.
					if (Current != null) Version2.Add(Current);
				}
				else TheService.InnerRun();

			}
		}

		/// <summary>
		/// Reads one band format: its index and shape properties. An empty element yields null.
		/// </summary>
		void ValidateChange(out LRUCache MsGraphToken)
		{
			MsGraphToken = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			MsGraphToken = new LRUCache();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "idx":
						MsGraphToken.Upgrading = BindGetMember();
						break;
					case "spPr":
						DoEnsure(out MsGraphToken.ColorConverter);
						break;
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a surface 3D group, following the same steps as MapArea.
		/// </summary>
		void AddKeywords(List<DebugType> FirstRun)
		{
			ReplayNetwork SurfChart = new ReplayNetwork();
			FirstRun.Add(SurfChart);

			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;

			List<LRUCache> NewList = new List<LRUCache>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				TheService.HomogenizeImpl();
				TestUpdateAll(SurfChart, NewList);
			}
			if (NewList.Count > 0) SurfChart.AddressOfRole = NewList.ToArray();
		}

		/// <summary>
		/// Reads a bubble chart group: vary-colors, series, 3D flag, scale, negative-bubble flag,
		/// size representation and axis ids. Other children go to GetClassMap.
		/// </summary>
		void MapWithRemap4(List<DebugType> CustomerName)
		{
			StdScheduler BubbleChart = new StdScheduler();
			CustomerName.Add(BubbleChart);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "varyColors":
						BubbleChart.PostcodeRow = ReadModule();
						break;
					case "ser":
						HashElements(ref BubbleChart.Requests);
						break;
					case "bubble3D":
						BubbleChart.Padding = ReadModule();
						break;
					// The bubble scale falls back to 100 percent. For example, a missing val gives
					// 1 and val 50 gives 0.5.
					case "bubbleScale":
						BubbleChart.DbPathJson = FindOrder(100);
						break;
					case "showNegBubbles":
						BubbleChart.DraggingState = ReadModule();
						break;
					case "sizeRepresents":
						BubbleChart.Ab12Tag = GetScheduler();
						break;
					case "axId":
						ReadEvents(ref BubbleChart.Globals);
						break;
					default:
						this.GetClassMap(BubbleChart);
						break;
				}
			}
		}

		/// <summary>
		/// Adds one bubble series. The object RenderCell returns is the one filled.
		/// </summary>
		void HashElements(ref OtherDest<TriggerStatus> AddressFamily)
		{
			if (AddressFamily == null) AddressFamily = new OtherDest<TriggerStatus>();
			TriggerStatus Current = AddressFamily.RenderCell(new TriggerStatus());
			SetFaulted(Current);
		}

		/// <summary>
		/// Reads a bubble series: invert-if-negative, data points, bubble size and 3D flag. The
		/// rest goes through DeleteCalendar.
		/// </summary>
		void SetFaulted(TriggerStatus Param2)
		{
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			List<SessionState> PointList = new List<SessionState>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "invertIfNegative":
						Param2.Pascal = ReadModule();
						break;
					case "dPt":
						Redraw(PointList);
						break;
					// Bubble sizes use the same numeric-source reader as values, so they can be a
					// reference or a literal.
					case "bubbleSize":
						FindOperator(out Param2.BadRequest);
						break;
					case "bubble3D":
						Param2.TheRawUrl = ReadModule();
						break;
					default:
						this.DeleteCalendar(Param2);
						break;
				}
			}

			if (PointList.Count > 0)
			{
				Param2.ToolbarRight = new JoinRec();
				Param2.ToolbarRight.PositionStack = PointList.ToArray();
			}
		}

		/// <summary>
		/// Maps what bubble size represents. Unknown strings give the same value as area.
		/// </summary>
		CaptureNetwork GetScheduler()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "area":
					return CaptureNetwork.UIElements;
				case "w":
					return CaptureNetwork.MaxHistory;
				default:
					return CaptureNetwork.UIElements;
			}
		}

		/// <summary>
		/// Reads a value axis: cross-between, major and minor units, and display units. Every other
		/// child goes to UpdateRegistry, which handles the settings all axis types share.
		/// </summary>
		void PeekBsonType(List<FooRegistry> SelectedItem)
		{
			AXmlDocument ValAx = new AXmlDocument();
			SelectedItem.Add(ValAx);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "crossBetween":
						ValAx.SaltSize = QuoteWraps2();
						break;
					case "majorUnit":
						ValAx.SubjFillType = IsInReplace1();
						break;
					case "minorUnit":
						ValAx.FieldNotMapped = IsInReplace1();
						break;
					case "dispUnits":
						BitAnd(out ValAx.StateListen);
						break;
					default:
						this.UpdateRegistry(ValAx);
						break;
				}
			}
		}

		/// <summary>
		/// Maps cross-between. Unknown strings give the same value as between.
		/// </summary>
		SectionAuto QuoteWraps2()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "between":
					return SectionAuto.InnerInvoke;
				case "midCat":
					return SectionAuto.Dialect;
				default:
					return SectionAuto.InnerInvoke;
			}
		}

		/// <summary>
		/// Reads display units. Custom and built-in units both set the unit kind and the divisor,
		/// so whichever comes last wins. An empty element yields null.
		/// </summary>
		void BitAnd(out AjaxController LockOwners)
		{
			LockOwners = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			LockOwners = new AjaxController();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					// A custom unit uses the same kind value that QueryStructure returns for
					// unknown names, together with the divisor from val.
					case "custUnit":
						LockOwners.StateDisplay = PersonWrapper.GmailEventData;
						LockOwners.BitwiseAndRole = SendEof();
						break;
					// A built-in unit resets the divisor to 0 so that no stale custom divisor
					// remains.
					case "builtInUnit":
						LockOwners.StateDisplay = QueryStructure();
						LockOwners.BitwiseAndRole = 0;
						break;
					case "dispUnitsLbl":
						NewSet(out LockOwners.ThreadPattern);
						break;
					case "extLst":
						LockOwners.ReadJavaScript(new CaseExpr(TheService));
						break;
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps a built-in display unit name. Unknown strings give GmailEventData, the kind that
		/// custom units also use.
		/// </summary>
		PersonWrapper QueryStructure()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "hundreds":
					return PersonWrapper.CachePosition;
				case "thousands":
					return PersonWrapper.RecvAsyncs;
				case "tenThousands":
					return PersonWrapper.ReleaseManage;
				case "hundredThousands":
					return PersonWrapper.EndOfFile;
				case "millions":
					return PersonWrapper.ForcedBreak;
				case "tenMillions":
					return PersonWrapper.NewPos;
				case "hundredMillions":
					return PersonWrapper.ByStream;
				case "billions":
					return PersonWrapper.PriorityClass;
				case "trillions":
					return PersonWrapper.ESCAPE;
				default:
					return PersonWrapper.GmailEventData;
			}
		}

		/// <summary>
		/// Reads the display-units label: layout, text, shape and text properties. An empty element
		/// yields null.
		/// </summary>
		void NewSet(out TabGlyphRun UnknownSender)
		{
			UnknownSender = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			UnknownSender = new TabGlyphRun();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "layout":
						{WaitForTimer(out UnknownSender.GotIndexes);
							break;}
					case "tx":
						{NotNullSubtype(out UnknownSender.FlagSynthetic);
							break;}
					case "spPr":
						{DoEnsure(out UnknownSender.XmlSerializer);
							break;}
					case "txPr":
						{ToRoute(out UnknownSender.DisabledState);
							break;}
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads a category axis: auto flag, label alignment and offset, tick skips, and the
		/// multi-level flag. Every other child goes to UpdateRegistry.
		/// </summary>
		void ItemQuestion2(List<FooRegistry> IsInDesignTool)
		{
			HelperResult CatAx = new HelperResult();
			IsInDesignTool.Add(CatAx);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "auto":
						CatAx.Nobody = ReadModule();
						break;
					case "lblAlgn":
						CatAx.TheContainer = SetUiManager();
						break;
					case "lblOffset":
						CatAx.TheThirdChain = CompileFormat();
						break;
					case "tickLblSkip":
						CatAx.ExecutionCount = ProcessRequest();
						break;
					case "tickMarkSkip":
						CatAx.TreeFlattener = ProcessRequest();
						break;
					case "noMultiLvlLbl":
						CatAx.ViewRenderers = ReadModule();
						break;
					default:
						this.UpdateRegistry(CatAx);
						break;
				}
			}
		}

		/// <summary>
		/// Maps label alignment. Unknown strings give the same value as ctr.
		/// </summary>
		ViewModel2 SetUiManager()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "ctr":
					return ViewModel2.AutoSend;
				case "l":
					return ViewModel2.OriginalChain;
				case "r":
					return ViewModel2.LastFlushSize;
				default:
					return ViewModel2.AutoSend;
			}
		}

		/// <summary>
		/// Reads a date axis. The base time unit keeps null for an unknown value, while the major
		/// and minor time units fall back to days.
		/// </summary>
		void FloatToString(List<FooRegistry> Checkout)
		{
			TryStatement DateAx = new TryStatement();
			Checkout.Add(DateAx);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "auto":
						DateAx.LayoutTurkishF = ReadModule();
						break;
					case "lblOffset":
						DateAx.AttemptResolve = CompileFormat();
						break;
					// A missing or unknown base unit is stored as null, so it can be told apart
					// from an explicit days.
					case "baseTimeUnit":
						DateAx.OriginalAsset = GetMethodSpec();
						break;
					case "majorUnit":
						DateAx.JumpListRaw = IsInReplace1();
						break;
					// The major and minor time units go through ElementAt and can never be null.
					case "majorTimeUnit":
						DateAx.DeadThread = ElementAt();
						break;
					case "minorUnit":
						DateAx.NextPos = IsInReplace1();
						break;
					case "minorTimeUnit":
						DateAx.MapCount = ElementAt();
						break;
					default:
						this.UpdateRegistry(DateAx);
						break;
				}
			}
		}

		/// <summary>
		/// Turns the nullable unit into a definite one. For example, years stays Years and an
		/// unknown string becomes Days.
		/// </summary>
		TDateUnits ElementAt()
		{
			TDateUnits? Result = GetMethodSpec();
			if (Result != null) return Result.Value;
			return TDateUnits.Days;
		}

		/// <summary>
		/// Maps a time unit name, returning null for anything other than days, months or years.
		/// </summary>
		TDateUnits? GetMethodSpec()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "days":
					return TDateUnits.Days;
				case "months":
					return TDateUnits.Months;
				case "years":
					return TDateUnits.Years;
				default:
					return null;
			}
		}

		/// <summary>
		/// Axis units are read without the percent scaling; for example, val 0.5 stays 0.5.
		/// </summary>
		double IsInReplace1()
		{
			return SendEof();
		}

		/// <summary>
		/// Reads a series axis: the two tick skips, with UpdateRegistry for everything else.
		/// </summary>
		void ScriptExecutor(List<FooRegistry> DateFormat)
		{
			MagicWandTool SerAx = new MagicWandTool();
			DateFormat.Add(SerAx);
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "tickLblSkip":
						SerAx.ObjectArray = ProcessRequest();
						break;
					case "tickMarkSkip":
						SerAx.SortedEdges = ProcessRequest();
						break;
					default:
						this.UpdateRegistry(SerAx);
						break;
				}
			}
		}

		/// <summary>
		/// Tick skips are stored as longs read directly from val.
		/// </summary>
		long ProcessRequest()
		{
			return BindGetMember();
		}

		/// <summary>
		/// Handles the children that every axis type shares. Each case reads one element and
		/// returns, so the calling axis loop moves on.
		/// </summary>
		void UpdateRegistry(FooRegistry FieldsToSend)
		{
			switch (TheService.HomogenizeImpl())
			{
				case "axId":
					FieldsToSend.DefaultCodecs = BindGetMember();
					return;
				case "scaling":
					BuildDatabase(out FieldsToSend.ActiveTypes);
					return;
				case "delete":
					FieldsToSend.XmlModeStack = ReadModule();
					return;
				case "axPos":
					FieldsToSend.DESCENDING = SetRenderers();
					return;
				case "majorGridlines":
					RequiresHttps(out FieldsToSend.Chosen);
					return;
				case "minorGridlines":
					RequiresHttps(out FieldsToSend.WordBorder);
					return;
				case "title":
					FindPath(out FieldsToSend.ThingDto);
					return;
				case "numFmt":
					UnFrameData(out FieldsToSend.WholeBirthDate);
					return;
				case "majorTickMark":
					FieldsToSend.GroupLocked = ToBase64String();
					return;
				case "minorTickMark":
					FieldsToSend.HeadOfTf = ToBase64String();
					return;
				case "tickLblPos":
					FieldsToSend.BoxedTrue = MatchEvent();
					return;
				case "spPr":
					DoEnsure(out FieldsToSend.Int32N);
					return;
				case "txPr":
					ToRoute(out FieldsToSend.BlobClient);
					return;
				case "crossAx":
					FieldsToSend.MD5NotPossible = BindGetMember();
					return;
				// crosses and crossesAt set the same pair of fields. Whichever comes later in the
				// element wins.
				case "crosses":
					FieldsToSend.DatabaseStatus = SetWatermark();
					FieldsToSend.PathButton = 0;
					return;
				// An explicit crossing value always uses the Darken kind, together with the number
				// read from val.
				case "crossesAt":
					FieldsToSend.DatabaseStatus = RegisterAbout.Darken;
					FieldsToSend.PathButton = SendEof();
					return;
				case "extLst":
					FieldsToSend.CreateRouteUrl(new CaseExpr(TheService));
					return;
				default:
					TheService.InnerRun();
					return;
			}
		}

		/// <summary>
		/// Reads the axis scaling: log base, orientation, maximum and minimum, and the extension
		/// list. An empty element yields null.
		/// </summary>
		void BuildDatabase(out MemberMapBase ImagePathName)
		{
			ImagePathName = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			ImagePathName = new MemberMapBase();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "logBase":
						ImagePathName.Queryable = SendEof();
						break;
					case "orientation":
						ImagePathName.CmapIndex = ConstructedBy();
						break;
					case "max":
						ImagePathName.TypeLevel = SendEof();
						break;
					case "min":
						ImagePathName.GroupIncrease = SendEof();
						break;
					case "extLst":
						ImagePathName.PlusRegister1(new CaseExpr(TheService));
						break;
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps the axis orientation. Unknown strings give the same value as minMax.
		/// </summary>
		SomeEndpoint ConstructedBy()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "maxMin":
					return SomeEndpoint.Last32Mask;
				case "minMax":
					return SomeEndpoint.IteratorScopes;
				default:
					return SomeEndpoint.IteratorScopes;
			}
		}

		/// <summary>
		/// Maps the axis position. Unknown strings give the same value as l.
		/// </summary>
		DocProto SetRenderers()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "b":
					return DocProto.RegularLog;
				case "l":
					return DocProto.Suggestion;
				case "r":
					return DocProto.Cnested;
				case "t":
					return DocProto.ChunkEndNumber;
				default:
					return DocProto.Suggestion;
			}
		}

		/// <summary>
		/// Reads an element that holds only shape properties, such as lines, gridlines and bars.
		/// There are three outcomes: an empty element gives an empty TObjectProperties, which still
		/// marks the element as present; content without spPr gives null; and spPr gives the parsed
		/// properties.
		/// </summary>
		void RequiresHttps(out TObjectProperties AllAfter)
		{
			AllAfter = null;
			if (TheService.IsEmptyElement)
			{
				// An empty element such as a bare majorGridlines still returns an object, so its
				// presence is not lost.
				AllAfter = new TObjectProperties();
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			while (!TheService.RepeatTest3(EndElementName))
			{
				if (TheService.HomogenizeImpl() == "spPr")
				{
					// The value is cleared before each spPr, so a second spPr replaces the first.
					AllAfter = null;
					DoEnsure(out AllAfter);
				}
				else TheService.InnerRun();
			}
		}

		/// <summary>
		/// Maps a tick mark type. Unknown strings give the same value as cross.
		/// </summary>
		TTickType ToBase64String()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "cross":
					return TTickType.Cross;
				case "in":
					return TTickType.Inside;
				case "none":
					return TTickType.None;
				case "out":
					return TTickType.Outside;
				default:
					return TTickType.Cross;
			}
		}

		/// <summary>
		/// Maps the tick label position. Unknown strings give the same value as nextTo.
		/// </summary>
		TAxisLabelPosition MatchEvent()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "high":
					return TAxisLabelPosition.HighEnd;
				case "low":
					return TAxisLabelPosition.LowEnd;
				case "nextTo":
					return TAxisLabelPosition.NextToAxis;
				case "none":
					return TAxisLabelPosition.None;
				default:
					return TAxisLabelPosition.NextToAxis;
			}
		}

		/// <summary>
		/// Maps where the axis crosses. Unknown strings give SelectedPlugin, which differs from all
		/// three named values.
		/// </summary>
		RegisterAbout SetWatermark()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "autoZero":
					return RegisterAbout.EnabledName;
				case "max":
					return RegisterAbout.CSByte;
				case "min":
					return RegisterAbout.PositiveLimit;
				// This fallback is reached only for text that matches none of the three names.
				default:
					return RegisterAbout.SelectedPlugin;
			}
		}

		/// <summary>
		/// Reads a data table: four border and key flags, shape and text properties, and the
		/// extension list. An empty element yields null.
		/// </summary>
		void LineInserted(out FnMethod TimeSeconds)
		{
			TimeSeconds = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;

			TimeSeconds = new FnMethod();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "showHorzBorder":
						TimeSeconds.SUCCESSFUL = ReadModule();
						break;
					case "showVertBorder":
						TimeSeconds.Catalog = ReadModule();
						break;
					case "showOutline":
						TimeSeconds.StartElement = ReadModule();
						break;
					case "showKeys":
						TimeSeconds.TailBits = ReadModule();
						break;
					case "spPr":
						DoEnsure(out TimeSeconds.CurrentForm);
						break;
					case "txPr":
						ToRoute(out TimeSeconds.TimeSeconds);
						break;
					case "extLst":
						TimeSeconds.StopUsingMock(new CaseExpr(TheService));
						break;
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Reads the legend: position, entries, layout, overlay, shape and text properties, and the
		/// extension list. An empty legend yields null.
		/// </summary>
		void CallReadValue(out ClusterInfoDto IconSize)
		{
			IconSize = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			IconSize = new ClusterInfoDto();
			// Entries are collected and stored only if there is at least one.
			List<CorSymAddrKind> TokenList = new List<CorSymAddrKind>();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "legendPos":
						IconSize.TheDisplayName = ReadNormal();
						break;
					case "legendEntry":
						IsVoid(TokenList);
						break;
					case "layout":
						WaitForTimer(out IconSize.ErrLogger);
						break;
					case "overlay":
						IconSize.ClusterSizeEnv = ReadModule();
						break;
					case "spPr":
						DoEnsure(out IconSize.Gen1ItemsCount);
						break;
					case "txPr":
						ToRoute(out IconSize.Persist);
						break;
					case "extLst":
						IconSize.ServerStatus(new CaseExpr(TheService));
						break;
					default:
						TheService.InnerRun();
						break;
				}
			}

			// ArgLocals stays unset for a legend without entries.
			if (TokenList.Count > 0) IconSize.ArgLocals = TokenList.ToArray();
		}

		/// <summary>
		/// Appends one legend entry as GetMax returns it, which is null when the entry element is
		/// empty.
		/// </summary>
		void IsVoid(List<CorSymAddrKind> HasLayoutInfo)
		{
			CorSymAddrKind Entry;
			GetMax(out Entry);
			HasLayoutInfo.Add(Entry);
		}

		/// <summary>
		/// Maps the legend position. Unknown strings give Right.
		/// </summary>
		TChartLegendPos ReadNormal()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "b":
					return TChartLegendPos.Bottom;
				case "tr":
					return TChartLegendPos.Corner;
				case "l":
					return TChartLegendPos.Left;
				case "r":
					return TChartLegendPos.Right;
				case "t":
					return TChartLegendPos.Top;
				default:
					return TChartLegendPos.Right;
			}
		}

		/// <summary>
		/// Reads one legend entry: its index, delete flag, text properties and extension list. An
		/// empty element yields null.
		/// </summary>
		void GetMax(out CorSymAddrKind Firstname)
		{
			Firstname = null;
			if (TheService.IsEmptyElement)
			{
				TheService.VisitBinary();
				return;
			}

			string EndElementName = TheService.GetToken();
			if (!TheService.VisitBinary()) return;
			Firstname = new CorSymAddrKind();
			while (!TheService.RepeatTest3(EndElementName))
			{
				switch (TheService.HomogenizeImpl())
				{
					case "idx":
						Firstname.RawImports = BindGetMember();
						break;
					case "delete":
						Firstname.PlWithMeta = ReadModule();
						break;
					case "txPr":
						// The text properties go into the First slot of TypeInference2, replacing
						// any earlier value.
						ToRoute(out Firstname.TypeInference2.First);
						break;
					case "extLst":
						Firstname.AssetRewrite(new CaseExpr(TheService));
						break;
					default:
						TheService.InnerRun();
						break;
				}
			}
		}

		/// <summary>
		/// Maps how blank cells are plotted. Unknown strings give the same value as zero.
		/// </summary>
		TPlotEmptyCells FilteredFilter()
		{
			string ElemNode = TheService.GetAttribute("val");
			TheService.ReadAttributes();
			switch (ElemNode)
			{
				case "span":
					return TPlotEmptyCells.Interpolated;
				case "gap":
					return TPlotEmptyCells.NotPlotted;
				case "zero":
					return TPlotEmptyCells.Zero;
				default:
					return TPlotEmptyCells.Zero;
			}
		}



	}
}
