/*
 * Writes the main workbook part of a spreadsheet package: PutRecord runs a fixed sequence of
 * writer steps, and NewJob emits the workbook element, whose children WritePrepare writes in order
 * (file version, sharing, properties, protection, views, sheets, external references, defined
 * names and more). Every step writes through the shared fWriter and reads workbook-wide settings
 * through Globals. Child elements are opened with Test1747 or FindNextTool, given attributes
 * through LoadBindings, RemoveByName, WhatIWantToDo and similar calls, and followed by BothWays,
 * so the step order sets the element order in the output. A single position counter is threaded by
 * reference from GetRange into WriteExtensionList.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

using FlexCel.Core;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxWriter
	{
		/// <summary>
		/// Prefix for the relationship key of each sheet; WriteSheet appends the 1-based sheet
		/// number to it.
		/// </summary>
		internal const string ce703cbfe92734a978c045a7c10943471 = "\x0000" + "Sheet" + "\x0002";

		private readonly TOpenXmlWriter fWriter;
		private readonly TXlsxNamespaces fNamespaces;
		private readonly ExcelFile fXls;
		private readonly TWorkbook fWorkbook;
		private readonly CV_LineSection f02f8128824b840bcbed54cffcd8a07cf;
		private readonly bool fConvertIndexedColorsToRgb;
		/// <summary>
		/// Taken from the ExcelFile at construction and passed to the formula-to-text conversion in
		/// WriteDefinedName.
		/// </summary>
		private readonly FlexCel.Core.FermionTerm tb64b23ec51a8422994cb36375752f4f6;

		public readonly TDrawingMLWriter DrawingWriter;

		internal TXlsxWriter(TOpenXmlWriter writer, FlexCel.Core.ExcelFile excelFile, TWorkbook workbook, CV_LineSection section, bool option)
		{
			fWriter = writer;
			fNamespaces = writer.QueryClause;
			fXls = excelFile;
			fWorkbook = workbook;
			// The drawing writer is built on the same TOpenXmlWriter, so its output goes to the
			// same package as this class's.
			DrawingWriter = new TDrawingMLWriter(writer, excelFile, workbook);
			f02f8128824b840bcbed54cffcd8a07cf = section;
			fConvertIndexedColorsToRgb = option;
			tb64b23ec51a8422994cb36375752f4f6 = excelFile.OneGig;
		}

		internal TWorkbookGlobals Globals
		{
			get { return fWorkbook.Globals; }
		}

		internal void PutRecord(TProtection protection, byte[] data, bool isMacroEnabled, bool isTemplate)
		{
			fWorkbook.GetHttpVerb();
			Globals.SharedStrings.PutBuffer();
			// The tables take their column names from their header rows before any formula that names a column is written.
			for (int i = 0; i < fWorkbook.Sheets.u583d064429a74a0e99d53aa6d21d4912; i++)
			{
				TSheet sheet = fWorkbook.Sheets[i];
				for (int t = 0; t < sheet.InvalidRequest.Count; t++)
					sheet.InvalidRequest[t].ya4447dc7252a49a0a3a22b9ef1773b79.t77ae682f06c54d2bb96fb4eb56bc9ac1(fXls, sheet.InvalidRequest[t], null, sheet.FindContact, false);
			}

			NewJob(isMacroEnabled, isTemplate);
			ProcessQueue();
			Expire();
			Decode();
			// PutRecord calls UpdateContents on the drawing writer between Decode and
			// GetViewEngine, so it runs in that slot of the sequence.
			DrawingWriter.UpdateContents(false);
			GetViewEngine();
			ParseWith(isMacroEnabled);
			SetStaticType();
			SelectOverload();
			IsDone();
			IsAccessible();
			CreateGeometry();
			ReadIntAsync();
			TestUnsetTwice();
			CommitAll();
			CaptureHeader();
			PostXml();
			ToXmlString(false);
			ToXmlString(true);
			IsDelimiter();
			EndChange();
			TestRawValues();
			GoForward();
			GetMaxSize();
			ScaleScalar();
		}

		/// <summary>
		/// Picks the part content type from the two flags: macro-enabled template, macro-enabled
		/// workbook, plain template or plain workbook (the fallback when both flags are false).
		/// </summary>
		internal void NewJob(bool isMacroEnabled, bool isTemplate)
		{
			string contentType;
			if (isMacroEnabled)
			{
				if (isTemplate)
				{
					contentType = "application/vnd.ms-excel.template.macroEnabled.main+xml";
				}
				else
				{
					contentType = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
				}
			}
			else if (isTemplate)
			{
				contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
			}
			else
			{
				contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
			}
			fWriter.ExistsAsync(TXlsxNamespaces.Group.ToString(), contentType);
			fWriter.Keypad2(null, fNamespaces.NextFireTime);
			fWriter.UnboundType("workbook", true);
			// Strict files get a conformance="strict" attribute on the workbook element; other
			// files get no conformance attribute.
			if (fXls.StrictOpenXml)
			{
				fWriter.LoadBindings("conformance", "strict");
			}

			WritePrepare();

			// GetLocals runs only after WritePrepare has written every child of the workbook
			// element.
			fWriter.GetLocals();
		}

		private void WritePrepare()
		{
			GetMonthNumber();
			NDCTest1();
			ColumnString();
			FreeLibrary();
			TestLinqWhere();
			ClosePopup();
			PutConvention();
			Macroexpand();
			Start2();
			DoEnsure();
			ReadTypeSpec();
			ShouldExecute();

			// Starts at zero and is passed by reference to GetRange and later to
			// WriteExtensionList, so both calls share one running counter.
			int position = 0;
			GetRange(Globals.t3e1d0843a56e484faed8273c45e68680, ref position, "");
			DrawShape();
			NoOp1();
			NoOp2();
			NoOp3();
			NoOp4();
			WriteExtensionList(ref position);
		}

		private void GetMonthNumber()
		{
			// The appName, rupBuild, lastEdited and lowestEdited values are fixed literals; only
			// codeName comes from the workbook.
			fWriter.Test1747("fileVersion");
			fWriter.LoadBindings("appName", "xl");
			fWriter.LoadBindings("rupBuild", "4506");
			fWriter.LoadBindings("lastEdited", "4");
			fWriter.LoadBindings("lowestEdited", "4");
			fWriter.LoadBindings("codeName", Globals.r90f73f6f61d5486291e13a00e9d0912b);
			fWriter.BothWays();
		}

		private void NDCTest1()
		{
			// The fileSharing element is skipped entirely when there are no sharing settings.
			if (Globals.ubf92da9c2a064f46a7c7ab52a460352f.Impulse == null) return;

			fWriter.Test1747("fileSharing");
			fWriter.RemoveByName("readOnlyRecommended", Globals.ubf92da9c2a064f46a7c7ab52a460352f.Impulse.c01352fc3462a445492387f70c25666b8, false);
			string userName = Globals.ubf92da9c2a064f46a7c7ab52a460352f.Impulse.e38c929955a434ac59b588705a0b33e1d;
			if (fWorkbook.Globals.ubf92da9c2a064f46a7c7ab52a460352f.CommandStore != null)
			{
				// When CommandStore is set, the reservation password is written and an empty or
				// null user name becomes a single space; for example, a null userName is written
				// as " ".
				fWriter.ComputeAlign("reservationPassword", Globals.ubf92da9c2a064f46a7c7ab52a460352f.Impulse.ca1c886a97d09451eb840884ebd1d0d39, 4);
				if (string.IsNullOrEmpty(userName)) userName = " ";
			}
			fWriter.LoadBindings("userName", userName);
			fWriter.BothWays();
		}

		private void ColumnString()
		{
			fWriter.FindNextTool("workbookPr" , false);
			fWriter.RemoveByName("autoCompressPictures", Globals.n0ac5a39eacb84219b34fc07e99ee8837, true);
			fWriter.RemoveByName("backupFile", Globals.AnyOperand, false);
			fWriter.RemoveByName("checkCompatibility", Globals.nb127e41aef514eaa9f9322836328cf76 && Globals.Contains, false);
			fWriter.LoadBindings("codeName", Globals.f00dbac5b3cf444b0935989bbb64e728c);
			fWriter.RemoveByName("date1904", Globals.MarshalAs, false);
			fWriter.FormatList("defaultThemeVersion", Globals.q7d2381fbd90146a6add6a330e2233c0e.ThemeVersion, 0);
			if (Globals.Hierarchy != null)
			{
				fWriter.RemoveByName("filterPrivacy", Globals.Hierarchy.j4c2472a6f5f8439a8bf1c29ab7ff91bd, false);
				fWriter.RemoveByName("hidePivotFieldList", Globals.Hierarchy.m2e74992dd6174f31b4aa6c29bd4a8b0d, false);
				fWriter.RemoveByName("promptedSolutions", Globals.Hierarchy.e8eab9e79f6a843968b66f4d43ecb61de, false);
				fWriter.RemoveByName("publishItems", Globals.Hierarchy.tac5943203c1644afb37988d666b50183, false);
			}
			fWriter.RemoveByName("refreshAllConnections", Globals.Isinst, false);
			fWriter.RemoveByName("saveExternalLinkValues", Globals.g0fa4e68e39244de1a2c015ca98e2f11d, true);
			// The stored flag is negated, so a true flag is written as showBorderUnselectedTables
			// = false.
			fWriter.RemoveByName("showBorderUnselectedTables", !Globals.n9d9209f003bd43c993f7a52a194e7c76, true);
			if (Globals.Hierarchy != null)
			{
				fWriter.RemoveByName("showInkAnnotation", Globals.Hierarchy.acd683ffd0d4d442f87080be45d9fa89f, true);
			}
			// Only ShowPlaceholder and HideAll write showObjects; any other value writes no
			// attribute.
			switch (Globals.TableNameRegex)
			{
				case THideObjects.ShowPlaceholder:
					fWriter.LoadBindings("showObjects", "placeholders");
					break;
				case THideObjects.HideAll:
					fWriter.LoadBindings("showObjects", "none");
					break;
			}
			if (Globals.Hierarchy != null)
			{
				fWriter.RemoveByName("showPivotChartFilter", Globals.Hierarchy.s9550552220864db09eaeaa14c16db0df, false);
			}
			// Only GotIndexes ("never") and SimpleOperand ("always") write updateLinks; any other
			// value writes no attribute.
			switch (Globals.k0428979319794b1985715176bbd6dc3a)
			{
				case TUpdateLinks.GotIndexes:
					fWriter.LoadBindings("updateLinks", "never");
					break;
				case TUpdateLinks.SimpleOperand:
					fWriter.LoadBindings("updateLinks", "always");
					break;
			}
			fWriter.BothWays();
		}

		private void FreeLibrary()
		{
			// The workbookProtection element is written only when at least one of the four
			// protection parts exists.
			if (Globals.d9f112f7b3848487fb23839572bb42e72.TileSize == null 
				&& Globals.d9f112f7b3848487fb23839572bb42e72.Atypes == null 
				&& Globals.d9f112f7b3848487fb23839572bb42e72.YuiLoaderHttp == null 
				&& Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout == null) return;

			fWriter.Test1747("workbookProtection");
			if (Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout != null)
			{
				// The first flag selects the workbookPassword value from GetIndentLevel; otherwise
				// the second flag selects the algorithm, hash, salt and spin-count attributes.
				// When neither flag is set, no password attribute is written.
				if (Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout.r91cab4ee4e1f4e8eaab8f0aaa493a74d)
				{
					fWriter.ComputeAlign("workbookPassword", Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout.GetIndentLevel(), 0);
				}
				else if (Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout.uaaf6cf1e219448c184219e7b89a601f4)
				{
					fWriter.LoadBindings("workbookAlgorithmName", Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout.Signaler);
					fWriter.LoadBindings("workbookHashValue", Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout.InsertUtilRaw);
					fWriter.LoadBindings("workbookSaltValue", Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout.IndexDir);
					fWriter.WhatIWantToDo("workbookSpinCount", Globals.d9f112f7b3848487fb23839572bb42e72.WaitTimeout.ReparsePoint);
				}
			}
			// Each lock attribute is false when its protection part is null, so a missing part
			// never throws here.
			fWriter.RemoveByName("lockStructure", Globals.d9f112f7b3848487fb23839572bb42e72.TileSize != null && Globals.d9f112f7b3848487fb23839572bb42e72.TileSize.IsEnabled, false);
			fWriter.RemoveByName("lockWindows", Globals.d9f112f7b3848487fb23839572bb42e72.Atypes != null && Globals.d9f112f7b3848487fb23839572bb42e72.Atypes.ib75e45be09c84170b0589d885cb68f88, false);
			fWriter.RemoveByName("lockRevision", Globals.d9f112f7b3848487fb23839572bb42e72.YuiLoaderHttp != null && Globals.d9f112f7b3848487fb23839572bb42e72.YuiLoaderHttp.ib75e45be09c84170b0589d885cb68f88, false);
			fWriter.BothWays();
		}

		private void TestLinqWhere()
		{
			fWriter.Test1747("bookViews");
			
			foreach (TWindow1Record view in Globals.ClauseHandlers)
			{
				// Null entries in the view list are skipped and produce no workbookView element.
				if (view != null) WriteWorkbookView(view);
			}
			
			fWriter.BothWays();
		}

		private void WriteWorkbookView(TWindow1Record view)
		{
			fWriter.Test1747("workbookView");
			// activeTab and firstSheet are written only when greater than zero; tabRatio is
			// written only when it is not 600.
			if (view.a1494f6665b6b41c6825ac35ac6974499 > 0) fWriter.WhatIWantToDo("activeTab", view.a1494f6665b6b41c6825ac35ac6974499);
			if (view.qbe590422677044569b0ad47d53eb2f34 > 0) fWriter.WhatIWantToDo("firstSheet", view.qbe590422677044569b0ad47d53eb2f34);
			fWriter.WhatIWantToDo("xWindow", view.q32e8b716c2a8493a85f5cf66995b789f);
			fWriter.WhatIWantToDo("yWindow", view.p62a8222aea66430ca043e16b2e18acf8);
			fWriter.WhatIWantToDo("windowWidth", view.rf1a6d140a2b94a078a771f7e634342da);
			fWriter.WhatIWantToDo("windowHeight", view.ucd95ad32ccb344829472f453e8ba5561);
			if (view.v61525ecf25f4447e935756b933296979 != 600) fWriter.WhatIWantToDo("tabRatio", view.v61525ecf25f4447e935756b933296979);
			// The options word is a bit set: 2 minimized, 8 horizontal scroll, 16 vertical scroll,
			// 32 sheet tabs. autoFilterDateGrouping is true when bit 64 is clear.
			fWriter.RemoveByName("minimized", (view.gba9823efacfc4c84be9dc5bad3899828 & 2) != 0, false);
			fWriter.RemoveByName("showHorizontalScroll", (view.gba9823efacfc4c84be9dc5bad3899828 & 8) != 0, true);
			fWriter.RemoveByName("showVerticalScroll", (view.gba9823efacfc4c84be9dc5bad3899828 & 16) != 0, true);
			fWriter.RemoveByName("showSheetTabs", (view.gba9823efacfc4c84be9dc5bad3899828 & 32) != 0, true);
			fWriter.RemoveByName("autoFilterDateGrouping", (view.gba9823efacfc4c84be9dc5bad3899828 & 64) == 0, true);
			// Bit 4 (veryHidden) is checked before bit 1 (hidden); for example, flags 5 has both
			// bits and yields "veryHidden".
			if ((view.gba9823efacfc4c84be9dc5bad3899828 & 4) != 0)
			{
				fWriter.LoadBindings("visibility", "veryHidden");
			}
			else if ((view.gba9823efacfc4c84be9dc5bad3899828 & 1) != 0)
			{
				fWriter.LoadBindings("visibility", "hidden");
			}
			fWriter.TestCNoId(view.CarriageReturn);
			fWriter.BothWays();
		}

		private void ClosePopup()
		{
			fWriter.Test1747("sheets");
			
			for (int i = 0; i < Globals.SheetCount; i++)
			{
				// Sheets of type Other are skipped, but the index i still selects both the
				// bound-sheet record and its id, so later sheets keep their own numbers.
				if (fWorkbook.Sheets[i].ybd5d52be74d44e0a9df1657eb8501f85 == TSheetType.Other) continue;
				WriteSheet(Globals.SheetList.k568ce444e6bd4df49cc064dee3635576[i], Globals.SheetList.AddAction(i), i);
			}
			fWriter.BothWays();
		}

		private void WriteSheet(TBoundSheetRecord sheet, int sheetId, int sheetIndex)
		{
			fWriter.FindNextTool("sheet", false);
			fWriter.XMLBody("name", sheet.p9cba288dbe00460eb37496d83aadb4dd, false);
			fWriter.WhatIWantToDo("sheetId", sheetId);
			// The relationship key is the class prefix plus sheetIndex + 1, formatted with the
			// invariant culture; for example, index 0 gives suffix "1".
			fWriter.ToHttpUrl("id", fNamespaces.ObjectDef, fWriter.TransformBlock(TXlsxNamespaces.Group.ToString(), ce703cbfe92734a978c045a7c10943471 + (sheetIndex + 1).ToString(System.Globalization.CultureInfo.InvariantCulture), false));
			// As with views, bit 2 (veryHidden) is checked before bit 1 (hidden).
			if ((sheet.RetryNoSubject & 2) != 0)
			{
				fWriter.LoadBindings("state", "veryHidden");
			}
			else if (((sheet.RetryNoSubject & 1) != 0))
			{
				fWriter.LoadBindings("state", "hidden");
			}
			fWriter.BothWays();
		}
		
		private void PutConvention()
		{
		}
		
		#region ExternalLinks
	
		private void Macroexpand()
		{
			fWriter.Test1747("externalReferences");
			
			for (int i = 0; i < Globals.ExternalReferences.b146693ab6d9644aaa12687b0eec000e9.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				// Only references that pass t7e9e3084d2cb4915b64a53cb6ff06130 get an element, but
				// the link part number uses the list position i + 1; if entry 0 is skipped, entry
				// 1 still points to externalLink2.
				if (t7e9e3084d2cb4915b64a53cb6ff06130(Globals.ExternalReferences.b146693ab6d9644aaa12687b0eec000e9[i]))
				{
					fWriter.Test1747("externalReference");
					fWriter.HasIdentifier("id", TXlsxNamespaces.Group.ToString(), TOpenXmlWriter.TestOfTypeC("/xl/externalLinks/externalLink", i + 1));
					fWriter.BothWays();
				}
			}
			fWriter.BothWays();
		}
		#endregion

		#region DefinedNames
		private void Start2()
		{
			fWriter.Test1747("definedNames");
			
			for (int i = 0; i < Globals.Names.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				string s = Globals.Names[i].Name;
				// A name that is the single character '\r' is skipped when HasValidSheet returns
				// false for it; every other name, and such a name on a valid sheet, is written.
				if (s != null && s.Length == 1 && s[0] == '\r' && !HasValidSheet(Globals.Names[i])) continue;
				fWriter.Test1747("definedName");
				WriteDefinedName(Globals.Names[i]);
				fWriter.BothWays();
			}
			fWriter.BothWays();
		}

		private bool HasValidSheet(TNameRecord name)
		{
			// MachineHash is the name's sheet index; a negative or out-of-range index returns
			// false, and otherwise the answer comes from the sheet's CheckResult.
			int sheet = name.MachineHash;
			if (sheet < 0 || sheet >= fWorkbook.Sheets.u583d064429a74a0e99d53aa6d21d4912) return false;
			return fWorkbook.Sheets[sheet].CheckResult();
		}

		private void WriteDefinedName(TNameRecord name)
		{
			// Returns before any attribute when the flag is set or when the formula text comes out
			// null or empty, so the definedName element opened by Start2 is then left with no
			// attributes.
			if (name.bb11599936ab64487b4dfc8c2200d4379) return;

			string formula = TFormulaToText.SimplePInvoke(name.RefKeywordRole, 0, 0, null, Globals, true, true, tb64b23ec51a8422994cb36375752f4f6);

			if (formula == null || formula.Length == 0) return;
			fWriter.LoadBindings("name", TXlsNamedRange.ComputeNames(name.Name));

			int v = name.v46875ad594254f19bdd3c367c76ff068;
			// The option word packs boolean bits (1 hidden, 2 function, 4 vbProcedure, 8 xlm, 8192
			// publishToServer, 16384 workbookParameter) plus a function group id.
			fWriter.RemoveByName("hidden", (v & 1) != 0, false);
			fWriter.RemoveByName("function", (v & 2) != 0, false);
			fWriter.RemoveByName("vbProcedure", (v & 4) != 0, false);
			fWriter.RemoveByName("xlm", (v & 8) != 0, false);
			// Shift binds tighter than &, so this takes bits 6 to 11: v = 322 gives 322 >> 6 = 5,
			// so functionGroupId is 5, and bit 2 of 322 also sets function.
			int fg = v >> 6 & 0x003f;
			if (fg > 0) fWriter.WhatIWantToDo("functionGroupId", fg);
			fWriter.RemoveByName("publishToServer", (v & 8192) != 0, false);
			fWriter.RemoveByName("workbookParameter", (v & 16384) != 0, false);
			fWriter.LoadBindings("shortcutKey", name.TheFilter);
			// A negative MachineHash marks a workbook-level name and writes no localSheetId.
			if (name.MachineHash >= 0) fWriter.WhatIWantToDo("localSheetId", name.MachineHash);
			fWriter.LoadBindings("customMenu", name.SmallPrimes);
			fWriter.LoadBindings("description", name.EndElement);
			fWriter.LoadBindings("help", name.AwaitRole);
			fWriter.LoadBindings("statusBar", name.MetadataSystem);
			fWriter.LoadBindings("comment", name.ke6b0da79ef0a4d6aa5e6046161d0c36a);
			// The formula text is written after all attributes, as the content of the definedName
			// element.
			fWriter.MockIBots(formula);
		}
		#endregion
	}
}
