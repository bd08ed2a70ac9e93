/*
 * Writes the worksheet parts of a SpreadsheetML sheet through IsConverting: view panes and
 * selections, format defaults, column records, cell rows, protection, auto-filter, merged cells
 * and conditional formatting. Each scope opened with OpenScope (or TestQueryNin) is closed by a
 * matching Diagnostics call, so every method leaves IsConverting at the nesting depth it found.
 * Conditional formatting has two modes chosen by isExcelX14. The plain mode writes sqref as an
 * attribute and a dxfId. The x14 mode adds the xm namespace, writes sqref and cfvo values as xm
 * child elements and hands the differential format to TearDown. Data bar ids kept in cfRule.Scopes
 * tie the two modes together.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.Render;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal partial class ModelBind
	{
		#region Private Methods
		private void ExportPane(Richstatus windowOptions, AFnImpl frozenData)
		{
			// A null frozenData means the sheet has no split or frozen pane, so no pane scope is
			// written at all.
			if (frozenData == null) return;

			IsConverting.OpenScope("pane");
			IsConverting.GetMembers("xSplit", frozenData.Factor, 0);
			IsConverting.GetMembers("ySplit", frozenData.PrivateMeta, 0);

			// Both offsets are shifted up by one, so a zero-based split at 0,0 becomes address
			// 1,1.
			IsConverting.GetArgs("topLeftCell", new TCellAddress(frozenData.IsUsed + 1, frozenData.NumExecutions + 1));

			var activePane = getActivePane((TPanePosition)frozenData.PathToken);
			// Attributes equal to their SpreadsheetML default are left out, so topLeft is never
			// written here.
			if (activePane != "topLeft") IsConverting.CopyTo("activePane", activePane);

			// The state attribute is left out when it is "split", the default.
			var ActivePaneState = getState(windowOptions);
			if (ActivePaneState != "split") IsConverting.CopyTo("state", ActivePaneState);

			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Maps the window flags to the pane state. HeaderTemplate is tested first, so when both
		/// flags are set the result is "frozen".
		/// </summary>
		private string getState(Richstatus windowOptions)
		{
			if (windowOptions.HeaderTemplate) return "frozen";
			if (windowOptions.SendQueueSize) return "frozenSplit";

			return "split";
		}

		/// <summary>
		/// Maps a pane position to its SpreadsheetML name. UpperLeft and any unlisted value both
		/// give "topLeft", which callers treat as the default and leave out.
		/// </summary>
		private string getActivePane(TPanePosition panePosition)
		{
			switch (panePosition)
			{
				case TPanePosition.LowerRight: return "bottomRight";
				case TPanePosition.UpperRight: return "topRight";
				case TPanePosition.LowerLeft: return "bottomLeft";
				case TPanePosition.UpperLeft:
				default:
					return "topLeft";
			}
		}

		private void ExportSelection(ValueMapping allSheetOptions, TPanePosition panePosition, AFnImpl frozenPane)
		{
			if (allSheetOptions == null) return;

			// The selected ranges are looked up per pane, and a null result means that pane has no
			// selection, so nothing is written for it.
			TXlsCellRange[] sel = allSheetOptions.SetIsAssigned(panePosition);
			if (sel == null) return;

			IsConverting.OpenScope("selection");
			var activePane = getActivePane(panePosition);
			if (activePane != "topLeft") IsConverting.CopyTo("pane", activePane);

			// The active cell and its index are read for the same pane as the ranges. activeCellId
			// is passed 0 as its default.
			IsConverting.GetArgs("activeCell", allSheetOptions.UpdateTab(panePosition));

			IsConverting.GetMembers("activeCellId", allSheetOptions.IsSpecial(panePosition), 0);
			IsConverting.Delete("sqref", sel, false);

			IsConverting.Diagnostics();
		}

		private void ExportSheet(TLineDescents sheetData)
		{
			IsConverting.ScrollIntoView(sheetData.Breaking);
		}

		private void ExportSheetFormat(NewImageDialog editPage)
		{
			IsConverting.OpenScope("sheetFormatPr");
			// The raw default width is clamped to 0..65535 and divided by 256. For example, 2304
			// gives 9.0 and 70000 is cut to 65535, giving about 255.996.
			int defColumnWidth = editPage.LoadedTriggers.IsBinary;
			if (defColumnWidth < 0) defColumnWidth = 0;
			if (defColumnWidth > 65535) defColumnWidth = 65535;

			IsConverting.DoCommute("defaultColWidth", defColumnWidth / (256.0));

			// The row height is clamped to 0..FlxConsts.MaxRowHeight and divided by 20, so a
			// stored 300 is written as 15.
			double defRowHeight = editPage.IsDouble;
			if (defRowHeight < 0) defRowHeight = 0;
			if (defRowHeight > FlxConsts.MaxRowHeight) defRowHeight = FlxConsts.MaxRowHeight;
			IsConverting.DoCommute("defaultRowHeight", defRowHeight / 20.0);

			// LayoutWidgets is called before the outline counts and flags in Paths are read.
			editPage.LayoutWidgets();
			// Outline levels are written one lower than the stored count and only when the count
			// is positive. A count of 3 becomes outlineLevelRow 2, and a count of 0 writes
			// nothing.
			if (editPage.Paths.StartLocations.ExitFlag > 0)
			{
				IsConverting.ClassStart("outlineLevelRow", editPage.Paths.StartLocations.ExitFlag - 1);
			}
			if (editPage.Paths.StartLocations.Shopping > 0)
			{
				IsConverting.ClassStart("outlineLevelCol", editPage.Paths.StartLocations.Shopping - 1);
			}

			// Bit 1 is customHeight, 2 is zeroHeight, 4 is thickTop and 8 is thickBottom. Each is
			// passed false as its default.
			var bitFlags = editPage.Paths.CommandRemove.CanThrow;
			IsConverting.PeekReturnsVal("customHeight", (bitFlags & 1) != 0, false);
			IsConverting.PeekReturnsVal("zeroHeight", (bitFlags & 2) != 0, false);
			IsConverting.PeekReturnsVal("thickTop", (bitFlags & 4) != 0, false);
			IsConverting.PeekReturnsVal("thickBottom", (bitFlags & 8) != 0, false);
			IsConverting.Diagnostics();
		}

		private void ExportCols(NewImageDialog query)
		{
			IsConverting.OpenScope("cols");
			// The sheet's default width is handed to every column so that columns flagged by
			// TryGetMember take this width instead of their own.
			int defcw = query.LoadedTriggers.IsBinary;

			for (int i = 0; i < query.LoadedTriggers.MyString; i++)
			{
				SomeRegistry col = query.LoadedTriggers.NotModified(i);
				// Stored column bounds are zero-based and are shifted to the one-based min and max
				// that SpreadsheetML uses. For example, 0..3 becomes min 1, max 4.
				exportCol(defcw, col, col.LastValue + 1, col.IndexerName + 1);
			}

			IsConverting.Diagnostics();
		}

		private void exportCol(int defColW, SomeRegistry col, int from, int to)
		{
			// max is capped at column 16384. A record whose first column lies past that cap ends
			// up with to < from and is skipped, leaving no empty col scope.
			if (to > 16384) to = 16384;
			if (to < from) return;

			IsConverting.OpenScope("col");

			IsConverting.ClassStart("min", from);
			IsConverting.ClassStart("max", to);

			var bitFlags = col.BoolNull;
			// Widths are in 1/256 character units and capped at 255. For example, 2560 gives 10,
			// and 70000/256 ≈ 273.4 gives 255.
			if (col.TryGetMember()) IsConverting.DoCommute("width", Math.Min(255, defColW / 256.0));
			else IsConverting.DoCommute("width", Math.Min(255, col.SelectColumns / 256.0));

			// Style index 0 is not written.
			if (col.TransEnd != 0) IsConverting.ClassStart("style", col.TransEnd);

			// The bit order differs from the attribute order: 1 is hidden, 2 is customWidth, 4 is
			// bestFit, 8 is phonetic and 4096 is collapsed.
			IsConverting.PeekReturnsVal("hidden", (bitFlags & 1) != 0, false);
			IsConverting.PeekReturnsVal("bestFit", (bitFlags & 4) != 0, false);
			IsConverting.PeekReturnsVal("customWidth", (bitFlags & 2) != 0, false);
			IsConverting.PeekReturnsVal("phonetic", (bitFlags & 8) != 0, false);
			if (col.MapMember() > 0) IsConverting.ClassStart("outlineLevel", col.MapMember());

			IsConverting.PeekReturnsVal("collapsed", (bitFlags & 4096) != 0, false);

			IsConverting.Diagnostics();
		}

		private void ExportData(NewImageDialog sheetData, bool[] mergedCells)
		{
			// sheetData is opened with TestQueryNin rather than OpenScope, but it is still closed
			// by the Diagnostics call after the loop.
			IsConverting.TestQueryNin("sheetData", false);
			// The custom-height flag and the merged-cell map are read once and handed to every
			// row.
			bool customCellHeight = RemoteProxy.ReferenceList.Route;
			for (int row = 0; row < sheetData.AmbiguousMatch.BoundType; row++)
			{
				// Each row index from 0 up to BoundType - 1 is written by DraftOrderItem.FindLink,
				// which is given IsConverting, the sheet, its cells, the flag and the merged-cell
				// map.
				DraftOrderItem.FindLink(IsConverting, sheetData, sheetData.AmbiguousMatch, row, customCellHeight, mergedCells, SettingsStream);
			}
			IsConverting.Diagnostics();
		}

		private void ExportCalcPr(NewImageDialog loader)
		{
			IsConverting.OpenScope("sheetCalcPr");
			IsConverting.Diagnostics();
		}

		private void ExportSheetProtection(NewImageDialog loader)
		{
			TSheetProtectionOptions opt = loader.IsRelativeTime();
			// Protection is written only when the sheet contents are protected, so the sheet
			// attribute written below is always true.
			if (!opt.Contents) return;

			IsConverting.OpenScope("sheetProtection");
			if (loader.IpDescr.BindingModes != null)
			{
				// Only one password form is written. The legacy hash from LogoutAsync comes first;
				// otherwise, when AStringArray is set, the algorithm, hash, salt and spin count
				// are written.
				if (loader.IpDescr.BindingModes.AllRules) IsConverting.WriteObjectId("password", loader.IpDescr.BindingModes.LogoutAsync(), 0);
				else if (loader.IpDescr.BindingModes.AStringArray)
				{
					IsConverting.CopyTo("algorithmName", loader.IpDescr.BindingModes.Unique);
					IsConverting.CopyTo("hashValue", loader.IpDescr.BindingModes.Utterances);
					IsConverting.CopyTo("saltValue", loader.IpDescr.BindingModes.Derived);
					IsConverting.ClassStart("spinCount", loader.IpDescr.BindingModes.FdPrivate);
				}
			}
			IsConverting.PeekReturnsVal("sheet", opt.Contents, false);
			IsConverting.PeekReturnsVal("objects", opt.Objects, false);
			IsConverting.PeekReturnsVal("scenarios", opt.Scenarios, false);
			// The options say what is allowed while the attributes say what is locked, so each
			// value is negated. For example, CellFormatting true writes formatCells false. The
			// default is true except for the two select attributes, whose default is false.
			IsConverting.PeekReturnsVal("formatCells", !opt.CellFormatting, true);
			IsConverting.PeekReturnsVal("formatColumns", !opt.ColumnFormatting, true);
			IsConverting.PeekReturnsVal("formatRows", !opt.RowFormatting, true);
			IsConverting.PeekReturnsVal("insertColumns", !opt.InsertColumns, true);
			IsConverting.PeekReturnsVal("insertRows", !opt.InsertRows, true);
			IsConverting.PeekReturnsVal("insertHyperlinks", !opt.InsertHyperlinks, true);
			IsConverting.PeekReturnsVal("deleteColumns", !opt.DeleteColumns, true);
			IsConverting.PeekReturnsVal("deleteRows", !opt.DeleteRows, true);
			IsConverting.PeekReturnsVal("selectLockedCells", !opt.SelectLockedCells, false);
			IsConverting.PeekReturnsVal("sort", !opt.SortCellRange, true);
			IsConverting.PeekReturnsVal("autoFilter", !opt.EditAutoFilters, true);
			IsConverting.PeekReturnsVal("pivotTables", !opt.EditPivotTables, true);
			IsConverting.PeekReturnsVal("selectUnlockedCells", !opt.SelectUnlockedCells, false);
			IsConverting.Diagnostics();
		}

		private void ExportProtectedRanges(NewImageDialog sheet)
		{
			// Italic holds the count of protected ranges. At zero, the protectedRanges scope is
			// not opened.
			if (sheet.IpDescr.IsJson.Italic == 0) return;

			IsConverting.OpenScope("protectedRanges");
			for (int i = 0; i < sheet.IpDescr.IsJson.Italic; i++)
			{
				exportProtectedRange(sheet.IpDescr.IsJson[i]);
			}
			IsConverting.Diagnostics();
		}

		private void exportProtectedRange(TProtectedRange range)
		{
			IsConverting.OpenScope("protectedRange");
			IsConverting.Delete("sqref", range.Ranges, false);
			IsConverting.CopyTo("name", range.Name);
			// The hash and security descriptor are both passed true as the last argument to
			// CreatePush.
			IsConverting.CreatePush("password", range.PasswordHash, true);
			IsConverting.CreatePush("securityDescriptor", range.SecurityDescriptorXLSX, true);
			IsConverting.Diagnostics();
		}

		private void ExportScenarios(NewImageDialog sheet)
		{
			IsConverting.OpenScope("scenarios");
			IsConverting.Diagnostics();
		}

		private void ExportAutoFilter(NewImageDialog loader, int insIndex)
		{
			// The range is looked up with insIndex - 1 together with Structure.
			TXlsCellRange r = loader.Successor(Structure, insIndex - 1);
			// A range that is missing, lies outside the sheet limits or is inverted (Top > Bottom
			// or Left > Right) is dropped, and no autoFilter scope is written.
			if (r == null || r.Top < 0 || r.Bottom > FlxConsts.Max_Rows || r.Left < 0 || r.Right > FlxConsts.Max_Columns || r.Top > r.Bottom || r.Left > r.Right) return;

			IsConverting.OpenScope("autoFilter");
			IsConverting.OnValueChanged("ref", r, false);
			// Inside autoFilter, an empty filterColumn scope and an empty sortState scope are
			// written before the filters.
			exportCustomFilter();
			exportSortState();
			exportFilters(loader.Attendees.RetryButton);
			IsConverting.Diagnostics();
		}

		private void exportCustomFilter()
		{
			IsConverting.OpenScope("filterColumn");
			IsConverting.Diagnostics();
		}

		private void exportSortState()
		{
			IsConverting.OpenScope("sortState");
			IsConverting.Diagnostics();
		}

		private void exportFilters(AwaitStatement timeCode)
		{
			// With no filter data, nothing further is written inside autoFilter.
			if (timeCode != null) IsConverting.ScrollIntoView(timeCode.JtMiter);
		}

		private void ExportSortState(NewImageDialog loader)
		{
			IsConverting.OpenScope("sortState");
			IsConverting.Diagnostics();
		}

		private void ExportDataConsolidate(NewImageDialog loader)
		{
			IsConverting.OpenScope("dataConsolidate");
			IsConverting.Diagnostics();
		}

		private void ExportCustomSheetViews(NewImageDialog loader)
		{
			IsConverting.OpenScope("customSheetViews");
			IsConverting.Diagnostics();
		}

		private void export_mergeCells(NewImageDialog loader)
		{
			// InitRequest returning true ends the method before the mergeCells scope is opened.
			if (loader.Maximize.InitRequest()) return;
			IsConverting.OpenScope("mergeCells");
			int mergeCount = loader.Maximize.AddAssets();
			for (int i = 0; i < mergeCount; i++)
			{
				// Null entries are skipped, so fewer mergeCell scopes than mergeCount may be
				// written.
				TXlsCellRange r = loader.Maximize.TryReadBoolean(i);
				if (r != null)
				{
					IsConverting.OpenScope("mergeCell");
					// The ref is written with true as the last argument, whereas autoFilter passes
					// false.
					IsConverting.OnValueChanged("ref", r, true);
					IsConverting.Diagnostics();
				}
			}
			IsConverting.Diagnostics();
		}

		private void ExportPhoneticPr(NewImageDialog loader)
		{
			IsConverting.OpenScope("phoneticPr");
			IsConverting.Diagnostics();
		}

		private void ExportCfs(NewImageDialog loader, NullProcessor tManager, bool isExcelX14)
		{
			// PreCompute decides, for the mode given by isExcelX14, whether each conditional
			// format is written.
			for (int i = 0; i < tManager.PairwiseUnique; i++)
			{
				if (tManager.PreCompute(i, isExcelX14)) exportCf(loader, tManager[i], isExcelX14);
			}
		}

		private void exportCf(NewImageDialog loader, BsonSymbol cf, bool isExcelX14)
		{
			var isPivot = cf.MyList;
			// The ranges are read once and shared by every rule of this format, as well as by
			// sqref.
			var range = cf.WrappedMap.RunQuery(false);

			IsConverting.OpenScope("conditionalFormatting");
			// In x14 mode the xm prefix is declared on this scope. sqref is then written after the
			// rules as an xm child element instead of as an attribute up front.
			if (isExcelX14) IsConverting.WithParentKey("xmlns", "xm", null, "http://schemas.microsoft.com/office/excel/2006/main");
			IsConverting.PeekReturnsVal("pivot", isPivot, false);
			if (!isExcelX14) IsConverting.Delete("sqref", range, false);

			if (cf.TryEnd != null)
			{
				for (int i = 0; i < cf.TryEnd.Length; i++)
				{
					exportCfRule(loader, range, cf.TryEnd[i], isExcelX14);
				}
			}
			if (isExcelX14) IsConverting.Exception2("sqref", MethodInput.ReadMethodSpec(range, false), false, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
			IsConverting.Diagnostics();
		}

		private void exportCfRule(NewImageDialog loader, TXlsCellRange[] range, IconBarManager cfRule, bool isExcelX14)
		{
			// MyCommand(isExcelX14) decides whether the rule belongs to this mode. Rules that
			// don't belong are skipped without opening a cfRule scope.
			if (!cfRule.MyCommand(isExcelX14)) return;

			IsConverting.OpenScope("cfRule");
			// conditionalFormatType throws for kinds it does not know, so an unsupported rule
			// fails here before any kind-specific output.
			IsConverting.CopyTo("type", conditionalFormatType(cfRule.HttpContext));

			// A negative ScoreThreshold means the rule has no differential format. In plain mode a
			// non-negative value is written as dxfId; in x14 mode the same index is used at the
			// end to call TearDown.
			if (!isExcelX14 && cfRule.ScoreThreshold >= 0) IsConverting.ClassStart("dxfId", cfRule.ScoreThreshold);

			// In x14 mode, priority is written only for rules that MyCommand(false) leaves out of
			// the plain mode.
			if (!isExcelX14 || !cfRule.MyCommand(false)) IsConverting.GetMembers("priority", cfRule.Semantics, 0);

			if (!cfRule.DwordDiv()) IsConverting.PeekReturnsVal("stopIfTrue", cfRule.NewSegments, false);

			// Data bars don't get a fresh id here, because exportDataBar writes the id stored in
			// cfRule.Scopes.
			if (isExcelX14 && cfRule.HttpContext != TConditionalFormatKind.DataBar) IsConverting.CopyTo("id", getNewId());

			// UniqueValues and DuplicateValues have no case, so their rules carry only the
			// attributes written above.
			switch (cfRule.HttpContext)
			{
				case TConditionalFormatKind.Expression:
					exportExpression(loader, cfRule, range, isExcelX14);
					break;

				case TConditionalFormatKind.CellIs:
					exportCellIs(loader, cfRule, range, isExcelX14);
					break;

				case TConditionalFormatKind.ColorScale:
					exportColorScale(loader, cfRule, range, isExcelX14);
					break;

				case TConditionalFormatKind.DataBar:
					exportDataBar(loader, cfRule, range, isExcelX14);
					break;

				case TConditionalFormatKind.IconSet:
					exportIconSet(loader, cfRule, range, isExcelX14);
					break;

				case TConditionalFormatKind.TopN:
					GetHostAddress(cfRule);
					break;

				case TConditionalFormatKind.ContainsText:
					HasChild(isExcelX14, cfRule, loader.AmbiguousMatch, range);
					break;

				case TConditionalFormatKind.NotContainsText:
					PixelAlign(isExcelX14, cfRule, loader.AmbiguousMatch, range);
					break;

				case TConditionalFormatKind.BeginsWith:
					Sibling(isExcelX14, cfRule, loader.AmbiguousMatch, range);
					break;

				case TConditionalFormatKind.EndsWith:
					OrDefault(isExcelX14, cfRule, loader.AmbiguousMatch, range);
					break;

				case TConditionalFormatKind.ContainsBlanks:
					AbortCopyAsync(cfRule, range, true);
					break;

				case TConditionalFormatKind.NotContainsBlanks:
					AbortCopyAsync(cfRule, range, false);
					break;

				case TConditionalFormatKind.ContainsErrors:
					LoadCodeFor(cfRule, range, true);
					break;

				case TConditionalFormatKind.NotContainsErrors:
					LoadCodeFor(cfRule, range, false);
					break;

				case TConditionalFormatKind.TimePeriod:
					MatchTags(cfRule, range);
					break;

				case TConditionalFormatKind.AboveAverage:
					RemoveField(cfRule);
					break;
			}

			// In x14 mode the differential format is taken from loader.Capacity.ThreeSection by
			// index and written inside this cfRule.
			if (isExcelX14 && cfRule.ScoreThreshold >= 0) TearDown(loader.Capacity.ThreeSection[cfRule.ScoreThreshold]);
			IsConverting.Diagnostics();
		}

		private void exportExpression(NewImageDialog loader, IconBarManager cfRule, TXlsCellRange[] range, bool isExcelX14)
		{
			ParseNullText(loader, cfRule, range, isExcelX14);
		}

		private void exportCellIs(NewImageDialog loader, IconBarManager cfRule, TXlsCellRange[] range, bool isExcelX14)
		{
			// The operator is written before any other rule content. Condition types not listed
			// give an empty string.
			IsConverting.CopyTo("operator", cellIsOperator(cfRule.Conneg));
			ParseNullText(loader, cfRule, range, isExcelX14);
			CheckFix(loader, cfRule, range, isExcelX14);
		}

		private string cellIsOperator(TConditionType operatorType)
		{
			switch (operatorType)
			{
				case TConditionType.LessThan:
					return "lessThan";

				case TConditionType.LessOrEqual:
					return "lessThanOrEqual";

				case TConditionType.Equal:
					return "equal";

				case TConditionType.NotEqual:
					return "notEqual";

				case TConditionType.GreaterOrEqual:
					return "greaterThanOrEqual";

				case TConditionType.GreaterThan:
					return "greaterThan";

				case TConditionType.Between:
					return "between";

				case TConditionType.NotBetween:
					return "notBetween";

				default:
					return String.Empty;
			}
		}

		private void exportColorScale(NewImageDialog loader, IconBarManager cfRule, TXlsCellRange[] range, bool isExcelX14)
		{
			// Without color-scale data the method returns early, and the cfRule scope opened by
			// the caller holds only its attributes.
			if (cfRule.InsertUtilRaw == null) return;
			var colorScale = cfRule.InsertUtilRaw;
			ParseNullText(loader, cfRule, range, isExcelX14);
			IsConverting.OpenScope("colorScale");
			// The thresholds are written first, then one color scope per list entry.
			exportCfvos(colorScale.DefaultPooled.Queue, isExcelX14, loader.AmbiguousMatch);
			exportColors(colorScale.DefaultPooled.LockOnInsert);
			IsConverting.Diagnostics();
		}

		private void exportColors(TConditionalFormatColorList colors)
		{
			for (int i = 0; i < colors.Count; i++)
			{
				IsConverting.OpenScope("color");
				IsMasterResult.GetOffset(Structure, IsConverting, colors[i], SettingsStream);
				IsConverting.Diagnostics();
			}
		}

		private void exportDataBar(NewImageDialog loader, IconBarManager cfRule, TXlsCellRange[] range, bool isExcelX14)
		{
			// A new brace-form GUID is stored in Scopes, except in x14 mode for a rule that
			// MyCommand(false) also sends to the plain mode. There the value stored by the earlier
			// plain-mode call is kept, so that the extLst reference and the x14 rule share one id.
			if (!isExcelX14 || !cfRule.MyCommand(false)) cfRule.Scopes = Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture);

			MetadataType format = cfRule.ShowAllMembers;

			if (isExcelX14)
			{
				IsConverting.CopyTo("id", cfRule.Scopes);
				PopFront(cfRule);
			}

			ParseNullText(loader, cfRule, range, isExcelX14);
			// The fill color is written in x14 only when the rule is absent from the plain mode,
			// because the plain mode writes it through exportColor_backwardCompatible.
			exportDataBarElement(!cfRule.MyCommand(false), format, isExcelX14, loader.AmbiguousMatch);

			// In plain mode an extLst/ext pair refers to the x14 copy by the shared id. The two
			// Diagnostics calls close ext and then extLst.
			if (!isExcelX14)
			{
				IsConverting.OpenScope("extLst");
				IsConverting.TestQueryNin("ext", false);
				IsConverting.WithParentKey("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
				IsConverting.CopyTo("uri", "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}");
				IsConverting.Exception2("id", cfRule.Scopes, false, "x14", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
				IsConverting.Diagnostics();
				IsConverting.Diagnostics();
			}
		}

		private void exportDataBarElement(bool fillColorNeeded, MetadataType format, bool isExcelX14, TChartFontIndexRecord cells)
		{
			IsConverting.OpenScope("dataBar");
			// In plain mode the lengths are written only when they differ from 0 and 100. For
			// example, 0 and 100 write neither attribute, while 0 and 80 write both. 10 and 90 are
			// passed as the defaults.
			if (isExcelX14 || format.Layers != 0 || format.XmlCData != 100)
			{
				IsConverting.GetMembers("minLength", format.Layers, 10);
				IsConverting.GetMembers("maxLength", format.XmlCData, 90);
			}
			IsConverting.PeekReturnsVal("showValue", format.DllName, true);

			if (isExcelX14)
			{
				IsConverting.PeekReturnsVal("border", format.HttpTimeout, false);
				IsConverting.PeekReturnsVal("gradient", format.MouseHovering, true);
				// Direction and axis position are written only when they differ from Context and
				// Automatic.
				if (format.ResetContent != TDataBarDirection.Context) IsConverting.CopyTo("direction", export_directionType(format.ResetContent));

				IsConverting.PeekReturnsVal("negativeBarColorSameAsPositive", format.FolderClosed, false);
				IsConverting.PeekReturnsVal("negativeBarBorderColorSameAsPositive", format.RPUriSsl, true);

				if (format.FieldProps != TDataBarAxisPosition.Automatic) IsConverting.CopyTo("axisPosition", export_axisType(format.FieldProps));
			}

			exportCfvos(format.OriginalDest, isExcelX14, cells);
			if (isExcelX14)  exportDataBarX14(fillColorNeeded, format);
			else exportColor_backwardCompatible(format);
			IsConverting.Diagnostics();
		}

		private void exportColor_backwardCompatible(MetadataType format)
		{
			IsConverting.OpenScope("color");
			IsMasterResult.GetOffset(Structure, IsConverting, format.NewlineChars.FillColor, SettingsStream);
			IsConverting.Diagnostics();
		}

		private void exportDataBarX14(bool fillColorNeeded, MetadataType format)
		{
			if (fillColorNeeded)
			{
				IsConverting.OpenScope("fillColor");
				IsMasterResult.GetOffset(Structure, IsConverting, format.NewlineChars.FillColor, SettingsStream);
				IsConverting.Diagnostics();
			}

			// HttpTimeout is the border flag written above. The border color is written only when
			// a border is shown.
			if (format.HttpTimeout)
			{
				IsConverting.OpenScope("borderColor");
				IsMasterResult.GetOffset(Structure, IsConverting, format.NewlineChars.BorderColor, SettingsStream);
				IsConverting.Diagnostics();
			}

			// FolderClosed and RPUriSsl mean the negative colors are the same as the positive
			// ones. The negative colors are written only when they differ, and the negative border
			// only when there is a border.
			if (!format.FolderClosed)
			{
				IsConverting.OpenScope("negativeFillColor");
				IsMasterResult.GetOffset(Structure, IsConverting, format.NewlineChars.NegativeFillColor, SettingsStream);
				IsConverting.Diagnostics();
			}

			if (!format.RPUriSsl && format.HttpTimeout)
			{
				IsConverting.OpenScope("negativeBorderColor");
				IsMasterResult.GetOffset(Structure, IsConverting, format.NewlineChars.NegativeBorderColor, SettingsStream);
				IsConverting.Diagnostics();
			}

			// An axis color is written unless the axis position is None.
			if (format.FieldProps != TDataBarAxisPosition.None)
			{
				IsConverting.OpenScope("axisColor");
				IsMasterResult.GetOffset(Structure, IsConverting, format.NewlineChars.AxisColor, SettingsStream);
				IsConverting.Diagnostics();
			}
		}

		private string export_directionType(TDataBarDirection dataBarDirection)
		{
			switch (dataBarDirection)
			{
				case TDataBarDirection.LeftToRight:
					return "leftToRight";

				case TDataBarDirection.RightToLeft:
					return "rightToLeft";

				case TDataBarDirection.Context:
				default:
					return "context";
			}
		}

		/// <summary>
		/// Maps the axis position to its attribute value. Automatic and unlisted values both give
		/// "automatic".
		/// </summary>
		private string export_axisType(TDataBarAxisPosition dataBarDirection)
		{
			switch (dataBarDirection)
			{
				case TDataBarAxisPosition.Automatic:
					return "automatic";

				case TDataBarAxisPosition.Middle:
					return "middle";

				case TDataBarAxisPosition.None:
					return "none";

				default:
					return "automatic";
			}
		}

		private void exportCfvos(Performer cfvos, bool isExcelX14, TChartFontIndexRecord cells)
		{
			for (int i = 0; i < cfvos.RequestLimit; i++)
			{
				exportCfvo(cfvos[i], isExcelX14, cells);
			}
		}

		private void exportCfvo(BigIntOps cfvo, bool isExcelX14, TChartFontIndexRecord cells)
		{
			IsConverting.OpenScope("cfvo");
			IsConverting.CopyTo("type", cfvoType(cfvo.NodesPool, isExcelX14));
			// In plain mode the value is the val attribute, written before gte. In x14 mode it is
			// an xm:f child element written after gte.
			if (!isExcelX14 && valueNeeded(cfvo.NodesPool))
			{
				IsConverting.CopyTo("val", cfvo.TestSetByIndex(cells, true));
			}
			IsConverting.PeekReturnsVal("gte", cfvo.StateLock, true);
			if (isExcelX14 && valueNeeded(cfvo.NodesPool))
			{
				IsConverting.Exception2("f", cfvo.TestSetByIndex(cells, true), true, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
			}
			IsConverting.Diagnostics();
		}

		/// <summary>
		/// Min, Max, AutoMin and AutoMax take their value from the data, so they carry no val or f.
		/// </summary>
		private bool valueNeeded(TCfvoType cfvoType)
		{
			if (cfvoType == TCfvoType.Min || cfvoType == TCfvoType.Max) return false;
			if (cfvoType == TCfvoType.AutoMin || cfvoType == TCfvoType.AutoMax) return false;

			return true;
		}

		private string cfvoType(TCfvoType cfvoType, bool isExcelX14)
		{
			switch (cfvoType)
			{
				case TCfvoType.Num:
					return "num";

				case TCfvoType.Percent:
					return "percent";

				case TCfvoType.Max:
					return "max";

				case TCfvoType.Min:
					return "min";

				case TCfvoType.Formula:
					return "formula";

				case TCfvoType.Percentile:
					return "percentile";

				// Plain mode has no auto types, so AutoMin and AutoMax are written as min and max
				// there.
				case TCfvoType.AutoMin:
					return isExcelX14 ? "autoMin" : "min";

				case TCfvoType.AutoMax:
					return isExcelX14 ? "autoMax" : "max";

				default:
					// An unknown threshold type raises ErrExcelInvalid.
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					return String.Empty;
			}
		}

		private void exportIconSet(NewImageDialog loader, IconBarManager cfRule, TXlsCellRange[] range, bool isExcelX14)
		{
			var iconSet = cfRule.StartTimeout;
			// In x14 mode PopFront runs before ParseNullText, which is the same order
			// exportDataBar uses.
			if (isExcelX14) PopFront(cfRule);
			ParseNullText(loader, cfRule, range, isExcelX14);
			// Semantics, which is also written as priority, is passed along with the icon set and
			// the cells.
			ReadAssembly(cfRule.Semantics, iconSet, isExcelX14, loader.AmbiguousMatch);
		}

		private string conditionalFormatType(TConditionalFormatKind fKind)
		{
			switch (fKind)
			{
				case TConditionalFormatKind.Expression:
					return "expression";

				case TConditionalFormatKind.CellIs:
					return "cellIs";

				case TConditionalFormatKind.ColorScale:
					return "colorScale";

				case TConditionalFormatKind.DataBar:
					return "dataBar";

				case TConditionalFormatKind.IconSet:
					return "iconSet";

				case TConditionalFormatKind.TopN:
					return "top10";

				case TConditionalFormatKind.UniqueValues:
					return "uniqueValues";

				case TConditionalFormatKind.DuplicateValues:
					return "duplicateValues";

				case TConditionalFormatKind.ContainsText:
					return "containsText";

				case TConditionalFormatKind.NotContainsText:
					return "notContainsText";

				case TConditionalFormatKind.BeginsWith:
					return "beginsWith";

				case TConditionalFormatKind.EndsWith:
					return "endsWith";

				case TConditionalFormatKind.ContainsBlanks:
					return "containsBlanks";

				case TConditionalFormatKind.NotContainsBlanks:
					return "notContainsBlanks";

				case TConditionalFormatKind.ContainsErrors:
					return "containsErrors";

				case TConditionalFormatKind.NotContainsErrors:
					return "notContainsErrors";

				case TConditionalFormatKind.TimePeriod:
					return "timePeriod";

				case TConditionalFormatKind.AboveAverage:
					return "aboveAverage";

				default:
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					return String.Empty;
			}
		}

		/// <summary>
		/// Returns a new GUID in brace form using the invariant culture.
		/// </summary>
		private string getNewId()
		{
			return Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
