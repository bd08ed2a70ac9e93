/*
 * Reads the workbook part of a SpreadsheetML package through the FileActions reader fa and fills
 * an AsyncTagger with its content. That content includes sheets, views, calculation settings,
 * defined names, protection, pivot, slicer and timeline cache links, and extension data. The class
 * also reads a shared string table into PtSubject and an XML-map part into wb.InnerRoot. Almost
 * every container handler follows one pattern: when fa.Int32Value is set it calls UpdateNonce once
 * and returns; otherwise RoundingNeeded yields a marker, and children are dispatched by name until
 * IsWhiteSpace(marker) is true, with unknown children handed to WriteToTargets. Defined-name
 * formulas are only collected as text during UrlEncoded, and TakeSnapshot turns them into
 * expressions later, so it must run afterwards with the same ChartsToFollow list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal partial class LeafProc : StoreResponse
	{
		[Borrower]readonly ExcelFile xf;
		[Borrower]readonly FileActions fa;
		internal BlobBehaviors RestorePending;
		[Borrower]internal DockGroup PtSubject;
		[Borrower]internal OuterSource Timestamps;
		readonly GoodDest gd;
		[Borrower]internal SeqReadResult TrimToByte;

		/// <summary>
		/// gd is created only when no stream is passed; with a stream it stays null, and that null
		/// is what TakeSnapshot later hands to ReadArray.
		/// </summary>
		internal LeafProc(FileActions fa, ExcelFile xf, DockGroup sst, OuterSource stream)
		{
			if (stream == null)
			{ 
				gd = new GoodDest();
			}
			this.fa = fa;
			this.xf = xf;
			this.RestorePending = new BlobBehaviors(fa, xf, this, gd);
			this.PtSubject = sst;
			this.Timestamps = stream;
			// TrimToByte is taken from fa once, here, and is not refreshed by any method below.
			this.TrimToByte = fa.HotelTypeName;
		}

		/// <summary>
		/// Returns null when fa is null, otherwise whatever fa.GettingContent holds at the time of
		/// the call.
		/// </summary>
		internal NotInQualifier FSNormalize
		{
			get 
			{ 
				if (fa == null) return null;
				return fa.GettingContent;
			}
		}

		/// <summary>
		/// Entry point for the workbook part: TranslateWhere yields two flags, and only the
		/// template flag is stored on wb (as Param1) while the other goes back to the caller.
		/// Top-level elements other than workbook go to WriteToTargets, and the while loop ends
		/// when UpdateNonce returns false.
		/// </summary>
		internal void UrlEncoded(AsyncTagger wb, List<string> WorksheetsToFollow, List<string> ChartsToFollow, out bool MacroEnabled)
		{
			bool MacroEnabledTemplate;
			fa.TranslateWhere(out MacroEnabled, out MacroEnabledTemplate);
			wb.Param1 = MacroEnabledTemplate;
			while (fa.UpdateNonce())
			{
				if (fa.DefineType() == "workbook")
				{
					WorkbookNode(wb, WorksheetsToFollow, ChartsToFollow);
				}
				else fa.WriteToTargets();
			}
		}
			
		/// <summary>
		/// Routes each direct child of the workbook element to its handler by element name. The
		/// loop condition reads only fa's state, so every case must move fa past its element or the
		/// loop would never end.
		/// </summary>
		private void WorkbookNode(AsyncTagger wb, List<string> WorksheetsToFollow, List<string> ChartsToFollow)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			// text is the marker that IsWhiteSpace compares against in the loop; if UpdateNonce
			// fails right after it, nothing is read.
			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				switch (fa.DefineType())
				{
					case "bookViews":
						WorkbookViews(wb);
						break;

					case "calcPr":
						CalcPr(wb);
						break;

					case "customWorkbookViews":
						CustomWorkbookViews(wb);
						break;

					case "definedNames":
						DefinedNames(wb, ChartsToFollow);
						break;

					case "externalReferences":
						ExternalReferences(wb, WorksheetsToFollow);
						break;

					case "fileRecoveryPr":
						FileRecoveryPr(wb);
						break;

					case "fileSharing":
						FileSharing(wb);
						break;

					case "fileVersion":
						FileVersion(wb);
						break;

					case "functionGroups":
						FunctionGroups(wb);
						break;

					case "oleSize":
						OleSize(wb);
						break;

					// Direct pivotCaches children go into wb.Privacy with useVirtualFiles false;
					// the timeline extension path fills the same collection with true.
					case "pivotCaches":
						PivotCaches(wb.Privacy, false);
						break;

					case "sheets":
						Sheets(wb);
						break;

					case "smartTagPr":
						SmartTagPr(wb);
						break;

					case "smartTagTypes":
						SmartTagTypes(wb);
						break;

					case "webPublishing":
						WebPublishing(wb);
						break;

					case "webPublishObjects":
						WebPublishObjects(wb);
						break;

					case "workbookPr":
						WorkbookPr(wb);
						break;

					case "workbookProtection":
						WorkbookProtection(wb);
						break;

					// Extension lists are handled in ExtLst_Workbook, which routes each ext by its
					// uri attribute.
					case "extLst":
						ExtLst_Workbook(wb);
						break;

						
					default:
						fa.WriteToTargets();
						break;
				}
			}
		}

		/// <summary>
		/// When fa.Int32Value is set, the element is handed whole to wb.TestCStringId instead of
		/// being skipped. Non-ext children are kept through CompilePrelude with a TableCommand that
		/// carries no uri.
		/// </summary>
		private void ExtLst_Workbook(AsyncTagger wb)
		{
			if (fa.Int32Value)
			{
				wb.TestCStringId(new InputNode(fa));
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "ext") 
				{
					TryExt_Workbook(wb);
				}
				else wb.CompilePrelude(new FlexCel.Core.TableCommand(fa, null, null, null, null, null));
			}
		}

		/// <summary>
		/// Dispatches one ext element on its uri value. Two uri values share the ShowUsage path and
		/// two share ModifyStack. Any uri not listed is kept through CompilePrelude, with the uri
		/// passed along so the element can be written back.
		/// </summary>
		private void TryExt_Workbook(AsyncTagger wb)
		{
			string ext = fa.MapCreator("uri");
			switch (ext)
			{
				case "{876F7934-8845-4945-9796-88D515C7AA90}":
					// ChildSections and RoSources are passed by ref so AddOrOverwrite can create
					// the collection on wb when it is still null.
					AddOrOverwrite(ref wb.ChildSections, false);
					return;
				case "{BBE1A952-AA13-448e-AADC-164F8A28A991}":
					ModifyStack(wb);
					return;
				case "{79F54976-1DA5-4618-B147-ACDE4B953A38}":
				case "{79F54976-1DA5-4618-B147-4CDE4B953A38}":
					wb.ShowUsage(new FlexCel.Core.TableCommand(fa, null, null, null, null, ext));
					return;
				case "{841E416B-1EF1-43b6-AB56-02D37102CBD5}":
					AddOrOverwrite(ref wb.RoSources, false);
					return;
				case "{983426D0-5260-488c-9760-48F4B6AC55F4}":
					wb.AddSnapshot(new FlexCel.Core.TableCommand(fa, null, null, null, null, ext));
					return;
				case "{A2CB5862-8E78-49c6-8D9D-AF26E26ADB89}":
					AnimateHide(wb);
					return;
				case "{D0CA8CA8-9F24-4464-BF8E-62219DCF47F9}":
					TestSaveClass(wb);
					return;
				case "{46BE6895-7355-4a93-B00E-2C351335B9C9}":
					ModifyStack(wb);
					return;
				default:
					wb.CompilePrelude(new FlexCel.Core.TableCommand(fa, null, null, null, null, ext));
					return;
			}
		}

		/// <summary>
		/// Reads slicer cache references inside an extension. The qualified element name sends its
		/// entries to wb.InputLength (TimeLine true), while the plain slicerCaches name sends them
		/// to wb.OpenMethods.
		/// </summary>
		private void ModifyStack(AsyncTagger wb)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			string ns = fa.HexFloatUpper;
			// The reader's namespace setting is swapped for the duration of this element; the
			// finally block restores it on return or exception, so later elements are matched in
			// the outer namespace.
			fa.HexFloatUpper = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
			try
			{
				String text = fa.RoundingNeeded();
				if (!fa.UpdateNonce()) return;

				while (!fa.IsWhiteSpace(text))
				{
					switch (fa.DefineType())
					{
						case "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main:slicerCaches":
							RunProcess(wb, true);
							break;

						case "slicerCaches":
							RunProcess(wb, false);
							break;

						default:
							fa.WriteToTargets();
							break;
					}
				}
			}
			finally
			{
				fa.HexFloatUpper = ns;
			}
		}

		/// <summary>
		/// Walks the slicerCache children and passes TimeLine through unchanged to BuildIntroCard,
		/// which picks the target list from it.
		/// </summary>
		private void RunProcess(AsyncTagger wb, bool TimeLine)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "slicerCache")
				{
					BuildIntroCard(wb, TimeLine);
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Resolves the element's id to a path through IListSyncRoot, adds it to one of two lists
		/// on wb, and then calls EmitInt to finish the element.
		/// </summary>
		private void BuildIntroCard(AsyncTagger wb, bool TimeLine)
		{
			String id = fa.ShowWidget("id");
			String FilePath = IListSyncRoot(fa, id);

			if (TimeLine) wb.InputLength.Add(FilePath);
			else wb.OpenMethods.Add(FilePath);

			fa.EmitInt();
		}

		/// <summary>
		/// Runs EditWikiPage with the id and the 2009/9 namespace, reads the result with
		/// WriteToTargets after one UpdateNonce, and then calls SetFontFamily; this order must be
		/// kept for the call pair to match.
		/// </summary>
		internal string IListSyncRoot(FileActions fa, string idfinal)
		{
			fa.EditWikiPage(idfinal, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main", false);

			fa.UpdateNonce();
			string result = fa.WriteToTargets();
			fa.SetFontFamily();
			return result;
		}

		/// <summary>
		/// Only the qualified timelineCachePivotCaches child is read, and its pivot caches go into
		/// wb.Privacy with useVirtualFiles true.
		/// </summary>
		private void AnimateHide(AsyncTagger wb)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main:timelineCachePivotCaches")
				{
					PivotCaches(wb.Privacy, true);
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Like ModifyStack, swaps fa.HexFloatUpper to the 2010/11 namespace and restores it in
		/// finally, so timelineCacheRefs can be matched by its short name.
		/// </summary>
		private void TestSaveClass(AsyncTagger wb)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			string ns = fa.HexFloatUpper;
			fa.HexFloatUpper = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
			try
			{
				String text = fa.RoundingNeeded();
				if (!fa.UpdateNonce()) return;

				while (!fa.IsWhiteSpace(text))
				{
					if (fa.DefineType() == "timelineCacheRefs")
					{
						RecoverJobs(wb);
					}
					else fa.WriteToTargets();
				}
			}
			finally
			{
				fa.HexFloatUpper = ns;
			}
		}

		/// <summary>
		/// Collects each timelineCacheRef child through FromEvent; other children are passed to
		/// WriteToTargets.
		/// </summary>
		private void RecoverJobs(AsyncTagger wb)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "timelineCacheRef")
				{
					FromEvent(wb);
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Adds the path resolved from the id to wb.UnsafeToken and then ends the element with
		/// EmitInt.
		/// </summary>
		private void FromEvent(AsyncTagger wb)
		{
			String id = fa.ShowWidget("id");
			String FilePath = AddAssemblies(fa, id);

			wb.UnsafeToken.Add(FilePath);
			fa.EmitInt();
		}

		/// <summary>
		/// Same sequence as IListSyncRoot, but it resolves against the 2010/11 namespace.
		/// </summary>
		internal string AddAssemblies(FileActions fa, string idfinal)
		{
			fa.EditWikiPage(idfinal, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main", false);

			fa.UpdateNonce();
			string result = fa.WriteToTargets();
			fa.SetFontFamily();
			return result;
		}

		/// <summary>
		/// Parses the formula text collected for each defined name and stores it in AutoSelect.
		/// ChartsToFollow[t] is read together with wb.IsMainAssembly[t], so the two must line up by
		/// position; TryDefinedName adds to both in the same call.
		/// </summary>
		internal void TakeSnapshot(AsyncTagger wb, List<string> ChartsToFollow)
		{
			for (int t = 0; t < ChartsToFollow.Count; t++)
			{
				// The start-formula token is prepended because the stored text has no leading
				// formula marker.
				string range = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + ChartsToFollow[t];

				int xct = 0;
				// A negative VirtualAddress falls back to index 0; for example -1 gives xct 0, and
				// 2 gives xct 2.
				int xi = wb.IsMainAssembly[t].VirtualAddress;
				if (xi >= 0) xct = xi;

				string wbName = wb.GetUserName(xct);
                // Strict mode is on only when recovery mode is off and the ErrorOnXlsxInvalidName
                // flag is set; only then does a parse failure propagate.
                bool Xlsx2007Compliant = !wb.MaximumLength.RecoveryMode && (wb.MaximumLength.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0;
				Attendee p = new Attendee(xf, -1, true, range, Xlsx2007Compliant, true, true, wbName, TFmReturnType.Ref, false);
				p.ReadArray(gd);

				try
				{
					p.TestCopyTo();
					// When TimeSeconds is set after TestCopyTo, the name gets an ErrRef error
					// value instead of the parsed result.
					if (p.TimeSeconds)
					{
						wb.IsMainAssembly[t].AutoSelect = new ReadAllEvents(new Matcher[]{new ComLogger(TFlxFormulaErrorValue.ErrRef)});
						continue;
					}
                    ReadAllEvents fr = p.StrongConnect();
					wb.IsMainAssembly[t].AutoSelect = fr;
				}
				catch (FlexCelException)
				{
					// A parse failure is traced when tracing is on. In strict mode it is rethrown;
					// otherwise the name gets the same ErrRef value as above.
					if (FlexCelTrace.Enabled) FlexCelTrace.TestLengthTwo(new TXlsxInvalidNameError(PartialInvoker.RecordEvents(XlsErr.ErrBadName, wb.IsMainAssembly[t].Permissions, 0), wb.MaximumLength.ActiveFileName, wb.IsMainAssembly[t].Permissions, ChartsToFollow[t]));
					if (Xlsx2007Compliant) throw;

					wb.IsMainAssembly[t].AutoSelect = new ReadAllEvents(new Matcher[]{new ComLogger(TFlxFormulaErrorValue.ErrRef)});
				}
			}
		}

		private void WorkbookViews(AsyncTagger wb)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "workbookView")
				{
					WorkbookView(wb);
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Adds one view. It fills the last slot of wb.LabelInput after GetVisible, so that call
		/// must come first. Missing numeric attributes default to 0, except tabRatio, which
		/// defaults to 600.
		/// </summary>
		private void WorkbookView(AsyncTagger wb)
		{
			wb.GetVisible();
			GenericArg arg = new GenericArg();
			wb.LabelInput[wb.LabelInput.Length - 1] = arg;

			arg.TopBlock = fa.GetAliases("activeTab", 0);
			arg.IsTryCast = fa.GetAliases("firstSheet", 0);
			arg.OPIdentifier = fa.GetAliases("xWindow", 0);
			arg.ReadEmailIndex = fa.GetAliases("yWindow", 0);
			arg.NetworkWrites = fa.GetAliases("windowWidth", 0);
			arg.ShowRequestId = fa.GetAliases("windowHeight", 0);
			arg.IsAttribute = fa.GetAliases("tabRatio", 600);
			// autoFilterDateGrouping is stored negated, so a missing attribute (default true)
			// yields false in its slot.
			arg.OnlyFor = TableHeap.DoMouseMove(
				new bool[]
				{
					false, 
					fa.DefineField("minimized", false),
					false,
					fa.DefineField("showHorizontalScroll", true),
					fa.DefineField("showVerticalScroll", true),
					fa.DefineField("showSheetTabs", true),
					!fa.DefineField("autoFilterDateGrouping", true)
				});

			// Visibility is OR-ed in after the attribute flags: hidden adds 1 and veryHidden adds
			// 4; any other value leaves the flags as they are.
			switch (fa.MapCreator("visibility"))
			{
				case "hidden":
					arg.OnlyFor |= 1;
					break;
				case "veryHidden":
					arg.OnlyFor |= 4;
					break;
			}

			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				// Every child of a view is kept as an InputNode on the view itself rather than
				// being interpreted.
				arg.IsNotEmpty(new InputNode(fa));
			}
		}

		/// <summary>
		/// Copies calculation settings onto wb. A calcId of 0 creates no QueryHost, and a calcMode
		/// other than autoNoTable or manual leaves TcpPortCmd unchanged.
		/// </summary>
		private void CalcPr(AsyncTagger wb)
		{
			long calcId = fa.GetUsing("calcId", 0L);
			if (calcId != 0) wb.QueryHost = new MockDatabase(calcId);

			switch (fa.MapCreator("calcMode"))
			{
				case "autoNoTable":
					wb.SvgContentType.TcpPortCmd = TSheetCalcMode.AutomaticExceptTables;
					break;

				case "manual":
					wb.SvgContentType.TcpPortCmd = TSheetCalcMode.Manual;
					break;

			}

			wb.HandlerFactory = fa.DefineField("fullCalcOnLoad", false);
			// ConverterList is false only for refMode R1C1; any other value, including a missing
			// one, gives true.
			wb.SvgContentType.ConverterList = fa.MapCreator("refMode") != "R1C1";
			wb.SvgContentType.Engine = fa.DefineField("iterate", false);
			wb.SvgContentType.LineFeed = fa.GetAliases("iterateCount", 100);
			wb.SvgContentType.SearchTexts = fa.ScanForFavIcon("iterateDelta", 0.001);
			wb.LayoutMask = !fa.DefineField("fullPrecision", true);
			wb.SvgContentType.Ifaces = fa.DefineField("calcOnSave", true);
			
			// With concurrentCalc on (the default), AllModes takes concurrentManualCount, or -1 if
			// that is missing; with it off, AllModes is 0.
			if (fa.DefineField("concurrentCalc", true)) 
				wb.AllModes = fa.GetAliases("concurrentManualCount", -1);
			else
				wb.AllModes = 0;

			wb.ContextInfo = fa.DefineField("forceFullCalc", false);
			fa.EmitInt();
		}

		/// <summary>
		/// Passed to WriteToTargets; nothing from this element is stored on wb.
		/// </summary>
		private void CustomWorkbookViews(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		private void DefinedNames(AsyncTagger wb, List<string> ChartsToFollow)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "definedName")
				{
					TryDefinedName(wb, ChartsToFollow);
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Builds a defined name from its attributes. Flags are OR-ed into options, and &lt;&lt;
		/// binds tighter than |, so functionGroupId lands at bit 6. For example, hidden with a
		/// built-in name and functionGroupId 3 gives 1 | 32 | 192 = 225.
		/// </summary>
		private void TryDefinedName(AsyncTagger wb, List<string> ChartsToFollow)
		{
			bool buildIn;
			string name = TXlsNamedRange.Primitives1(fa.MapCreator("name"), out buildIn);
			int options = (fa.DefineField("hidden", false) ? 1 : 0) | (fa.DefineField("function", false) ? 2 : 0) | (fa.DefineField("vbProcedure", false) ? 4 : 0) | (fa.DefineField("xlm", false) ? 8 : 0) | 0 |
				(buildIn ? 32 : 0) | fa.GetAliases("functionGroupId", 0) << 6 | (fa.DefineField("publishToServer", false) ? 8192 : 0) | (fa.DefineField("workbookParameter", false) ? 16384 : 0);
			
			string comment = fa.MapCreator("shortcutKey");
			// The formula is left null here; TakeSnapshot fills it in later from the text stored
			// in ChartsToFollow.
			FlexCel.Core.ListAuto newName = new FlexCel.Core.ListAuto(24, (ReadAllEvents)null, options, name, comment, fa.GetAliases("localSheetId", -1), fa.MapCreator("customMenu"), fa.MapCreator("description"), fa.MapCreator("help"), fa.MapCreator("statusBar"), fa.MapCreator("comment"));
			
			wb.IsMainAssembly.Exclude(newName);
		
			// The formula text is read after the attributes and pushed at the same position the
			// name took, which is what TakeSnapshot relies on.
			ChartsToFollow.Add(fa.ReadOpCode());
		}

		/// <summary>
		/// Only the relationship id of each externalReference is kept; the referenced parts are
		/// read elsewhere from WorksheetsToFollow.
		/// </summary>
		private void ExternalReferences(AsyncTagger wb, List<string> WorksheetsToFollow)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "externalReference")
				{
					WorksheetsToFollow.Add(fa.ShowWidget("id"));
					fa.EmitInt();
				}
				else fa.WriteToTargets();
			}
		}

		private void FileRecoveryPr(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		/// <summary>
		/// The sharing settings are always stored; RequestedType is created only when a
		/// reservationPassword attribute is present.
		/// </summary>
		private void FileSharing(AsyncTagger wb)
		{
			string reservationPassword = fa.MapCreator("reservationPassword");
			wb.IsDisabled.XmlModeStack = new RgbFunction(fa.DefineField("readOnlyRecommended", false), reservationPassword, fa.MapCreator("userName"), true);
			if (reservationPassword != null) wb.IsDisabled.RequestedType = new JContainer();
			fa.EmitInt();
		}

		/// <summary>
		/// A missing lastEdited counts as 4 and a missing rupBuild as -1 when the version value is
		/// built.
		/// </summary>
		private void FileVersion(AsyncTagger wb)
		{
			wb.PropertyValue = fa.MapCreator("codeName");
			wb.NotAvailable = ProxyDetector.TestUnaryMinus(fa.GetAliases("lastEdited", 4), fa.GetAliases("rupBuild", -1));
			fa.EmitInt();
		}

		private void FunctionGroups(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		private void OleSize(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		/// <summary>
		/// Creates the collection if it is null and then reads pivotCaches children into it.
		/// DeleteRelationship is passed on as useVirtualFiles, and both callers pass false.
		/// </summary>
		private void AddOrOverwrite(ref LaunchpadBase pc, bool DeleteRelationship)
		{
			if (pc == null) pc = new LaunchpadBase();

			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				// RequestAsync is used here for name matching, unlike most handlers, which use
				// DefineType.
				if (fa.RequestAsync() == "pivotCaches")
				{
					PivotCaches(pc, DeleteRelationship);
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Each pivotCache element is handed to AppendCookies, which reads it; other children go to
		/// WriteToTargets.
		/// </summary>
		private void PivotCaches(LaunchpadBase pc, bool useVirtualFiles)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "pivotCache")
				{
					pc.AppendCookies(fa, useVirtualFiles);
				}
				else fa.WriteToTargets();
			}
		}

		private void Sheets(AsyncTagger wb)
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				if (fa.DefineType() == "sheet") 
				{
					Sheet(wb);
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Registers one sheet under its sheetId. Here hidden maps to 1 and veryHidden to 2, which
		/// differs from the view flags above.
		/// </summary>
		private void Sheet(AsyncTagger wb)
		{
			int state = 0;
			switch (fa.MapCreator("state"))
			{
				case "hidden":
					state |= 1;
					break;
				case "veryHidden":
					state |= 2;
					break;
			}

			// A sheetId that is not an integer makes Convert.ToInt32 throw FormatException;
			// InvariantCulture keeps the parse independent of the machine's locale.
			wb.AddFields(Convert.ToInt32(fa.MapCreator("sheetId"), CultureInfo.InvariantCulture),
				new SomeResult(state, fa.MapCreator("name"), fa.ShowWidget("id")));
			fa.EmitInt();
		}

		/// <summary>
		/// Passed to WriteToTargets without storing anything.
		/// </summary>
		private void SmartTagPr(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		private void SmartTagTypes(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		private void WebPublishing(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		private void WebPublishObjects(AsyncTagger wb)
		{
			fa.WriteToTargets();
		}

		/// <summary>
		/// Copies workbook properties onto wb. ThemeVersion is stored whether or not BetterFunction
		/// recognises the version; when it does not, the existing IndexName is passed to
		/// OnDeactivated instead of being replaced.
		/// </summary>
		private void WorkbookPr(AsyncTagger wb)
		{
			int themeVersion = fa.GetAliases("defaultThemeVersion", 0);
			DocumentScript officeTheme;
			if (DocumentScript.BetterFunction(themeVersion, out officeTheme)) wb.IndexName = officeTheme;
			else OnDeactivated(wb.IndexName, true);
			wb.BaseText.ThemeVersion = themeVersion;
			wb.ShouldBeMapped = fa.DefineField("autoCompressPictures", true);
			wb.PreviousPolicy = fa.DefineField("backupFile", false);
			wb.WebMethod = fa.DefineField("checkCompatibility", false);
			wb.TimeSpanTest(fa.MapCreator("codeName"), false);
			wb.PreviousPoint = fa.DefineField("date1904", false);
			
			// Ldelema is created only if absent, so values set on an existing instance before this
			// call are kept unless overwritten below.
			if (wb.Ldelema == null) wb.Ldelema = new UdtSym();
			wb.Ldelema.OptionalInt = fa.DefineField("filterPrivacy", false);
			wb.Ldelema.CompensationId = fa.DefineField("hidePivotFieldList", false);
			wb.Ldelema.CustomMapper = fa.DefineField("promptedSolutions", false);
			wb.Ldelema.ProvenancePath = fa.DefineField("publishItems", false);
			wb.SelectClause = fa.DefineField("refreshAllConnections", false);
			wb.MenuBar = fa.DefineField("saveExternalLinkValues", true);
			wb.MessageBuilder = !fa.DefineField("showBorderUnselectedTables", true);
			wb.Ldelema.DataTypeId = fa.DefineField("showInkAnnotation", true);
			
			// Missing or unknown showObjects values fall to the same branch as all.
			switch (fa.MapCreator("showObjects"))
			{
				case "none":
					wb.Keyword = RouteAttribute.DefaultPort;
					break;
				case "placeholders":
					wb.Keyword = RouteAttribute.TheResult;
					break;
				case "all":
				default:
					wb.Keyword = RouteAttribute.ExSubject;
					break;
			}
			wb.Ldelema.Streamable = fa.DefineField("showPivotChartFilter", false);

			// Missing or unknown updateLinks values are treated as userSet.
			switch (fa.MapCreator("updateLinks"))
			{
				case "always":
					wb.AddedItems = Wrapping.OpenDefault;
					break;
				case "never":
					wb.AddedItems = Wrapping.VariableRefA;
					break;
				case "userSet":
				default:
					wb.AddedItems = Wrapping.FJobStore;
					break;
			}

			fa.EmitInt();
		}

		/// <summary>
		/// Locks for windows and revisions are assigned only when set, so existing values on
		/// Counter6 stay when the attribute is false.
		/// </summary>
		private void WorkbookProtection(AsyncTagger wb)
		{
			wb.Counter6.PayBill = new VaryByAdded(fa.DefineField("lockStructure", false));
			if (fa.DefineField("lockWindows", false)) wb.Counter6.EmailTextBox = new StateFlags(true);
			if (fa.DefineField("lockRevision", false)) wb.Counter6.Assets = new ErrorCodeProc(true);

			// The checked cast throws OverflowException if the password value does not fit in an
			// int. A nonzero legacy password wins, and the hash attributes are read only when it
			// is 0.
			int pw = checked((int)fa.ConvertCharset("workbookPassword", 0));
			if (pw != 0) wb.Counter6.MatchRegex = new TimerMessage(pw);
			else
			{
				// A hash is used only when workbookHashValue is non-empty; a missing spin count is
				// passed as 0.
				string hashValue = fa.MapCreator("workbookHashValue");
				if (!String.IsNullOrEmpty(hashValue))
				{
					string algorithmName = fa.MapCreator("workbookAlgorithmName");
					string saltValue = fa.MapCreator("workbookSaltValue");
					int spinCount = fa.GetAliases("workbookSpinCount", 0);
					wb.Counter6.MatchRegex = new TimerMessage(algorithmName, hashValue, saltValue, spinCount);
				}
			}
			fa.EmitInt();
		}

		/// <summary>
		/// Reads a shared string table: only sst elements are read further, and everything else
		/// goes to WriteToTargets.
		/// </summary>
		internal void ParseGuid()
		{
			fa.InsertAddEnd();
			while (fa.UpdateNonce())
			{
				if (fa.ElementMatch() == "sst") 
				{
					SlashName();
				}
				else fa.WriteToTargets();
			}
		}

		/// <summary>
		/// Each si entry is parsed by UrlRequired and added in document order; other children are
		/// kept whole through EqualsAny.
		/// </summary>
		private void SlashName()
		{
			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}
			
			String text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while (!fa.IsWhiteSpace(text))
			{
				switch (fa.ElementMatch())
				{
					case "si":
						PtSubject.ConstructedBy(CV_prop.UrlRequired(fa, xf));
						break;

					default:
						PtSubject.EqualsAny(new InputNode(fa));
						break;
				}
			}
		}

		/// <summary>
		/// Stores the element text in wb.DefaultTitle unless TomorrowLower is set after
		/// TestMapMember, in which case nothing is read.
		/// </summary>
		internal void OldIndex(AsyncTagger wb)
		{
			fa.TestMapMember();
			if (fa.TomorrowLower) return;
			fa.UpdateNonce();
			wb.DefaultTitle = fa.WriteToTargets();
		}

		/// <summary>
		/// Reads an XML-map part into wb.InnerRoot; MapInfo elements are the only ones interpreted.
		/// </summary>
		internal void TestWTimeout(AsyncTagger wb)
		{
			fa.GetGetMethod();

			if (fa.TomorrowLower) return;

			while (fa.UpdateNonce())
			{
				if (fa.RequestAsync() == "MapInfo")
				{
					Map(wb.InnerRoot);
				}
				else fa.WriteToTargets();
			}
		}

		private void Map(TXmlMap map)
		{
			// SelectionNamespaces is read before the Int32Value check, so it is kept even when the
			// element has no children read.
			map.SelectionNamespaces = fa.MapCreator("SelectionNamespaces");

			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			string text = fa.RoundingNeeded();
			if (!fa.UpdateNonce()) return;

			while(!fa.IsWhiteSpace(text))
				{
					switch (fa.RequestAsync())
					{		
						case "Schema":
						{
							Schema(map.AddSchema());
						}
							break;

						case "Map":

							WpfDoEvents(map.AddMap());
							break;

						default:
							fa.WriteToTargets();
							break;
					}
				}
		}

		/// <summary>
		/// Reads the schema attributes first, then stores the inner content as text in schema.Xml.
		/// </summary>
		private void Schema(TXmlMapSchema schema)
		{
			schema.Id = fa.MapCreator("ID");
			schema.SchemaRef = fa.MapCreator("SchemaRef");
			schema.Namespace = fa.MapCreator("Namespace");
			schema.Language = fa.MapCreator("SchemaLanguage");

			if (fa.Int32Value)
			{
				fa.UpdateNonce();
				return;
			}

			// One UpdateNonce moves to the content, WriteToTargets returns it as text, and the
			// final UpdateNonce moves past the end of the element.
			if (!fa.UpdateNonce()) return;
			schema.Xml = fa.WriteToTargets();
			fa.UpdateNonce();
		}
	}
}
