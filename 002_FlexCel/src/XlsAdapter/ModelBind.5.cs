/*
 * Writes the closing sections of a worksheet and several workbook-level parts as nested XML
 * through the shared writer held in IsConverting. Each OpenScope call opens an element that a
 * later Diagnostics call closes, so the methods must keep their calls balanced. OnErrorMethod is
 * the one exception: it leaves its element open for GetDoubleValue to close. Running ref int
 * counters are passed between methods so that part paths and relationship ids are numbered in the
 * same sequence. Several methods switch the writer's Example prefix and put it back in a finally
 * block, so later output keeps the caller's prefix even when writing fails.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FlexCel.Core;
using System.IO;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal partial class ModelBind  

	{
		/// <summary>
		/// Writes an empty cellWatches element; nothing from the sheet is written into it.
		/// </summary>
		private void FinishFetcher(NewImageDialog ActualSize)
		{
			IsConverting.OpenScope("cellWatches");
			IsConverting.Diagnostics();
		}

		private void ForUpdate(NewImageDialog IsArbiter)
		{
			IsConverting.OpenScope("ignoredErrors");
			IsConverting.Diagnostics();
		}

		private void NestedGenerics(NewImageDialog Variadic)
		{
			IsConverting.OpenScope("smartTags");
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// The drawing element is always opened and closed, but the id attribute is added only when
		/// GetDbPathHash accepts the sheet's drawing data, so the element can be written without a
		/// relationship.
		/// </summary>
		private void ResizeAsync(NewImageDialog StreamsToSend, bool IsDeclared, int InToken)
		{
			IsConverting.OpenScope("drawing");
			if (GetDbPathHash(StreamsToSend.SpaRoom10, StreamsToSend.EmptyParams, IsDeclared))
			{
				IsConverting.SimulateEvents("id", IsConverting.RotationY, ArrayChunk.SqlDecl(InToken));
			}
			IsConverting.Diagnostics();
		}

		private void GetFakePeoples(NewImageDialog MainModule)
		{
			IsConverting.OpenScope("drawingHF");
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Takes the relationship id for the current counter value and then advances the shared
		/// counter, so the next part gets the next number; for example, a counter of 3 uses
		/// FindOne(3) and leaves 4.
		/// </summary>
		private void InsertReadable(ref int Squirrel)
		{
			IsConverting.OpenScope("legacyDrawing");
			string SchemaIsProviderSpecific = FindOne(Squirrel);
			Squirrel += 1;
			IsConverting.SimulateEvents("id", IsConverting.RotationY, SchemaIsProviderSpecific);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Works the same way as InsertReadable, for the header/footer legacy drawing, and advances
		/// the same kind of counter.
		/// </summary>
		private void GetFrom(ref int BaseString)
		{
			IsConverting.OpenScope("legacyDrawingHF");
			string ProtectedMember = FindOne(BaseString);
			BaseString += 1;
			IsConverting.SimulateEvents("id", IsConverting.RotationY, ProtectedMember);
			IsConverting.Diagnostics();
		}

		private void VisitElement(NewImageDialog BeepCount)
		{
			TXlsImgType SchemaPrefix_TEMP;
			byte[] id = BeepCount.MappingSource.ShowEmailList(out SchemaPrefix_TEMP);
			// When the type is unknown or there are no bytes, the method returns before opening
			// picture, so no empty element is written.
			if (SchemaPrefix_TEMP == TXlsImgType.Unknown) return;
			if (id == null) return;

			IsConverting.OpenScope("picture");
			DateRange.GetExtension(IsConverting, ArrayChunk.ReadYaml(SchemaPrefix_TEMP), -1, id, true);

			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes oleObjects only when the scan finds at least one object whose FinishTask flag is
		/// set, which is the third flag InsertNull returns.
		/// </summary>
		private void Randomize(NewImageDialog RawValue, List<InsertedBlock> Northing, ref int AccessorSecond)
		{
			if (RawValue.EmptyParams == null) return;
			bool Variables;
			bool Shared;
			bool Discrete;
			InsertNull(RawValue, out Variables, out Shared, out Discrete);
			if (!Discrete) return;


			IsConverting.OpenScope("oleObjects");
			for (int i = 0; i < RawValue.EmptyParams.IsWriteable; i++)
			{
				TailWriter sheet = RawValue.EmptyParams.FormatWith(i);
				// The true argument puts LoadIcon into object mode, so only objects with
				// DownloadPath are written here.
				LoadIcon(RawValue, Northing, sheet, true, ref AccessorSecond);
			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes the controls element. If no object has LeafChildren but some have UserFlags, the
		/// element is wrapped in the two scopes opened by ScanForFavIcon and ReadHeader(v2010). If
		/// neither flag is found, nothing is written.
		/// </summary>
		private void BoolValueBasic(NewImageDialog MTA2STA, List<InsertedBlock> RoleName, ref int Databases)
		{
			if (MTA2STA.EmptyParams == null) return;
			bool HasVariables;
			bool HasShared;
			bool HasDiscrete;
			InsertNull(MTA2STA, out HasVariables, out HasShared, out HasDiscrete);
			if (!HasVariables)
			{
				if (!HasShared) return;

				IsConverting.ScanForFavIcon();
				IsConverting.ReadHeader(TExcelFileFormat.v2010, false);
			}
			IsConverting.OpenScope("controls");

			for (int i = 0; i < MTA2STA.EmptyParams.IsWriteable; i++)
			{
				TailWriter sheet = MTA2STA.EmptyParams.FormatWith(i);
				LoadIcon(MTA2STA, RoleName, sheet, false, ref Databases);
			}
			IsConverting.Diagnostics();

			// Closes the two wrapper scopes opened before controls; the condition must match the
			// one that opened them, or the nesting breaks.
			if (!HasVariables && HasShared)
			{
				IsConverting.Diagnostics();
				IsConverting.Diagnostics();
			}
		}

		/// <summary>
		/// Walks one object and, for groups, its children. The object itself is written only when
		/// it has a positive shape id and the flag for the current mode is set. C# binds &amp;&amp;
		/// tighter than ||, so the test reads (LogOnType in control mode) or (DownloadPath in
		/// object mode).
		/// </summary>
		private void LoadIcon(NewImageDialog InQueryString, List<InsertedBlock> IsBsonDocument, TailWriter FileChunks, bool BuilderStack, ref int IsChildContext)
		{
			if (FileChunks.MyClassCleanup() > 0)
			{
				if (FileChunks.LogOnType && !BuilderStack || FileChunks.DownloadPath && BuilderStack)
					GetDoubleValue(FileChunks, InQueryString, IsBsonDocument, BuilderStack, ref IsChildContext);
			}


			// Group children are visited even when the group itself was not written. Entries start
			// at index 1, so index 0 is never visited. A CeilFunction entry is replaced by its
			// first child.
			if (FileChunks.PrintMagnitude().SingleEntry == NodeOperator.Add)
			{
				CompositeController clipCrop = FileChunks.ActualPolicies.ActualPolicies;
				for (int j = 1; j < clipCrop.PageLocation.ViewportHeight; j++)
				{
					InteractionContext ins = clipCrop.CurrentEntries[j] as InteractionContext;
					if (ins is CeilFunction) ins = ins.CurrentEntries[0] as InteractionContext;

					LoadIcon(InQueryString, IsBsonDocument, (TailWriter)ins, BuilderStack, ref IsChildContext);
				}
			}
		}

		/// <summary>
		/// Sets three flags from all objects on the sheet: LeafChildren, UserFlags and FinishTask,
		/// in the order of the out parameters. It stops as soon as all three are true. Callers must
		/// check EmptyParams for null first, because it is dereferenced here.
		/// </summary>
		private void InsertNull(NewImageDialog MovedItems, out bool ShouldValidate, out bool ParsedOperator, out bool Assistant)
		{
			ShouldValidate = false;
			ParsedOperator = false;
			Assistant = false;
			for (int i = 0; i < MovedItems.EmptyParams.IsWriteable; i++)
			{
				TailWriter ctrl = MovedItems.EmptyParams.FormatWith(i);
				NoQuery(ref ShouldValidate, ref ParsedOperator, ref Assistant, ctrl);
				if (ParsedOperator && ShouldValidate && Assistant) return;
			}
		}

		/// <summary>
		/// Recursive helper for InsertNull. Children of a group are scanned before the group's own
		/// shape id is checked, so a group with no id can still set flags through its children.
		/// </summary>
		private static void NoQuery(ref bool DefaultTitle, ref bool QuotedValue, ref bool RatingCount, TailWriter MonthlyToken)
		{
			if (MonthlyToken == null) return;

			TwoController pr = MonthlyToken.PrintMagnitude();
			if (pr == null) return;
			if (pr.SingleEntry == NodeOperator.Add)
			{
				CompositeController clipCrop = MonthlyToken.ActualPolicies.ActualPolicies;
				for (int i = 1; i < clipCrop.PageLocation.ViewportHeight; i++)
				{
					InteractionContext ins = clipCrop.CurrentEntries[i] as InteractionContext;
					if (ins is CeilFunction) ins = ins.CurrentEntries[0] as InteractionContext;

					NoQuery(ref DefaultTitle, ref QuotedValue, ref RatingCount,
						(TailWriter)ins);

					if (QuotedValue && DefaultTitle && RatingCount) return;
				}
			}
			// Only objects with a positive shape id add to the flags.
			if (MonthlyToken.MyClassCleanup() <= 0) return;

			if (pr.LeafChildren) DefaultTitle = true;
			// FinishTask returns before UserFlags is checked, so an object with both set adds only
			// the third flag.
			if (pr.FinishTask)
			{
				RatingCount = true;
				return;
			}
			if (pr.UserFlags)
			{
				QuotedValue = true;
			}
		}

		/// <summary>
		/// Writes one control or OLE object. For CanAdd or DownloadPath, this is a v2010 block
		/// holding the element with its properties, followed by a v2007 block holding the element
		/// again without them. For MyName only, the v2007 block is left out.
		/// </summary>
		private void GetDoubleValue(TailWriter HandlerEnd, NewImageDialog ResponseText, List<InsertedBlock> CrossStreet, bool HasIntent, ref int RunTrotterStep)
		{
			FlexCel.Core.EditingMode ie = HandlerEnd.ProcessValue();
			if (HandlerEnd.CanAdd || HandlerEnd.DownloadPath || HandlerEnd.MyName)
			{
				IsConverting.ScanForFavIcon();
				IsConverting.ReadHeader(TExcelFileFormat.v2010, false);

				// The name passed to OnErrorMethod comes from the editing-mode data when there is
				// any. Otherwise, for MyName objects, the counter is increased first and then
				// used, so a counter of 0 produces IsProtocolUrl(1). In every other case it stays
				// null.
				string autoApplySize = null;
				if (ie != null)
				{
					autoApplySize = ie.DiskName.LiteralInteger;
				}
				else if (HandlerEnd.MyName)
				{
					RunTrotterStep += 1;
					autoApplySize = IsProtocolUrl(RunTrotterStep);
				}

				OnErrorMethod(HandlerEnd, HasIntent, autoApplySize);
				SetGitConfig(HandlerEnd, ResponseText, HasIntent);
				// Records the pair in the caller's list once per written object, even when the
				// v2007 block is added too.
				CrossStreet.Add(new InsertedBlock(ie, HandlerEnd));

				// Closes the element that OnErrorMethod left open.
				IsConverting.Diagnostics();

				if (HandlerEnd.CanAdd || HandlerEnd.DownloadPath)
				{
					// Closes the v2010 block before the v2007 block is opened, so the two blocks
					// are siblings rather than nested.
					IsConverting.Diagnostics();
					IsConverting.ReadHeader(TExcelFileFormat.v2007, false);
					OnErrorMethod(HandlerEnd, HasIntent, autoApplySize);
					IsConverting.Diagnostics();
				}
				// These two closes end the innermost remaining block and then the outer scope
				// opened by ScanForFavIcon. The count is the same on both paths.
				IsConverting.Diagnostics();
				IsConverting.Diagnostics();
			}
		}

		/// <summary>
		/// Opens oleObject in object mode or control otherwise, writes its attributes and
		/// deliberately leaves the element open; the caller closes it after adding properties.
		/// </summary>
		private void OnErrorMethod(TailWriter Permanant, bool Capabilities, string ShowVersion)
		{
			TwoController pr = Permanant.PrintMagnitude();
			if (Capabilities)
			{
				IsConverting.OpenScope("oleObject");

				IsConverting.CopyTo("progId", pr.TooBusy);
				if (Permanant.ShowToDoList)
					IsConverting.CopyTo("dvAspect", "DVASPECT_ICON");

				IsConverting.CopyTo("link", pr.TheSettings);
				IsConverting.CopyTo("oleUpdate", pr.DockBarBottom);
				IsConverting.PeekReturnsVal("autoLoad", Permanant.ViewportWidth, false);
			}
			else
			{
				IsConverting.OpenScope("control");
				IsConverting.CopyTo("name", Permanant.CurrentPC);
			}

			IsConverting.AddSourceFile("shapeId", Permanant.MyClassCleanup());

			// The id is written only when InformToken returns a value or UserFlags is set. Its
			// value is the given name with a fixed two-character prefix, and a null name leaves
			// only the prefix.
			if (pr.InformToken() != null || pr.UserFlags)
			{
				IsConverting.SimulateEvents("id", IsConverting.RotationY, "\0\x0003" + ShowVersion);
			}
		}

		/// <summary>
		/// Writes the properties element for the object. It returns before opening anything when
		/// there is no TwoController, so the caller's nesting is not affected.
		/// </summary>
		private void SetGitConfig(TailWriter SpaFacial, NewImageDialog InlineCssFiles, bool Callstack)
		{
			TwoController pr = SpaFacial.PrintMagnitude();
			if (pr == null) return;

			if (Callstack)
			{
				IsConverting.OpenScope("objectPr");
			}
			else
			{
				IsConverting.OpenScope("controlPr");
			}
			// Each flag is passed with a fixed boolean as the third argument: false for disabled,
			// autoLoad and dde, true for the others.
			IsConverting.PeekReturnsVal("locked", pr.DocumentHeight, true);
			IsConverting.PeekReturnsVal("defaultSize", pr.NodeProvider, true);
			IsConverting.PeekReturnsVal("print", pr.PaddingFactor, true);
			IsConverting.PeekReturnsVal("disabled", pr.CustomProperty, false);
			IsConverting.PeekReturnsVal("autoFill", pr.IdProperty, true);
			IsConverting.PeekReturnsVal("autoLine", pr.CommitStamp, true);
			IsConverting.PeekReturnsVal("autoPict", pr.Subscriptions, true);
			IsConverting.CopyTo("macro", pr.TestPullQuery(InlineCssFiles.AmbiguousMatch));
			IsConverting.CopyTo("altText", SpaFacial.PropertyChain);

			if (Callstack)
			{
				IsConverting.PeekReturnsVal("dde", SpaFacial.AlsoInPath, false);
			}

			// linkedCell and listFillRange are written only for objects with LeafChildren, as
			// formula text built against the sheet's AmbiguousMatch.
			if (pr.LeafChildren)
			{
				IsConverting.CopyTo("linkedCell", pr.AddEvent(InlineCssFiles.AmbiguousMatch));
				IsConverting.CopyTo("listFillRange", pr.AddBeforeStart(InlineCssFiles.AmbiguousMatch));
			}

			// When the object carries an image option, the image part path is built from the image
			// type and the option index. It is written as the id and registered through
			// ProcessCore.
			if (SpaFacial.LoadXshd() && SpaFacial.IgnoreOutput(TShapeOption.pib) >= 0)
			{
				string imageFormat = ArrayChunk.OnInlineDouble(ArrayChunk.ReadYaml(SpaFacial.MinusKey2(TShapeOption.pib)), SpaFacial.IgnoreOutput(TShapeOption.pib));
				string ezi = ArrayChunk.M1Async(MockPipelines.Param.ToString(), imageFormat, "");
				IsConverting.SimulateEvents("id", IsConverting.RotationY, ezi);
				IsConverting.ProcessCore(ezi, MockLayout.AllCommands, UserIdProperty.IdMemberMap);
			}

			// The anchor is written only when one can be computed for this object.
			TClientAnchor actualLocation = Assumes.NumberConst(SpaFacial, Structure).Inc();
			if (actualLocation != null)
			{
				SetMember(InlineCssFiles, actualLocation);
			}

			IsConverting.Diagnostics();
		}

		private void SetMember(NewImageDialog Disallow, TClientAnchor CurrentRuleSet)
		{
			IsConverting.OpenScope("anchor");
			// MoveAndResize writes both cell-tracking flags, MoveAndDontResize writes only
			// moveWithCells, and DontMoveAndDontResize writes neither.
			switch (CurrentRuleSet.AnchorType)
			{
				case TFlxAnchorType.MoveAndResize:
					IsConverting.ScanAssemblyOf("moveWithCells", true);
					IsConverting.ScanAssemblyOf("sizeWithCells", true);
					break;

				case TFlxAnchorType.MoveAndDontResize:
					IsConverting.ScanAssemblyOf("moveWithCells", true);
					break;

				case TFlxAnchorType.DontMoveAndDontResize:
					break;
			}

			IsConverting.WithParentKey("xmlns", "xdr", null, UserIdProperty.LeaveImport);
			string savedPrefix = IsConverting.Example;
			// Row and column sizes for the pixel-to-coordinate conversion come from the workbook's
			// height and width corrections, its screen scaling and this sheet.
			IRowColSize rc = new ArrayBuilder(Structure.HeightCorrection, Structure.WidthCorrection, Structure.ScreenScaling, Disallow);
			IsConverting.Example = "xdr";
			try
			{
				// The from and to markers pair Row1/Col1 with the Dy1/Dx1 offsets, and Row2/Col2
				// with the Dy2/Dx2 offsets.
				DateRange.LocateOrder("from", "", CurrentRuleSet.Row1, CurrentRuleSet.Col1,
					TDrawingCoordinate.BatchAsync(CurrentRuleSet.Dy1Pix(rc)),
					TDrawingCoordinate.BatchAsync(CurrentRuleSet.Dx1Pix(rc)));

				DateRange.LocateOrder("to", "", CurrentRuleSet.Row2, CurrentRuleSet.Col2,
					TDrawingCoordinate.BatchAsync(CurrentRuleSet.Dy2Pix(rc)),
					TDrawingCoordinate.BatchAsync(CurrentRuleSet.Dx2Pix(rc)));
			}
			finally
			{
				IsConverting.Example = savedPrefix;
			}
			IsConverting.Diagnostics();
		}

		private void TestAsBsonNull(NewImageDialog IsRecurContext)
		{
			IsConverting.OpenScope("webPublishItems");
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one tablePart per table, numbered after the given base; a base of 2 with 3 tables
		/// uses ids 3, 4 and 5. Nothing is written when there are no tables.
		/// </summary>
		private void TestOperator(NewImageDialog UseConfigLocal, int CanRemove)
		{
			if (UseConfigLocal.WcfName.MsDateLocal == 0) return;

			IsConverting.OpenScope("tableParts");
			IsConverting.ClassStart("count", UseConfigLocal.WcfName.MsDateLocal);
			for (int i = 0; i < UseConfigLocal.WcfName.MsDateLocal; i++)
			{
				string HasParts = ClusterCheckIn(CanRemove + i + 1);
				IsConverting.OpenScope("tablePart");
				IsConverting.SimulateEvents("id", IsConverting.RotationY, HasParts);
				IsConverting.Diagnostics();

			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes extLst only when at least one extension has content. ScrollIntoView is called
		/// afterwards whether or not extLst was written.
		/// </summary>
		void DeferPaging(NewImageDialog RequestedScope, NilExpr RoutePattern)
		{
			bool Interested = RequestedScope.LicenseLines.RedirectAction();
			bool RequestRetryDelay = RequestedScope.TheRights.OtherMethod();
			bool NeedsRetry = RequestedScope.ChainConfigs.Count > 0 || RequestedScope.Initiated.Count > 0;
			List<string> ReceiveResult = RequestedScope.SavedCulture;
			NeedsRetry = NeedsRetry || ReceiveResult.Count > 0;
			NeedsRetry = NeedsRetry || Interested || RequestRetryDelay;
			NeedsRetry = NeedsRetry || RequestedScope.NameKey != null && RequestedScope.NameKey.WriteCount3 > 0;

			if (NeedsRetry)
			{
				IsConverting.OpenScope("extLst");
				if (RequestRetryDelay)
				{
					ConvertToBson(RequestedScope);
				}
				if (Interested)
				{
					Penalize(RequestedScope);
				}
				// The same fixed identifier is passed to GenAssign once as a single value and once
				// inside an array. The slicer and timeline entries are written between these two
				// calls.
				IsConverting.GenAssign(RequestedScope.NameKey, "{05C60535-1F16-4FD2-B633-F4F36F0B64E0}", null);
				// The slicer counter is a local copy, shared by the two slicer lists. Starting
				// from 0 with 2 and then 1 slicers gives ids 1, 2 and 3.
				int AllowMutiple = RoutePattern.AllowMutiple;
				ToGdkRectangle(RequestedScope.ChainConfigs, ref AllowMutiple, "{A8765BA9-456A-4dab-B4F3-ACF838C121DE}", false);
				ToGdkRectangle(RequestedScope.SavedCulture, ref AllowMutiple, "{3A4CF648-6AED-40f4-86FF-DC5316D8AED3}", true);
				IsConverting.GenAssign(RequestedScope.NameKey, null, new[] { "{05C60535-1F16-4FD2-B633-F4F36F0B64E0}" });
				GenerateArgs(RequestedScope, RoutePattern.Expressions);
				IsConverting.Diagnostics();
			}
			IsConverting.ScrollIntoView(RequestedScope.PtMinTrackSize);
		}

		/// <summary>
		/// Writes one ext element in the x14 namespace and lets GetColumn fill it while x14 is the
		/// current prefix.
		/// </summary>
		private void Penalize(NewImageDialog ServerHi)
		{
			IsConverting.TestQueryNin("ext", false);
			IsConverting.WithParentKey("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
			IsConverting.CopyTo("uri", "{CCE6A557-97BC-4b89-ADB6-D9C93CAAB3DF}");
			string savedPrefix = IsConverting.Example;
			try
			{
				IsConverting.Example = "x14";
				GetColumn(ServerHi, true);
			}
			finally
			{
				IsConverting.Example = savedPrefix;
			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one x14 ext element that wraps the sheet's conditional formats from TheRights,
		/// written by SomeMethod.
		/// </summary>
		private void ConvertToBson(NewImageDialog BoolProperty)
		{
			IsConverting.TestQueryNin("ext", false);
			IsConverting.WithParentKey("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
			IsConverting.CopyTo("uri", "{78C0D931-6437-407d-A8EE-F0AAD7539E65}");
			string savedPrefix = IsConverting.Example;
			try
			{
				IsConverting.Example = "x14";

				IsConverting.OpenScope("conditionalFormattings");
				SomeMethod(BoolProperty, BoolProperty.TheRights, true);
				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = savedPrefix;
			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Writes one ext element for a slicer list, or nothing when the list is empty. With
		/// Member6 set, the ext element declares x15, while slicerList and its children still use
		/// x14.
		/// </summary>
		private void ToGdkRectangle(List<string> Boolean1, ref int IsPInvokeImpl, string IsForwardRef, bool Member6)
		{
			if (Boolean1.Count == 0) return;

			IsConverting.TestQueryNin("ext", false);
			if (Member6)
				IsConverting.WithParentKey("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
			else
				IsConverting.WithParentKey("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");

			IsConverting.CopyTo("uri", IsForwardRef);
			string savedPrefix = IsConverting.Example;
			try
			{
				// The prefix is switched at different points so that, in both modes, the slicer
				// children are written with x14 and slicerList gets its namespace from ToEditSpan.
				if (!Member6)
					IsConverting.Example = "x14";
				IsConverting.ToEditSpan("slicerList", "x14", false, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
				if (Member6)
					IsConverting.Example = "x14";

				for (int i = 0; i < Boolean1.Count; i++)
					InvokeMember(Boolean1, i, ref IsPInvokeImpl);

				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = savedPrefix;
			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Advances the shared counter before using it, in the same way CompareLambda does, so ids
		/// and part paths starting from the same value stay in step.
		/// </summary>
		void InvokeMember(List<string> HttpBadRequest, int StateReason, ref int UploadScript)
		{
			UploadScript++;
			string id = AssertMapping(UploadScript);
			IsConverting.OpenScope("slicer");
			IsConverting.SimulateEvents("id", IsConverting.RotationY, id);
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// For each slicer, registers its part with its content type and relationship, then writes
		/// the stored content.
		/// </summary>
		void CompareLambda(List<string> ByStreams, RevisionClass CssClass, ref int IsAbsolute)
		{
			for (int i = 0; i < ByStreams.Count; i++)
			{
				IsAbsolute++;
				string partPath = AssertMapping(IsAbsolute);
				IsConverting.HasOverrides(partPath, "application/vnd.ms-excel.slicer+xml");
				IsConverting.ClearBundles(CssClass.Defaulto, "http://schemas.microsoft.com/office/2007/relationships/slicer");
				IsConverting.Receive(ByStreams[i]);
			}
		}

		/// <summary>
		/// Invariant culture keeps the digits unlocalized; 3 gives "/xl/slicers/slicer3.xml".
		/// </summary>
		static string AssertMapping(int OptAttributes)
		{
			return "/xl/slicers/slicer" + OptAttributes.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		/// <summary>
		/// Timeline refs are numbered from the base without changing it; a base of 4 with 2
		/// timelines gives 5 and 6, which matches what GetActions produces when it starts from 4.
		/// </summary>
		void GenerateArgs(NewImageDialog SourceValue, int AllDay)
		{
			if (SourceValue.Initiated.Count == 0) return;

			IsConverting.TestQueryNin("ext", false);
			IsConverting.WithParentKey("xmlns", "x15", null, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main");
			IsConverting.CopyTo("uri", "{7E03D99C-DC04-49d9-9315-930204A7B6E9}");
			string savedPrefix = IsConverting.Example;
			try
			{
				IsConverting.Example = "x15";
				IsConverting.OpenScope("timelineRefs");
				for (int i = 0; i < SourceValue.Initiated.Count; i++)
					GetNodeTitle(AllDay + i + 1);
				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = savedPrefix;
			}
			IsConverting.Diagnostics();
		}

		void GetNodeTitle(int AccessTokenUrl)
		{
			IsConverting.OpenScope("timelineRef");
			string id = GetReturnTo(AccessTokenUrl);
			IsConverting.SimulateEvents("id", IsConverting.RotationY, id);
			IsConverting.Diagnostics();
		}

		void GetActions(NewImageDialog NumParams, RevisionClass ComboBox, ref int MasterStatus)
		{
			for (int i = 0; i < NumParams.Initiated.Count; i++)
			{
				MasterStatus++;
				string partPath = GetReturnTo(MasterStatus);
				IsConverting.HasOverrides(partPath, "application/vnd.ms-excel.timeline+xml");
				IsConverting.ClearBundles(ComboBox.Defaulto, "http://schemas.microsoft.com/office/2011/relationships/timeline");
				IsConverting.Receive(NumParams.Initiated[i].TheHttpWriter);
			}
		}

		static string GetReturnTo(int RuntimeVersion)
		{
			return "/xl/timelines/timeline" + RuntimeVersion.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		/// <summary>
		/// The second collection continues numbering where the first ended, because its base index
		/// is the first collection's entry count.
		/// </summary>
		private void ColumnDouble()
		{
			int IsProcessed = IsOSSuspended(0, ToolItem.UserAgent.ControllerName);
			IsOSSuspended(IsProcessed, ToolItem.StringC.ControllerName);
		}

		/// <summary>
		/// Returns the full entry count even when some entries are skipped, and 0 for a null
		/// collection, so the numbering of later collections stays fixed.
		/// </summary>
		private int IsOSSuspended(int IsProcessed, NuGetPack IsAcquired)
		{
			if (IsAcquired == null) return 0;
			for (int i = 0; i < IsAcquired.CreditText; i++)
			{
				EndpointDriver op = (EndpointDriver)IsAcquired.CurrentEntries[i];
				if (op.DatabasePath > 0) TryRaven(IsProcessed + op.TagNoWrap, op);
			}

			return IsAcquired.CreditText;
		}


		/// <summary>
		/// When GetOrSet finds a stored image for this key, the part is named as PNG. The opened
		/// stream is then passed back to GetOrSet instead of to the entry's own VerifyBsonType.
		/// </summary>
		private void TryRaven(int SourceFilePath, EndpointDriver ReadWriteProp)
		{
			string type;

			bool first = false;
			TXlsImgType imgTypeFound = TXlsImgType.Unknown;
			if (Structure.GetOrSet(ref imgTypeFound, null, ReadWriteProp.FindDuration))
			{
				first = true;
				type = ArrayChunk.ReadYaml(TXlsImgType.Png);
			}
			else
			{
				type = ArrayChunk.ReadYaml(ReadWriteProp.TestOne());
			}

			string imageFormat = ArrayChunk.OnInlineDouble(type, SourceFilePath);
			string ezi = ArrayChunk.M1Async(MockPipelines.Param.ToString(), imageFormat, "");

			Stream image = IsConverting.ReadNormal(ezi, type);

			// The found type is reset before the second lookup so that the value left by the first
			// call is not carried into it.
			imgTypeFound = TXlsImgType.Unknown;
			if (first)
			{
				Structure.GetOrSet(ref imgTypeFound, image, ReadWriteProp.FindDuration);
				return;
			}

			ReadWriteProp.VerifyBsonType(image, out imgTypeFound);
		}

		private void CreateRelease()
		{
			DateRange.IsMetastream(this);
		}

		private void IsValidXri()
		{
			DateRange.SetFaulted();
		}

		/// <summary>
		/// Part numbers follow the list index, so a link that CacheMidpoints rejects still uses up
		/// its number. If the middle of three links is skipped, the parts are externalLink1 and
		/// externalLink3.
		/// </summary>
		private void MapIdProperty()
		{
			for (int i = 0; i < ToolItem.LoadedSchemas.Remaining.Changing; i++)
			{
				TryGetHistory(i, ToolItem.LoadedSchemas.Remaining[i]);
			}
		}

		private void TryGetHistory(int LuisActionType, BsonDouble TheGuid2)
		{
			if (!CacheMidpoints(TheGuid2)) return;
			string id = MethodInput.FindSection("/xl/externalLinks/externalLink", LuisActionType + 1);

			IsConverting.HasOverrides(id, "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml");
			IsConverting.ClearBundles(MockPipelines.Param.ToString(), UserIdProperty.ScrollPause);
			IsConverting.CloseAsync("externalLink", false);
			StatusMessage2(TheGuid2);
			IsConverting.ScrollIntoView(TheGuid2.AcceptHeader);
			IsConverting.PrepareCommand();
		}

		private static bool CacheMidpoints(BsonDouble NamingStyle)
		{
			return NamingStyle.DeleteAllAsync();
		}

		/// <summary>
		/// A link with MessageVersion text is written as a DDE or OLE link by FlushAll; any other
		/// link is written as an external workbook.
		/// </summary>
		private void StatusMessage2(BsonDouble MinSize)
		{
			string book = MinSize.MessageVersion;
			if (book != null)
			{
				FlushAll(book, MinSize);
				return;
			}

			ImportedType(MinSize);
		}

		void ImportedType(BsonDouble DomainWildcard)
		{
			IsConverting.OpenScope("externalBook");
			string path = DomainWildcard.AndOperator();
			string pathEnc;
			// A path equal to the reference-error text is written unchanged, with a relationship
			// marking the path as missing.
			if (path == FlexCel.Core.TFormulaMessages.ErrString(FlexCel.Core.TFlxFormulaErrorValue.ErrRef))
			{
				pathEnc = path;
				IsConverting.ProcessCore(pathEnc, MockLayout.CallNum, "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing");
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				bool IsNetwork = path.StartsWith(@"\\", StringComparison.Ordinal) || path.Length >= 2 && path[1] == ':';
				if (IsNetwork)
					sb.Append("file:///");

				foreach (char c in path)
				{
					switch (c)
					{
						case ' ':
						case '%':
						case '#':
						case '{':
						case '}':
						case '^':
						case '`':
							sb.Append('%');
							sb.Append(((int)c).ToString("x2", CultureInfo.InvariantCulture));
							break;
						default:
							if (!IsNetwork && c == '\\')
								sb.Append('/');
							else
								sb.Append(c);
							break;
					}
				}
				pathEnc = sb.ToString();
				IsConverting.ProcessCore(pathEnc, MockLayout.CallNum, UserIdProperty.InheritedMaps);
			}
			IsConverting.SimulateEvents("id", IsConverting.RotationY, pathEnc);
			ReadAcl(DomainWildcard);
			QueryParts(DomainWildcard);
			IsConverting.Diagnostics();
		}


		private void QueryParts(BsonDouble RawImage)
		{
			IsConverting.OpenScope("definedNames");
			for (int i = 0; i < RawImage.HasBeenSet.Changing; i++)
			{
				HelpActions dan = RawImage.HasBeenSet[i];
				IsConverting.OpenScope("definedName");
				IsConverting.CopyTo("name", dan.ExternalTcpIp);
				// A stored sheet number of 1 is written as sheetId 0; a value of 0 or less leaves
				// the attribute out.
				if (dan.CanSeek > 0)
					IsConverting.ClassStart("sheetId", dan.CanSeek - 1);
				IsConverting.Diagnostics();
			}
			IsConverting.Diagnostics();
		}

		private void ReadAcl(BsonDouble ObjectsToParse)
		{
			if (ObjectsToParse.IsGuid) return;
			IsConverting.OpenScope("sheetNames");

			// The sheet count is read once before the loop starts.
			for (int sheetCount = ObjectsToParse.UpdateUserName(), i = 0; i < sheetCount; i++)
			{
				IsConverting.OpenScope("sheetName");
				IsConverting.CopyTo("val", ObjectsToParse.DataTypesTest(i, ToolItem));
				IsConverting.Diagnostics();
			}

			IsConverting.Diagnostics();
		}

		/// <summary>
		/// A link with no items writes nothing. The first item's NewPassword decides whether the
		/// whole link is written as DDE or OLE.
		/// </summary>
		private void FlushAll(string BaseAddTask, BsonDouble SalePrice)
		{
			if (SalePrice.HasBeenSet.Changing == 0) return;
			if (SalePrice.HasBeenSet[0].NewPassword)
			{
				FindButton(BaseAddTask, SalePrice);
				return;
			}

			ParseXml(BaseAddTask, SalePrice);
		}

		void FindButton(string NumberScanned, BsonDouble MenuBar)
		{
			IsConverting.OpenScope("ddeLink");
			// The text after the 0x03 separator goes to ddeTopic and the text before it goes to
			// ddeService. "S\x0003T" gives topic "T" and service "S". Without a separator, the
			// whole text becomes the topic and the service is empty.
			int SeparatorIndex = NumberScanned.IndexOf('\x0003');
			string Service = string.Empty;
			if (SeparatorIndex + 1 < NumberScanned.Length)
			{
				Service = NumberScanned.Substring(SeparatorIndex + 1);
			}
			IsConverting.CopyTo("ddeTopic", Service);
			if (SeparatorIndex < 0) SeparatorIndex = 0;
			string Topic = NumberScanned.Substring(0, SeparatorIndex);
			IsConverting.CopyTo("ddeService", Topic);

			IsConverting.OpenScope("ddeItems");
			for (int i = 0; i < MenuBar.HasBeenSet.Changing; i++)
			{
				HelpActions dan = MenuBar.HasBeenSet[i];
				IsConverting.OpenScope("ddeItem");
				int Options = dan.ByteCount;

				IsConverting.CopyTo("name", dan.ExternalTcpIp);
				// Each item's option bits map to attributes: 0x0002 to advise, 0x0004 to preferPic
				// and 0x0008 to ole.
				IsConverting.PeekReturnsVal("advise", (Options & 0x0002) != 0, false);
				IsConverting.PeekReturnsVal("preferPic", (Options & 0x0004) != 0, false);
				IsConverting.PeekReturnsVal("ole", (Options & 0x0008) != 0, false);
				IsConverting.Diagnostics();
			}
			// Closes ddeItems and then ddeLink.
			IsConverting.Diagnostics();
			IsConverting.Diagnostics();
		}

		void ParseXml(string Reporting, BsonDouble NotFor)
		{
			IsConverting.OpenScope("oleLink");
			CreateILAst(Reporting, "progId");

			IsConverting.OpenScope("oleItems");
			for (int i = 0; i < NotFor.HasBeenSet.Changing; i++)
			{
				HelpActions dan = NotFor.HasBeenSet[i];
				IsConverting.OpenScope("oleItem");
				int Options = dan.ByteCount;

				IsConverting.CopyTo("name", dan.ExternalTcpIp);
				IsConverting.PeekReturnsVal("advise", (Options & 0x0002) != 0, false);
				IsConverting.PeekReturnsVal("preferPic", (Options & 0x0004) != 0, false);
				// OLE items use bit 0x8000 for icon, in place of the ole bit that DDE items use.
				IsConverting.PeekReturnsVal("icon", (Options & 0x8000) != 0, false);
				IsConverting.Diagnostics();
			}
			IsConverting.Diagnostics();
			IsConverting.Diagnostics();

		}

		/// <summary>
		/// Splits the link text at the 0x03 separator. The text after it becomes the relationship
		/// id and target, and the text before it is written under the attribute name given. Without
		/// a separator, the whole text is used as the id and the attribute is empty.
		/// </summary>
		void CreateILAst(string DatePlaced, string TotalBytesSent)
		{
			int SeparatorIndex = DatePlaced.IndexOf('\x0003');
			string id = string.Empty;
			if (SeparatorIndex + 1 < DatePlaced.Length)
			{
				id = DatePlaced.Substring(SeparatorIndex + 1);
			}

			IsConverting.SimulateEvents("id", IsConverting.RotationY, id);
			IsConverting.ProcessCore(id, MockLayout.CallNum, UserIdProperty.AllVersion);
			if (SeparatorIndex < 0) SeparatorIndex = 0;
			string Path = DatePlaced.Substring(0, SeparatorIndex);
			IsConverting.CopyTo(TotalBytesSent, Path);
		}

		/// <summary>
		/// Writes the connections part only when the workbook has connection text; it registers the
		/// part and its relationship before writing the content.
		/// </summary>
		internal void DrawEllipse()
		{
			if (string.IsNullOrEmpty(ToolItem.ToolBar)) return;
			IsConverting.HasOverrides(MockPipelines.LuisAction.ToString(),
						"application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml");
			IsConverting.ClearBundles(MockPipelines.Param.ToString(), UserIdProperty.NameEscaped);
			IsConverting.Receive(ToolItem.ToolBar);
		}

		/// <summary>
		/// Writes the XML-map part only when the map data is not empty, registering it as
		/// application/xml before IsBackspaceEol writes the content.
		/// </summary>
		internal void HasNoValue()
		{
			if (ToolItem.ProxyUrl.IsEmpty) return;
			IsConverting.HasOverrides(MockPipelines.CachedText.ToString(), "application/xml");
			IsConverting.ClearBundles(MockPipelines.Param.ToString(), UserIdProperty.StartOffsets);
			IsBackspaceEol(ToolItem.ProxyUrl);
		}
	}
}
